/*
 * Converts a structure object (MyStuObj) to and from two flat value containers: one for a suiting
 * table and one for a key or cylinder table. Each container holds only the elements its table
 * stores for the object's type. A static lookup from table ID and object type gives the list of
 * container IDs. FillToObj and New_FromObj copy along that list in opposite directions, and
 * ToStuObj and FromStuObj join the suiting half with the key-or-cylinder half. MyStuCellInfoParam
 * carries an object with its type, validation code and flag bits to cell display code.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
	/// <summary>
	/// Parameter bundle for one structure cell; the constructor leaves m_Suiting null, so a caller
	/// must set it after construction if it is needed.
	/// </summary>
	public class MyStuCellInfoParam
	{
		public StuObjType			m_ObjType;
		public MyStuObj				m_Obj;
		public StuValidCode			m_ValidCode;
		public MyRecMain_Suiting	m_Suiting;
		public StuCellInfoParamFlag	m_Flag;

		public MyStuCellInfoParam(StuObjType ObjType, MyStuObj Obj, StuValidCode ValidCode, StuCellInfoParamFlag Flag = StuCellInfoParamFlag.None)
		{
			m_ObjType = ObjType;
			m_Obj = Obj;
			m_ValidCode = ValidCode;
			m_Flag = Flag;
		}

		/// <summary>
		/// Each property tests a single bit of m_Flag, so any combination of them can be true at
		/// once.
		/// </summary>
		public bool p_FakedDisp						{ get { return (m_Flag & StuCellInfoParamFlag.Faked_Display)   == StuCellInfoParamFlag.Faked_Display; } }
		public bool p_Suiting_Possible				{ get { return (m_Flag & StuCellInfoParamFlag.Suiting_Possible)   == StuCellInfoParamFlag.Suiting_Possible; } }
		public bool p_Assigne_Possible				{ get { return (m_Flag & StuCellInfoParamFlag.Assigne_Possible)   == StuCellInfoParamFlag.Assigne_Possible; } }
		public bool p_Suiting_Duplicate				{ get { return (m_Flag & StuCellInfoParamFlag.Suiting_Duplicate)   == StuCellInfoParamFlag.Suiting_Duplicate; } }
	}

	public class MyCont_Struct : MyContainer<MyCont_Struct>
	{
		/// <summary>
		/// Stu_ObjType is an enum that defaults to Empty, and Stu_Pos uses MyContItem's default
		/// type class, which FillToObj reads back as a string. The remaining members hold Int64
		/// values.
		/// </summary>
		static public MyDictionary<int, MyContItem>	m_Member_Dict			= RegisterMember(new MyContItem[] {
																						new MyContItem(ContID.Stu_ObjType,     ContTypeClass.Int_Enum, typeof(StuObjType),  StuObjType.Empty),
																						new MyContItem(ContID.Stu_Pos),
																						new MyContItem(ContID.Stu_HG,          ContTypeClass.Int64),
																						new MyContItem(ContID.Stu_YNC_or_Pos,  ContTypeClass.Int64),
																						new MyContItem(ContID.Stu_G,           ContTypeClass.Int64),
																						new MyContItem(ContID.Stu_YNK_or_ES,   ContTypeClass.Int64),
																						new MyContItem(ContID.Stu_YNK_Index,   ContTypeClass.Int64) });
		/// <summary>
		/// Lookup from table ID, then object type, to the container IDs that table stores. For
		/// example, CylSuiting with Cyl_Stu_ES_G gives HG, G and YNK_or_ES. A pair that has no
		/// entry, such as Key with a Cyl type, makes GetContArray return null.
		/// </summary>
		static private MyDictionary<TblID_Main, MyDictionary<StuObjType, ContID[]>>	m_Dict_ContID = null;
		public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }

		static public MyCont_Struct		m_Empty					= null;

		public MyCont_Struct()
		{
			SetValue(ContID.Stu_ObjType, StuObjType.Empty);
		}

		/// <summary>
		/// Builds the shared empty instance and the complete table lookup once, before any static
		/// member is used.
		/// </summary>
		static MyCont_Struct()
		{
			m_Empty = new MyCont_Struct();
			m_Dict_ContID = new MyDictionary<TblID_Main, MyDictionary<StuObjType, ContID[]>>();

			MyDictionary<StuObjType, ContID[]> ObjDict = new MyDictionary<StuObjType, ContID[]>();
			ObjDict.Add(StuObjType.Pos,					new ContID[] { ContID.Stu_Pos });
			ObjDict.Add(StuObjType.Key_Stu_Free,		new ContID[] { ContID.Stu_HG,				ContID.Stu_YNC_or_Pos });
			// Key_Stu_GHS is listed with an empty array, so its lookup succeeds and FillToObj
			// returns true without copying anything. A type that is not listed makes FillToObj
			// fail instead.
			ObjDict.Add(StuObjType.Key_Stu_GHS,			new ContID[0] );
			ObjDict.Add(StuObjType.Key_Stu_YN,			new ContID[] { ContID.Stu_YNK_or_ES } );
			ObjDict.Add(StuObjType.Key_Stu_YN_HG,		new ContID[] { ContID.Stu_HG,				ContID.Stu_YNK_or_ES } );
			m_Dict_ContID.Add(TblID_Main.KeySuiting, ObjDict);

			ObjDict = new MyDictionary<StuObjType, ContID[]>();
			ObjDict.Add(StuObjType.Pos,					new ContID[] { ContID.Stu_Pos });
			ObjDict.Add(StuObjType.Cyl_Stu_YN,			new ContID[] { ContID.Stu_YNC_or_Pos } );
			ObjDict.Add(StuObjType.Cyl_Stu_YN_HG,		new ContID[] { ContID.Stu_HG,				ContID.Stu_YNC_or_Pos });
			ObjDict.Add(StuObjType.Cyl_Stu_ES_GHS,		new ContID[] { ContID.Stu_YNK_or_ES } );
			ObjDict.Add(StuObjType.Cyl_Stu_ES_HG,		new ContID[] { ContID.Stu_HG,				ContID.Stu_YNK_or_ES } );
			ObjDict.Add(StuObjType.Cyl_Stu_ES_G,		new ContID[] { ContID.Stu_HG,				ContID.Stu_G,	ContID.Stu_YNK_or_ES });
			m_Dict_ContID.Add(TblID_Main.CylSuiting, ObjDict);

			ObjDict = new MyDictionary<StuObjType, ContID[]>();
			// In the Key table only Key_Stu_Free adds elements of its own. In the Cyl table every
			// Cyl type adds only the YNK index.
			ObjDict.Add(StuObjType.Key_Stu_Free,		new ContID[] { ContID.Stu_G,								ContID.Stu_YNK_or_ES } );
			m_Dict_ContID.Add(TblID_Main.Key, ObjDict);

			ObjDict = new MyDictionary<StuObjType, ContID[]>();
			ObjDict.Add(StuObjType.Cyl_Stu_YN,			new ContID[] { ContID.Stu_YNK_Index } );
			ObjDict.Add(StuObjType.Cyl_Stu_YN_HG,		new ContID[] { ContID.Stu_YNK_Index } );
			ObjDict.Add(StuObjType.Cyl_Stu_ES_GHS,		new ContID[] { ContID.Stu_YNK_Index } );
			ObjDict.Add(StuObjType.Cyl_Stu_ES_HG,		new ContID[] { ContID.Stu_YNK_Index } );
			ObjDict.Add(StuObjType.Cyl_Stu_ES_G,		new ContID[] { ContID.Stu_YNK_Index } );
			m_Dict_ContID.Add(TblID_Main.Cyl, ObjDict);
		}

		public StuObjType p_ObjType { get { return (StuObjType)GetValue(ContID.Stu_ObjType); } }

		/// <summary>
		/// Compares slot by slot over the registered members, and a null must match a null. Enum
		/// and Int64 values use Equals, and strings use CompareTo. Any other type class throws. An
		/// argument that is not a MyCont_Struct makes the cast throw.
		/// </summary>
		public override bool Equals(object obj)
		{   
			if (obj == null)
				return false;

			MyCont_Struct T1 = this;
			MyCont_Struct T2 = (MyCont_Struct)obj;

			foreach (MyContItem Item in m_Member_Dict.Values)
			{
				object V1 = T1.m_Values[Item.m_Index];			
				object V2 = T2.m_Values[Item.m_Index];

				if ((V1 == null) != (V2 == null))
					return false;

				if (V1 != null) switch (Item.m_TypeClass)
				{
					case ContTypeClass.Int_Enum:
					case ContTypeClass.Int64:
						if (!V1.Equals(V2))
							return false;
						break;
					case ContTypeClass.String:
						if (((string)V1).CompareTo((string)V2) != 0)
							return false;
						break;
					default:
						throw new Exception();
				}
			}
			return true;
		}

		/// <summary>
		/// Folds every slot of m_Values with the 17/31 scheme, counting a null as 0. The unchecked
		/// block lets the multiplication wrap on overflow instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int hash = 17;
				foreach (object value in m_Values)
				{
					hash = hash * 31 + (value != null ? value.GetHashCode() : 0);
				}
				return hash;
			}
		}

		/// <summary>
		/// Sets the type first and then applies the pairs in order, so a later pair with the same
		/// ID overwrites an earlier one.
		/// </summary>
		static public MyCont_Struct New(StuObjType ObjType, params Tuple<ContID, object>[] Values)
		{
			MyCont_Struct Cont = new MyCont_Struct();
			Cont.SetValue(ContID.Stu_ObjType, ObjType);
			foreach (Tuple<ContID, object> Tuple in Values)
				Cont.SetValue(Tuple.Item1, Tuple.Item2);

			return Cont;
		}

		/// <summary>
		/// Returns null when either the table or the object type is missing from the lookup.
		/// </summary>
		static private  ContID[] GetContArray(TblID_Main TblID, StuObjType ObjType)
		{
			MyDictionary<StuObjType, ContID[]> RoleDict;
			ContID[] RoleArray = null;
			if (m_Dict_ContID.TryGetValue(TblID, out RoleDict) &&  RoleDict.TryGetValue(ObjType, out RoleArray))
				return RoleArray;

			return null;
		}

		/// <summary>
		/// Stu_Pos is copied straight into the object as a string. Every other ID selects an
		/// element type and is copied as a long, and an unset value becomes 0. Returns false when
		/// the lookup has no entry for this table and type.
		/// </summary>
		private bool FillToObj(TblID_Main TblID, MyStuObj Obj)
		{
			ContID[] RoleArray = GetContArray(TblID, p_ObjType);
			if (RoleArray == null)
				return false;

			foreach (ContID RoleID in RoleArray)
			{
				StuElemType StuElemType = StuElemType.None;
				switch (RoleID)
				{
					case ContID.Stu_Pos:			Obj.SetValue(StuElemType.Elem_Pos, (string)GetValue(RoleID)); break;
					case ContID.Stu_HG:				StuElemType = StuElemType.Elem_HG; break;
					case ContID.Stu_G:				StuElemType = StuElemType.Elem_G; break;
					case ContID.Stu_YNC_or_Pos:		StuElemType = StuElemType.Elem_YNC_or_Pos; break;
					case ContID.Stu_YNK_or_ES:		StuElemType = StuElemType.Elem_YNK_or_ES; break;
					case ContID.Stu_YNK_Index:		StuElemType = StuElemType.Elem_YNK_Index; break;
					default:						throw new Exception();
				}

				if (StuElemType != StuElemType.None)
				{
					object O = GetValue(RoleID);
					Obj.SetValue(StuElemType, O == null ? 0L : (long)O);
				}
			}
			return true;
		}

		/// <summary>
		/// An unknown table and type pair gives an Empty container rather than null, so callers
		/// always receive an instance.
		/// </summary>
		static private MyCont_Struct New_FromObj(TblID_Main TblID, MyStuObj Obj)
		{
			ContID[] RoleArray = GetContArray(TblID, Obj.m_Fix.m_Type);
			if (RoleArray == null)
				return New(StuObjType.Empty);

			MyCont_Struct Cont = New(Obj.m_Fix.m_Type);
			foreach (ContID RoleID in RoleArray)
			{
				StuElemType StuElemType = StuElemType.None;
				switch (RoleID)
				{
					case ContID.Stu_Pos:		Cont.SetValue(RoleID, Obj.GetValue_Str(StuElemType.Elem_Pos)); break;
					case ContID.Stu_HG:			StuElemType = StuElemType.Elem_HG; break;
					case ContID.Stu_G:			StuElemType = StuElemType.Elem_G; break;
					case ContID.Stu_YNC_or_Pos: StuElemType = StuElemType.Elem_YNC_or_Pos; break;
					case ContID.Stu_YNK_or_ES:	StuElemType = StuElemType.Elem_YNK_or_ES; break;
					case ContID.Stu_YNK_Index:	StuElemType = StuElemType.Elem_YNK_Index; break;
					default:					throw new Exception();
				}

				if (StuElemType != StuElemType.None)
					Cont.SetValue(RoleID, Obj.GetValue_Long(StuElemType));
			}
			return Cont;
		}

		/// <summary>
		/// Builds a new container of the same type that keeps a value only when stu reports the
		/// matching element as present. All other slots stay unset. An Empty type or an unknown
		/// pair gives an Empty container.
		/// </summary>
		public MyCont_Struct CopyAndClean(MyStu stu, TblID_Main tblID)
		{
			ContID[] RoleArray = GetContArray(tblID, p_ObjType);
			if (RoleArray == null || p_ObjType == StuObjType.Empty)
				return New(StuObjType.Empty);

			MyCont_Struct Cont = New(p_ObjType);
			foreach (ContID RoleID in RoleArray)
			{
				bool HasElem = false;
				switch (RoleID)
				{
					case ContID.Stu_Pos:		HasElem = stu.GetVal_Bool(StuElemType.Has_Pos); break;
					case ContID.Stu_HG:			HasElem = stu.GetVal_Bool(StuElemType.Has_HG); break;
					case ContID.Stu_G:			HasElem = stu.GetVal_Bool(StuElemType.Has_G); break;
					// In CylSuiting the value is kept when YNC or YNC_HG is present. In KeySuiting
					// it is always kept, and in any other table it is dropped.
					case ContID.Stu_YNC_or_Pos: HasElem = tblID == TblID_Main.CylSuiting ? stu.GetVal_Bool(StuElemType.Has_YNC) || stu.GetVal_Bool(StuElemType.Has_YNC_HG) : tblID == TblID_Main.KeySuiting; break;
					// In CylSuiting the value is kept when any ES element is present. In
					// KeySuiting it is kept when YNK or YNK_HG is present, and in other tables it
					// is dropped.
					case ContID.Stu_YNK_or_ES:	HasElem = tblID == TblID_Main.CylSuiting ? stu.GetVal_Bool(StuElemType.HasAny_ES)									   		  : tblID == TblID_Main.KeySuiting ? stu.GetVal_Bool(StuElemType.Has_YNK) || stu.GetVal_Bool(StuElemType.Has_YNK_HG) : false; break;
					// The YNK index is kept only for the Cyl table, and only when YNK or YNK_HG is
					// present.
					case ContID.Stu_YNK_Index:	HasElem = tblID == TblID_Main.Cyl ? stu.GetVal_Bool(StuElemType.Has_YNK	)   || stu.GetVal_Bool(StuElemType.Has_YNK_HG)									   : false; break;
					default:					throw new Exception();
				}

				if (HasElem)
					Cont.SetValue(RoleID, GetValue(RoleID));
			}
			return Cont;
		}

		/// <summary>
		/// Empty and Elec suiting types give a null Obj and Empty. For suiting tables the object is
		/// filled from the suiting container alone. For Key or Cyl the object is filled from both
		/// halves when their types match, or from the suiting half alone when the key-or-cylinder
		/// half is Empty. Any failure sets Obj to null and returns Empty.
		/// </summary>
		static public StuObjType ToStuObj(TblID_Main TblID, MyStuObjFix ObjFix, MyCont_Struct Suiting, MyCont_Struct KeyOrCyl, out MyStuObj Obj)
		{
			StuObjType ObjType = Suiting.p_ObjType;
			if (ObjType == StuObjType.Empty || ObjType == StuObjType.Elec)
			{
				Obj = null;
				return StuObjType.Empty;
			}

			switch (TblID)
			{
				case TblID_Main.KeySuiting:
				case TblID_Main.CylSuiting:
					Obj = ObjFix.NewObj();
					if (Suiting.FillToObj(TblID, Obj))
						return Suiting.p_ObjType;
					break;

				case TblID_Main.Key:
				case TblID_Main.Cyl:
					if (Suiting.p_ObjType == KeyOrCyl.p_ObjType)
					{
						Obj = ObjFix.NewObj();
						// The suiting half is written through its suiting table and the other half
						// through Key or Cyl. Because of && short-circuiting, the second fill is
						// skipped if the first one fails.
						if (Suiting.FillToObj(TblID == TblID_Main.Key ? TblID_Main.KeySuiting : TblID_Main.CylSuiting, Obj) && KeyOrCyl.FillToObj(TblID, Obj))
							return Suiting.p_ObjType;
					}
					else if (KeyOrCyl.p_ObjType == StuObjType.Empty)
					{
						Obj = ObjFix.NewObj();
						if (Suiting.FillToObj(TblID == TblID_Main.Key ? TblID_Main.KeySuiting : TblID_Main.CylSuiting, Obj))
							return Suiting.p_ObjType;
					}
					break;
			}

			Obj = null;
			return StuObjType.Empty;
		}

		/// <summary>
		/// Reverse of ToStuObj, driven by the object's own table ID. A null, Empty or Elec object
		/// gives two Empty containers. A suiting-table object gives an Empty key-or-cylinder half.
		/// Any other table ID throws.
		/// </summary>
		static public void FromStuObj(MyStuObj Obj, out MyCont_Struct Suiting, out MyCont_Struct KeyOrCyl)
		{
			if (Obj == null || Obj.m_Fix.m_Type == StuObjType.Empty || Obj.m_Fix.m_Type == StuObjType.Elec)
			{
				Suiting = New(StuObjType.Empty);
				KeyOrCyl = New(StuObjType.Empty);
				return;
			}
			switch (Obj.m_Fix.m_TblID)
			{
				case TblID_Main.KeySuiting:
				case TblID_Main.CylSuiting:
					Suiting = MyCont_Struct.New_FromObj(Obj.m_Fix.m_TblID, Obj);
					KeyOrCyl = MyCont_Struct.New(StuObjType.Empty);
					break;

				case TblID_Main.Key:
					Suiting = MyCont_Struct.New_FromObj(TblID_Main.KeySuiting, Obj);
					KeyOrCyl = MyCont_Struct.New_FromObj(TblID_Main.Key, Obj);
					break;

				case TblID_Main.Cyl:
					Suiting = MyCont_Struct.New_FromObj(TblID_Main.CylSuiting, Obj);
					KeyOrCyl = MyCont_Struct.New_FromObj(TblID_Main.Cyl, Obj);
					break;

				default:
					throw new Exception();
			}
		}

		/// <summary>
		/// Runs the full FromStuObj conversion and discards the key-or-cylinder half.
		/// </summary>
		static public MyCont_Struct StuObjToSuiting(MyStuObj Obj)
		{
			MyCont_Struct Suiting, KeyOrCyl;
			FromStuObj(Obj, out Suiting, out KeyOrCyl);
			return Suiting;
		}

		/// <summary>
		/// Runs the full FromStuObj conversion and discards the suiting half.
		/// </summary>
		static public MyCont_Struct StuObjToKeyOrCyl(MyStuObj Obj)
		{
			MyCont_Struct Suiting, KeyOrCyl;
			FromStuObj(Obj, out Suiting, out KeyOrCyl);
			return KeyOrCyl;
		}
	}
}
