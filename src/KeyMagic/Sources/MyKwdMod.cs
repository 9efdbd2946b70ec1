/*
 * Builds, for one KwdRid, a catalogue of keyword fields kept apart per ImpExpVers: each KwdFid
 * gets a MyKwdInfoFid holding the database field(s) behind it and a FldFlag set. The constructor
 * picks the field list by switching on the Rid. It registers each entry through Add_XX (both
 * Kwd_13 and Kwd_20), Add_13 or Add_20. These overloads turn field ids into a KwdRid-to-MyFldMain
 * map with _MakeDict and pass it to _Add, where _FldType completes the flag with a type derived
 * from the keyword name, the owning MyKwd's mapper or the database field's type class. m_Kwd and
 * m_Info must be set before the first registration because _MakeDict and _FldType read them, and
 * CompareTo orders modules by MyImpExp_KWD.KwdRid2Order.
 */
using System;
using System.Collections.Generic;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Each instance covers one KwdRid. Within this class m_Dict_Fld is only written by the
    /// constructor, so the catalogue is complete once construction returns, including the optional
    /// debug check at its end.
    /// </summary>
    public class MyKwdMod
    {
        /// <summary>
        /// Database table resolved from the constructor's Rid by MyImpExp_KWD.KwdRid2Tbl and set
        /// once during construction.
        /// </summary>
        public DataBase.MyTblMain_Module m_Tbl;
        /// <summary>
        /// Per-rid info taken from the owning MyKwd's m_Mapper_KwdModInfo. The KwdRid property
        /// reads its m_Rid, and through it so do _MakeDict and CompareTo, so this field must be
        /// assigned before any registration call.
        /// </summary>
        public MyKwdModInfo m_Info;
        // Dictionary<ImpExpVers, MySortedDictionary<KwdFid, MyKwdInfoFid>>
        //      sorted dictionaries, as to keep the same order regarding the keys.
        public CommonClasses.MyDictionary<ImpExpVers, CommonClasses.MySortedDictionary<KwdFid, MyKwdInfoFid>> m_Dict_Fld;
        /// <summary>
        /// Reads m_Info.m_Rid rather than the constructor argument, so it is usable only after
        /// m_Info is assigned. _MakeDict uses it twice: to detect the Journal case, and as the key
        /// of single-table maps.
        /// </summary>
        public KeyMagic.Sources.KwdRid KwdRid => m_Info.m_Rid;
        /// <summary>
        /// Owning MyKwd. _FldType consults its m_Dict_Mapper to decide whether a keyword becomes
        /// T_Map, which is why the constructor assigns it before anything else.
        /// </summary>
        MyKwd m_Kwd;

        /// <summary>
        /// Order of the first steps matters. m_Kwd and m_Info come first because every Add call
        /// below ends in _MakeDict, which reads KwdRid from m_Info, and in _FldType, which reads
        /// m_Kwd.m_Dict_Mapper. The two version dictionaries are created next, because _Add indexes
        /// them directly. Only then are they filled by the switch on Rid.
        /// </summary>
        public MyKwdMod(MyKwd Kwd, KeyMagic.Sources.KwdRid Rid)
        {
            m_Kwd = Kwd;
            m_Info = Kwd.m_Mapper_KwdModInfo[Rid];
            // Uses the Rid argument directly, while the KwdRid property and everything that keys
            // entries read m_Info.m_Rid instead.
            m_Tbl = MyImpExp_KWD.KwdRid2Tbl(Rid);

            // --- Dictionary for field info, strictly separated by ImpExpVers
            m_Dict_Fld = new CommonClasses.MyDictionary<ImpExpVers, CommonClasses.MySortedDictionary<KwdFid, MyKwdInfoFid>>();
            // Both versions get an empty dictionary up front because _Add indexes m_Dict_Fld[Ver]
            // without checking for the key. A version that receives no entries for this Rid stays
            // present but empty. Examples are Kwd_20 under Journal and Conn_Pers_Ord, and Kwd_13
            // under JourKey, JourCyl, JourOrd and Epos.
            m_Dict_Fld.Add(ImpExpVers.Kwd_13, new CommonClasses.MySortedDictionary<KwdFid, MyKwdInfoFid>());
            m_Dict_Fld.Add(ImpExpVers.Kwd_20, new CommonClasses.MySortedDictionary<KwdFid, MyKwdInfoFid>());

            // Add_XX fills both versions, while Add_13 and Add_20 fill only one. In most cases the
            // calls after the blank line are the Kwd_20-only additions. The dictionaries are
            // sorted by KwdFid, so the order of the calls here does not decide the order of the
            // entries.
            switch (Rid)
            {
                #region KW_RID_Header
                // None of the header fields names a database field, so each entry takes the
                // no-field branch of _FldType. Its I_Mask bits are replaced by I_Never, and its
                // type comes from the keyword name alone, unless the flag already carries T_Mask
                // bits or E_Spec.
                case KeyMagic.Sources.KwdRid.Header:
                    // H_RID ends in "_RID" and carries ImpAddFix, but _FldType excludes H_RID by
                    // name, so it gets T_Rid rather than the T_RidAndNo that other RID keywords
                    // with ImpAddFix receive.
                    Add_XX(KwdFid.H_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    // Names matching none of the patterns _RID, H_ID_, _FK_OrderItem, _NotInUse_
                    // or _Exos_ fall through to T_Str. H_FILE_STAMP through H_ARTICLE_DATA are all
                    // of this kind.
                    Add_XX(KwdFid.H_FILE_STAMP, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_VERSION, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_CHAR_SET, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_DATE, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_CREATOR, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_IMPEXP_TYPE, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_FILE_NUMBER, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_FILE_COUNT, FldFlag.SetAll | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ARTICLE_DATA, FldFlag.SetAll | FldFlag.ExpAddFix);
                    // Every name starting with "H_ID_" becomes T_HdrID in _FldType. So H_ID_J
                    // through H_ID_O and the Kwd_20-only H_ID_JK to H_ID_EP share that type while
                    // keeping their own flags.
                    Add_XX(KwdFid.H_ID_J, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ID_L, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ID_C, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ID_P, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ID_B, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ID_D, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.H_ID_K, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    // H_ID_Z differs from its neighbours only in its flags (SetMod2 | ImpRstNul,
                    // without ImpAddFix or ExpAddFix). Its type is still T_HdrID, taken from the
                    // name prefix.
                    Add_XX(KwdFid.H_ID_Z, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.H_ID_O, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    // Add_20 writes only into the Kwd_20 dictionary. A Kwd_13 header therefore has
                    // no H_ID_JK, H_ID_JC, H_ID_JO or H_ID_EP entry, and looking them up there
                    // finds nothing.
                    Add_20(KwdFid.H_ID_JK, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_20(KwdFid.H_ID_JC, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_20(KwdFid.H_ID_JO, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_20(KwdFid.H_ID_EP, FldFlag.SetModBoth1 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    break; 
                #endregion // KW_RID_Header
                #region KW_RID_LockSys 
                // Entries with a FldID_Main get a one-entry map keyed by this module's own KwdRid.
                // Their type then comes from the mapper, the Article name test or the field's type
                // class, not from the keyword name.
                case KeyMagic.Sources.KwdRid.LockSys:
                    // Three-argument Add_XX: two separate _Add calls, neither with a database
                    // field. Kwd_13 gets SetMod2 without an explicit ImpAddFix and so resolves to
                    // T_Rid. Kwd_20 gets ImpAddFix and resolves to T_RidAndNo, provided neither
                    // flag already holds T_Mask bits or E_Spec.
                    Add_XX(KwdFid.L_RID, FldFlag.SetMod2, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    // Single-flag Add_XX with a field: one _Add call builds a single MyKwdInfoFid
                    // and files it under L_Brand in both version dictionaries with the same
                    // computed flag.
                    Add_XX(KwdFid.L_Brand, DataBase.FldID_Main.LockSys_Brand, FldFlag.SetModNul | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_System, DataBase.FldID_Main.LockSys_Info_SysType_Virt, FldFlag.SetModBoth1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.L_Number, DataBase.FldID_Main.LockSys_Number, FldFlag.SetMod1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_SystemCode, DataBase.FldID_Main.LockSys_SystemCode, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.L_Style, DataBase.FldID_Main.LockSys_Style, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_SystemInfo, DataBase.FldID_Main.LockSys_SystemInfo, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_UserDef1, DataBase.FldID_Main.LockSys_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Note, DataBase.FldID_Main.LockSys_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // L_SystemType has no database field, so in both versions its I_Mask bits
                    // become I_Never. Its name matches no pattern, so its type is T_Str, unless
                    // SetAll already supplies T_Mask or E_Spec bits.
                    Add_XX(KwdFid.L_SystemType, FldFlag.SetAll | FldFlag.ImpRstDef);
                    // A name containing "_NotInUse_" with no database field is typed T_Empty. The
                    // entry still occupies its KwdFid key in both versions, so the sorted sequence
                    // has no gap at that position.
                    Add_XX(KwdFid.L_NotInUse_10, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Master, FldFlag.SetModDef1 | FldFlag.ImpRstDef | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.L_NotInUse_12, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_NotInUse_13, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_ObjName1, DataBase.FldID_Main.LockSys_ObjName1, FldFlag.SetMod1);
                    Add_XX(KwdFid.L_ObjName2, DataBase.FldID_Main.LockSys_ObjName2, FldFlag.SetMod1);
                    Add_XX(KwdFid.L_ObjAddr1, DataBase.FldID_Main.LockSys_ObjAddr1, FldFlag.SetMod1);
                    Add_XX(KwdFid.L_ObjPostCode, DataBase.FldID_Main.LockSys_ObjPostCode, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_ObjPlace, DataBase.FldID_Main.LockSys_ObjPlace, FldFlag.SetMod1);
                    Add_XX(KwdFid.L_ObjCountry, DataBase.FldID_Main.LockSys_ObjCountry, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Code1, DataBase.FldID_Main.LockSys_Code1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Code2, DataBase.FldID_Main.LockSys_Code2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Code3, DataBase.FldID_Main.LockSys_Code3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Code4, DataBase.FldID_Main.LockSys_Code4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Code5, DataBase.FldID_Main.LockSys_Code5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_Code_Note, DataBase.FldID_Main.LockSys_Code_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_SecurityCard, DataBase.FldID_Main.LockSys_SecurityCard, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_UserDef2, DataBase.FldID_Main.LockSys_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.L_NotInUse_28, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // No database field, and the name matches no pattern, so the result is T_Str
                    // with I_Never. ImpAddFix changes the type only for names ending in "_RID", so
                    // here it has no effect on the type.
                    Add_XX(KwdFid.L_Struct, FldFlag.SetModDef2 | FldFlag.ImpAddFix | FldFlag.ImpRstDef);
                    // If LockSys_GUID is of type class Guid, _FldType adds T_Guid together with
                    // X_BaseGuid and X_PossibleID. The same Set2 | ImpAddFix | ExpAddFix pattern
                    // is used for the GUID keyword of every record kind below.
                    Add_XX(KwdFid.L_GUID, DataBase.FldID_Main.LockSys_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    Add_20(KwdFid.L_UserDef3, DataBase.FldID_Main.LockSys_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.L_UserDef4, DataBase.FldID_Main.LockSys_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.L_UserDef5, DataBase.FldID_Main.LockSys_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.L_ObjAddr2, DataBase.FldID_Main.LockSys_ObjAddr2, FldFlag.SetMod1);
                    Add_20(KwdFid.L_ObjectCategory, DataBase.FldID_Main.LockSys_ObjectCategory, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.L_FeatureSpecFunc, DataBase.FldID_Main.LockSys_Feature, FldFlag.SetAll);
                    Add_20(KwdFid.L_Location, DataBase.FldID_Main.LockSys_Info_Location_Virt, FldFlag.SetModDef2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.L_SystemDesc, DataBase.FldID_Main.LockSys_SystemDesc, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.L_ObjNumber, DataBase.FldID_Main.LockSys_ObjNumber, FldFlag.SetMod1);
                    // L_FirstOrderDate ends in "Date" but not in "_Date", so the sibling-time test
                    // in _FldType does not apply. If its field is of a date-like class, the name
                    // does not end in "_Time" and the type is T_Date.
                    Add_20(KwdFid.L_FirstOrderDate, DataBase.FldID_Main.LockSys_FirstOrderDate, FldFlag.SetMod1 | FldFlag.ImpRstDef);

                    break; 
                #endregion // KW_RID_LockSys
                #region KW_RID_Cyl 
                // The cylinder list runs through D_NotInUse_64 in both versions and then adds the
                // Kwd_20-only fields. Every …B keyword (SuitingB, RoomDescB, KeyQuantityB,
                // ElecDescB) exists only in Kwd_20.
                case KeyMagic.Sources.KwdRid.Cyl:
                    // Same split as L_RID: the Kwd_13 entry resolves to T_Rid and the Kwd_20
                    // entry, with ImpAddFix, to T_RidAndNo.
                    Add_XX(KwdFid.D_RID, FldFlag.SetMod2, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.D_RoomDescA, DataBase.FldID_Main.Cyl_RoomDescA, FldFlag.SetMod1);
                    Add_XX(KwdFid.D_NotInUse_02, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_DoorNumber, DataBase.FldID_Main.Cyl_DoorNumber, FldFlag.SetMod1);
                    Add_XX(KwdFid.D_ElecNo, DataBase.FldID_Main.Cyl_ElecNo, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_ElecDescA, DataBase.FldID_Main.Cyl_ElecDescA, FldFlag.SetMod1);
                    Add_XX(KwdFid.D_NotInUse_06, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_07, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // Four-argument Add_XX: the Kwd_13 entry is built without a database field and
                    // goes through the name-based branch (I_Never, T_Str). The Kwd_20 entry maps
                    // Cyl_CustomerMatNo and takes its type from that field.
                    Add_XX(KwdFid.D_CustomerMathNo, DataBase.FldID_Main.Cyl_CustomerMatNo, FldFlag.SetMod2 | FldFlag.ImpRstNul, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_09, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_UserDef1, DataBase.FldID_Main.Cyl_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_Note, DataBase.FldID_Main.Cyl_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_Quantity, DataBase.FldID_Main.Cyl_Quantity, FldFlag.SetModBoth1 | FldFlag.ImpRstNul);
                    // D_OldType has no field and a plain name, so both versions get T_Str with
                    // I_Never.
                    Add_XX(KwdFid.D_OldType, FldFlag.SetAll | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_KeyQuantityA, DataBase.FldID_Main.Cyl_KeyQuantityA, FldFlag.SetModBoth1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_Status, DataBase.FldID_Main.Cyl_Status, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    // D_FK_LockSys_Mech and D_FK_LockSys_Elec (three lines below) both read
                    // Cyl_FK_LockSys_ID. Each gets its own MyKwdInfoFid under its own key. If the
                    // field's class is Int_ForeignKey, both become T_Ref_FK.
                    Add_XX(KwdFid.D_FK_LockSys_Mech, DataBase.FldID_Main.Cyl_FK_LockSys_ID, FldFlag.Set2);
                    Add_XX(KwdFid.D_FK_SuitingA, DataBase.FldID_Main.Cyl_FK_SuitingA_ID, FldFlag.Set2);
                    Add_XX(KwdFid.D_FK_Build, DataBase.FldID_Main.Cyl_FK_Build_ID, FldFlag.Set2);
                    Add_XX(KwdFid.D_FK_LockSys_Elec, DataBase.FldID_Main.Cyl_FK_LockSys_ID, FldFlag.Set2);
                    Add_XX(KwdFid.D_FK_Order, DataBase.FldID_Main.Cyl_FK_Order_ID, FldFlag.Set2);
                    Add_XX(KwdFid.D_NotInUse_21, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_22, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_23, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_24, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_25, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_26, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_27, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_28, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_29, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_30, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_31, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_32, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_33, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_34, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_35, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_36, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_37, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_38, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_39, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_40, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_41, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_42, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_43, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_44, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_45, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_46, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_47, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_48, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_49, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_50, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_51, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_52, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_53, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_54, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_55, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_56, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // ReminderDate has no underscore before Date, so no matching "_Time" keyword
                    // is looked up. The flag keeps its I_Mask bits unless a later rule replaces
                    // them.
                    Add_XX(KwdFid.D_ReminderDate, DataBase.FldID_Main.Cyl_ReminderDate, FldFlag.SetMod1 | FldFlag.ImpRstDef);
                    // A database field whose FldID name contains "Article" becomes T_Article
                    // before the type-class switch. Cyl_Article is therefore typed by name, unless
                    // the mapper already lists D_Article, which is checked first.
                    Add_XX(KwdFid.D_Article, DataBase.FldID_Main.Cyl_Article, FldFlag.Set1);
                    Add_XX(KwdFid.D_NotInUse_59, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_60, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_NotInUse_61, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.D_Suiting_UniqueA, DataBase.FldID_Main.Cyl_Suiting_VirtDispA, FldFlag.SetModDef2 | FldFlag.ImpRstNul | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.D_GUID, DataBase.FldID_Main.Cyl_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.D_NotInUse_64, FldFlag.SetMod2 | FldFlag.ImpRstNul);

                    // From here on the entries are Kwd_20 only. They reuse Cyl_* fields in the
                    // same way as the shared block above.
                    Add_20(KwdFid.D_Type, DataBase.FldID_Main.Cyl_Type, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.D_ContNo, DataBase.FldID_Main.Cyl_ContNo, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.D_FK_SuitingB, DataBase.FldID_Main.Cyl_FK_SuitingB_ID, FldFlag.Set2);
                    Add_20(KwdFid.D_Suiting_UniqueB, DataBase.FldID_Main.Cyl_Suiting_VirtDispB, FldFlag.SetModDef2 | FldFlag.ImpRstNul | FldFlag.ExpAddFix);
                    Add_20(KwdFid.D_RoomDescB, DataBase.FldID_Main.Cyl_RoomDescB, FldFlag.SetMod1);
                    Add_20(KwdFid.D_KeyQuantityB, DataBase.FldID_Main.Cyl_KeyQuantityB, FldFlag.SetModBoth1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.D_ElecDescB, DataBase.FldID_Main.Cyl_ElecDescB, FldFlag.SetMod1);
                    Add_20(KwdFid.D_UserDef2, DataBase.FldID_Main.Cyl_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.D_UserDef3, DataBase.FldID_Main.Cyl_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.D_UserDef4, DataBase.FldID_Main.Cyl_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.D_UserDef5, DataBase.FldID_Main.Cyl_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // A _Date/_Time pair on one field. "D_LastStatUpd_Date" minus its
                    // five-character "_Date" suffix gives "D_LastStatUpd". Since
                    // "D_LastStatUpd_Time" is defined, the Date entry gets I_Never, as the Time
                    // entry does through its suffix. For a DateTime, DateTime_Auto or Timestamp
                    // field the pair splits into T_Date and T_Time. For DateTime_EmptyAllowed it
                    // splits into T_DateEmpty and T_TimeEmpty.
                    Add_20(KwdFid.D_LastStatUpd_Date, DataBase.FldID_Main.Cyl_LastStatUpd, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.D_LastStatUpd_Time, DataBase.FldID_Main.Cyl_LastStatUpd, FldFlag.SetModDef2 | FldFlag.ImpRstFalse);
                    Add_20(KwdFid.D_Desc, DataBase.FldID_Main.Cyl_Desc, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // No database field, and the name contains "_FK_OrderItem", so _FldType gives
                    // T_Ref_OrderItem with I_Never, in Kwd_20 only.
                    Add_20(KwdFid.D_FK_OrderItem, FldFlag.SetMod2 | FldFlag.ImpAddFix);

                    break; 
                #endregion // KW_RID_Cyl
                #region KW_RID_Key 
                // The key list mirrors the cylinder layout. The shared block ends at K_GUID, and
                // the Kwd_20 block adds K_Exos_38 to K_FK_Epos.
                case KeyMagic.Sources.KwdRid.Key:
                    // Same per-version split as D_RID: T_Rid for Kwd_13 and T_RidAndNo for Kwd_20.
                    Add_XX(KwdFid.K_RID, FldFlag.SetMod2, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.K_ElecDesc, DataBase.FldID_Main.Key_ElecDesc, FldFlag.SetMod1);
                    Add_XX(KwdFid.K_ContNo, DataBase.FldID_Main.Key_ContNo, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_ElecNo, DataBase.FldID_Main.Key_ElecNo, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_04, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_05, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // Kwd_13 gets a field-less, name-typed entry, while Kwd_20 maps
                    // Key_CustomerMatNo with its own flag.
                    Add_XX(KwdFid.K_CustomerMathNo, DataBase.FldID_Main.Key_CustomerMatNo, FldFlag.SetMod2 | FldFlag.ImpRstNul, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_User, DataBase.FldID_Main.Key_User, FldFlag.SetMod1);
                    Add_XX(KwdFid.K_Repository, DataBase.FldID_Main.Key_Repository, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_09, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_UserDef1, DataBase.FldID_Main.Key_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_Note, DataBase.FldID_Main.Key_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_Quantity, DataBase.FldID_Main.Key_Quantity, FldFlag.SetModBoth1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_OldType, FldFlag.SetAll | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_Status, DataBase.FldID_Main.Key_Status, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.K_NotInUse_15, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // Like the cylinder pair, K_FK_LockSys_Mech and K_FK_LockSys_Elec both read
                    // Key_FK_LockSys_ID, each under its own keyword.
                    Add_XX(KwdFid.K_FK_LockSys_Mech, DataBase.FldID_Main.Key_FK_LockSys_ID, FldFlag.Set2);
                    Add_XX(KwdFid.K_FK_Suiting, DataBase.FldID_Main.Key_FK_Suiting_ID, FldFlag.Set2);
                    Add_XX(KwdFid.K_FK_Person, DataBase.FldID_Main.Key_FK_Person_ID, FldFlag.Set2);
                    Add_XX(KwdFid.K_FK_LockSys_Elec, DataBase.FldID_Main.Key_FK_LockSys_ID, FldFlag.Set2);
                    Add_XX(KwdFid.K_FK_Order, DataBase.FldID_Main.Key_FK_Order_ID, FldFlag.Set2);
                    Add_XX(KwdFid.K_NotInUse_21, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_22, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_23, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_24, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_25, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_26, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // If Key_Deposit is of class Bool, _FldType gives T_Bool_Empty, unless the
                    // mapper lists K_Deposit.
                    Add_XX(KwdFid.K_Deposit, DataBase.FldID_Main.Key_Deposit, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_XX(KwdFid.K_NotInUse_28, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_NotInUse_29, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // The LastStatUpd pair again: one field, two keywords, both set to I_Never.
                    // The date type or time type is chosen by the "_Time" suffix.
                    Add_XX(KwdFid.K_LastStatUpd_Date, DataBase.FldID_Main.Key_LastStatUpd, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.K_LastStatUpd_Time, DataBase.FldID_Main.Key_LastStatUpd, FldFlag.SetModDef2 | FldFlag.ImpRstFalse);
                    Add_XX(KwdFid.K_NotInUse_32, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_ReminderDate, DataBase.FldID_Main.Key_ReminderDate, FldFlag.SetMod1 | FldFlag.ImpRstDef);
                    // Typed T_Article because the FldID name Key_Article contains "Article".
                    Add_XX(KwdFid.K_Article, DataBase.FldID_Main.Key_Article, FldFlag.Set1);
                    Add_XX(KwdFid.K_NotInUse_35, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.K_Suiting_Unique, DataBase.FldID_Main.Key_Suiting_VirtDisp, FldFlag.SetModDef2 | FldFlag.ImpRstNul | FldFlag.ExpAddFix);
                    Add_XX(KwdFid.K_GUID, DataBase.FldID_Main.Key_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    // Names containing "_Exos_" and lacking a field are typed T_Empty, like the
                    // _NotInUse_ entries. These six keys exist only in Kwd_20.
                    Add_20(KwdFid.K_Exos_38, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Exos_39, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Exos_40, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Exos_41, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Exos_42, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Exos_43, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_NotInUse_44, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Type, DataBase.FldID_Main.Key_Type, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.K_UserDef2, DataBase.FldID_Main.Key_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_UserDef3, DataBase.FldID_Main.Key_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_UserDef4, DataBase.FldID_Main.Key_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_UserDef5, DataBase.FldID_Main.Key_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.K_Desc, DataBase.FldID_Main.Key_Desc, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // Same rule as D_FK_OrderItem: no field, and the name contains
                    // "_FK_OrderItem", so the result is T_Ref_OrderItem.
                    Add_20(KwdFid.K_FK_OrderItem, FldFlag.SetMod2 | FldFlag.ImpAddFix);
                    // K_FK_Epos maps Key_FK_Epos_ID. It becomes T_Ref_FK if that field's class is
                    // Int_ForeignKey, unless the mapper lists it.
                    Add_20(KwdFid.K_FK_Epos, DataBase.FldID_Main.Key_FK_Epos_ID, FldFlag.Set2);

                    break; 
                #endregion // KW_RID_Key
                #region KW_RID_KeySuiting & KW_RID_CylSuiting & KW_RID_Suiting 
                // KeySuiting, CylSuiting and Suiting share one list of Suiting_* fields. Outside
                // Journal, _MakeDict keys each map by this module's KwdRid, so the same MyFldMain
                // sits under a different key in each of the three modules.
                case KeyMagic.Sources.KwdRid.KeySuiting:
                case KeyMagic.Sources.KwdRid.CylSuiting:
                case KeyMagic.Sources.KwdRid.Suiting:
                    // C_RID is split per version in the same way as the other two-flag RID
                    // entries.
                    Add_XX(KwdFid.C_RID, FldFlag.SetMod2, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.C_Unique, DataBase.FldID_Main.Suiting_Unique_VirtDisp, FldFlag.SetMod1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Desc, DataBase.FldID_Main.Suiting_Desc, FldFlag.SetMod1);
                    Add_XX(KwdFid.C_Number, DataBase.FldID_Main.Suiting_Number, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_SpecDesc, DataBase.FldID_Main.Suiting_SpecDesc, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Style, DataBase.FldID_Main.Suiting_Style, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_UserDef1, DataBase.FldID_Main.Suiting_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Note, DataBase.FldID_Main.Suiting_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_NotInUse_08, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_FK_LockSys, DataBase.FldID_Main.Suiting_FK_LockSys_ID, FldFlag.Set2);
                    // C_SuitingType becomes T_Map if the mapper lists it or if Suiting_Type is of
                    // class Int_Enum.
                    Add_XX(KwdFid.C_SuitingType, DataBase.FldID_Main.Suiting_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.C_Code1, DataBase.FldID_Main.Suiting_Code1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Code2, DataBase.FldID_Main.Suiting_Code2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Code3, DataBase.FldID_Main.Suiting_Code3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Code4, DataBase.FldID_Main.Suiting_Code4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Code5, DataBase.FldID_Main.Suiting_Code5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_Code_Note, DataBase.FldID_Main.Suiting_Code_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_NotInUse_17, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.C_GUID, DataBase.FldID_Main.Suiting_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    Add_20(KwdFid.C_UserDef2, DataBase.FldID_Main.Suiting_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.C_UserDef3, DataBase.FldID_Main.Suiting_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.C_UserDef4, DataBase.FldID_Main.Suiting_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.C_UserDef5, DataBase.FldID_Main.Suiting_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);

                    break; 
                #endregion // KW_RID_KeySuiting & KW_RID_CylSuiting & KW_RID_Suiting
                #region KW_RID_MechFunc 
                // MechFunc has five fields and no Kwd_20 additions, so both versions hold the same
                // five keys.
                case KeyMagic.Sources.KwdRid.MechFunc:
                    Add_XX(KwdFid.F_RID, FldFlag.SetMod2, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    // If KeySuiting_ID is of class Int_PrimaryKey, the ImpRstDef bit picks the
                    // subtype. F_FK_CylSuiting below carries ImpRstDef and would get T_Ref_Base2.
                    // This entry gets T_Ref_Base1 as long as its flag holds no ImpRstDef bit.
                    Add_XX(KwdFid.F_FK_KeySuiting, DataBase.FldID_Main.KeySuiting_ID, FldFlag.Set2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.F_FK_CylSuiting, DataBase.FldID_Main.CylSuiting_ID, FldFlag.Set2 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.F_NotInUse_03, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // F_FK_LockSys reads Suiting_FK_LockSys_ID, the same database field as
                    // C_FK_LockSys, but under the MechFunc key.
                    Add_XX(KwdFid.F_FK_LockSys, DataBase.FldID_Main.Suiting_FK_LockSys_ID, FldFlag.Set2);
                    break; 
                #endregion // KW_RID_MechFunc
                #region KW_RID_Pers 
                // Person fields. Most of them use SetModDef1 | ImpRstNul with one database field
                // and the same flags in both versions.
                case KeyMagic.Sources.KwdRid.Pers:
                    // A single flag with ImpAddFix and no field, so one _Add call covers both
                    // versions and the type is T_RidAndNo.
                    Add_XX(KwdFid.P_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.P_Name1, DataBase.FldID_Main.Person_Name1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_FirstName, DataBase.FldID_Main.Person_FirstName, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Address1, DataBase.FldID_Main.Person_Address1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_PostCode, DataBase.FldID_Main.Person_PostCode, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Place, DataBase.FldID_Main.Person_Place, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_PhoneHome, DataBase.FldID_Main.Person_PhoneHome, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_PhoneOffice, DataBase.FldID_Main.Person_PhoneOffice, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Fax, DataBase.FldID_Main.Person_Fax, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Company, DataBase.FldID_Main.Person_Company, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Department, DataBase.FldID_Main.Person_Department, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Function, DataBase.FldID_Main.Person_Function, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_StaffNumber, DataBase.FldID_Main.Person_StaffNumber, FldFlag.SetMod1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_UserDef1, DataBase.FldID_Main.Person_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Note, DataBase.FldID_Main.Person_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // If Person_Deposit is of class Bool, the type is T_Bool_Empty.
                    Add_XX(KwdFid.P_Deposit, DataBase.FldID_Main.Person_Deposit, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_XX(KwdFid.P_NotInUse_16, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_17, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_18, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_19, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_20, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_21, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_22, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_23, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_24, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_25, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Country, DataBase.FldID_Main.Person_Country, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_27, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_NotInUse_28, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // No field in either version but different flags: Kwd_13 gets SetAll |
                    // ExpAddFix and Kwd_20 gets SetMod2 | ImpRstNul. Both take the name-based
                    // branch and become T_Str with I_Never, unless the flags hold T_Mask or E_Spec
                    // bits.
                    Add_XX(KwdFid.P_Flag_Recipient, FldFlag.SetAll | FldFlag.ExpAddFix, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Flag_Sender, FldFlag.SetAll | FldFlag.ExpAddFix, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Flag_Shipping, FldFlag.SetAll | FldFlag.ExpAddFix, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Flag_Billing, FldFlag.SetAll | FldFlag.ExpAddFix, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // P_BalanceRest maps Person_BalanceRest, with the same flag pattern as
                    // P_Deposit.
                    Add_XX(KwdFid.P_BalanceRest, DataBase.FldID_Main.Person_BalanceRest, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_XX(KwdFid.P_NotInUse_34, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_ReminderDate, DataBase.FldID_Main.Person_ReminderDate, FldFlag.SetMod1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.P_Email, DataBase.FldID_Main.Person_Email, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_Abreviation, DataBase.FldID_Main.Person_Abreviation, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_UserDef2, DataBase.FldID_Main.Person_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.P_GUID, DataBase.FldID_Main.Person_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    // Kwd_20 additions. Among them, P_Address2, P_Salutation, P_Name2, P_Title and
                    // P_WebAddress have no Kwd_13 counterpart.
                    Add_20(KwdFid.P_UserDef3, DataBase.FldID_Main.Person_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_UserDef4, DataBase.FldID_Main.Person_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_UserDef5, DataBase.FldID_Main.Person_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_Address2, DataBase.FldID_Main.Person_Address2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_Salutation, DataBase.FldID_Main.Person_Salutation, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_Name2, DataBase.FldID_Main.Person_Name2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_Title, DataBase.FldID_Main.Person_Title, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.P_WebAddress, DataBase.FldID_Main.Person_WebAddress, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    break; 
                #endregion // KW_RID_Pers
                #region KW_RID_Build 
                // Building fields, with the same registration pattern as Person.
                case KeyMagic.Sources.KwdRid.Build:
                    // Same as P_RID: one entry in both versions, typed T_RidAndNo because of
                    // ImpAddFix.
                    Add_XX(KwdFid.B_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.B_ObjName1, DataBase.FldID_Main.Build_ObjName1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_ObjName2, DataBase.FldID_Main.Build_ObjName2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_DoorNumber, DataBase.FldID_Main.Build_DoorNumber, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_Level, DataBase.FldID_Main.Build_Level, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_Renter1, DataBase.FldID_Main.Build_Renter1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_Addr1, DataBase.FldID_Main.Build_Addr1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_PostCode, DataBase.FldID_Main.Build_PostCode, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_Place, DataBase.FldID_Main.Build_Place, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_UserDef1, DataBase.FldID_Main.Build_UserDef1, FldFlag.SetMod1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_Note, DataBase.FldID_Main.Build_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_NotInUse_11, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_UserDef2, DataBase.FldID_Main.Build_UserDef2, FldFlag.SetMod1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_UserDef3, DataBase.FldID_Main.Build_UserDef3, FldFlag.SetMod1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.B_GUID, DataBase.FldID_Main.Build_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    Add_20(KwdFid.B_Desc, DataBase.FldID_Main.Build_Desc, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_RoomDescA, DataBase.FldID_Main.Build_RoomDescA, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_RoomDescB, DataBase.FldID_Main.Build_RoomDescB, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_Addr2, DataBase.FldID_Main.Build_Addr2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_UserDef4, DataBase.FldID_Main.Build_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_UserDef5, DataBase.FldID_Main.Build_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_Country, DataBase.FldID_Main.Build_Country, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_Renter2, DataBase.FldID_Main.Build_Renter2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.B_RoomNumber, DataBase.FldID_Main.Build_RoomNumber, FldFlag.SetModDef1 | FldFlag.ImpRstNul);

                    break; 
                #endregion // KW_RID_Build
                #region KW_RID_Order 
                // Order fields. The Kwd_20 part also adds four blocks of address keywords that
                // carry no database field.
                case KeyMagic.Sources.KwdRid.Order:
                    // Typed T_RidAndNo in both versions because of ImpAddFix.
                    Add_XX(KwdFid.O_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_XX(KwdFid.O_Kind, DataBase.FldID_Main.Order_Kind, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Commission, DataBase.FldID_Main.Order_Commission, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Number, DataBase.FldID_Main.Order_Number, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Date_Target, DataBase.FldID_Main.Order_Date_Target, FldFlag.SetMod1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.O_ShipmentNote, DataBase.FldID_Main.Order_ShipmentNote, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_NotInUse_06, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Responsible, DataBase.FldID_Main.Order_Responsible, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_CustID, DataBase.FldID_Main.Order_CustID, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_ShipperNumber, DataBase.FldID_Main.Order_ShipperNumber, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Status, DataBase.FldID_Main.Order_Status, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.O_Manufacturer, DataBase.FldID_Main.Order_Manufacturer, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_ContactPerson, DataBase.FldID_Main.Order_ContactPerson, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_ManufacturerNumber, DataBase.FldID_Main.Order_ManufacturerNumber, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_DeliveryDate, DataBase.FldID_Main.Order_DeliveryDate, FldFlag.SetMod1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.O_UserDef1, DataBase.FldID_Main.Order_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_UserDef2, DataBase.FldID_Main.Order_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_UserDef3, DataBase.FldID_Main.Order_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Note, DataBase.FldID_Main.Order_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // O_Date ends in "_Date", so _FldType checks whether "O_Time" is a defined
                    // KwdFid. Only if it is does this entry get I_Never.
                    Add_XX(KwdFid.O_Date, DataBase.FldID_Main.Order_Date, FldFlag.SetMod1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.O_NotInUse_20, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_NotInUse_21, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_XX(KwdFid.O_Type, DataBase.FldID_Main.Order_Type, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.O_ShipmentType, DataBase.FldID_Main.Order_ShipmentType, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_XX(KwdFid.O_GUID, DataBase.FldID_Main.Order_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);

                    Add_20(KwdFid.O_UserDef4, DataBase.FldID_Main.Order_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.O_UserDef5, DataBase.FldID_Main.Order_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // The sender, shipping, recipient and billing blocks have no database field.
                    // Each entry becomes T_Str with I_Never in Kwd_20, unless SetModNul holds
                    // T_Mask or E_Spec bits, and none of them appears in Kwd_13.
                    Add_20(KwdFid.O_Sender_Company, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Salutation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Title, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_FirstName, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Name1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Name2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Abreviation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Address1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Address2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_PostCode, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Place, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Country, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_PhoneOffice, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Fax, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_Email, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Sender_WebAddress, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Company, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Salutation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Title, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_FirstName, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Name1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Name2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Abreviation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Address1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Address2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_PostCode, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Place, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Country, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_PhoneOffice, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Fax, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_Email, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Shipping_WebAddress, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Company, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Salutation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Title, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_FirstName, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Name1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Name2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Abreviation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Address1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Address2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_PostCode, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Place, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Country, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_PhoneOffice, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Fax, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_Email, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Recipient_WebAddress, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Company, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Salutation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Title, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_FirstName, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Name1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Name2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Abreviation, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Address1, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Address2, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_PostCode, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Place, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Country, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_PhoneOffice, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Fax, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_Email, FldFlag.SetModNul);
                    Add_20(KwdFid.O_Billing_WebAddress, FldFlag.SetModNul);
                    // Same _Date/_Time pair rule as D_LastStatUpd, here on Order_LastStatUpd.
                    Add_20(KwdFid.O_LastStatUpd_Date, DataBase.FldID_Main.Order_LastStatUpd, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.O_LastStatUpd_Time, DataBase.FldID_Main.Order_LastStatUpd, FldFlag.SetModDef2 | FldFlag.ImpRstFalse);
                    // O_FK_LockSys is Kwd_20 only. It becomes T_Ref_FK if Order_FK_LockSys_ID is
                    // of class Int_ForeignKey.
                    Add_20(KwdFid.O_FK_LockSys, DataBase.FldID_Main.Order_FK_LockSys_ID, FldFlag.Set2);

                    break; 
                #endregion // KW_RID_Order
                #region KW_RID_Conn_Pers_Ord 
                // Conn_Pers_Ord is registered only through Add_13, so its Kwd_20 dictionary stays
                // empty.
                case KeyMagic.Sources.KwdRid.Conn_Pers_Ord:
                    // No ImpAddFix exclusion applies here, so W_RID becomes T_RidAndNo.
                    Add_13(KwdFid.W_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    // If Person_ID and Order_ID are of class Int_PrimaryKey, W_FK_Order gets
                    // T_Ref_Base2 through its ImpRstDef bit. W_FK_Person gets T_Ref_Base1 if its
                    // flag lacks that bit.
                    Add_13(KwdFid.W_FK_Person, DataBase.FldID_Main.Person_ID, FldFlag.Set2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.W_FK_Order, DataBase.FldID_Main.Order_ID, FldFlag.Set2 | FldFlag.ImpRstDef);
                    break; 
                #endregion // KW_RID_Conn_Pers_Ord
                #region KW_RID_JourKey (JournKey) 
                // The key journal exists only in Kwd_20, so the Kwd_13 dictionary stays empty for
                // this module.
                case KeyMagic.Sources.KwdRid.JourKey:
                    // Typed T_RidAndNo because of ImpAddFix.
                    Add_20(KwdFid.JK_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_20(KwdFid.JK_GUID, DataBase.FldID_Main.JourKey_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_20(KwdFid.JK_FK_Key, DataBase.FldID_Main.JourKey_FK_Key_ID, FldFlag.Set2);
                    Add_20(KwdFid.JK_FK_Person, DataBase.FldID_Main.JourKey_FK_Person_ID, FldFlag.Set2);
                    // JK_Date and JK_Time both read JourKey_Date. JK_Time gets I_Never through its
                    // suffix, and JK_Date through the defined JK_Time.
                    Add_20(KwdFid.JK_Date, DataBase.FldID_Main.JourKey_Date, FldFlag.SetMod2 | FldFlag.ExpAddFix);
                    Add_20(KwdFid.JK_Time, DataBase.FldID_Main.JourKey_Date, FldFlag.SetModBoth1);
                    Add_20(KwdFid.JK_StatusOld, DataBase.FldID_Main.JourKey_StatusOld, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_StatusNew, DataBase.FldID_Main.JourKey_StatusNew, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_Comment, DataBase.FldID_Main.JourKey_Comment, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_UserDef1, DataBase.FldID_Main.JourKey_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_UserDef2, DataBase.FldID_Main.JourKey_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_UserDef3, DataBase.FldID_Main.JourKey_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_UserDef4, DataBase.FldID_Main.JourKey_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_UserDef5, DataBase.FldID_Main.JourKey_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Activity, DataBase.FldID_Main.JourKey_Activity, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Note, DataBase.FldID_Main.JourKey_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_Suiting_Unique, DataBase.FldID_Main.JourKey_Key_Desc_VirtDisp, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // Typed T_Article because JourKey_Key_Article contains "Article".
                    Add_20(KwdFid.JK_Key_Article, DataBase.FldID_Main.JourKey_Key_Article, FldFlag.SetModSpec20 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_Repository, DataBase.FldID_Main.JourKey_Key_Repository, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_User, DataBase.FldID_Main.JourKey_Key_User, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_UserDef1, DataBase.FldID_Main.JourKey_Key_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_UserDef2, DataBase.FldID_Main.JourKey_Key_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_UserDef3, DataBase.FldID_Main.JourKey_Key_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_UserDef4, DataBase.FldID_Main.JourKey_Key_UserDef4, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_UserDef5, DataBase.FldID_Main.JourKey_Key_UserDef5, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_ElecDesc, DataBase.FldID_Main.JourKey_Key_ElecDesc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_ElecNo, DataBase.FldID_Main.JourKey_Key_ElecNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_ContNo, DataBase.FldID_Main.JourKey_Key_ContNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_Quantity, DataBase.FldID_Main.JourKey_Key_Quantity, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_Deposit, DataBase.FldID_Main.JourKey_Key_Deposit, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_20(KwdFid.JK_Key_Desc, DataBase.FldID_Main.JourKey_Key_Desc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_Type, DataBase.FldID_Main.JourKey_Key_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_Pers_Name1, DataBase.FldID_Main.JourKey_Person_Name1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Department, DataBase.FldID_Main.JourKey_Person_Department, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Addr1, DataBase.FldID_Main.JourKey_Person_Address1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Addr2, DataBase.FldID_Main.JourKey_Person_Address2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Salutation, DataBase.FldID_Main.JourKey_Person_Salutation, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_UserDef1, DataBase.FldID_Main.JourKey_Person_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_UserDef2, DataBase.FldID_Main.JourKey_Person_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_UserDef3, DataBase.FldID_Main.JourKey_Person_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_UserDef4, DataBase.FldID_Main.JourKey_Person_UserDef4, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_UserDef5, DataBase.FldID_Main.JourKey_Person_UserDef5, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_EMail, DataBase.FldID_Main.JourKey_Person_Email, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Fax, DataBase.FldID_Main.JourKey_Person_Fax, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Company, DataBase.FldID_Main.JourKey_Person_Company, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Function, DataBase.FldID_Main.JourKey_Person_Function, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Abreviation, DataBase.FldID_Main.JourKey_Person_Abreviation, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Country, DataBase.FldID_Main.JourKey_Person_Country, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Name2, DataBase.FldID_Main.JourKey_Person_Name2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Place, DataBase.FldID_Main.JourKey_Person_Place, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_StaffNumber, DataBase.FldID_Main.JourKey_Person_StaffNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Deposit, DataBase.FldID_Main.JourKey_Person_Deposit, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_20(KwdFid.JK_Pers_PostCode, DataBase.FldID_Main.JourKey_Person_PostCode, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_BalanceRest, DataBase.FldID_Main.JourKey_Person_BalanceRest, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_20(KwdFid.JK_Pers_Balance, DataBase.FldID_Main.JourKey_Person_Balance, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_20(KwdFid.JK_Pers_PhoneOffice, DataBase.FldID_Main.JourKey_Person_PhoneOffice, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_PhoneHome, DataBase.FldID_Main.JourKey_Person_PhoneHome, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_Title, DataBase.FldID_Main.JourKey_Person_Title, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_FirstName, DataBase.FldID_Main.JourKey_Person_FirstName, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Pers_WebAddress, DataBase.FldID_Main.JourKey_Person_WebAddress, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_Number, DataBase.FldID_Main.JourKey_LockSys_Number, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_Style, DataBase.FldID_Main.JourKey_LockSys_Style, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_SystemCode, DataBase.FldID_Main.JourKey_LockSys_SystemCode, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_LockSys_ObjAddr1, DataBase.FldID_Main.JourKey_LockSys_ObjAddr1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjAddr2, DataBase.FldID_Main.JourKey_LockSys_ObjAddr2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjCountry, DataBase.FldID_Main.JourKey_LockSys_ObjCountry, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjName1, DataBase.FldID_Main.JourKey_LockSys_ObjName1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjName2, DataBase.FldID_Main.JourKey_LockSys_ObjName2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjPlace, DataBase.FldID_Main.JourKey_LockSys_ObjPlace, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjPostCode, DataBase.FldID_Main.JourKey_LockSys_ObjPostCode, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // No field and no name pattern, so the result is T_Str with I_Never. The
                    // ImpAddFix here does not affect the type.
                    Add_20(KwdFid.JK_LockSys_Struct, FldFlag.SetModDef2 | FldFlag.ImpAddFix | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_LockSys_System, DataBase.FldID_Main.JourKey_LockSys_Info_SysType_Virt, FldFlag.SetModBoth1 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_LockSys_Location, DataBase.FldID_Main.JourKey_LockSys_Info_Location_Virt, FldFlag.SetModDef2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_SystemInfo, DataBase.FldID_Main.JourKey_LockSys_SystemInfo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_Brand, DataBase.FldID_Main.JourKey_LockSys_Brand, FldFlag.SetModSpec12 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_SystemDesc, DataBase.FldID_Main.JourKey_LockSys_SystemDesc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_Desc, DataBase.FldID_Main.JourKey_KeySuiting_Desc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_UserDef1, DataBase.FldID_Main.JourKey_KeySuiting_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_UserDef2, DataBase.FldID_Main.JourKey_KeySuiting_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_UserDef3, DataBase.FldID_Main.JourKey_KeySuiting_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_UserDef4, DataBase.FldID_Main.JourKey_KeySuiting_UserDef4, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_UserDef5, DataBase.FldID_Main.JourKey_KeySuiting_UserDef5, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_Style, DataBase.FldID_Main.JourKey_KeySuiting_Style, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_Number, DataBase.FldID_Main.JourKey_KeySuiting_Number, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_KeySuiting_SuitingType, DataBase.FldID_Main.JourKey_KeySuiting_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JK_KeySuiting_SpecDesc, DataBase.FldID_Main.JourKey_KeySuiting_SpecDesc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_LockSys_ObjNumber, DataBase.FldID_Main.JourKey_LockSys_ObjNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_Epos, DataBase.FldID_Main.JourKey_Key_Epos, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JK_Key_CustomerMatNo, DataBase.FldID_Main.JourKey_Key_CustomerMatNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    break; 
                #endregion // KW_RID_JourKey
                #region KW_RID_JourCyl (JournCyl) 
                // The cylinder journal, Kwd_20 only, with the same structure as the key journal.
                case KeyMagic.Sources.KwdRid.JourCyl:
                    // Typed T_RidAndNo because of ImpAddFix.
                    Add_20(KwdFid.JD_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_20(KwdFid.JD_GUID, DataBase.FldID_Main.JourCyl_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_20(KwdFid.JD_FK_Cyl, DataBase.FldID_Main.JourCyl_FK_Cyl_ID, FldFlag.Set2);
                    Add_20(KwdFid.JD_FK_Build, DataBase.FldID_Main.JourCyl_FK_Build_ID, FldFlag.Set2);
                    // Same date/time split as JK_Date and JK_Time, both on JourCyl_Date.
                    Add_20(KwdFid.JD_Date, DataBase.FldID_Main.JourCyl_Date, FldFlag.SetMod2 | FldFlag.ExpAddFix);
                    Add_20(KwdFid.JD_Time, DataBase.FldID_Main.JourCyl_Date, FldFlag.SetModBoth1);
                    Add_20(KwdFid.JD_StatusOld, DataBase.FldID_Main.JourCyl_StatusOld, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_StatusNew, DataBase.FldID_Main.JourCyl_StatusNew, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_Comment, DataBase.FldID_Main.JourCyl_Comment, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_UserDef1, DataBase.FldID_Main.JourCyl_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_UserDef2, DataBase.FldID_Main.JourCyl_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_UserDef3, DataBase.FldID_Main.JourCyl_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_UserDef4, DataBase.FldID_Main.JourCyl_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_UserDef5, DataBase.FldID_Main.JourCyl_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Activity, DataBase.FldID_Main.JourCyl_Activity, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Note, DataBase.FldID_Main.JourCyl_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_SuitingA_Unique, DataBase.FldID_Main.JourCyl_Cyl_Desc_VirtDispA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_SuitingB_Unique, DataBase.FldID_Main.JourCyl_Cyl_Desc_VirtDispB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // Typed T_Article because JourCyl_Cyl_Article contains "Article".
                    Add_20(KwdFid.JD_Cyl_Article, DataBase.FldID_Main.JourCyl_Cyl_Article, FldFlag.SetModSpec20 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_UserDef1, DataBase.FldID_Main.JourCyl_Cyl_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_UserDef2, DataBase.FldID_Main.JourCyl_Cyl_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_UserDef3, DataBase.FldID_Main.JourCyl_Cyl_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_UserDef4, DataBase.FldID_Main.JourCyl_Cyl_UserDef4, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_UserDef5, DataBase.FldID_Main.JourCyl_Cyl_UserDef5, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_ElecDescA, DataBase.FldID_Main.JourCyl_Cyl_ElecDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_ElecDescB, DataBase.FldID_Main.JourCyl_Cyl_ElecDescB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_ElecNo, DataBase.FldID_Main.JourCyl_Cyl_ElecNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_Quantity, DataBase.FldID_Main.JourCyl_Cyl_Quantity, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_KeyQuantityA, DataBase.FldID_Main.JourCyl_Cyl_KeyQuantityA, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_KeyQuantityB, DataBase.FldID_Main.JourCyl_Cyl_KeyQuantityB, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_RoomDescA, DataBase.FldID_Main.JourCyl_Cyl_RoomDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_RoomDescB, DataBase.FldID_Main.JourCyl_Cyl_RoomDescB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_DoorNumber, DataBase.FldID_Main.JourCyl_Cyl_DoorNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_Desc, DataBase.FldID_Main.JourCyl_Cyl_Desc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_Type, DataBase.FldID_Main.JourCyl_Cyl_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_Cyl_ContNo, DataBase.FldID_Main.JourCyl_Cyl_ContNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_DoorNumber, DataBase.FldID_Main.JourCyl_Build_DoorNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Addr1, DataBase.FldID_Main.JourCyl_Build_Addr1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Addr2, DataBase.FldID_Main.JourCyl_Build_Addr2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_UserDef1, DataBase.FldID_Main.JourCyl_Build_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_UserDef2, DataBase.FldID_Main.JourCyl_Build_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_UserDef3, DataBase.FldID_Main.JourCyl_Build_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_UserDef4, DataBase.FldID_Main.JourCyl_Build_UserDef4, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_UserDef5, DataBase.FldID_Main.JourCyl_Build_UserDef5, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Country, DataBase.FldID_Main.JourCyl_Build_Country, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Renter1, DataBase.FldID_Main.JourCyl_Build_Renter1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Renter2, DataBase.FldID_Main.JourCyl_Build_Renter2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_ObjName1, DataBase.FldID_Main.JourCyl_Build_ObjName1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_ObjName2, DataBase.FldID_Main.JourCyl_Build_ObjName2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Place, DataBase.FldID_Main.JourCyl_Build_Place, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_PostCode, DataBase.FldID_Main.JourCyl_Build_PostCode, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_RoomDescA, DataBase.FldID_Main.JourCyl_Build_RoomDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_RoomDescB, DataBase.FldID_Main.JourCyl_Build_RoomDescB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_RoomNumber, DataBase.FldID_Main.JourCyl_Build_RoomNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Level, DataBase.FldID_Main.JourCyl_Build_Level, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Build_Desc, DataBase.FldID_Main.JourCyl_Build_Desc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_Number, DataBase.FldID_Main.JourCyl_LockSys_Number, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_Style, DataBase.FldID_Main.JourCyl_LockSys_Style, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_SystemCode, DataBase.FldID_Main.JourCyl_LockSys_SystemCode, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_LockSys_ObjAddr1, DataBase.FldID_Main.JourCyl_LockSys_ObjAddr1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjAddr2, DataBase.FldID_Main.JourCyl_LockSys_ObjAddr2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjCountry, DataBase.FldID_Main.JourCyl_LockSys_ObjCountry, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjName1, DataBase.FldID_Main.JourCyl_LockSys_ObjName1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjName2, DataBase.FldID_Main.JourCyl_LockSys_ObjName2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjPlace, DataBase.FldID_Main.JourCyl_LockSys_ObjPlace, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjPostCode, DataBase.FldID_Main.JourCyl_LockSys_ObjPostCode, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // Same as JK_LockSys_Struct: no field, so T_Str with I_Never.
                    Add_20(KwdFid.JD_LockSys_Struct, FldFlag.SetModDef2 | FldFlag.ImpAddFix | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_LockSys_System, DataBase.FldID_Main.JourCyl_LockSys_Info_SysType_Virt, FldFlag.SetModBoth1 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_LockSys_Location, DataBase.FldID_Main.JourCyl_LockSys_Info_Location_Virt, FldFlag.SetModDef2 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_SystemInfo, DataBase.FldID_Main.JourCyl_LockSys_SystemInfo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_Brand, DataBase.FldID_Main.JourCyl_LockSys_Brand, FldFlag.SetModSpec12 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_SystemDesc, DataBase.FldID_Main.JourCyl_LockSys_SystemDesc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_DescA, DataBase.FldID_Main.JourCyl_CylSuiting_DescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef1A, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef1A, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef2A, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef2A, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef3A, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef3A, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef4A, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef4A, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef5A, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef5A, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_StyleA, DataBase.FldID_Main.JourCyl_CylSuiting_StyleA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_NumberA, DataBase.FldID_Main.JourCyl_CylSuiting_NumberA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_SuitingTypeA, DataBase.FldID_Main.JourCyl_CylSuiting_TypeA, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_CylSuiting_SpecDescA, DataBase.FldID_Main.JourCyl_CylSuiting_SpecDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_DescB, DataBase.FldID_Main.JourCyl_CylSuiting_DescB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef1B, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef1B, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef2B, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef2B, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef3B, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef3B, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef4B, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef4B, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_UserDef5B, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef5B, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_StyleB, DataBase.FldID_Main.JourCyl_CylSuiting_StyleB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_NumberB, DataBase.FldID_Main.JourCyl_CylSuiting_NumberB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_CylSuiting_SuitingTypeB, DataBase.FldID_Main.JourCyl_CylSuiting_TypeB, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JD_CylSuiting_SpecDescB, DataBase.FldID_Main.JourCyl_CylSuiting_SpecDescB, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_LockSys_ObjNumber, DataBase.FldID_Main.JourCyl_LockSys_ObjNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JD_Cyl_CustomerMatNo, DataBase.FldID_Main.JourCyl_Cyl_CustomerMatNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    break; 
                #endregion // KW_RID_JourCyl
                #region KW_RID_JourOrd (JournOrd) 
                // The order journal, Kwd_20 only.
                case KeyMagic.Sources.KwdRid.JourOrd:
                    Add_20(KwdFid.JS_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_20(KwdFid.JS_GUID, DataBase.FldID_Main.JourOrd_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    Add_20(KwdFid.JS_FK_Order, DataBase.FldID_Main.JourOrd_FK_Order_ID, FldFlag.Set2);

                    // "JS_Date" minus "_Date" is "JS", and "JS_Time" is defined, so both of these
                    // entries get I_Never.
                    Add_20(KwdFid.JS_Date, DataBase.FldID_Main.JourOrd_Date, FldFlag.SetMod2 | FldFlag.ExpAddFix);
                    Add_20(KwdFid.JS_Time, DataBase.FldID_Main.JourOrd_Date, FldFlag.SetModBoth1);
                    Add_20(KwdFid.JS_StatusOld, DataBase.FldID_Main.JourOrd_StatusOld, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_StatusNew, DataBase.FldID_Main.JourOrd_StatusNew, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_Comment, DataBase.FldID_Main.JourOrd_Comment, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_UserDef1, DataBase.FldID_Main.JourOrd_UserDef1, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_UserDef2, DataBase.FldID_Main.JourOrd_UserDef2, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_UserDef3, DataBase.FldID_Main.JourOrd_UserDef3, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_UserDef4, DataBase.FldID_Main.JourOrd_UserDef4, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_UserDef5, DataBase.FldID_Main.JourOrd_UserDef5, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Activity, DataBase.FldID_Main.JourOrd_Activity, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Note, DataBase.FldID_Main.JourOrd_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    // JS_Ord_Date ends in "_Date", so it gets I_Never only if "JS_Ord_Time" is a
                    // defined KwdFid. Otherwise it keeps its flag's I_Mask bits.
                    Add_20(KwdFid.JS_Ord_Date, DataBase.FldID_Main.JourOrd_Order_Date, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_Ord_ContactPerson, DataBase.FldID_Main.JourOrd_Order_ContactPerson, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_Kind, DataBase.FldID_Main.JourOrd_Order_Kind, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_ManufacturerNumber, DataBase.FldID_Main.JourOrd_Order_ManufacturerNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_Number, DataBase.FldID_Main.JourOrd_Order_Number, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_Type, DataBase.FldID_Main.JourOrd_Order_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_Ord_UserDef1, DataBase.FldID_Main.JourOrd_Order_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_UserDef2, DataBase.FldID_Main.JourOrd_Order_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_UserDef3, DataBase.FldID_Main.JourOrd_Order_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_UserDef4, DataBase.FldID_Main.JourOrd_Order_UserDef4, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_UserDef5, DataBase.FldID_Main.JourOrd_Order_UserDef5, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_Responsible, DataBase.FldID_Main.JourOrd_Order_Responsible, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_Manufacturer, DataBase.FldID_Main.JourOrd_Order_Manufacturer, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_Commission, DataBase.FldID_Main.JourOrd_Order_Commission, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_CustID, DataBase.FldID_Main.JourOrd_Order_CustID, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_ShipperNumber, DataBase.FldID_Main.JourOrd_Order_ShipperNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.JS_Ord_DeliveryDate, DataBase.FldID_Main.JourOrd_Order_DeliveryDate, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_Ord_Date_Target, DataBase.FldID_Main.JourOrd_Order_Date_Target, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_Ord_ShipmentType, DataBase.FldID_Main.JourOrd_Order_ShipmentType, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.JS_Ord_ShipmentNote, DataBase.FldID_Main.JourOrd_Order_ShipmentNote, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    break; 
                #endregion // KW_RID_JourOrd
                #region KW_RID_Journal (Journ_All) 
                // The combined journal exists only in Kwd_13. Here _MakeDict accepts several
                // FldID_Main values and keys each MyFldMain by its table's KwdRid through
                // Tbl2KwdRid, so one keyword can refer to fields in several journal tables.
                case KeyMagic.Sources.KwdRid.Journal:
                    // No ImpAddFix is passed, so J_RID becomes T_Rid, unless SetMod2 carries that
                    // bit or T_Mask or E_Spec bits.
                    Add_13(KwdFid.J_RID, FldFlag.SetMod2);
                    // Three tables. _FldType takes the type from whichever entry the enumeration
                    // yields first and does not look at the others. Because J_Time is defined,
                    // J_Date also gets I_Never.
                    Add_13(KwdFid.J_Date, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_Date, DataBase.FldID_Main.JourCyl_Date, DataBase.FldID_Main.JourOrd_Date }, FldFlag.SetMod2 | FldFlag.ExpAddFix);
                    Add_13(KwdFid.J_Time, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_Date, DataBase.FldID_Main.JourCyl_Date, DataBase.FldID_Main.JourOrd_Date }, FldFlag.SetModBoth1);
                    Add_13(KwdFid.J_Comment, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_Comment, DataBase.FldID_Main.JourCyl_Comment, DataBase.FldID_Main.JourOrd_Comment }, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_StatusOld, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_StatusOld, DataBase.FldID_Main.JourCyl_StatusOld, DataBase.FldID_Main.JourOrd_StatusOld }, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_StatusNew, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_StatusNew, DataBase.FldID_Main.JourCyl_StatusNew, DataBase.FldID_Main.JourOrd_StatusNew }, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    // Only the key and cylinder journal tables are listed. The map therefore has
                    // two entries, and an order-journal record has no field for this keyword.
                    Add_13(KwdFid.J_LockSys_Mech_Brand, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Brand, DataBase.FldID_Main.JourCyl_LockSys_Brand }, FldFlag.SetModSpec12 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_LockSys_Mech_System, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Info_SysType_Virt, DataBase.FldID_Main.JourCyl_LockSys_Info_SysType_Virt }, FldFlag.SetModBoth1 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_Number, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Number, DataBase.FldID_Main.JourCyl_LockSys_Number }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_SystemCode, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_SystemCode, DataBase.FldID_Main.JourCyl_LockSys_SystemCode }, FldFlag.SetModSpec9 | FldFlag.ImpAddFix);
                    // The single-id overload also goes through the Journal branch of _MakeDict.
                    // The one field is keyed by its table's KwdRid, not by Journal.
                    Add_13(KwdFid.J_Pers_Name1, DataBase.FldID_Main.JourKey_Person_Name1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_FirstName, DataBase.FldID_Main.JourKey_Person_FirstName, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Company, DataBase.FldID_Main.JourKey_Person_Company, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Department, DataBase.FldID_Main.JourKey_Person_Department, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Function, DataBase.FldID_Main.JourKey_Person_Function, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_StaffNumber, DataBase.FldID_Main.JourKey_Person_StaffNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_ElecDesc, DataBase.FldID_Main.JourKey_Key_ElecDesc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_ContNo, DataBase.FldID_Main.JourKey_Key_ContNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_ElecNo, DataBase.FldID_Main.JourKey_Key_ElecNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // The name contains "_NotInUse_" and there is no field, so the result is
                    // T_Empty, unless SetModSpec217 already carries T_Mask or E_Spec bits.
                    Add_13(KwdFid.J_NotInUse_19, FldFlag.SetModSpec217);
                    Add_13(KwdFid.J_Key_Quantity, DataBase.FldID_Main.JourKey_Key_Quantity, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_KeySuiting_Unique, DataBase.FldID_Main.JourKey_KeySuiting_Unique_VirtDisp, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_KeySuiting_Desc, DataBase.FldID_Main.JourKey_KeySuiting_Desc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_KeySuiting_Number, DataBase.FldID_Main.JourKey_KeySuiting_Number, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_KeySuiting_SpecDesc, DataBase.FldID_Main.JourKey_KeySuiting_SpecDesc, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_KeySuiting_Style, DataBase.FldID_Main.JourKey_KeySuiting_Style, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Note, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_Note, DataBase.FldID_Main.JourCyl_Note, DataBase.FldID_Main.JourOrd_Note }, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_FK_Person, DataBase.FldID_Main.JourKey_FK_Person_ID, FldFlag.Set2);
                    Add_13(KwdFid.J_FK_Key, DataBase.FldID_Main.JourKey_FK_Key_ID, FldFlag.Set2);
                    Add_13(KwdFid.J_LastUser, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LastUser, DataBase.FldID_Main.JourCyl_LastUser, DataBase.FldID_Main.JourOrd_LastUser }, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_FK_Cyl, DataBase.FldID_Main.JourCyl_FK_Cyl_ID, FldFlag.Set2 | FldFlag.ExpAddFix);
                    // No field, and "J_FK_KeySuiting" matches no pattern, so it gets T_Str rather
                    // than a reference type. The same holds for J_FK_CylSuiting and
                    // J_FK_LockSys_Mech/Elec below.
                    Add_13(KwdFid.J_FK_KeySuiting, FldFlag.Set2);
                    Add_13(KwdFid.J_FK_CylSuiting, FldFlag.Set2);
                    Add_13(KwdFid.J_FK_Order, DataBase.FldID_Main.JourOrd_FK_Order_ID, FldFlag.Set2);
                    Add_13(KwdFid.J_FK_Build, DataBase.FldID_Main.JourCyl_FK_Build_ID, FldFlag.Set2);
                    Add_13(KwdFid.J_FK_LockSys_Mech, FldFlag.Set2);
                    Add_13(KwdFid.J_FK_LockSys_Elec, FldFlag.Set2);
                    Add_13(KwdFid.J_JournalType, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_Cyl_RoomDescA, DataBase.FldID_Main.JourCyl_Cyl_RoomDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_39, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_DoorNumber, DataBase.FldID_Main.JourCyl_Cyl_DoorNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_ElecNo, DataBase.FldID_Main.JourCyl_Cyl_ElecNo, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_ElecDescA, DataBase.FldID_Main.JourCyl_Cyl_ElecDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_43, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_44, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_45, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_46, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_Quantity, DataBase.FldID_Main.JourCyl_Cyl_Quantity, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_KeyQuantity, DataBase.FldID_Main.JourCyl_Cyl_KeyQuantityA, FldFlag.SetModSpec9 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_UserDef1, DataBase.FldID_Main.JourCyl_Cyl_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // No field, so T_Str with I_Never.
                    Add_13(KwdFid.J_Cyl_CylType, FldFlag.SetModDef2 | FldFlag.ImpAddFix | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_51, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_52, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_UniqueA, DataBase.FldID_Main.JourCyl_CylSuiting_Unique_VirtDispA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_DescA, DataBase.FldID_Main.JourCyl_CylSuiting_DescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_NumberA, DataBase.FldID_Main.JourCyl_CylSuiting_NumberA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_SpecDescA, DataBase.FldID_Main.JourCyl_CylSuiting_SpecDescA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_StyleA, DataBase.FldID_Main.JourCyl_CylSuiting_StyleA, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_UserDef1A, DataBase.FldID_Main.JourCyl_CylSuiting_UserDef1A, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_CylSuiting_SuitingTypeA, DataBase.FldID_Main.JourCyl_CylSuiting_TypeA, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_KeySuiting_UserDef1, DataBase.FldID_Main.JourKey_KeySuiting_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_KeySuiting_SuitingType, DataBase.FldID_Main.JourKey_KeySuiting_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_Build_ObjName1, DataBase.FldID_Main.JourCyl_Build_ObjName1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_ObjName2, DataBase.FldID_Main.JourCyl_Build_ObjName2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_DoorNumber, DataBase.FldID_Main.JourCyl_Build_DoorNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_Level, DataBase.FldID_Main.JourCyl_Build_Level, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_Renter1, DataBase.FldID_Main.JourCyl_Build_Renter1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_Addr1, DataBase.FldID_Main.JourCyl_Build_Addr1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_PostCode, DataBase.FldID_Main.JourCyl_Build_PostCode, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_Place, DataBase.FldID_Main.JourCyl_Build_Place, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_UserDef1, DataBase.FldID_Main.JourCyl_Build_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_LockSys_Mech_Style, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Style, DataBase.FldID_Main.JourCyl_LockSys_Style }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_SystemInfo, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_SystemInfo, DataBase.FldID_Main.JourCyl_LockSys_SystemInfo }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_73, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_LockSys_Mech_ObjName1, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjName1, DataBase.FldID_Main.JourCyl_LockSys_ObjName1 }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_ObjName2, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjName2, DataBase.FldID_Main.JourCyl_LockSys_ObjName2 }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_ObjAddr1, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjAddr1, DataBase.FldID_Main.JourCyl_LockSys_ObjAddr1 }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_ObjPostCode, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjPostCode, DataBase.FldID_Main.JourCyl_LockSys_ObjPostCode }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_ObjPlace, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjPlace, DataBase.FldID_Main.JourCyl_LockSys_ObjPlace }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Mech_ObjCountry, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjCountry, DataBase.FldID_Main.JourCyl_LockSys_ObjCountry }, FldFlag.SetModSpec9 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_80, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_81, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // Uses the same two fields as J_LockSys_Mech_System but different flags. The
                    // Elec keywords below reuse the same fields again.
                    Add_13(KwdFid.J_LockSys_Mech_SystemType, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Info_SysType_Virt, DataBase.FldID_Main.JourCyl_LockSys_Info_SysType_Virt }, FldFlag.SetAll | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_Brand, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Brand, DataBase.FldID_Main.JourCyl_LockSys_Brand }, FldFlag.SetModSpec12 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_LockSys_Elec_System, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Info_SysType_Virt, DataBase.FldID_Main.JourCyl_LockSys_Info_SysType_Virt }, FldFlag.SetModBoth1 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_Number, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Number, DataBase.FldID_Main.JourCyl_LockSys_Number }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_SystemCode, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_SystemCode, DataBase.FldID_Main.JourCyl_LockSys_SystemCode }, FldFlag.SetModSpec20 | FldFlag.ImpAddFix);
                    Add_13(KwdFid.J_LockSys_Elec_Style, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Style, DataBase.FldID_Main.JourCyl_LockSys_Style }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_SystemInfo, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_SystemInfo, DataBase.FldID_Main.JourCyl_LockSys_SystemInfo }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_89, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_LockSys_Elec_ObjName1, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjName1, DataBase.FldID_Main.JourCyl_LockSys_ObjName1 }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_ObjName2, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjName2, DataBase.FldID_Main.JourCyl_LockSys_ObjName2 }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_ObjAddr1, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjAddr1, DataBase.FldID_Main.JourCyl_LockSys_ObjAddr1 }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_ObjPostCode, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjPostCode, DataBase.FldID_Main.JourCyl_LockSys_ObjPostCode }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_ObjPlace, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjPlace, DataBase.FldID_Main.JourCyl_LockSys_ObjPlace }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_LockSys_Elec_ObjCountry, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_ObjCountry, DataBase.FldID_Main.JourCyl_LockSys_ObjCountry }, FldFlag.SetModSpec20 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_96, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_97, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_LockSys_Elec_SystemType, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_LockSys_Info_SysType_Virt, DataBase.FldID_Main.JourCyl_LockSys_Info_SysType_Virt }, FldFlag.SetAll | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_99, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_100, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_User, DataBase.FldID_Main.JourKey_Key_User, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_Repository, DataBase.FldID_Main.JourKey_Key_Repository, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_UserDef1, DataBase.FldID_Main.JourKey_Key_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_104, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_105, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_106, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_107, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_108, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_109, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_110, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_111, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // No field and a plain name, so T_Str with I_Never.
                    Add_13(KwdFid.J_Key_KeyType, FldFlag.SetAll | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_Deposit, DataBase.FldID_Main.JourKey_Key_Deposit, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_13(KwdFid.J_Pers_Address1, DataBase.FldID_Main.JourKey_Person_Address1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_PostCode, DataBase.FldID_Main.JourKey_Person_PostCode, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Place, DataBase.FldID_Main.JourKey_Person_Place, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_PhoneHome, DataBase.FldID_Main.JourKey_Person_PhoneHome, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_PhoneOffice, DataBase.FldID_Main.JourKey_Person_PhoneOffice, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Fax, DataBase.FldID_Main.JourKey_Person_Fax, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Deposit, DataBase.FldID_Main.JourKey_Person_Deposit, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_13(KwdFid.J_Pers_UserDef1, DataBase.FldID_Main.JourKey_Person_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Country, DataBase.FldID_Main.JourKey_Person_Country, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_123, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_124, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_125, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_126, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_127, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_128, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_129, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_130, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_131, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_132, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_133, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_134, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_135, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_136, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_137, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_138, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_Kind, DataBase.FldID_Main.JourOrd_Order_Kind, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_Commission, DataBase.FldID_Main.JourOrd_Order_Commission, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_Number, DataBase.FldID_Main.JourOrd_Order_Number, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    // J_Order_Date gets I_Never only if "J_Order_Time" is a defined KwdFid.
                    Add_13(KwdFid.J_Order_Date, DataBase.FldID_Main.JourOrd_Order_Date, FldFlag.SetMod2 | FldFlag.ExpAddFix);
                    Add_13(KwdFid.J_Order_Date_Target, DataBase.FldID_Main.JourOrd_Order_Date_Target, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_Order_ShipmentNote, DataBase.FldID_Main.JourOrd_Order_ShipmentNote, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_145, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_Responsible, DataBase.FldID_Main.JourOrd_Order_Responsible, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_CustID, DataBase.FldID_Main.JourOrd_Order_CustID, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_ShipperNumber, DataBase.FldID_Main.JourOrd_Order_ShipperNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_Manufacturer, DataBase.FldID_Main.JourOrd_Order_Manufacturer, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_ContactPerson, DataBase.FldID_Main.JourOrd_Order_ContactPerson, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_ManufacturerNumber, DataBase.FldID_Main.JourOrd_Order_ManufacturerNumber, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_DeliveryDate, DataBase.FldID_Main.JourOrd_Order_DeliveryDate, FldFlag.SetModDef2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_Order_UserDef1, DataBase.FldID_Main.JourOrd_Order_UserDef1, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_UserDef2, DataBase.FldID_Main.JourOrd_Order_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_UserDef3, DataBase.FldID_Main.JourOrd_Order_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_156, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_157, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Activity, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_Activity, DataBase.FldID_Main.JourCyl_Activity, DataBase.FldID_Main.JourOrd_Activity }, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_159, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_160, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_BalanceRest, DataBase.FldID_Main.JourKey_Person_BalanceRest, FldFlag.SetMod2 | FldFlag.ImpRstFalse);
                    Add_13(KwdFid.J_NotInUse_162, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_163, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_164, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_165, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_166, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_167, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_168, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_169, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_170, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_171, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Email, DataBase.FldID_Main.JourKey_Person_Email, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_Abreviation, DataBase.FldID_Main.JourKey_Person_Abreviation, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Pers_UserDef2, DataBase.FldID_Main.JourKey_Person_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_UserDef2, DataBase.FldID_Main.JourCyl_Build_UserDef2, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Build_UserDef3, DataBase.FldID_Main.JourCyl_Build_UserDef3, FldFlag.SetModSpec10 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Key_Article, DataBase.FldID_Main.JourKey_Key_Article, FldFlag.SetModSpec20 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Cyl_Article, DataBase.FldID_Main.JourCyl_Cyl_Article, FldFlag.SetModSpec20 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_Order_Type, DataBase.FldID_Main.JourOrd_Order_Type, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_Order_ShipmentType, DataBase.FldID_Main.JourOrd_Order_ShipmentType, FldFlag.SetMod2 | FldFlag.ImpRstDef);
                    Add_13(KwdFid.J_NotInUse_181, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    Add_13(KwdFid.J_NotInUse_182, FldFlag.SetMod2 | FldFlag.ImpRstNul);
                    // The GUID spans all three journal tables. If the first enumerated field is of
                    // class Guid, the result is T_Guid | X_BaseGuid | X_PossibleID.
                    Add_13(KwdFid.J_GUID, new DataBase.FldID_Main[] { DataBase.FldID_Main.JourKey_GUID, DataBase.FldID_Main.JourCyl_GUID, DataBase.FldID_Main.JourOrd_GUID }, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    break; 
                #endregion // KW_RID_Journal
                #region KW_RID_Epos
                // Epos fields exist only in Kwd_20.
                case KeyMagic.Sources.KwdRid.Epos:
                    // Typed T_RidAndNo because of ImpAddFix.
                    Add_20(KwdFid.EP_RID, FldFlag.SetModDef1 | FldFlag.ImpAddFix);
                    Add_20(KwdFid.EP_Desc, DataBase.FldID_Main.Epos_Desc, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.EP_Status, DataBase.FldID_Main.Epos_Status, FldFlag.SetModDef1 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.EP_FK_LockSys, DataBase.FldID_Main.Epos_FK_LockSys_ID, FldFlag.Set2);
                    Add_20(KwdFid.EP_MediaType, DataBase.FldID_Main.Epos_MediaType, FldFlag.SetModSpec10 | FldFlag.ImpRstDef);
                    Add_20(KwdFid.EP_Note, DataBase.FldID_Main.Epos_Note, FldFlag.SetModDef1 | FldFlag.ImpRstNul);
                    Add_20(KwdFid.EP_GUID, DataBase.FldID_Main.Epos_GUID, FldFlag.Set2 | FldFlag.ImpAddFix | FldFlag.ExpAddFix);
                    break; 
                #endregion // KW_RID_Epos
                #region KwdRid.ignored
                // Ignored registers nothing. Both dictionaries stay empty and no debug message
                // appears.
                case KwdRid.Ignored:
                    break;
                #endregion // KwdRid.ignored
                #region case default
                // Any other Rid shows a debug message and leaves both dictionaries empty.
                // Construction still completes.
                default:
                    CommonClasses.MyEnvironment.ShowDebugMsgBox(string.Format("KwdRid {0} not implemented", Rid));
                    break; 
		        #endregion // case default
            }

            // --- Check field ImpModes, just for debugging purposes
            if (CommonClasses.MyEnvironment.p_IsWorkstation_Intern)
            {
                // Runs only when p_IsWorkstation_Intern is set. For each version it walks the
                // sorted entries in order and compares FldOff with a running counter.
                foreach (var KvP in m_Dict_Fld)
                {
                    // The counter restarts for each version, so both dictionaries are expected to
                    // number their entries from zero.
                    int Off = 0;
                    foreach (var E in KvP.Value.p_List)
                    {
                        // The post-increment compares before advancing, so the third entry must
                        // have FldOff 2. The first mismatch shows a box and stops the offset check
                        // for that version, so later mismatches there go unreported.
                        if (E.FldOff != Off++) { CommonClasses.MyEnvironment.ShowDebugMsgBox(); break; }
                        // An ImpMode of zero is reported for each affected entry, independently of
                        // the offset check.
                        if ((long)E.ImpMode == 0) { CommonClasses.MyEnvironment.ShowDebugMsgBox(); }
                    }
                }
            }
        }

        /// <summary>
        /// Computes the final flag through _FldType once, builds one MyKwdInfoFid, and adds it
        /// under kwdfid to each version listed in Vers. An empty Vers adds nothing. Dict may be
        /// null when the keyword has no database field.
        /// </summary>
        private void _Add(KeyMagic.Sources.KwdFid kwdfid, CommonClasses.MyDictionary<KeyMagic.Sources.KwdRid, KeyMagic.Sources.DataBase.MyFldMain> Dict, FldFlag Flag, params ImpExpVers[] Vers)
        {
            var Info = new MyKwdInfoFid(kwdfid, Dict, _FldType(kwdfid, Dict, Flag));
            foreach (KeyMagic.Sources.ImpExpVers Ver in Vers)
            {
                m_Dict_Fld[Ver].Add(kwdfid, Info);
            }
        }

        /// <summary>
        /// The first matching rule wins, in this order: existing T_Mask bits, E_Spec, no database
        /// field (name patterns), mapper membership, the Article name test, and finally the field's
        /// type class. The date/time rule before the mapper check only rewrites the I_Mask part and
        /// then lets the later rules run.
        /// </summary>
        private FldFlag _FldType(KwdFid kwdfid, CommonClasses.MyDictionary<KwdRid, DataBase.MyFldMain> Dict, FldFlag Flag)
        {
            // A flag that already holds any T_Mask bit is returned unchanged. A caller-supplied
            // type therefore overrides every rule below, including the I_Never rewrite.
            if ((Flag & FldFlag.T_Mask) != 0) return Flag;
            string Name = kwdfid.ToString();
            // E_Spec is tested before the null check. Such entries get T_Spec whether or not they
            // have a field, and their I_Mask bits are left alone.
            if ((Flag & FldFlag.E_Mask) == FldFlag.E_Spec) return Flag | FldFlag.T_Spec;
            // Covers null from _MakeDict (no id, or several ids outside Journal) as well as an
            // empty map.
            if (Dict == null || Dict.Count == 0)
            {
                // The caller's I_Mask bits are cleared and replaced by I_Never before any name
                // test.
                Flag = (Flag & ~FldFlag.I_Mask) | FldFlag.I_Never;
                // ImpAddFix is tested after the I_Mask rewrite, so it counts only if it lies
                // outside I_Mask. Example: K_RID in Kwd_20 (SetModDef1 | ImpAddFix) gives
                // T_RidAndNo, while H_RID gives T_Rid despite ImpAddFix.
                if (Name.EndsWith("_RID")) return Flag | (((Flag & FldFlag.ImpAddFix) != 0 && kwdfid != KwdFid.H_RID) ? FldFlag.T_RidAndNo : FldFlag.T_Rid);
                if (Name.StartsWith("H_ID_")) return Flag | FldFlag.T_HdrID;
                if (Name.Contains("_FK_OrderItem")) return Flag | FldFlag.T_Ref_OrderItem;
                // Both placeholder-like name patterns map to T_Empty. "_NotInUse_" is checked
                // together with "_Exos_", so either substring is enough.
                if (Name.Contains("_NotInUse_") || Name.Contains("_Exos_")) return Flag | FldFlag.T_Empty;
                return Flag | FldFlag.T_Str;
            }
            // Example: "JK_Date".Substring(0, 7 - 5) is "JK", and "JK_Time" is a defined name, so
            // JK_Date gets I_Never. "D_ReminderDate" does not end in "_Date" and is never tested.
            // Enum.IsDefined with a string argument checks member names.
            if (Name.EndsWith("_Time") || (Name.EndsWith("_Date") && Enum.IsDefined(typeof(KwdFid), Name.Substring(0, Name.Length - 5) + "_Time")))
                Flag = (Flag & ~FldFlag.I_Mask) | FldFlag.I_Never;
            // A KwdFid known to the owning MyKwd's mapper is T_Map regardless of its database
            // type. This check runs ahead of the Article and type-class rules.
            if (m_Kwd.m_Dict_Mapper.ContainsKey(kwdfid)) return Flag | FldFlag.T_Map;
            DataBase.MyFldMain Fld = null;
            // Only the first entry the enumeration yields decides the type. For Journal keywords
            // with several tables, the other fields are not consulted.
            foreach (var KvP in Dict) { Fld = KvP.Value; break; }
            // Tests the FldID name, not the KwdFid. Both Cyl_Article and JourKey_Key_Article
            // contain "Article" and become T_Article.
            if (Fld.p_FldID.ToString().Contains("Article")) return Flag | FldFlag.T_Article;
            switch (Fld.p_TypeClass)
            {
                case DataBase.FldTypeClass.Bool: return Flag | FldFlag.T_Bool_Empty;
                case DataBase.FldTypeClass.Int: return Flag | FldFlag.T_Int;
                case DataBase.FldTypeClass.Int_Enum: return Flag | FldFlag.T_Map;
                case DataBase.FldTypeClass.Int_ForeignKey: return Flag | FldFlag.T_Ref_FK;
                // Primary-key fields split on ImpRstDef: with the bit set the type is T_Ref_Base2,
                // otherwise T_Ref_Base1.
                case DataBase.FldTypeClass.Int_PrimaryKey: return Flag | (((Flag & FldFlag.ImpRstDef) != 0) ? FldFlag.T_Ref_Base2 : FldFlag.T_Ref_Base1);
                case DataBase.FldTypeClass.Guid: return Flag | FldFlag.T_Guid | FldFlag.X_BaseGuid | FldFlag.X_PossibleID;
                case DataBase.FldTypeClass.Float:
                case DataBase.FldTypeClass.Double: return Flag | FldFlag.T_Float;
                case DataBase.FldTypeClass.Container:
                case DataBase.FldTypeClass.Container_Compressed: return Flag | FldFlag.T_Str_Cont;
                case DataBase.FldTypeClass.DateTime:
                case DataBase.FldTypeClass.DateTime_Auto:
                // Date-like classes use the keyword's suffix: names ending in "_Time" become
                // T_Time and all others T_Date. That is how K_LastStatUpd_Time and
                // K_LastStatUpd_Date on one field end up with different types.
                case DataBase.FldTypeClass.Timestamp: return Flag | (Name.EndsWith("_Time") ? FldFlag.T_Time : FldFlag.T_Date);
                // Same suffix rule for DateTime_EmptyAllowed, giving the empty-allowed date and
                // time types.
                case DataBase.FldTypeClass.DateTime_EmptyAllowed: return Flag | (Name.EndsWith("_Time") ? FldFlag.T_TimeEmpty : FldFlag.T_DateEmpty);
                // Every other type class, including ones added to FldTypeClass later, falls back
                // to T_Str.
                default: return Flag | FldFlag.T_Str;
            }
        }

        /// <summary>
        /// Orders modules ascending by MyImpExp_KWD.KwdRid2Order of their KwdRid, and returns 0
        /// when the order values are equal. Other must not be null, since reading Other.KwdRid on
        /// null throws a NullReferenceException.
        /// </summary>
        public int CompareTo(MyKwdMod Other)
        {
            int Int = MyImpExp_KWD.KwdRid2Order(this.KwdRid);  // sort by order
            int OtherInt = MyImpExp_KWD.KwdRid2Order(Other.KwdRid);
            return (Int.CompareTo(OtherInt));
        }
        /// <summary>
        /// Dict Key -> Rid, Dict Val -> MyFldMain
        /// </summary>
        private CommonClasses.MyDictionary<KeyMagic.Sources.KwdRid, KeyMagic.Sources.DataBase.MyFldMain> _MakeDict
            (params KeyMagic.Sources.DataBase.FldID_Main[] Fid)
        {
            // Returns null rather than an empty map when there are no ids. _FldType treats null
            // and empty the same way.
            if (Fid == null || Fid.Length == 0) return null;
            var tmpDict = new CommonClasses.MyDictionary<KeyMagic.Sources.KwdRid, KeyMagic.Sources.DataBase.MyFldMain>();
            // Reads KwdRid from m_Info, so whether several tables are accepted depends on this
            // module's rid, not on the ids passed in.
            if (KwdRid == KwdRid.Journal) // Accept multiple Db-tables
            {
                // Each MyFldMain is keyed by the KwdRid that Tbl2KwdRid gives for its table. Two
                // ids whose tables map to the same KwdRid would produce a duplicate key in
                // tmpDict.
                foreach (var Fld in DataBase.MyFldMain.GetList(Fid))
                {
                    tmpDict.Add(MyImpExp_KWD.Tbl2KwdRid(Fld.p_Tbl), Fld);
                }
            }
            else // Accept only one Db-table
            {
                // Outside Journal, several ids are rejected with a debug box and null. The keyword
                // is then registered as though it had no field, so it gets I_Never and a
                // name-based type.
                if (Fid.Length > 1) { CommonClasses.MyEnvironment.ShowDebugMsgBox(); return null; }
                // The single field is keyed by this module's KwdRid, not by its table's rid. For
                // example, Suiting_Desc sits under KeySuiting in a KeySuiting module.
                tmpDict.Add(KwdRid, DataBase.MyFldMain.Get(Fid[0]));
            }
            return tmpDict;
        }

        /// <summary>
        /// One field and one flag for both versions: a single _Add call covers Kwd_13 and Kwd_20
        /// with the same computed flag.
        /// </summary>
        private void Add_XX(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.DataBase.FldID_Main fid, KeyMagic.Sources.FldFlag Flag_XX)
        {
            _Add(kwdfid, _MakeDict(fid), Flag_XX, ImpExpVers.Kwd_13, ImpExpVers.Kwd_20);
        }
        /// <summary>
        /// Both versions with no field: the entry always takes the name-based branch of _FldType.
        /// </summary>
        private void Add_XX(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.FldFlag Flag_XX)
        {
            _Add(kwdfid, null, Flag_XX, ImpExpVers.Kwd_13, ImpExpVers.Kwd_20);
        }
        /// <summary>
        /// No field, with a different flag per version. Two _Add calls run, so each version gets
        /// its own MyKwdInfoFid and its own _FldType result.
        /// </summary>
        private void Add_XX(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.FldFlag Flag_13, KeyMagic.Sources.FldFlag Flag_20)
        {
            _Add(kwdfid, null, Flag_13, ImpExpVers.Kwd_13);
            _Add(kwdfid, null, Flag_20, ImpExpVers.Kwd_20);
        }
        /// <summary>
        /// The field is applied only to Kwd_20. The Kwd_13 entry is built without it and takes the
        /// name-based branch (I_Never, usually T_Str).
        /// </summary>
        private void Add_XX(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.DataBase.FldID_Main fid_20, KeyMagic.Sources.FldFlag Flag_13, KeyMagic.Sources.FldFlag Flag_20)
        {
            _Add(kwdfid, null, Flag_13, ImpExpVers.Kwd_13);
            _Add(kwdfid, _MakeDict(fid_20), Flag_20, ImpExpVers.Kwd_20);
        }


        /// <summary>
        /// Kwd_13 only, without a field.
        /// </summary>
        private void Add_13(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.FldFlag Flag_13)
        {
            _Add(kwdfid, null, Flag_13, ImpExpVers.Kwd_13);
        }

        /// <summary>
        /// Kwd_13 only, with one field. Under Journal that field is keyed by its table's rid.
        /// </summary>
        private void Add_13(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.DataBase.FldID_Main fid, KeyMagic.Sources.FldFlag Flag_13)
        {
            _Add(kwdfid, _MakeDict(fid), Flag_13, ImpExpVers.Kwd_13);
        }

        /// <summary>
        /// Array overload used by the Journal list to pass fields from several tables. The array
        /// reaches _MakeDict as its params argument.
        /// </summary>
        private void Add_13(KeyMagic.Sources.KwdFid kwdfid, DataBase.FldID_Main[] fid, FldFlag Flag_13)
        {
            _Add(kwdfid, _MakeDict(fid), Flag_13, ImpExpVers.Kwd_13);
        }

        /// <summary>
        /// Kwd_20 only, with one field keyed by this module's rid.
        /// </summary>
        private void Add_20(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.DataBase.FldID_Main fid, KeyMagic.Sources.FldFlag Flag_20)
        {
            _Add(kwdfid, _MakeDict(fid), Flag_20, ImpExpVers.Kwd_20);
        }

        /// <summary>
        /// Kwd_20 only, without a field. The type comes from name patterns such as "_RID",
        /// "_FK_OrderItem" or "_Exos_".
        /// </summary>
        private void Add_20(KeyMagic.Sources.KwdFid kwdfid, KeyMagic.Sources.FldFlag Flag_20)
        {
            _Add(kwdfid, null, Flag_20, ImpExpVers.Kwd_20);
        }
    }
}
