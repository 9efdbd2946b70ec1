/*
 * Decides, for each import module, how incoming records, fields and connections are matched
 * against existing data. It also supplies a key type for comparing records by identifier. Each
 * Match class picks a default MatchMode in Init from the module's id state and keyword kinds. It
 * then replaces that default with a mode saved in the current user's import option state for the
 * import type, if one is stored. DispStr and Fill_ComboBox read the chosen m_Mode, so Init should
 * run before them. MyUniqueKey normalizes identifier strings so that equal keys hash alike in
 * dictionaries or sets.
 */
using System;
using System.Linq;
using KeyMagic.Sources.DataBase;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources
{
	/// <summary>
	/// Chooses the record-level mode of a module: whether an imported record is created new or
	/// matched to an existing one.
	/// </summary>
	public class MyKwdModImp_MatchRec
	{
		public MyKwdModImp m_Mod;
		/// <summary>
		/// Stays MatchMode.Unknown until Init runs.
		/// </summary>
		public MatchMode m_Mode;

		public MyKwdModImp_MatchRec(MyKwdModImp Mod)
		{
			m_Mod = Mod;
			m_Mode = MatchMode.Unknown;
		}

		/// <summary>
		/// Every branch in Init and Fill_ComboBox turns on whether the module's id info is Valid.
		/// </summary>
		IdInfoState State { get { return m_Mod.m_IdInfo.m_State; } }

		public bool IgnoreQuantityZero { get; set; }

		public void Init()
		{
			// Only a Valid id allows a Match mode; otherwise the default is New. AddIgnoreZero
			// returns false here, so the result is Rec_Import_Match or Rec_Import_New.
			if(State == IdInfoState.Valid)
			{
				if(AddIgnoreZero)
				{
					m_Mode = MatchMode.Rec_Import_Match_KeyCyl_IgnoreZero;
				}
				else
				{
					m_Mode = MatchMode.Rec_Import_Match;
				}
			}
			else
			{
				if(AddIgnoreZero)
				{
					m_Mode = MatchMode.Rec_Import_New_KeyCyl_IgnoreZero;
				}
				else
				{
					m_Mode = MatchMode.Rec_Import_New;
				}
			}
			MyImpOptState state;
			MyImpOptStateItem itemState;
			// A saved choice for this import type and keyword overrides the computed default. Both
			// lookups must succeed, otherwise the default stays.
			if(DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_ImpOptState.TryGetValue(m_Mod.m_Imp.m_Rec_Header.m_Type.m_Type, out state))
			{
				if(state.Dict.TryGetValue(m_Mod.KwdRid, out itemState))
				{
					m_Mode = itemState.MatchRec;
				}
			}
		}

		private string _DispStr(MatchMode Mode)
		{
			return m_Mod.GetModeText_ComboBox(Mode);
		}
		public string DispStr
		{
			get
			{
				return _DispStr(m_Mode);
			}
		}
		public bool AddIgnoreZero
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Offers the modes allowed for the current state. NoneIncrementCnt and New are always
		/// listed, and Match modes only for a Valid id. The entry equal to m_Mode is selected.
		/// </summary>
		public void Fill_ComboBox(MyComboBox cb)
		{
			MatchMode[] modeArray;
			if(State == IdInfoState.Valid)
			{
				if(AddIgnoreZero)
				{
					modeArray = new MatchMode[]{
						MatchMode.Rec_Import_NoneIncrementCnt,
						MatchMode.Rec_Import_New,
						MatchMode.Rec_Import_New_KeyCyl_IgnoreZero,
						MatchMode.Rec_Import_Match,
						MatchMode.Rec_Import_Match_KeyCyl_IgnoreZero
					};
				}
				else
				{
					modeArray = new MatchMode[]{
						MatchMode.Rec_Import_NoneIncrementCnt,
						MatchMode.Rec_Import_New,
						MatchMode.Rec_Import_Match
					};
				}
			}
			else
			{
				if(AddIgnoreZero)
				{
					modeArray = new MatchMode[]{
						MatchMode.Rec_Import_NoneIncrementCnt,
						MatchMode.Rec_Import_New,
						MatchMode.Rec_Import_New_KeyCyl_IgnoreZero
					};
				}
				else
				{
					modeArray = new MatchMode[]{
						MatchMode.Rec_Import_NoneIncrementCnt,
						MatchMode.Rec_Import_New
					};
				}
			}
			MyList<MyComboBoxItem> list = new MyList<MyComboBoxItem>();
			foreach(MatchMode m in modeArray)
			{
				list.Add(new MyComboBoxItem(m, _DispStr(m)));
			}
			cb.AddListAndSelect(list, delegate(MyComboBoxItem x)
			{
				return ((MatchMode)x.p_Value) == m_Mode;
			});
		}
	}


	/// <summary>
	/// Chooses how field values of a matched record are overwritten: none, all, only empty ones, or
	/// the key and cylinder article variants.
	/// </summary>
	public class MyKwdModImp_MatchFld
	{
		public MyKwdModImp m_Mod;
		public MatchMode m_Mode;

		public MyKwdModImp_MatchFld(MyKwdModImp Mod)
		{
			m_Mod = Mod;
			m_Mode = MatchMode.Unknown;
		}

		IdInfoState State { get { return m_Mod.m_IdInfo.m_State; } }

		public void Init()
		{
			// Without a Valid id the mode is Fld_OverWrite_All, and no saved setting is read.
			if(State == IdInfoState.Valid)
			{
				bool loadFromXml = true;
				switch(m_Mod.KwdRid)
				{
					case KwdRid.Key:
					case KwdRid.Cyl:
					{
						// Keys and cylinders default to filling only empty fields and never the
						// article.
						m_Mode = MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleNever;
						break;
					}
					case KwdRid.Epos:
					{
						// For a lock download, Epos fields are always fully overwritten.
						// loadFromXml is cleared so a saved setting cannot replace that.
						if(m_Mod.Hdr.m_Type.m_Type == ImpExpType.KWD_Lock_Download)
						{
							m_Mode = MatchMode.Fld_OverWrite_All;
							loadFromXml = false;
						}
						else
						{
							m_Mode = MatchMode.Fld_OverWrite_OnlyEmpty;
						}
						break;
					}
					default:
					{
						m_Mode = MatchMode.Fld_OverWrite_OnlyEmpty;
						break;
					}
				}
				if(loadFromXml)
				{
					MyImpOptState state;
					MyImpOptStateItem itemState;
					// The saved option is read from the header's import type and the module's
					// keyword, as in the record class.
					if(DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_ImpOptState.TryGetValue(m_Mod.m_Imp.m_Rec_Header.m_Type.m_Type, out state))
					{
						if(state.Dict.TryGetValue(m_Mod.KwdRid, out itemState))
						{
							m_Mode = itemState.MatchFld;
						}
					}
				}
			}
			else
			{
				m_Mode = MatchMode.Fld_OverWrite_All;
			}
		}

		private string _DispStr(MatchMode Mode)
		{
			return m_Mod.GetModeText_ComboBox(Mode);
		}

		public string DispStr
		{
			get
			{
				return _DispStr(m_Mode);
			}
		}
		/// <summary>
		/// The offered list follows the same cases as Init. A lock download with Epos, or an id
		/// that is not Valid, yields a single choice, Fld_OverWrite_All.
		/// </summary>
		public void Fill_ComboBox(MyComboBox cb)
		{
			MatchMode[] modeArray;
			if(State == IdInfoState.Valid)
			{
				switch(m_Mod.KwdRid)
				{
					case KwdRid.Key:
					case KwdRid.Cyl:
					{
						modeArray = new MatchMode[]{
							MatchMode.Fld_OverWrite_None,
							MatchMode.Fld_OverWrite_All,
							MatchMode.Fld_OverWrite_All_KeyCyl_ArticleNever,
							MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleAlways,
							MatchMode.Fld_OverWrite_OnlyEmpty_KeyCyl_ArticleNever
						};
						break;
					}
					case KwdRid.Epos:
					{
						if(m_Mod.Hdr.m_Type.m_Type == ImpExpType.KWD_Lock_Download)
						{
							modeArray = new MatchMode[]{
								MatchMode.Fld_OverWrite_All
						};
						}
						else
						{
							modeArray = new MatchMode[]{
								MatchMode.Fld_OverWrite_None,
								MatchMode.Fld_OverWrite_All,
								MatchMode.Fld_OverWrite_OnlyEmpty
						};
						}
						break;
					}
					default:
					{
						modeArray = new MatchMode[]{
							MatchMode.Fld_OverWrite_None,
							MatchMode.Fld_OverWrite_All,
							MatchMode.Fld_OverWrite_OnlyEmpty
					};
						break;
					}
				}
			}
			else
			{
				modeArray = new MatchMode[]{
					MatchMode.Fld_OverWrite_All
				};
			}
			MyList<MyComboBoxItem> list = new MyList<MyComboBoxItem>();
			foreach(MatchMode m in modeArray)
			{
				list.Add(new MyComboBoxItem(m, _DispStr(m)));
			}
			cb.AddListAndSelect(list, delegate(MyComboBoxItem x)
			{
				return ((MatchMode)x.p_Value) == m_Mode;
			});
		}
	}


	/// <summary>
	/// Chooses how records of module m_Mod connected to the base module m_Mod_Base are matched. The
	/// choice depends on the pair of keyword kinds and on whether the base carries the related id.
	/// </summary>
	public class MyKwdModImp_MatchCon
	{
		public MyKwdModImp m_Mod_Base;
		public MyKwdModImp m_Mod;
		public MatchMode m_Mode;
		/// <summary>
		/// Set only by Init. ComboBox_Cnt and Fill_ComboBox enumerate it, so calling them before
		/// Init throws on the null array.
		/// </summary>
		MatchMode[] m_ModeArray;

		public MyKwdModImp_MatchCon(MyKwdModImp Mod_Base, MyKwdModImp Mod)
		{
			m_Mod_Base = Mod_Base;
			m_Mod = Mod;
			m_Mode = MatchMode.Unknown;
		}

		/// <summary>
		/// First maps the keyword pair to a MatchCon category, then turns that category into a
		/// default mode plus its allowed list. Finally a saved mode is applied.
		/// </summary>
		public void Init()
		{
			MatchCon matchCon = MatchCon.Unknown;
			switch(m_Mod_Base.KwdRid)
			{
				case KwdRid.Key:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.Epos:
							// Key with Epos: if the base has the Epos id, only existing
							// connections can be matched (Existing); otherwise none.
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Existing : MatchCon.Only_None);
							break;
						case KwdRid.Pers:
						case KwdRid.Order:
						case KwdRid.LockSys:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.All : MatchCon.Only_None);
							break;
						case KwdRid.Suiting:
							// Suiting needs both the LockSys id and the Suiting id on the base.
							// Missing either gives Only_None.
							matchCon = (m_Mod_Base.HasID(KwdRid.LockSys) && m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.All : MatchCon.Only_None);
							break;
						case KwdRid.KeySuiting:
						case KwdRid.CylSuiting:
						default:
							break;
					}
					break;
				}
				case KwdRid.Cyl:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.LockSys:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.All : MatchCon.Only_None);
							break;
						case KwdRid.Suiting:
							matchCon = (m_Mod_Base.HasID(KwdRid.LockSys) && m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.All : MatchCon.Only_None);
							break;
						case KwdRid.Build:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.All : MatchCon.Only_None);
							break;
						case KwdRid.Order:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.All : MatchCon.Only_None);
							break;
						default:
							break;
					}
					break;
				}
				case KwdRid.KeySuiting:
				case KwdRid.CylSuiting:
				case KwdRid.Suiting:
				case KwdRid.Epos:
				{
					if(m_Mod.KwdRid == KwdRid.LockSys)
					{
						matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Existing : MatchCon.Only_None);
					}
					break;
				}
				// Journal bases allow exactly one choice: Only_All when the id is present,
				// Only_None when it is not.
				case KwdRid.Journal:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.Key:
						case KwdRid.Cyl:
						case KwdRid.Pers:
						case KwdRid.Build:
						case KwdRid.Order:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Only_All : MatchCon.Only_None);
							break;
						default:
							break;
					}

					break;
				}
				case KwdRid.JourKey:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.Key:
						case KwdRid.Pers:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Only_All : MatchCon.Only_None);
							break;
						default:
							break;
					}

					break;
				}
				case KwdRid.JourCyl:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.Cyl:
						case KwdRid.Build:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Only_All : MatchCon.Only_None);
							break;
						default:
							break;
					}

					break;
				}
				case KwdRid.JourOrd:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.Order:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Only_All : MatchCon.Only_None);
							break;
						default:
							break;
					}

					break;
				}
				case KwdRid.Order:
				{
					switch(m_Mod.KwdRid)
					{
						case KwdRid.LockSys:
							matchCon = (m_Mod_Base.HasID(m_Mod.KwdRid) ? MatchCon.Only_All : MatchCon.Only_None);
							break;
						default:
							break;
					}

					break;
				}
			}
			// ここでは、もうKwdRidの組み合わせは存在しない
			if(matchCon == MatchCon.Unknown)
			{
				matchCon = MatchCon.Only_None;
				MyEnvironment.ShowDebugMsgBox();
			}
			// Example: All gives default Con_Match_All with choices All, AllExisting and None.
			// Only_None leaves just Con_Match_None.
			switch(matchCon)
			{
				case MatchCon.All:
				{
					m_Mode = MatchMode.Con_Match_All;
					m_ModeArray = new MatchMode[]{
						MatchMode.Con_Match_All,
						MatchMode.Con_Match_AllExisting,
						MatchMode.Con_Match_None
					};
					break;
				}
				case MatchCon.Existing:
				{
					m_Mode = MatchMode.Con_Match_AllExisting;
					m_ModeArray = new MatchMode[]{
						MatchMode.Con_Match_AllExisting,
						MatchMode.Con_Match_None
					};
					break;
				}
				case MatchCon.Only_All:
				{
					m_Mode = MatchMode.Con_Match_All;
					m_ModeArray = new MatchMode[]{
						MatchMode.Con_Match_All
					};
					break;
				}
				case MatchCon.Only_None:
				{
					m_Mode = MatchMode.Con_Match_None;
					m_ModeArray = new MatchMode[]{
						MatchMode.Con_Match_None
					};
					break;
				}
				default:
				{
					MyEnvironment.ShowDebugMsgBox();
					m_Mode = MatchMode.Con_Match_None;
					m_ModeArray = new MatchMode[]{
						MatchMode.Con_Match_None
					};
					break;
				}
			}

			MyImpOptState state;
			MyImpOptStateItem itemState;
			MatchMode modeTemp;
			if(DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_ImpOptState.TryGetValue(m_Mod.m_Imp.m_Rec_Header.m_Type.m_Type, out state))
			{
				// Saved connection modes are nested by the base module's keyword, then by the
				// connected keyword. The import type comes from m_Mod's header.
				if(state.Dict.TryGetValue(m_Mod_Base.KwdRid, out itemState))
				{
					if(itemState.MatchCon.TryGetValue(m_Mod.KwdRid, out modeTemp))
					{
						m_Mode = modeTemp;
					}
				}
			}
		}

		public string DispStr_Module
		{
			get
			{
				return m_Mod.m_Info.m_Tbl.p_TextPlural;
			}
		}

		public string DispStr_Con
		{
			get
			{
				return m_Mod.GetModeText_ComboBox(m_Mode);
			}
		}

		/// <summary>
		/// A count of 1 means the combo box has a single fixed choice.
		/// </summary>
		public int ComboBox_Cnt
		{
			get
			{
				return m_ModeArray.Count();
			}
		}

		public void Fill_ComboBox(MyComboBox cb)
		{
			MyList<MyComboBoxItem> list = new MyList<MyComboBoxItem>();
			foreach(MatchMode m in m_ModeArray)
			{
				list.Add(new MyComboBoxItem(m, m_Mod.GetModeText_ComboBox(m)));
			}
			cb.AddListAndSelect(list, delegate(MyComboBoxItem x)
			{
				return ((MatchMode)x.p_Value) == m_Mode;
			});
		}
	}

	/// <summary>
	/// Identifies a record by its normalized unique string. Epos and suiting records also use the
	/// owning lock system's string.
	/// </summary>
	public class MyUniqueKey
	{
		private KwdRid m_kwdRid;
		public string m_Unique;
		private int m_HashCode;
		public SuitingType m_SuitingType;

		public string m_Unique_LockSys;

		/// <summary>
		/// Shared key built with KwdRid.Unknown and a fixed marker text; it equals only keys of
		/// kind Unknown with that same text.
		/// </summary>
		public static MyUniqueKey m_UniqueKey_NotValid;

		static MyUniqueKey()
		{
			m_UniqueKey_NotValid = New(KwdRid.Unknown, "@NotValid");
		}

		private MyUniqueKey(KwdRid kwdRid, string Unique, string Unique_LockSys, SuitingType suitingType)
		{
			m_kwdRid = kwdRid;
			// Trim and ToUpper make " ab1" and "AB1" equal keys. A null string throws here.
			m_Unique = Unique.Trim().ToUpper();
			m_Unique_LockSys = Unique_LockSys.Trim().ToUpper();
			m_SuitingType = suitingType;

			// Epos hashes on the lock system string alone. Equals still compares both strings, so
			// equal keys always share a hash.
			if(m_kwdRid == KwdRid.Epos)
			{
				m_HashCode = m_Unique_LockSys.GetHashCode();
			}
			else
			{
				m_HashCode = m_Unique.GetHashCode();
			}
		}

		public static MyUniqueKey New(KwdRid kwdRid, string unique, string uniqueLockSys = "", SuitingType suitingType = SuitingType.Undefined)
		{
			return new MyUniqueKey(kwdRid, unique, uniqueLockSys, suitingType);
		}

		/// <summary>
		/// Keys of different keyword kinds are never equal, even with identical strings.
		/// </summary>
		public override bool Equals(object obj)
		{
			MyUniqueKey x = obj as MyUniqueKey;
			if(x == null)
			{
				return false;
			}
			else
			{
				if(m_kwdRid != x.m_kwdRid)
				{
					return false;
				}
				else
				{
					switch(m_kwdRid)
					{
						case KwdRid.KeySuiting:
						case KwdRid.CylSuiting:
						case KwdRid.Suiting:
						{
							// Suiting keys match only if both suiting types are key types or both
							// are cylinder types. Then the lock system and the unique strings must
							// both match.
							if(MyFldValues.IsKeySuitingType(m_SuitingType) && MyFldValues.IsKeySuitingType(x.m_SuitingType))
							{
							}
							else if(MyFldValues.IsCylSuitingType(m_SuitingType) && MyFldValues.IsCylSuitingType(x.m_SuitingType))
							{
							}
							else
							{
								return false;
							}
							if(!m_Unique_LockSys.Equals(x.m_Unique_LockSys))
							{
								return false;
							}
							return m_Unique.Equals(x.m_Unique);
						}
						case KwdRid.Epos:
						{
							if(!m_Unique_LockSys.Equals(x.m_Unique_LockSys))
							{
								return false;
							}
							return m_Unique.Equals(x.m_Unique);
						}
						default:
						{
							return m_Unique.Equals(x.m_Unique);
						}
					}
				}
			}
		}

		/// <summary>
		/// The value is computed once in the constructor. The fields it uses are public, so
		/// changing them after the key is stored in a hashed collection would leave a stale hash.
		/// </summary>
		public override int GetHashCode()
		{
			return m_HashCode;
		}

	}
}
