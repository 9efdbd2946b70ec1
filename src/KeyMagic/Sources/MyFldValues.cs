/*
 * Classifies the Status, suiting, order and shipment values used by keys, cylinders and orders,
 * and supplies the defaults that new, handed-out, returned and split records receive. It also
 * turns enum values and a few other objects into display text, and builds the pick lists offered
 * in value fields. Status classification relies on numeric ranges and enum ordering, so the
 * numeric layout of the Status enum is part of how this code works. GetDispText tries a static
 * type-to-value text table first, then a chain of per-type branches, and finally falls back to
 * ToString. For some statuses it lets the system template override the text per culture. GetList
 * builds each list on first request and keeps it in a static cache for all later calls.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Static only; its shared state is two static collections, the display-text table and the
    /// pick-list cache, both created when the type is first initialised.
    /// </summary>
    public static class MyFldValues
    {
        /// <summary>
        /// Key defaults used when a record is created, handed out, given back or produced by a
        /// split; new and split keys both start as Key_Projected.
        /// </summary>
        public const Status Default_KeyStat_New = Status.Key_Projected;
        public const Status Default_KeyStat_GiveOut = Status.Key_Issued;
        public const Status Default_KeyStat_GiveBack = Status.Key_Depot01;
        public const Status Default_KeyStat_NewSplit = Status.Key_Projected;

        /// <summary>
        /// Cylinder counterparts of the key defaults: handing out mounts the cylinder, giving back
        /// puts it in the first depot and a new one starts as projected.
        /// </summary>
        public const Status Default_CylStat_GiveOut = Status.Cyl_Mounted;
        public const Status Default_CylStat_GiveBack = Status.Cyl_Depot01;
        public const Status Default_CylStat_New = Status.Cyl_Projected;

        /// <summary>
        /// New orders start projected, with Undefined order and shipment types, which IsOrderType
        /// and IsShipmentType still accept because only PleaseSelect is rejected there.
        /// </summary>
        public const Status Default_OrdStat_New = Status.Ord_Projected;
        public const OrderType Default_OrdType_New = OrderType.Undefined;
        public const ProtectType Default_ProtectType_New = ProtectType.NotProtected;
        public const ShipmentType Default_OrdShipmentType_New = ShipmentType.Undefined;

        public const CylType Default_CylType = CylType.Mech_A;
        public const KeyType Default_KeyType = KeyType.Mech;

        public const SuitingType Default_KeySuiting = SuitingType.KeyNormal;
        public const SuitingType Default_CylSuiting = SuitingType.CylNormal;

        /// <summary>
        /// Inclusive bounds of the key and cylinder blocks in Status. IsKeyStatus and IsCylStatus
        /// compare the cast integer against them, so a key status must have a value from 100 to 129
        /// to be recognised; for example 105 counts as a key status, while 130 is neither key nor
        /// cylinder.
        /// </summary>
        private const int KeyStatus_First = 100;
        private const int KeyStatus_Last = 129;
        private const int CylStatus_First = 300;
        private const int CylStatus_Last = 329;

        #region IsStatus...

        public static bool IsKeyStatus(Status Stat)
        {
            return (int)Stat >= KeyStatus_First && (int)Stat <= KeyStatus_Last;
        }
        public static bool IsCylStatus(Status Stat)
        {
            return (int)Stat >= CylStatus_First && (int)Stat <= CylStatus_Last;
        }
        /// <summary>
        /// Unlike the key and cylinder checks, the order range is bounded by enum members, so every
        /// order status needs a value between Ord_Projected and Ord_UserDef_Status3, and any other
        /// status given a value in that span would also pass.
        /// </summary>
        public static bool IsOrdStatus(Status Stat)
        {
            return Stat >= Status.Ord_Projected && Stat <= Status.Ord_UserDef_Status3;
        }

        /// <summary>
        /// Assumes Depot01 to Depot16 have consecutive values; any status declared with a value
        /// between them would also count as a depot.
        /// </summary>
        public static bool IsKeyStatus_Depot(Status Stat)
        {
            return (Stat >= Status.Key_Depot01) && (Stat <= Status.Key_Depot16);
        }
        public static bool IsCylStatus_Depot(Status Stat)
        {
            return (Stat >= Status.Cyl_Depot01) && (Stat <= Status.Cyl_Depot16);
        }
        /// <summary>
        /// True for depot statuses of either keys or cylinders; GetDefaultStatusText uses it to
        /// build numbered depot text.
        /// </summary>
        public static bool IsStatus_Depot(Status Stat)
        {
            return IsKeyStatus_Depot(Stat) || IsCylStatus_Depot(Stat);
        }

        /// <summary>
        /// Same range technique as the depot checks, over the three user-defined statuses of each
        /// record kind.
        /// </summary>
        public static bool IsKeyStatus_UserDef(Status Stat)
        {
            return (Stat >= Status.Key_UserDef_Status1) && (Stat <= Status.Key_UserDef_Status3);
        }
        public static bool IsCylStatus_UserDef(Status Stat)
        {
            return (Stat >= Status.Cyl_UserDef_Status1) && (Stat <= Status.Cyl_UserDef_Status3);
        }
        public static bool IsOrdStatus_UserDef(Status Stat)
        {
            return (Stat >= Status.Ord_UserDef_Status1) && (Stat <= Status.Ord_UserDef_Status3);
        }
        public static bool IsStatus_UserDef(Status Stat)
        {
            return IsKeyStatus_UserDef(Stat) || IsCylStatus_UserDef(Stat) || IsOrdStatus_UserDef(Stat);
        }
        /// <summary>
        /// Only these statuses are looked up in the template's per-culture text table by
        /// GetDispText; every other status always shows its default text.
        /// </summary>
        public static bool IsStatus_TextChangeable(Status Stat)
        {
            return IsStatus_UserDef(Stat) || IsStatus_Depot(Stat);
        }

        /// <summary>
        /// Exactly the two values offered by the KeyStat_GiveOut list, and the cylinder check below
        /// matches the CylStat_GiveOut list in the same way.
        /// </summary>
        public static bool IsKeyStatus_IssuedOrReserved(Status Stat)
        {
            return (Stat == Status.Key_Issued) || (Stat == Status.Key_Reserved);
        }
        public static bool IsCylStatus_MountedOrReserved(Status Stat)
        {
            return (Stat == Status.Cyl_Mounted) || (Stat == Status.Cyl_Reserved);
        }
        /// <summary>
        /// Only ordered and projected count as planned; Key_Produced, although also in the split
        /// and change lists, does not.
        /// </summary>
        public static bool IsKeyStatus_Planed(Status Stat)
        {
            return (Stat == Status.Key_Ordered) || (Stat == Status.Key_Projected);
        }
        public static bool IsCylStatus_Planed(Status Stat)
        {
            return (Stat == Status.Cyl_Ordered) || (Stat == Status.Cyl_Projected);
        }

        #endregion

        /// <summary>
        /// Maps a status to the main table it belongs to by testing the key range, then the
        /// cylinder range, then the order range. Example: a status with value 305 fails the key
        /// test and returns p_Cyl. Any status outside all three ranges, such as one used only for
        /// selection, yields p_Undefined.
        /// </summary>
        public static MyTblMain Status2Tbl(Status Stat)
        {
            if (IsKeyStatus(Stat))
            {
                return MyTblMain.p_Key;
            }
            else if (IsCylStatus(Stat))
            {
                return MyTblMain.p_Cyl;
            }
            else if (IsOrdStatus(Stat))
            {
                return MyTblMain.p_Order;
            }
            else
            {
                return MyTblMain.p_Undefined;
            }
        }

        #region Suiting types

        /// <summary>
        /// PleaseSelect and Empty appear in neither switch below, so they are not suiting types;
        /// every other listed member belongs to keys, cylinders or both.
        /// </summary>
        public static bool IsSuitingType(SuitingType Type)
        {
            return IsKeySuitingType(Type) || IsCylSuitingType(Type);
        }

        /// <summary>
        /// E, M_With_E and Z_With_E are accepted here and in IsCylSuitingType, while KeySpec is
        /// key-only; the set matches the KeySuiting_Type pick list exactly.
        /// </summary>
        public static bool IsKeySuitingType(SuitingType Type)
        {
            switch (Type)
            {
                case SuitingType.KeyNormal:
                case SuitingType.KeySpec:
                case SuitingType.E:
                case SuitingType.M_With_E:
                case SuitingType.Z_With_E:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// CylM and CylZ are cylinder-only; the six accepted values are exactly those in the
        /// CylSuiting_Type pick list.
        /// </summary>
        public static bool IsCylSuitingType(SuitingType Type)
        {
            switch (Type)
            {
                case SuitingType.CylNormal:
                case SuitingType.E:
                case SuitingType.CylM:
                case SuitingType.M_With_E:
                case SuitingType.CylZ:
                case SuitingType.Z_With_E:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The three E variants, each of which is valid for both keys and cylinders.
        /// </summary>
        public static bool IsSuitingTypeE(SuitingType Type)
        {
            switch (Type)
            {
                case SuitingType.E:
                case SuitingType.M_With_E:
                case SuitingType.Z_With_E:
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        #region Lock types

        /// <summary>
        /// Both lock-type checks delegate to MyKeyOrCylTypeInfo, so the rules for which key and
        /// cylinder types are valid are kept in that class.
        /// </summary>
        public static bool IsKeyType(KeyType keyType) => MyKeyOrCylTypeInfo.IsKeyType(keyType);

        public static bool IsCylType(CylType cylType) => MyKeyOrCylTypeInfo.IsCylType(cylType);

        #endregion

        #region Order types

        /// <summary>
        /// Any value other than PleaseSelect counts, including Undefined and Empty.
        /// </summary>
        public static bool IsOrderType(OrderType Type)
        {
            return Type != OrderType.PleaseSelect;
        }

        #endregion

        #region Shipment types

        /// <summary>
        /// Same rule as for order types: only PleaseSelect is rejected.
        /// </summary>
        public static bool IsShipmentType(ShipmentType Type)
        {
            return Type != ShipmentType.PleaseSelect;
        }

        #endregion

        /// <summary>
        /// Display-text table: the outer key is the runtime type of the value, and the inner
        /// dictionary maps each enum value to a StrID or to string.Empty. GetDispText consults this
        /// table before its per-type branches, and none of those branches handle these five enums.
        /// A member of these enums without an entry here is therefore shown through ToString.
        /// </summary>
        private static MyDictionary<Type, MyDictionary<object, object>> m_Dict_DispText = new MyDictionary<Type, MyDictionary<object, object>>()
        {
            { typeof(EposStatus), new MyDictionary<object, object>()
                {
                    { EposStatus.Unknown, string.Empty },
                    { EposStatus.Active, StrID.EposStatusActive },
                    { EposStatus.NotActive, StrID.EposStatusNotActive },
                    { EposStatus.Deleted, StrID.EposStatusDeleted },
                } },
            { typeof(EposMediaType), new MyDictionary<object, object>()
                {
                    { EposMediaType.Undefined, string.Empty },
                    { EposMediaType.MasterA_LegicAdvant, StrID.EposMediaType_MA_LegicAdvant},
                    { EposMediaType.MasterA_LegicPrime, StrID.EposMediaType_MA_LegicPrime},
                    { EposMediaType.MasterA_MifareDesfire , StrID.EposMediaType_MA_Mifare },
                    { EposMediaType.MasterB_LegicAdvant, StrID.EposMediaType_MB_LegicAdvant },
                    { EposMediaType.MasterB_LegicPrime, StrID.EposMediaType_MB_LegicPrime},
                    { EposMediaType.MasterB_MifareDesfire , StrID.EposMediaType_MB_Mifare },
                    { EposMediaType.MasterT_LegicAdvant, StrID.EposMediaType_MT_LegicAdvant },
                    { EposMediaType.MasterT_MifareDesfire , StrID.EposMediaType_MT_Mifare },
                    { EposMediaType.SCC1_LegicAdvant , StrID.EposMediaType_C1_LegicAdvant },
                    { EposMediaType.SCC1_LegicPrime , StrID.EposMediaType_C1_LegicPrime },
                    { EposMediaType.SCC2_LegicAdvant , StrID.EposMediaType_C2_LegicAdvant },
                    { EposMediaType.SCC2_LegicPrime , StrID.EposMediaType_C2_LegicPrime },
                    { EposMediaType.SCC_MifareDesfire , StrID.EposMediaType_C_Mifare },
                    { EposMediaType.SAM54_LegicPrime, StrID.EposMediaType_SAM54_LegicPrime },
                    { EposMediaType.SAM59_LegicPrime, StrID.EposMediaType_SAM59_LegicPrime },
                    { EposMediaType.SAM64_LegicPrime, StrID.EposMediaType_SAM64_LegicPrime },
                    { EposMediaType.User_AllTechnologies, StrID.EposMediaType_User },
                } },
            { typeof(SuitingType), new MyDictionary<object, object>()
                {
                    { SuitingType.PleaseSelect, StrID.PleaseSelect },
                    { SuitingType.KeyNormal, StrID.SuitingType_KeyNormal },
                    { SuitingType.KeySpec, StrID.SuitingType_KeySpec },
                    { SuitingType.E, StrID.SuitingType_E },
                    { SuitingType.M_With_E, StrID.SuitingType_M_With_E },
                    { SuitingType.Z_With_E, StrID.SuitingType_Z_With_E },

                    { SuitingType.CylNormal, StrID.SuitingType_CylNormal },
                    { SuitingType.CylM, StrID.SuitingType_CylM },
                    { SuitingType.CylZ, StrID.SuitingType_CylZ },

                    { SuitingType.Empty, string.Empty },
                } },
            { typeof(KeyType), new MyDictionary<object, object>()
                {
                    { KeyType.PleaseSelect, StrID.PleaseSelect },
                    { KeyType.Mech, StrID.KeyType_Mech },
                    { KeyType.MechElec_Suiting_No, StrID.KeyType_MechElec_Suiting_No },
                    { KeyType.MechElec_Suiting_Yes, StrID.KeyType_MechElec_Suiting_Yes },
                    { KeyType.Elec, StrID.KeyType_Elec },
                } },
            { typeof(CylType), new MyDictionary<object, object>()
                {
                    { CylType.PleaseSelect, StrID.PleaseSelect },
                    { CylType.Mech_A, StrID.CylType_Mech_A },
                    { CylType.Mech_A_EQUAL_B, StrID.CylType_Mech_A_EQUAL_B },
                    { CylType.Mech_A_NOT_EQUAL_B, StrID.CylType_Mech_A_NOT_EQUAL_B },
                    { CylType.Elec_A, StrID.CylType_Elec_A },
                    { CylType.Elec_A_EQUAL_B, StrID.CylType_Elec_A_EQUAL_B },
                    { CylType.Elec_A_NOT_EQUAL_B, StrID.CylType_Elec_A_NOT_EQUAL_B },
                    { CylType.MechElec_A, StrID.CylType_MechElec_A },
                    { CylType.MechElec_A_EQUAL_B, StrID.CylType_MechElec_A_EQUAL_B },
                    { CylType.MechElec_A_NOT_EQUAL_B, StrID.CylType_MechElec_A_NOT_EQUAL_B },
                } },
        };

        /// <summary>
        /// Resolves display text in three stages: the static table, then the per-type branch for
        /// the value's runtime type, then ToString. Branches that set objRet are translated at the
        /// end through MyCult.GetStr_Obj, while some branches return their text directly. The
        /// optional parameters are searched only for a MyCult to use as the culture.
        /// </summary>
        public static string GetDispText(object o, params object[] p)
        {
            object objRet = null;
            // Checked before GetType, which cannot be called on null.
            if (o == null) return "?";
            Type oType = o.GetType();

            // May stay null; only the Status branch replaces a missing culture with
            // MyCultureInfos.Current, and every other branch passes objCult on unchanged, null
            // included.
            var objCult = p.FindParam<MyCult>();
            // The inner lookup runs only when the type is in the table, because the || operator
            // short-circuits. A value of a listed type that has no entry goes on to the branches,
            // matches none of them and ends in ToString, so (KeyType)99 is shown as "99".
            if (!m_Dict_DispText.TryGetValue(oType, out var dict) || !dict.TryGetValue(o, out objRet))
            {
                // A failed inner TryGetValue leaves objRet at its default value anyway; the
                // explicit reset means every branch below starts from null.
                objRet = null;
                if (oType == typeof(Status))
                {
                    Status Stat = (Status)o;
                    if (objCult == null)
                        objCult = MyCultureInfos.Current;
                    // The template text is used only when the status is text-changeable, the
                    // template has an entry for the status and that entry has text for the
                    // culture; both keys are checked before indexing. A template text is returned
                    // as is, without the GetStr_Obj step at the end.
                    if (IsStatus_TextChangeable(Stat) &&
                        DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_TextStat.ContainsKey(Stat) &&
                        DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_TextStat[Stat].ContainsKey(objCult))
                    {
                        string strTextStat = DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_TextStat[Stat][objCult];
                        // A blank or whitespace-only template text does not hide the default; it
                        // falls through to the built-in status text.
                        if (!string.IsNullOrWhiteSpace(strTextStat))
                        {
                            return strTextStat;
                        }
                    }
                    // Reached for any status whose template text is missing, blank or not allowed;
                    // it uses the same culture that was resolved above.
                    return GetDefaultStatusText(Stat, objCult);
                }
                else if (oType == typeof(PlaceHolder))
                {
                    // Placeholder text is returned directly and skips the final translation step,
                    // as do the SysClass branch, the Empty order and shipment types and the Font
                    // branch.
                    return MyPlaceHolderInfo.GetText((PlaceHolder)o, objCult, false);
                }
                else if (oType == typeof(SystemCode))
                {
                    // E and F are shown as their literal letters, which still pass through
                    // GetStr_Obj like the StrID values; any other code falls to ToString.
                    switch ((SystemCode)o)
                    {
                        case SystemCode.Unknown:
                            objRet = StrID.NotDefined;
                            break;
                        case SystemCode.E:
                            objRet = "E";
                            break;
                        case SystemCode.F:
                            objRet = "F";
                            break;
                    }
                }
                else if (oType == typeof(PlaceHolderClass))
                {
                    objRet = MyPlaceHolderInfo.GetClassText((PlaceHolderClass)o);
                }
                else if (oType == typeof(SystemType))
                {
                    // Unlike SysClass below, the result of Text_System is stored in objRet, so it
                    // goes through GetStr_Obj once more at the end.
                    objRet = MyStu.Text_System((SystemType)o, objCult);
                }
                else if (oType == typeof(SysClass))
                {
                    return MyStu.Text_Class((SysClass)o, objCult);
                }
                else if (oType == typeof(StuPlanningType))
                {
                    // KeyLink and KeyLink_CUPS share one text, so the two cannot be told apart in
                    // the display.
                    switch ((StuPlanningType)o)
                    {
                        case StuPlanningType.Conventional:
                            objRet = StrID.Stu_Conventional;
                            break;
                        case StuPlanningType.Conventional_E:
                            objRet = StrID.Stu_Conventional_E;
                            break;
                        case StuPlanningType.KeyLink:
                        case StuPlanningType.KeyLink_CUPS:
                            objRet = StrID.Stu_KeyLink;
                            break;
                    }
                }
                else if (oType == typeof(OrderType))
                {
                    // Empty yields an empty string immediately; PleaseSelect has no case here, so
                    // it leaves objRet null and is shown by its enum name through ToString.
                    switch ((OrderType)o)
                    {
                        case OrderType.Undefined:
                            objRet = StrID.NotDefined;
                            break;
                        case OrderType.Empty:
                            return string.Empty;
                        case OrderType.New:
                            objRet = StrID.OrderType_New;
                            break;
                        case OrderType.Reorder:
                            objRet = StrID.OrderType_ReOrder;
                            break;
                    }
                }
                else if (oType == typeof(ShipmentType))
                {
                    // Same pattern as order types: Empty returns an empty string and any unlisted
                    // value ends in ToString.
                    switch ((ShipmentType)o)
                    {
                        case ShipmentType.Undefined:
                            objRet = StrID.NotDefined;
                            break;
                        case ShipmentType.Empty:
                            return string.Empty;
                        case ShipmentType.Collect:
                            objRet = StrID.ShipmentType_Collect;
                            break;
                        case ShipmentType.Economy:
                            objRet = StrID.ShipmentType_Economy;
                            break;
                        case ShipmentType.Priority:
                            objRet = StrID.ShipmentType_Priority;
                            break;
                        case ShipmentType.Express:
                            objRet = StrID.ShipmentType_Express;
                            break;
                    }
                }
                else if (oType == typeof(ProtectType))
                {
                    // The protection flag is shown as a plain Yes or No.
                    switch ((ProtectType)o)
                    {
                        case ProtectType.NotProtected:
                            objRet = StrID.No;
                            break;
                        case ProtectType.Protected:
                            objRet = StrID.Yes;
                            break;
                    }
                }
                else if (oType == typeof(SortMode))
                {
                    switch ((SortMode)o)
                    {
                        case SortMode.SortByFld:
                            objRet = StrID.SortMode_ByFld;
                            break;
                        case SortMode.SortByInputOrder:
                            // Combines two texts into one label of the form "user defined - input
                            // order"; the composed string is then passed to GetStr_Obj like the
                            // other results.
                            objRet = MyCult.GetStr_Format("{0} - {1}", StrID.UserDefined, StrID.SortMode_InputOrder);
                            break;
                    }
                }
                else if (oType == typeof(SortFunction))
                {
                    // Undefined and TextOrdinal have no case here and would be shown by enum name;
                    // the SortType pick list passes exactly these two values to GetEnumValues.
                    switch ((SortFunction)o)
                    {
                        case SortFunction.Text:
                            objRet = StrID.Text;
                            break;
                        case SortFunction.Number:
                            objRet = StrID.SortType_Number;
                            break;
                        case SortFunction.DecimalNumber:
                            objRet = StrID.SortType_DecimalNumber;
                            break;
                        case SortFunction.Date:
                            objRet = StrID.Date;
                            break;
                    }
                }
                else if (oType == typeof(SortDirection))
                {
                    switch ((SortDirection)o)
                    {
                        case SortDirection.Ascending:
                            objRet = StrID.SortDirection_Ascending;
                            break;
                        case SortDirection.Descending:
                            objRet = StrID.SortDirection_Descending;
                            break;
                    }
                }
                else if (oType == typeof(bool))
                {
                    // Booleans are shown as the localised Yes or No texts.
                    objRet = (bool)o ? StrID.Yes : StrID.No;
                }
                else if (oType == typeof(Font))
                {
                    // Returned directly as the font name and its rounded point size; Arial at 9.75
                    // pt becomes "Arial - 10pt".
                    Font objFont = o as Font;
                    return objFont.Name + " - " + objFont.SizeInPoints.RoundToInt().ToString() + "pt";
                }
                else if (oType == typeof(LicContractStatus))
                {
                    switch ((LicContractStatus)o)
                    {
                        case LicContractStatus.Updates:
                            objRet = StrID.Update_p;
                            break;
                        case LicContractStatus.Contract_Service:
                            objRet = StrID.LicStat_Contract_Service;
                            break;
                        case LicContractStatus.Blocked:
                            objRet = StrID.LicStat_Blocked;
                            break;
                    }
                }
                else if (oType == typeof(FnctKey))
                {
                    // F1 to F9 are shown literally, and only None uses a localised text.
                    switch ((FnctKey)o)
                    {
                        case FnctKey.None:
                            objRet = StrID.FnctKey_None;
                            break;
                        case FnctKey.F1:
                            objRet = "F1";
                            break;
                        case FnctKey.F2:
                            objRet = "F2";
                            break;
                        case FnctKey.F3:
                            objRet = "F3";
                            break;
                        case FnctKey.F4:
                            objRet = "F4";
                            break;
                        case FnctKey.F5:
                            objRet = "F5";
                            break;
                        case FnctKey.F6:
                            objRet = "F6";
                            break;
                        case FnctKey.F7:
                            objRet = "F7";
                            break;
                        case FnctKey.F8:
                            objRet = "F8";
                            break;
                        case FnctKey.F9:
                            objRet = "F9";
                            break;
                    }
                }
                else if (oType == typeof(KwdDelimiter))
                {
                    switch ((KwdDelimiter)o)
                    {
                        case KwdDelimiter.Comma:
                            objRet = StrID.KwdDel_Comma;
                            break;
                        case KwdDelimiter.Tab:
                            objRet = StrID.KwdDel_Tab;
                            break;
                        case KwdDelimiter.Semicolon:
                            objRet = StrID.KwdDel_Semicolon;
                            break;
                        case KwdDelimiter.Pipe:
                            objRet = StrID.KwdDel_Pipe;
                            break;
                    }
                }
                else if (oType == typeof(StuPatternType))
                {
                    // Shows the character range each pattern allows; Alpha_Numeric and
                    // Alpha_Numeric_Pos share the same label "0..Y".
                    switch ((StuPatternType)o)
                    {
                        case StuPatternType.Numeric:
                            objRet = "0..9";
                            break;
                        case StuPatternType.Alpha_Numeric:
                        case StuPatternType.Alpha_Numeric_Pos:
                            objRet = "0..Y";
                            break;
                        case StuPatternType.Alpha:
                            objRet = "A..Y";
                            break;
                        case StuPatternType.Alpha_CupS:
                            objRet = "A..W";
                            break;
                    }
                }
                else if (oType == typeof(LockSys_ObjCat))
                {
                    // Each object category has its own StrID; the LockSys_ObjCat pick list
                    // enumerates the values that are shown through this branch.
                    switch ((LockSys_ObjCat)o)
                    {
                        case LockSys_ObjCat.ObjCat_PleaseSelect:
                            objRet = StrID.PleaseSelect;
                            break;
                        case LockSys_ObjCat.ObjCat_NotDefined:
                            objRet = StrID.ObjCat_NotDefined;
                            break;
                        case LockSys_ObjCat.ObjCat_Airports:
                            objRet = StrID.ObjCat_Airports;
                            break;
                        case LockSys_ObjCat.ObjCat_Banks:
                            objRet = StrID.ObjCat_Banks;
                            break;
                        case LockSys_ObjCat.ObjCat_Business:
                            objRet = StrID.ObjCat_Business;
                            break;
                        case LockSys_ObjCat.ObjCat_Energy:
                            objRet = StrID.ObjCat_Energy;
                            break;
                        case LockSys_ObjCat.ObjCat_Healthcare:
                            objRet = StrID.ObjCat_Healthcare;
                            break;
                        case LockSys_ObjCat.ObjCat_Hotels:
                            objRet = StrID.ObjCat_Hotels;
                            break;
                        case LockSys_ObjCat.ObjCat_Malls:
                            objRet = StrID.ObjCat_Malls;
                            break;
                        case LockSys_ObjCat.ObjCat_Military:
                            objRet = StrID.ObjCat_Military;
                            break;
                        case LockSys_ObjCat.ObjCat_PublicBuildings:
                            objRet = StrID.ObjCat_PublicBuildings;
                            break;
                        case LockSys_ObjCat.ObjCat_PrivateBuildings:
                            objRet = StrID.ObjCat_PrivateBuildings;
                            break;
                        case LockSys_ObjCat.ObjCat_Schooling:
                            objRet = StrID.ObjCat_Schooling;
                            break;
                        case LockSys_ObjCat.ObjCat_Transportation:
                            objRet = StrID.ObjCat_Transportation;
                            break;
                        case LockSys_ObjCat.ObjCat_Telecom:
                            objRet = StrID.ObjCat_Telecom;
                            break;
                        case LockSys_ObjCat.ObjCat_OtherBuildings:
                            objRet = StrID.ObjCat_OtherBuildings;
                            break;
                    }
                }
            }

            // Any StrID or string chosen above is resolved in the requested culture; when no
            // branch produced text, the value's own ToString is used, which for an enum is its
            // member name.
            if (objRet != null) return MyCult.GetStr_Obj(objRet, objCult);
            else return o.ToString();
        }

        /// <summary>
        /// Key, cylinder and order statuses with the same meaning share one text. Depot and
        /// user-defined statuses get a generic word followed by the number taken from the enum
        /// member's name. The chosen object is always passed through GetStr_Obj for the culture in
        /// Cult.
        /// </summary>
        public static string GetDefaultStatusText(Status Stat, MyCult Cult)
        {
            object objRet = null;
            switch (Stat)
            {
                case Status.Select:
                    // Selection text uses the dots variant with NoDbgInfo; the resulting string
                    // still goes through GetStr_Obj at the end.
                    objRet = MyCult.GetStr_Dots(StrID.PleaseSelect, Cult, GetStrFlag.NoDbgInfo);
                    break;
                // Projected
                case Status.Key_Projected:
                case Status.Cyl_Projected:
                case Status.Ord_Projected:
                    objRet = StrID.Status_Projected;
                    break;
                // Import
                case Status.Key_Import:
                case Status.Cyl_Import:
                    objRet = StrID.Status_Import;
                    break;
                // Export
                case Status.Key_Export:
                case Status.Cyl_Export:
                    objRet = StrID.Status_Export;
                    break;
                // Ordered
                case Status.Key_Ordered:
                case Status.Cyl_Ordered:
                case Status.Ord_Ordered:
                    objRet = StrID.Status_Ordered;
                    break;
                // Issued
                case Status.Key_Issued:
                    objRet = StrID.Status_Issued;
                    break;
                // Mounted
                case Status.Cyl_Mounted:
                    objRet = StrID.Status_Mounted;
                    break;
                // Reserved
                case Status.Key_Reserved:
                case Status.Cyl_Reserved:
                    objRet = StrID.Status_Reserved;
                    break;
                // Defect
                case Status.Key_Defect:
                case Status.Cyl_Defect:
                    objRet = StrID.Status_Defect;
                    break;
                // Loss
                case Status.Key_Loss:
                case Status.Cyl_Loss:
                    objRet = StrID.Status_Loss;
                    break;
                // Destroied
                case Status.Key_Destroied:
                case Status.Cyl_Destroied:
                    objRet = StrID.Status_Destroied;
                    break;
                // Produced
                case Status.Key_Produced:
                case Status.Cyl_Produced:
                    objRet = StrID.Status_Produced;
                    break;
                // Protocol
                case Status.Key_Protocol:
                case Status.Cyl_Protocol:
                    objRet = StrID.Status_Protocol;
                    break;
                // Delivered
                case Status.Ord_Delivered:
                    objRet = StrID.Status_Delivered;
                    break;
                // At Customer
                case Status.Ord_AtCustomer:
                    objRet = StrID.Status_AtCustomer;
                    break;
                // Charged
                case Status.Ord_Charged:
                    objRet = StrID.Status_Charged;
                    break;
                // Finished
                case Status.Ord_Finished:
                    objRet = StrID.Status_Finished;
                    break;
                // Complained
                case Status.Ord_Complained:
                    objRet = StrID.Status_Complained;
                    break;
                default:
                    // The depot number comes from the last two characters of the member name.
                    // Example: Key_Depot07 gives "07", which parses to 7 and is written back as "
                    // 07" with D2. This depends on every depot member name ending in two digits;
                    // otherwise the number is silently left off.
                    if (IsStatus_Depot(Stat))
                    {
                        string strStat = Stat.ToString();
                        string strRet = MyCult.GetStr(StrID.Status_Depot, Cult, GetStrFlag.NoDbgInfo);
                        // Guards Substring against a name shorter than two characters, which would
                        // make it throw.
                        if (strStat.Length >= 2)
                        {
                            if (int.TryParse(strStat.Substring(strStat.Length - 2), out int n))
                            {
                                strRet += " " + n.ToString("D2");
                            }
                        }
                        objRet = strRet;
                    }
                    else if (IsStatus_UserDef(Stat))
                    {
                        string strStat = Stat.ToString();
                        string strRet = MyCult.GetStr(StrID.Status, Cult, GetStrFlag.NoDbgInfo);
                        if (strStat.Length >= 1)
                        {
                            if (int.TryParse(strStat.Substring(strStat.Length - 1), out int n))
                            {
                                strRet += " " + n.ToString();
                            }
                        }
                        objRet = strRet;
                    }
                    // Any status not matched above leaves objRet null, and what is shown then
                    // depends on how GetStr_Obj handles null.
                    break;
            }
            return MyCult.GetStr_Obj(objRet, Cult);
        }

        /// <summary>
        /// Cache of pick lists, filled lazily by GetList; an entry is added only after its list has
        /// been fully built.
        /// </summary>
        private static Dictionary<FldValueListType, MyList<object>> p_ListDict = new Dictionary<FldValueListType, MyList<object>>();

        /// <summary>
        /// Returns the cached list for the type, or builds it on first use. Every call for the same
        /// type returns the same list instance, so changes one caller makes to it are seen by all
        /// later callers.
        /// </summary>
        public static MyList<object> GetList(FldValueListType ListType)
        {
            MyList<object> lstRet;
            if (!p_ListDict.TryGetValue(ListType, out lstRet))
            {
                switch (ListType)
                {
                    case FldValueListType.SystemCode:
                        lstRet = new MyList<object>()
                        {
                            SystemCode.Unknown,
                            SystemCode.E,
                            SystemCode.F,
                        };
                        break;
                    // Full change list for keys, in display order. It contains Key_Issued but not
                    // Key_Reserved, which is offered only in the give-out list.
                    case FldValueListType.KeyStat_Chg:
                        lstRet = new MyList<object>()
                        {
                            Status.Key_Issued,
                            Status.Key_Depot01,
                            Status.Key_Depot02,
                            Status.Key_Depot03,
                            Status.Key_Depot04,
                            Status.Key_Depot05,
                            Status.Key_Depot06,
                            Status.Key_Depot07,
                            Status.Key_Depot08,
                            Status.Key_Depot09,
                            Status.Key_Depot10,
                            Status.Key_Depot11,
                            Status.Key_Depot12,
                            Status.Key_Depot13,
                            Status.Key_Depot14,
                            Status.Key_Depot15,
                            Status.Key_Depot16,
                            Status.Key_Loss,
                            Status.Key_Destroied,
                            Status.Key_Defect,
                            Status.Key_Projected,
                            Status.Key_Produced,
                            Status.Key_Ordered,
                            Status.Key_UserDef_Status1,
                            Status.Key_UserDef_Status2,
                            Status.Key_UserDef_Status3,
                           };
                        break;
                    // Statuses allowed for keys produced by a split: depots, planning and
                    // production, and the user-defined statuses. It includes
                    // Default_KeyStat_NewSplit, Key_Projected, but not issued, loss, destroyed or
                    // defect.
                    case FldValueListType.KeyStat_Split:
                        lstRet = new MyList<object>()
                        {
                            Status.Key_Depot01,
                            Status.Key_Depot02,
                            Status.Key_Depot03,
                            Status.Key_Depot04,
                            Status.Key_Depot05,
                            Status.Key_Depot06,
                            Status.Key_Depot07,
                            Status.Key_Depot08,
                            Status.Key_Depot09,
                            Status.Key_Depot10,
                            Status.Key_Depot11,
                            Status.Key_Depot12,
                            Status.Key_Depot13,
                            Status.Key_Depot14,
                            Status.Key_Depot15,
                            Status.Key_Depot16,
                            Status.Key_Projected,
                            Status.Key_Produced,
                            Status.Key_Ordered,
                            Status.Key_UserDef_Status1,
                            Status.Key_UserDef_Status2,
                            Status.Key_UserDef_Status3,
                        };
                        break;
                    // Cylinder change list; unlike the key change list, it offers the reserved
                    // status next to mounted.
                    case FldValueListType.CylStat_Chg:
                        lstRet = new MyList<object>()
                        {
                            Status.Cyl_Mounted,
                            Status.Cyl_Reserved,
                            Status.Cyl_Depot01,
                            Status.Cyl_Depot02,
                            Status.Cyl_Depot03,
                            Status.Cyl_Depot04,
                            Status.Cyl_Depot05,
                            Status.Cyl_Depot06,
                            Status.Cyl_Depot07,
                            Status.Cyl_Depot08,
                            Status.Cyl_Depot09,
                            Status.Cyl_Depot10,
                            Status.Cyl_Depot11,
                            Status.Cyl_Depot12,
                            Status.Cyl_Depot13,
                            Status.Cyl_Depot14,
                            Status.Cyl_Depot15,
                            Status.Cyl_Depot16,
                            Status.Cyl_Loss,
                            Status.Cyl_Destroied,
                            Status.Cyl_Defect,
                            Status.Cyl_Projected,
                            Status.Cyl_Produced,
                            Status.Cyl_Ordered,
                            Status.Cyl_UserDef_Status1,
                            Status.Cyl_UserDef_Status2,
                            Status.Cyl_UserDef_Status3,
                           };
                        break;
                    // Every order status that GetDefaultStatusText names, plus the three
                    // user-defined ones.
                    case FldValueListType.OrdStat_Chg:
                        lstRet = new MyList<object>()
                        {
                            Status.Ord_AtCustomer,
                            Status.Ord_Projected,
                            Status.Ord_Delivered,
                            Status.Ord_Ordered,
                            Status.Ord_Charged,
                            Status.Ord_Finished,
                            Status.Ord_Complained,
                            Status.Ord_UserDef_Status1,
                            Status.Ord_UserDef_Status2,
                            Status.Ord_UserDef_Status3,
                        };
                        break;
                    // The first entry of each give-out list equals the corresponding GiveOut
                    // default, and both lists hold exactly the pair accepted by the
                    // issued-or-reserved and mounted-or-reserved checks.
                    case FldValueListType.KeyStat_GiveOut:
                        lstRet = new MyList<object>()
                        {
                            Status.Key_Issued,
                            Status.Key_Reserved,
                        };
                        break;
                    case FldValueListType.CylStat_GiveOut:
                        lstRet = new MyList<object>()
                        {
                            Status.Cyl_Mounted,
                            Status.Cyl_Reserved,
                        };
                        break;
                    // Give-back choices: still issued, a depot, loss, destruction, defect or a
                    // user-defined status. Planning statuses are not offered, and
                    // Default_KeyStat_GiveBack, Key_Depot01, is among the choices.
                    case FldValueListType.KeyStat_GiveBack:
                        lstRet = new MyList<object>()
                        {
                            Status.Key_Issued,
                            Status.Key_Depot01,
                            Status.Key_Depot02,
                            Status.Key_Depot03,
                            Status.Key_Depot04,
                            Status.Key_Depot05,
                            Status.Key_Depot06,
                            Status.Key_Depot07,
                            Status.Key_Depot08,
                            Status.Key_Depot09,
                            Status.Key_Depot10,
                            Status.Key_Depot11,
                            Status.Key_Depot12,
                            Status.Key_Depot13,
                            Status.Key_Depot14,
                            Status.Key_Depot15,
                            Status.Key_Depot16,
                            Status.Key_Loss,
                            Status.Key_Destroied,
                            Status.Key_Defect,
                            Status.Key_UserDef_Status1,
                            Status.Key_UserDef_Status2,
                            Status.Key_UserDef_Status3,
                        };
                        break;
                    case FldValueListType.CylStat_GiveBack:
                        lstRet = new MyList<object>()
                        {
                            Status.Cyl_Mounted,
                            Status.Cyl_Depot01,
                            Status.Cyl_Depot02,
                            Status.Cyl_Depot03,
                            Status.Cyl_Depot04,
                            Status.Cyl_Depot05,
                            Status.Cyl_Depot06,
                            Status.Cyl_Depot07,
                            Status.Cyl_Depot08,
                            Status.Cyl_Depot09,
                            Status.Cyl_Depot10,
                            Status.Cyl_Depot11,
                            Status.Cyl_Depot12,
                            Status.Cyl_Depot13,
                            Status.Cyl_Depot14,
                            Status.Cyl_Depot15,
                            Status.Cyl_Depot16,
                            Status.Cyl_Loss,
                            Status.Cyl_Destroied,
                            Status.Cyl_Defect,
                            Status.Cyl_UserDef_Status1,
                            Status.Cyl_UserDef_Status2,
                            Status.Cyl_UserDef_Status3,
                        };
                        break;
                    // Unlike the fixed lists, this one follows the enum: each value GetEnumValues
                    // yields is added in that order, one single-element array at a time.
                    case FldValueListType.LockSys_ObjCat:
                        lstRet = new MyList<object>();
                        foreach (LockSys_ObjCat n in MyTools.GetEnumValues<LockSys_ObjCat>())
                        {
                            lstRet.AddRange(new object[] { n });
                        }
                        break;
                    // Empty and PleaseSelect are left out, so every entry passes IsOrderType; the
                    // shipment list below follows the same rule.
                    case FldValueListType.Order_Type:
                        lstRet = new MyList<object>()
                        {
                            OrderType.Undefined,
                            OrderType.New,
                            OrderType.Reorder,
                        };
                        break;
                    case FldValueListType.Order_ShipmentType:
                        lstRet = new MyList<object>()
                        {
                            ShipmentType.Undefined,
                            ShipmentType.Collect,
                            ShipmentType.Economy,
                            ShipmentType.Priority,
                            ShipmentType.Express,
                        };
                        break;
                    case FldValueListType.SortMode_Fld:
                        lstRet = new MyList<object>()
                        {
                            SortMode.SortByFld,
                        };
                        break;
                    case FldValueListType.SortMode_FldAndInputOrder:
                        lstRet = new MyList<object>()
                        {
                            SortMode.SortByFld,
                            SortMode.SortByInputOrder,
                        };
                        break;
                    // Built from GetEnumValues with Undefined and TextOrdinal as arguments, the
                    // two SortFunction values GetDispText has no text for.
                    case FldValueListType.SortType:
                        lstRet = new MyList<object>(
                            MyTools.GetEnumValues<SortFunction>(SortFunction.Undefined, SortFunction.TextOrdinal).Cast<object>());
                        break;
                    case FldValueListType.SortDirection:
                        lstRet = new MyList<object>(
                            MyTools.GetEnumValues<SortDirection>(SortDirection.Undefined).Cast<object>());
                        break;
                    // The two suiting lists hold exactly the values accepted by IsKeySuitingType
                    // and IsCylSuitingType, in the order shown to the user.
                    case FldValueListType.KeySuiting_Type:
                        lstRet = new MyList<object>()
                        {
                            SuitingType.KeyNormal,
                            SuitingType.E,
                            SuitingType.KeySpec,
                            SuitingType.M_With_E,
                            SuitingType.Z_With_E,
                        };
                        break;
                    case FldValueListType.CylSuiting_Type:
                        lstRet = new MyList<object>()
                        {
                            SuitingType.CylNormal,
                            SuitingType.E,
                            SuitingType.M_With_E,
                            SuitingType.Z_With_E,
                            SuitingType.CylM,
                            SuitingType.CylZ,
                        };
                        break;
                    // Nothing is cached for an unsupported type, so every request for it throws
                    // again.
                    default:
                        throw new Exception(ListType + " not implemented");
                }
                // Reached only after a list was built; the lookup above guarantees the key is
                // absent, so Add does not meet a duplicate key.
                p_ListDict.Add(ListType, lstRet);
            }
            return lstRet;
        }
    }
}
