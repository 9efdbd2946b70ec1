/*
 * Holds a template's ID, GUID, timestamp, name and description in memory, taken either from
 * explicit values or from a MyRecAppData_Template. The GUID decides whether it is a system
 * template and how its name and description are shown.
 */
namespace KeyMagic.Sources.DataBase {
	/// <summary>
	/// not to be stored in the DB, since it's used for easy access in the app
	/// </summary>
	public class MyRecProgSett_Template_Light : IMyRecAppData {

		#region constructors

		public MyRecProgSett_Template_Light (int ID, System.Guid g, long timestamp, string Name, string Desc) {
			p_ID = ID;
			p_Guid = g;
			p_Timestamp = timestamp;
			m_Name = Name;
			m_Desc = Desc;
		}

		public MyRecProgSett_Template_Light (MyRecAppData_Template rec) {
			p_ID = rec.p_ID;
			p_Guid = rec.p_Guid;
			p_Timestamp = rec.p_Timestamp;
			m_Name = rec.p_Name;
			m_Desc = rec.p_Desc;
		}

		#endregion constructors

		#region public

		public bool p_IsSystem {
			get {
				return MyRecAppData_Template.IsSystemGuid(p_Guid);
			}
		}
		public bool p_IsCustom {
			get {
				return !p_IsSystem;
			}
		}
		public int p_ID {
			get;
			set;
		}

		public System.Guid p_Guid {
			get;
			set;
		}

		public long p_Timestamp {
			get;
			set;
		}

		/// <summary>
		/// The getter passes the stored name through FixName with the GUID, so it can differ from
		/// what the setter stored; p_Desc works the same way with FixDesc.
		/// </summary>
		public string p_Name {
			get {
				return MyRecAppData_Template.FixName(p_Guid, m_Name);
			}
			set {
				m_Name = value;
			}
		}

		public string p_Desc {
			get {
				return MyRecAppData_Template.FixDesc(p_Guid, m_Desc);
			}
			set {
				m_Desc = value;
			}
		}
		#endregion public

		#region private
		private string m_Name;
		private string m_Desc;
		#endregion private

	}
}
