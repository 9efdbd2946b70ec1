/*
 * Describes one KWD field: its number, its flag bits for type, export mode and import mode, and
 * the database field used for each record kind.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdInfoFid
	{
		public MyKwdInfoFid(KwdFid kwdfid, MyDictionary<KwdRid, MyFldMain> Dict, FldFlag Flag)
		{
			m_Dict_Fld = Dict;
			KwdFid = kwdfid;
			m_Flag = Flag;
		}

		public KwdFid KwdFid { get; }

		public string KwdFid_AsStr
		{
			get
			{
				return ((int)KwdFid).ToString();
			}
		}

		/// <summary>
		/// Uses a base of 1000, not MyImpExp_KWD.BASE, e.g. 2015 gives offset 15.
		/// </summary>
		public int FldOff
		{
			get
			{
				return (int)KwdFid % Base;
			}
		}

		public FldFlag FldType
		{
			get
			{
				return m_Flag & FldFlag.T_Mask;
			}
		}

		public FldFlag ExpMode
		{
			get
			{
				return m_Flag & FldFlag.E_Mask;
			}
		}

		public FldFlag ImpMode
		{
			get
			{
				return m_Flag & FldFlag.I_Mask;
			}
		}

		/// <summary>
		/// True only when every bit in Flag is set; IsAnyFlagSet accepts any one of them.
		/// </summary>
		public bool IsFlagSet(FldFlag Flag)
		{
			return (m_Flag & Flag) == Flag;
		}

		public bool IsAnyFlagSet(FldFlag Flag)
		{
			return (m_Flag & Flag) != 0;
		}

		public MyFldMain GetFld(MyKwdExp_Rec Rec)
		{
			if (Rec != null)
			{
				return GetFld(Rec.m_Rid);
			}
			return null;
		}

		/// <summary>
		/// KeySuiting and CylSuiting share the Suiting entry, and every other kind is looked up as
		/// is; a missing dictionary or entry yields null.
		/// </summary>
		public MyFldMain GetFld(KwdRid Rid)
		{
			if (m_Dict_Fld == null)
			{
				return null;
			}

			KwdRid rid;

			switch(Rid)
			{
				case KwdRid.Key:
				case KwdRid.LockSys:
				default:
				{
					rid = Rid;
					break;
				}
				case KwdRid.KeySuiting:
				case KwdRid.CylSuiting:
				{
					rid = KwdRid.Suiting;
					break;
				}
			}
			
			if (m_Dict_Fld.TryGetValue(rid, out MyFldMain sh) == true)
			{
				return sh;
			}
			else
			{
				return null;
			}
		}

		private static int Base = 1000;
		public MyDictionary<KwdRid, MyFldMain> m_Dict_Fld;
		public FldFlag m_Flag;
	}
}
