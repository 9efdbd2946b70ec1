/*
 * Holds the editable state behind a dialog that creates a lock system record or changes an
 * existing one. The constructor first snapshots the initial structure, object category, brand and
 * feature info, taken from the record or from defaults when no record is given. It copies them
 * into editable properties, then Init works out which field groups may be edited from privilege,
 * license, protection and planning type. The dialog edits the properties and calls
 * OnChanged_BaseFld to rebuild the structure and feature info for the chosen system, while the
 * OnError_* and Changed_* properties compare current values against the snapshots. PrepareForSave
 * writes the values into the record, creating the record first in new mode.
 */
using CommonClasses;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;

namespace KeyMagic.Sources.Dialogs
{
	public class MyDlgData_LockSysNewOrChg : IDisposable
	{
		public MyRecMain_LockSys m_LockSys;

		private MyStu m_Stu_Init;

		private LockSys_ObjCat m_ObjCat_Init;

		/// <summary>
		/// Last KeyLink or KeyLink_CUPS structure assigned through Stu. OnChanged_BaseFld derives
		/// the next KeyLink structure from it with New_ByReplaceCommonElem instead of
		/// MyStu.NewBase.
		/// </summary>
		private MyStu_YN m_Stu_YN_Last;

		private string m_Brand_Init;

		/// <summary>
		/// Brand per system type, so Brand reads back the value set for a type after the user
		/// switches away and back.
		/// </summary>
		private MyDictionary<SystemType, string> m_Dict_Brand;

		/// <summary>
		/// Feature info per system type, seeded with the initial one. OnChanged_BaseFld reuses an
		/// entry when the user returns to a system type.
		/// </summary>
		private MyDictionary<SystemType, MyFeatureInfo> m_Dict_FeatureInfo;

		private MyFeatureInfo m_FeatureInfo_Init;

		private MyStu m_Stu;

		/// <summary>
		/// Follows Len_Total of a KeyLink structure when Stu is assigned, is 0 for conventional
		/// ones and is overwritten by Refresh_Len.
		/// </summary>
		private long m_Len_Total_Requested;

		public bool CanEdit_LockSys_BaseFld
		{
			get;
			set;
		}

		public bool CanEdit_LockSys_Object_Category
		{
			get;
			set;
		}

		public bool CanEdit_LockSys_Feature
		{
			get;
			set;
		}

		/// <summary>
		/// Needs CanEdit_LockSys_Feature first. An unprotected record then allows any feature, and
		/// a protected one defers to FeatureInfo.CanEdit. The parameterless overload passes a null
		/// feature, so on a protected record its result rests on FeatureInfo.CanEdit.
		/// </summary>
		public bool CanEditFeature(MyFeature feature, bool isKey)
		{
			if (!CanEdit_LockSys_Feature)
			{
				return false;
			}
			if (!IsProtected)
			{
				return true;
			}
			return FeatureInfo.CanEdit(feature, isKey);
		}

		public bool CanEditFeature()
		{
			return CanEditFeature(null, false);
		}

		public bool CanEdit_Struct_Dimension
		{
			get;
			set;
		}

		public bool CanEdit_Struct_Desc
		{
			get;
			set;
		}

		/// <summary>
		/// ShowHideErrMsg uses this to decide whether the accept button stays enabled when there is
		/// no error.
		/// </summary>
		public bool CanEdit_Any => CanEdit_LockSys_BaseFld || CanEdit_LockSys_Object_Category || CanEditFeature() || CanEdit_Struct_Dimension || CanEdit_Struct_Desc;

		public bool IsProtected
		{
			get;
			set;
		}

		public string Msg_Protected
		{
			get;
			set;
		}

		public bool Msg_Protected_Marked
		{
			get;
			set;
		}

		/// <summary>
		/// Sets the edit flags and the protection text, so it needs m_LockSys, PlanningType and the
		/// initial values in place, which is why the constructor calls it last. Example: a
		/// protected Conventional record with table privilege gets base fields and dimension
		/// locked, while category and feature stay open, and so does description if the KeyLink
		/// right is held.
		/// </summary>
		private void Init()
		{
			// A new record is never treated as protected, because the database check runs only on
			// an existing record.
			IsProtected = !Mode_New && DbM.IsProtected_Rec(m_LockSys);
			bool flag = MyPrivilege.CanEditRec(MyTblMain.p_LockSys);
			bool hasRight_KeyLink = MyLicLoader.Stat.HasRight_KeyLink;
			if (Mode_New)
			{
				CanEdit_LockSys_BaseFld = flag;
				CanEdit_LockSys_Object_Category = flag;
				CanEdit_LockSys_Feature = flag;
				CanEdit_Struct_Dimension = (flag && hasRight_KeyLink);
				CanEdit_Struct_Desc = (flag && hasRight_KeyLink);
			}
			else
			{
				switch (PlanningType)
				{
				case StuPlanningType.Conventional:
				case StuPlanningType.Conventional_E:
					CanEdit_LockSys_BaseFld = (flag && !IsProtected);
					CanEdit_LockSys_Object_Category = flag;
					CanEdit_LockSys_Feature = flag;
					CanEdit_Struct_Dimension = (flag && !IsProtected && hasRight_KeyLink);
					CanEdit_Struct_Desc = (flag && hasRight_KeyLink);
					break;
				case StuPlanningType.KeyLink:
					CanEdit_LockSys_BaseFld = (flag && !IsProtected && hasRight_KeyLink);
					CanEdit_LockSys_Object_Category = (flag && hasRight_KeyLink);
					CanEdit_LockSys_Feature = (flag && hasRight_KeyLink);
					CanEdit_Struct_Dimension = (flag && !IsProtected && hasRight_KeyLink);
					CanEdit_Struct_Desc = (flag && hasRight_KeyLink);
					break;
				case StuPlanningType.KeyLink_CUPS:
					CanEdit_LockSys_BaseFld = false;
					CanEdit_LockSys_Object_Category = (flag && hasRight_KeyLink);
					CanEdit_LockSys_Feature = (flag && hasRight_KeyLink);
					CanEdit_Struct_Dimension = false;
					CanEdit_Struct_Desc = (flag && hasRight_KeyLink);
					break;
				default:
					MyEnvironment.ShowDebugMsgBox();
					CanEdit_LockSys_BaseFld = false;
					CanEdit_LockSys_Object_Category = false;
					CanEdit_LockSys_Feature = false;
					CanEdit_Struct_Dimension = false;
					CanEdit_Struct_Desc = false;
					break;
				}
			}
			// Base fields editable with features locked is flagged with the debug message box. No
			// flag is changed.
			if (CanEdit_LockSys_BaseFld && !CanEdit_LockSys_Feature)
			{
				MyEnvironment.ShowDebugMsgBox();
			}
			// The marker is set whenever base fields are locked. The text gives the first matching
			// reason: protection (CupS text for KeyLink_CUPS), then missing privilege, then
			// missing license by planning type. Example: an unprotected KeyLink record with
			// privilege but without the KeyLink right reads Yes - InfoCtrl_NoStuLicense.
			Msg_Protected_Marked = !CanEdit_LockSys_BaseFld;
			object str;
			if (Msg_Protected_Marked)
			{
				if (IsProtected)
				{
					if (PlanningType == StuPlanningType.KeyLink_CUPS)
					{
						str = MyCult.GetStr_Format("{0} - {1}", StrID.Yes, StrID.CupS);
                    }
					else
					{
						str = MyCult.GetStr_Format("{0} - {1}", StrID.Yes, StrID.Rec_Protected);
					}
				}
				else if (!flag)
				{
					str = MyCult.GetStr_Format("{0} - {1}", StrID.Yes, StrID.Privilege);
				}
				else
				{
					switch (PlanningType)
					{
					case StuPlanningType.KeyLink:
						str = MyCult.GetStr_Format("{0} - {1}", StrID.Yes, StrID.InfoCtrl_NoStuLicense);
						break;
					case StuPlanningType.KeyLink_CUPS:
						str = ((!hasRight_KeyLink) ? MyCult.GetStr_Format("{0} - {1}", StrID.Yes, StrID.InfoCtrl_NoStuLicense) : MyCult.GetStr_Format("{0} - {1}", StrID.Yes, StrID.CupS));
						break;
					// Conventional types cannot reach here: with privilege and no protection their
					// base fields are editable. Only planning types outside the first switch do.
					default:
						MyEnvironment.ShowDebugMsgBox();
						str = StrID.Yes;
						break;
					}
				}
			}
			else
			{
				str = StrID.No;
			}
			Msg_Protected = MyCult.GetStr_Obj(str);
		}

		public void OnChanged_BaseFld()
		{
			// Nothing is rebuilt while system, planning type and location form an invalid
			// combination.
			if (OnError_BaseFld)
			{
				return;
			}
			// With editable base fields, Stu is rebuilt from the current Type_Sys, PlanningType
			// and Location. KeyLink types start from the last KeyLink structure when one exists.
			if (CanEdit_LockSys_BaseFld)
			{
				if (PlanningType == StuPlanningType.KeyLink || PlanningType == StuPlanningType.KeyLink_CUPS)
				{
					if (m_Stu_YN_Last != null)
					{
						Stu = m_Stu_YN_Last.New_ByReplaceCommonElem(Type_Sys, PlanningType, Location);
					}
					else
					{
						Stu = MyStu.NewBase(Type_Sys, PlanningType, Location);
					}
				}
				else
				{
					Stu = MyStu.NewBase(Type_Sys, PlanningType, Location);
				}
			}

            // This step runs even when base fields are locked. A cached entry for the new type is
            // reused as is. Otherwise one is built from the current entry's DB string for the new
            // type, given defaults and cached.
            if (FeatureInfo.Sys != Type_Sys)
			{
				if (m_Dict_FeatureInfo.TryGetValue(Type_Sys, out MyFeatureInfo value))
				{
					FeatureInfo = value;
					return;
				}
				FeatureInfo = MyFeatureInfo.New_ByStr_DB(Type_Sys, FeatureInfo.ToString_DB());
				FeatureInfo.SetDefault(Mode_New, HasAnyKeyOrCyl);
				m_Dict_FeatureInfo.Add(Type_Sys, FeatureInfo);
			}
		}

		public MyStu Stu
		{
			get
			{
				return m_Stu;
			}
			// Keeps m_Stu_YN_Last and the requested length in step with the assigned structure. A
			// KeyLink or KeyLink_CUPS structure that is not a MyStu_YN makes the cast throw
			// InvalidCastException.
			set
			{
				m_Stu = value;
				switch (m_Stu.PlanningType)
				{
				case StuPlanningType.KeyLink:
				case StuPlanningType.KeyLink_CUPS:
					
					{
						MyStu_YN myStu_YN2 = (MyStu_YN)m_Stu;
						m_Stu_YN_Last = myStu_YN2;
						m_Len_Total_Requested = myStu_YN2.Len_Total;
						break;
					}
				case StuPlanningType.Conventional:
				case StuPlanningType.Conventional_E:
					m_Len_Total_Requested = 0L;
					break;
				default:
					MyEnvironment.ShowDebugMsgBox();
					m_Len_Total_Requested = 0L;
					break;
				}
			}
		}

		public SystemType Type_Sys
		{
			get;
			set;
		}

		public StuPlanningType PlanningType
		{
			get;
			set;
		}

		public MyLocation Location
		{
			get;
			set;
		}

		public LockSys_ObjCat ObjCat
		{
			get;
			set;
		}

		public string Brand
		{
			// Symelor-class types always use the class text, whatever was set. Other types store
			// the set value per type, and an unset type reads as empty and is then cached.
			get
			{
				if (!m_Dict_Brand.TryGetValue(Type_Sys, out string value))
				{
					value = ((MySysInfo.GetClass(Type_Sys) != SysClass.Symelor) ? string.Empty : MyStu.Text_Class(SysClass.Symelor, null));
					m_Dict_Brand.Add(Type_Sys, value);
				}
				return value;
			}
			set
			{
				string text = (MySysInfo.GetClass(Type_Sys) != SysClass.Symelor) ? value : MyStu.Text_Class(SysClass.Symelor, null);
				if (m_Dict_Brand.ContainsKey(Type_Sys))
				{
					m_Dict_Brand[Type_Sys] = text;
					return;
				}
				m_Dict_Brand.Add(Type_Sys, text);
			}
		}

		public MyFeatureInfo FeatureInfo
		{
			get;
			set;
		}

		public long Len_Total_Requested => m_Len_Total_Requested;

		public void Refresh_Len(long Requested)
		{
			// Needs a MyStu_YN structure and editable dimensions. Otherwise it shows the debug
			// message box and keeps the old length.
			if (!(Stu is MyStu_YN myStu_YN2) || !CanEdit_Struct_Dimension)
			{
				MyEnvironment.ShowDebugMsgBox();
				return;
			}
			m_Len_Total_Requested = Requested;
			myStu_YN2.Refresh_Len(Requested);
		}

		/// <summary>
		/// A missing record means new mode. PrepareForSave assigns m_LockSys, after which this
		/// turns false.
		/// </summary>
		public bool Mode_New => m_LockSys == null;

		public MyRecMain_LockSys LockSys_Chg
		{
			get;
			set;
		}

		public bool HasAnyKeyOrCyl
		{
			get;
		}

		public SystemType Sys_Init => m_Stu_Init.Type_Sys;

		public bool OnError_Base_Loc => !Location.IsCompatible(Type_Sys);

		public bool OnError_Base_Stu_Sys
		{
			// Locked base fields never count as errors. Only editable ones are checked against the
			// system and planning combination.
			get
			{
				if (CanEdit_LockSys_BaseFld)
				{
					return !MyStu.IsCombinationPossible(Type_Sys, PlanningType);
				}
				return false;
			}
		}

		public bool OnError_Base_Stu_License
		{
			get
			{
				if (CanEdit_LockSys_BaseFld)
				{

					if (PlanningType == StuPlanningType.KeyLink || PlanningType == StuPlanningType.KeyLink_CUPS)
					{
						return !MyLicLoader.Stat.HasRight_KeyLink;
                    }
				}
				return false;
			}
		}

		public bool OnError_Base_ObjCat
		{
			get
			{
				if (CanEdit_LockSys_Object_Category)
				{
					return ObjCat == LockSys_ObjCat.ObjCat_PleaseSelect;
				}
				return false;
			}
		}

		public bool OnError_BaseFld => OnError_Base_Loc || OnError_Base_Stu_Sys || OnError_Base_Stu_License;

		public bool OnError_Base => OnError_BaseFld || OnError_Base_ObjCat;

		public bool OnError_Struct
		{
			get
			{
				// Any base-field error also counts as a structure error. Otherwise only KeyLink
				// structures are analysed, against the requested length.
				if (OnError_BaseFld)
				{
					return true;
				}
				if (Stu.PlanningType == StuPlanningType.KeyLink || Stu.PlanningType == StuPlanningType.KeyLink_CUPS)
				{
					return ((MyStu_YN)Stu).DoAnalyse(Len_Total_Requested).HasAnyError;
				}
				return false;
			}
		}

		public bool OnError => OnError_Base || OnError_Struct;

		/// <summary>
		/// Reads m_LockSys, so it and every property built on it need an existing record.
		/// </summary>
		public bool Changed_Sys => Sys_Init != m_LockSys.p_SysType;

		public bool Changed_FeatureInfo => Changed_Sys || !FeatureInfo.IsEqual(m_FeatureInfo_Init);

		/// <summary>
		/// True only for existing records, when feature info, system or structure dimensions
		/// changed. A description-only edit does not count.
		/// </summary>
		public bool Changed_JobRequired
		{
			get
			{
				if (!Mode_New)
				{
					if (!Changed_FeatureInfo)
					{
						return Changed_Struct_Dimension;
					}
					return true;
				}
				return false;
			}
		}

		public bool Changed_Struct => !Stu.IsEqual(m_Stu_Init, StuSaveMode.Full);

		/// <summary>
		/// Omit_Desc leaves descriptions out of the comparison. So a description edit changes
		/// Changed_Struct but not this property.
		/// </summary>
		public bool Changed_Struct_Dimension => !Stu.IsEqual(m_Stu_Init, StuSaveMode.Omit_Desc);

		public bool Changed_Others
		{
			get
			{
				if (m_ObjCat_Init == ObjCat)
				{
					return m_Brand_Init != Brand;
				}
				return true;
			}
		}

		public bool Changed => Changed_Sys || Changed_Struct || Changed_FeatureInfo || Changed_Others;

		public bool Display_Msg
		{
			get
			{
				if (!Mode_New)
				{
					if (!Changed_Sys && !Changed_Struct_Dimension)
					{
						return Changed_FeatureInfo;
					}
					return true;
				}
				return false;
			}
		}

		public string BuildMsg_Title()
		{
			return MyCult.GetStr_Format("{0} - {1}", StrID.LockSys, Mode_New ? StrID.InfoAboutLock : StrID.ChangeDataAboutALock);
		}

		public void ShowHideErrMsg(MyDlg_LockSysNewOrChg Dlg)
		{
			// Base errors show the system/location text, and structure-only errors show the
			// structure text. Either way, accept is disabled.
			if (OnError_Base || OnError_Struct)
			{
				Dlg.p_AcceptBtn.Enabled = false;
				Dlg.ShowDescTextBox(MyCult.GetStr_Format("{0}: {1}", StrID.Please_Adjust, OnError_Base ? StrID.System_AND_Location_MustBeMatch : StrID.StuTypeResp_Denied_TryAnother_BL), CommonControls.TextBoxDisplayStyle.Error);
			}
			else
			{
				// With no error, accept is enabled if any group is editable or the structure is
				// unchanged.
				Dlg.p_AcceptBtn.Enabled = (CanEdit_Any || !Changed_Struct);
				Dlg.HideDescTextBox();
			}
		}

		public string BuildMsg_System_Technical()
		{
			return MyStu.Text_System_Technical(Type_Sys, null);
		}

		public string BuildMsg_System_Brand()
		{
			return Brand;
		}

		public string BuildMsg_Criteria()
		{
			// Returns the criteria mode only for a conventional planning type whose structure is a
			// MyStu_YN. A conventional one of another structure type shows the debug message box,
			// and every other case returns empty.
			if (!OnError_BaseFld)
			{
				switch (PlanningType)
				{
				case StuPlanningType.Conventional:
				case StuPlanningType.Conventional_E:
					
					{
						if (Stu is MyStu_YN myStu_YN2)
						{
							return myStu_YN2.Criteria.m_Mode.ToString();
						}
						MyEnvironment.ShowDebugMsgBox();
						break;
					}
				}
			}
			return string.Empty;
		}

		public void PrepareForSave()
		{
			if (Mode_New)
			{
				m_LockSys = (MyRecMain_LockSys)DbM_Cluster.M.NewRec(MyTblMain.p_LockSys);
			}
			m_LockSys.p_Stu = Stu;
			m_LockSys.p_ObjCat = ObjCat;
			m_LockSys.p_Brand = Brand;
			// Feature info is rebuilt from its DB string for Stu's system type rather than the
			// cached object being assigned.
			m_LockSys.p_FeatureInfo = MyFeatureInfo.New_ByStr_DB(Stu.Type_Sys, FeatureInfo.ToString_DB());
		}

		/// <summary>
		/// A null record selects new mode with defaults: the default mechanical Symelor system,
		/// Conventional planning, the current location, the please-select category, an empty brand
		/// and no keys or cylinders. The initial and editable feature info come from separate
		/// New_ByStr_DB calls on the same source.
		/// </summary>
		public MyDlgData_LockSysNewOrChg(MyRecMain_LockSys LockSys)
		{
			m_LockSys = LockSys;
			m_Dict_Brand = new MyDictionary<SystemType, string>();
			m_Dict_FeatureInfo = new MyDictionary<SystemType, MyFeatureInfo>();
			if (Mode_New)
			{
				m_Stu_Init = MyStu.NewBase(MySysInfo.GetDefSysType_Mech(SysClass.Symelor), StuPlanningType.Conventional, MyLocation.Current);
				m_ObjCat_Init = LockSys_ObjCat.ObjCat_PleaseSelect;
				m_Brand_Init = string.Empty;
				HasAnyKeyOrCyl = false;
				m_FeatureInfo_Init = MyFeatureInfo.New_ByStr_DB(m_Stu_Init.Type_Sys, string.Empty);
				m_FeatureInfo_Init.SetDefault(Mode_New, HasAnyKeyOrCyl);
				FeatureInfo = MyFeatureInfo.New_ByStr_DB(m_Stu_Init.Type_Sys, string.Empty);
				FeatureInfo.SetDefault(Mode_New, HasAnyKeyOrCyl);
			}
			else
			{
				m_Stu_Init = m_LockSys.p_Stu.Cpy();
				m_ObjCat_Init = m_LockSys.p_ObjCat;
				m_Brand_Init = m_LockSys.p_Brand;
				HasAnyKeyOrCyl = DbM_Cluster.M.HasAny_KeyOrCyl_ByLockSys(m_LockSys);
				m_FeatureInfo_Init = MyFeatureInfo.New_ByStr_DB(m_Stu_Init.Type_Sys, m_LockSys.p_Container.p_Feature);
				m_FeatureInfo_Init.SetDefault(Mode_New, HasAnyKeyOrCyl);
				FeatureInfo = MyFeatureInfo.New_ByStr_DB(m_Stu_Init.Type_Sys, m_LockSys.p_Container.p_Feature);
				FeatureInfo.SetDefault(Mode_New, HasAnyKeyOrCyl);
			}
			Type_Sys = m_Stu_Init.Type_Sys;
			PlanningType = m_Stu_Init.PlanningType;
			Location = m_Stu_Init.Location;
			ObjCat = m_ObjCat_Init;
			Brand = m_Brand_Init;
			// Seeds the cache so that returning to the initial system type restores this feature
			// info.
			m_Dict_FeatureInfo.Add(Type_Sys, FeatureInfo);
			m_Stu_YN_Last = null;
			// Stu gets a copy, so edits leave m_Stu_Init intact for the Changed_* comparisons.
			Stu = m_Stu_Init.Cpy();
			Init();
		}

		public void Dispose()
		{
		}
	}
}
