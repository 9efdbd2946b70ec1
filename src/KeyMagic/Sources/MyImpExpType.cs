/*
 * Builds a fixed catalogue of import/export variants and narrows it to those offered for the
 * current table, row selection and file version. Each MyImpExpTypeItem keeps its behaviour in one
 * flag word, read through the Mode and Format masks and the per-flag properties. MyImpExpType runs
 * two filter stages: _LoadList1 filters PopulateList by table and selected rows, then _LoadList2
 * filters that result by file version. _GetSel then picks a default item. Init_ForExport must run
 * first, because OnVersChange, GetComboBoxList and _LoadList2 read the lists it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using KeyMagic.Sources.DataBase;

using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources
{
    /// <summary>
    /// One selectable variant. Several items can share an ImpExpType (List_LockSys appears once
    /// with keyword "5" and once with an empty keyword), so the keyword and flag word, not the
    /// type, tell them apart.
    /// </summary>
    public class MyImpExpTypeItem
    {        
        /// <summary>
        /// Compared directly against ImpExpType values in _LoadList1 and _GetSel, so it must match
        /// the value given in PopulateList exactly.
        /// </summary>
        public ImpExpType m_Type;
        /// <summary>
        /// Empty for the export-subselection list entries that PopulateList adds last.
        /// </summary>
        public string m_KwdStr;
        /// <summary>
        /// Holds the mode, format and option bits. Mode, Format, IsFlagSet and every bool property
        /// read it, and SetFlag and RemFlag change it in place.
        /// </summary>
        public ImpExpFlag m_Flag;        
        /// <summary>
        /// Looked up once from the table id. _LoadList1 compares its p_TblID with the source table
        /// of the selection.
        /// </summary>
        public MyTblMain m_Tbl;
        public string m_Text;        
        public string m_TextExt;
        /// <summary>
        /// Null unless the seven-argument constructor receives a set; in PopulateList only the lock
        /// download entry passes one.
        /// </summary>
        public MyHashSet<KwdFid> m_Hash_ImpForceOverwriteFld;
                
        public MyImpExpTypeItem(ImpExpType Type, string KwdStr, object TextObj, object TextExtObj, TblID_Main TblID, ImpExpFlag Flag, MyHashSet<KwdFid> hash_ImpForceOverwriteFld)
        {
            m_Type = Type;
            m_KwdStr = KwdStr;
            m_Text = MyCult.GetStr_Obj(TextObj);                        
            // The extended text is the WillBeExported string, a colon and then TextExtObj, all
            // formatted through MyCult.
            m_TextExt = MyCult.GetStr_Format("{0}: {1}", StrID.WillBeExported, TextExtObj);
            m_Flag = Flag;
            m_Tbl = MyTblMain.Get(TblID);
            m_Hash_ImpForceOverwriteFld = hash_ImpForceOverwriteFld;
        }

        /// <summary>
        /// Convenience overload that passes a null field set.
        /// </summary>
        public MyImpExpTypeItem(ImpExpType Type, string KwdStr, object TextObj, object TextExtObj, TblID_Main TblID, ImpExpFlag Flag)
            : this(Type, KwdStr, TextObj, TextExtObj, TblID, Flag, null) { }

        /// <summary>
        /// Keeps only the bits inside the Mode group. _LoadList1 switches on this value, so an item
        /// whose masked mode matches none of its cases reaches the debug branch there.
        /// </summary>
        public ImpExpFlag Mode
        {
            get { return m_Flag & ImpExpFlag.Mode; }
        }

        public ImpExpFlag Format
        {
            get { return m_Flag & ImpExpFlag.Format; }
        }

        public string CharSet
        {
            get
            {
                // Returns "?" whenever the masked format is neither exactly Kwd nor Excel,
                // including when no format bit is set.
                switch (Format)
                {
                    case ImpExpFlag.Kwd: return MyCult.GetStr(StrID.ASCII);
                    case ImpExpFlag.Excel: return MyCult.GetStr(StrID.Unicode);
                    default: return "?";
                }
            }
        }

        /// <summary>
        /// True only when every bit of Flag is present. _LoadList2 relies on this for its multi-bit
        /// argument, and a zero argument yields true.
        /// </summary>
        public bool IsFlagSet(ImpExpFlag Flag)
        {
            return ((m_Flag & Flag) == Flag);
        }

        /// <summary>
        /// True when at least one bit of Flag is present, unlike IsFlagSet, which needs all of
        /// them.
        /// </summary>
        public bool IsAnyFlagSet(ImpExpFlag Flag)
        {
            return ((m_Flag & Flag) != 0);
        }

        public void SetFlag(ImpExpFlag Flag)
        {                                    
            m_Flag |= Flag;
        }

        public void RemFlag(ImpExpFlag Flag)
        {            
            // Clears only the bits of Flag and leaves all other bits untouched.
            m_Flag = (m_Flag & ~Flag);
        }

        /// <summary>
        /// Like the properties below it, this is IsFlagSet on one named flag, so it is true only
        /// when all of that flag's bits are set in m_Flag.
        /// </summary>
        public bool ConnectOrderPatch
        {
            get
            {
                return IsFlagSet(ImpExpFlag.ConnectOrderPatch);
            }
        }

        public bool GuidPatchSuiting
        {
            get
            {
                return IsFlagSet(ImpExpFlag.GuidPatchSuiting);
            }
        }

        public bool GuidPatchEpos
        {
            get
            {
                return IsFlagSet(ImpExpFlag.GuidPatchEpos);
            }
        }

        public bool GenerateZeroItems
        {
            get
            {
                return IsFlagSet(ImpExpFlag.GenerateZeroItems);
            }
        }
        
        public bool SetZeroItemsNotProtected
        {
            get
            {
                return IsFlagSet(ImpExpFlag.SetZeroItemsNotProtected);
            }
        }

        public bool UpdMx
        {
            get
            {
                return IsFlagSet(ImpExpFlag.X_UpdMx);
            }
        }

        public bool UpdMxKeyLinkPartial
        {
            get
            {
                return IsFlagSet(ImpExpFlag.X_UpdMxKeyLinkPartial);
            }
        }

        public bool UpdMxOnlyLockSysMaster
        {
            get
            {
                return IsFlagSet(ImpExpFlag.X_UpdMxOnlyLockSysMaster);
            }            
        }
    }

    /// <summary>
    /// Holds the two filter stages and the current selection. m_List1 depends on the rows and the
    /// table; m_List2 also depends on the chosen version.
    /// </summary>
    public class MyImpExpType
    {
        /// <summary>
        /// Set to Exp by Init_ForExport. _LoadList2 adds the version bits to this base before
        /// testing each item.
        /// </summary>
        ImpExpFlag m_ImpExpFlag;
        /// <summary>
        /// Stored as given and handed back unchanged by GetComboBoxList_FileFormat.
        /// </summary>
        MyList<MyComboBoxItem> m_ListComboBoxItemVers;
        
        /// <summary>
        /// Can be set from outside. _GetSel keeps it only while it is still contained in m_List2.
        /// </summary>
        public MyImpExpTypeItem p_Sel { get; set; }
        /// <summary>
        /// Rebuilt only by Init_ForExport; version changes reuse it.
        /// </summary>
        MyList<MyImpExpTypeItem> m_List1;

        /// <summary>
        /// The subset of m_List1 for the current version, rebuilt on every version change.
        /// </summary>
        MyList<MyImpExpTypeItem> m_List2;
                
        public MyImpExpType()
        {
            p_Sel = null;            
        }

        /// <summary>
        /// Creates new item objects on every call. Their order matters, because each FirstOrDefault
        /// search in _GetSel returns the earliest match.
        /// </summary>
        public MyList<MyImpExpTypeItem> PopulateList(Func<MyImpExpTypeItem, bool> predicate)
        {
            var cd = new MyList<MyImpExpTypeItem>();

            //
            // 1) Kwd.

            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_All, "22", StrID.KWD_All, StrID.KWD_All_Ext, TblID_Main.Undefined, (ImpExpFlag)8557));

            // The two Stu order entries. _LoadList1 picks between them by order type.
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Stu_New, "30", StrID.KWD_Order_Kab_New, StrID.KWD_Order_Kab_New_Ext, TblID_Main.Order, (ImpExpFlag)42093));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Stu_Reorder, "31", StrID.KWD_Order_Kab_Reorder, StrID.KWD_Order_Kab_Reorder_Stu_Ext, TblID_Main.Order, (ImpExpFlag)42093));

            // Two entries share KWD_Ord_Con_New and differ only in keyword and flag word, so the
            // later filters decide which of them remain.
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Con_New, "23", StrID.KWD_Order_Kab_New, StrID.KWD_Order_Kab_New_Ext, TblID_Main.Order, (ImpExpFlag)10285));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Con_New, "30", StrID.KWD_Order_Kab_New, StrID.KWD_Order_Kab_New_Ext, TblID_Main.Order, (ImpExpFlag)10317));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Con_Reorder, "31", StrID.KWD_Order_Kab_Reorder, StrID.KWD_Order_Kab_Reorder_Con_Ext, TblID_Main.Order, (ImpExpFlag)2125));
            // The _K, _D and _KD reorder variants have identical flags. Only the ImpExpType checks
            // in _LoadList1 separate them.
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Con_Reorder_K, "24", StrID.KWD_Order_Kab_Reorder, StrID.KWD_Order_Kab_Reorder_Con_Ext, TblID_Main.Order, (ImpExpFlag)2093));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Con_Reorder_D, "25", StrID.KWD_Order_Kab_Reorder, StrID.KWD_Order_Kab_Reorder_Con_Ext, TblID_Main.Order, (ImpExpFlag)2093));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Con_Reorder_KD, "26", StrID.KWD_Order_Kab_Reorder, StrID.KWD_Order_Kab_Reorder_Con_Ext, TblID_Main.Order, (ImpExpFlag)2093));

            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Total, "16", StrID.KWD_Order_Total, StrID.KWD_Order_Total_Ext, TblID_Main.Order, (ImpExpFlag)8813));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Ord_Total_Symelor, "18", StrID.KWD_Order_Total_Kab, StrID.KWD_Order_Total_Kab_Ext, TblID_Main.Order, (ImpExpFlag)621));

            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Lock_Total, "1", StrID.KWD_LockSys_Total, StrID.KWD_LockSys_Total_Ext, TblID_Main.LockSys, (ImpExpFlag)28781));
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Lock_Matrix, "4", StrID.KWD_LockSys_Matrix, StrID.KWD_LockSys_Matrix_Ext, TblID_Main.LockSys, (ImpExpFlag)28781));

            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Lock_Total_Exos, "19", StrID.KWD_LockSys_Total_Exos, StrID.KWD_LockSys_Total_Exos_Ext, TblID_Main.LockSys, (ImpExpFlag)28777));
            // This is the one catalogue entry that carries a field set for
            // m_Hash_ImpForceOverwriteFld.
            cd.Add(new MyImpExpTypeItem(ImpExpType.KWD_Lock_Download, "32", StrID.KWD_LockSys_Kab_Download, StrID.KWD_LockSys_Kab_Download_Ext, TblID_Main.LockSys, (ImpExpFlag)3911781, new MyHashSet<KwdFid>(KwdFid.L_Struct, KwdFid.L_Number, KwdFid.L_FirstOrderDate, KwdFid.C_Unique, KwdFid.D_Type, KwdFid.D_Quantity, KwdFid.D_ContNo, KwdFid.D_Status, KwdFid.K_Type, KwdFid.K_Quantity, KwdFid.K_ContNo, KwdFid.K_ElecNo, KwdFid.K_Status)));
            
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_LockSys, "5", StrID.RecList, StrID.RecList_Ext, TblID_Main.LockSys, (ImpExpFlag)237));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Key, "6", StrID.RecList, StrID.RecList_Ext, TblID_Main.Key, (ImpExpFlag)237));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Cyl, "7", StrID.RecList, StrID.RecList_Ext, TblID_Main.Cyl, (ImpExpFlag)237));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Suiting, "9", StrID.RecList, StrID.RecList_Ext, TblID_Main.Suiting, (ImpExpFlag)237));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Build, "10", StrID.RecList, StrID.RecList_Ext, TblID_Main.Build, (ImpExpFlag)237));

            // The journal entries use flag words different from the other list entries, so the
            // version filter can treat them differently.
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Jour, "12", StrID.RecList, StrID.RecList_Ext, TblID_Main.JourCommon, (ImpExpFlag)173));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_JourKey, "34", StrID.RecList, StrID.RecList_Ext, TblID_Main.JourKey, (ImpExpFlag)205));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_JourCyl, "35", StrID.RecList, StrID.RecList_Ext, TblID_Main.JourCyl, (ImpExpFlag)205));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_JourOrd, "36", StrID.RecList, StrID.RecList_Ext, TblID_Main.JourOrd, (ImpExpFlag)205));
            
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Pers, "14", StrID.RecList, StrID.RecList_Ext, TblID_Main.Person, (ImpExpFlag)237));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Order, "15", StrID.RecList, StrID.RecList_Ext, TblID_Main.Order, (ImpExpFlag)237));

            // Note: Export && Subselect.
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_LockSys, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.LockSys, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Key, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.Key, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Cyl, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.Cyl, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Suiting, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.Suiting, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Build, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.Build, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Jour, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.JourCommon, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Pers, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.Person, (ImpExpFlag)142));
            cd.Add(new MyImpExpTypeItem(ImpExpType.List_Order, "", StrID.RecList, StrID.RecList_Ext, TblID_Main.Order, (ImpExpFlag)142));

            // The MyList constructor enumerates Where at once, so the predicate runs here, once
            // per item, with the captured values as they are now.
            var cd_1 = new MyList<MyImpExpTypeItem>(cd.Where(predicate));
            return cd_1;
        }

        /// <summary>
        /// Only a single selected row produces an Order or LockSys record; with zero or several
        /// rows both stay null, and the combined modes that need them are rejected. For an order,
        /// the lock system, HasKey and HasCyl come from MyLockSys_Cache.Get_OrderInfo. The casts
        /// assume the row type matches the table id.
        /// </summary>
        MyList<MyImpExpTypeItem> _LoadList1(MyList<MyGridRowBase> List, MyTblMain_Module Tbl)
        {                        
            bool HasKey = false; bool HasCyl = false;
            MyRecMain_Order Order = null;
            MyRecMain_LockSys LockSys = null;

            if (Tbl.p_TblID == TblID_Main.LockSys)
            {
                if (List.Count == 1)
                {
                    LockSys = (MyRecMain_LockSys)List[0];
                }
            }
            else if (Tbl.p_TblID == TblID_Main.Order)
            {
                if (List.Count == 1)
                {
                    Order = (MyRecMain_Order)List[0];
                    MyLockSys_Cache.Get_OrderInfo(Order, out LockSys, out HasKey, out HasCyl);
                }                
            }            

            Func<MyImpExpTypeItem, bool> predicate = delegate(MyImpExpTypeItem x)
            {
                // Items without the Exp flag are rejected before any mode logic runs.
                if (x.IsFlagSet(ImpExpFlag.Exp) == false)
                {
                    return false;
                }

                switch (x.Mode)
                {
                    case ImpExpFlag.List:
                        // Every suiting source table maps to the Suiting list entries. A journal
                        // subtable also accepts the common journal entries; for example, a JourKey
                        // source accepts both List_JourKey and List_Jour. Any other table needs an
                        // exact table match.
                        switch (Tbl.p_TblID)
                        {
                            case TblID_Main.Suiting:
                            case TblID_Main.CylSuiting:
                            case TblID_Main.KeySuiting:
                                return x.m_Tbl.p_TblID == TblID_Main.Suiting;
                        }
                        
                        switch (Tbl.p_TblID)
                        {
                            case TblID_Main.JourKey: return (x.m_Tbl.p_TblID == TblID_Main.JourKey || x.m_Tbl.p_TblID == TblID_Main.JourCommon);
                            case TblID_Main.JourCyl: return (x.m_Tbl.p_TblID == TblID_Main.JourCyl || x.m_Tbl.p_TblID == TblID_Main.JourCommon);
                            case TblID_Main.JourOrd: return (x.m_Tbl.p_TblID == TblID_Main.JourOrd || x.m_Tbl.p_TblID == TblID_Main.JourCommon);
                        }                        

                        return (x.m_Tbl.p_TblID == Tbl.p_TblID);

                    // Offered for any table and any selection.
                    case ImpExpFlag.Comb_All:
                        return true;

                    case ImpExpFlag.Comb_Lock:
                        return (Tbl.p_TblID == TblID_Main.LockSys && LockSys != null);

                    case ImpExpFlag.Comb_Ord:                        
                        return (Tbl.p_TblID == TblID_Main.Order && Order != null);
                    
                    case ImpExpFlag.Comb_Ord_Stu:
                    case ImpExpFlag.Comb_Ord_Con:
                        // A stand-alone order without a lock system record is rejected, because
                        // the planning type is read from that record.
                        if (Tbl.p_TblID != TblID_Main.Order || Order == null || LockSys == null)
                        {
                            return false;
                        }

                        StuPlanningType StuCylStruct = LockSys.p_PlanningType;
                        // A planning type of K or D admits only Stu items, KD or DK admits only
                        // Con items, and any other type reaches the break and is rejected.
                        switch (StuCylStruct)
                        {
                            case StuPlanningType.K: case StuPlanningType.D:
                                if (x.Mode != ImpExpFlag.Comb_Ord_Stu)
                                {
                                    return false;
                                }

                                // An order of type New or Reorder admits exactly one Stu type; any
                                // other order type admits both.
                                switch (Order.p_Type)
                                {
                                    case OrderType.New: return (x.m_Type == ImpExpType.KWD_Ord_Stu_New);
                                    case OrderType.Reorder: return (x.m_Type == ImpExpType.KWD_Ord_Stu_Reorder);
                                    default: return (x.m_Type == ImpExpType.KWD_Ord_Stu_New || x.m_Type == ImpExpType.KWD_Ord_Stu_Reorder);
                                }

                            case StuPlanningType.KD: case StuPlanningType.DK:
                                if (x.Mode != ImpExpFlag.Comb_Ord_Con)
                                {
                                    return false;
                                }

                                switch (Order.p_Type)
                                {
                                    case OrderType.New: return (x.m_Type == ImpExpType.KWD_Ord_Con_New);
                                    // The generic KWD_Ord_Con_Reorder item is always admitted,
                                    // together with one variant chosen by content. Keys and
                                    // cylinders give _KD, keys only give _K, cylinders only give
                                    // _D, and neither also gives _KD.
                                    case OrderType.Reorder:
                                        if (HasKey == true)
                                        {
                                            return (HasCyl == true) ? (x.m_Type == ImpExpType.KWD_Ord_Con_Reorder_KD || x.m_Type == ImpExpType.KWD_Ord_Con_Reorder)
                                                : (x.m_Type == ImpExpType.KWD_Ord_Con_Reorder_K || x.m_Type == ImpExpType.KWD_Ord_Con_Reorder);
                                        }
                                        else
                                        {
                                            return (HasCyl == true) ? (x.m_Type == ImpExpType.KWD_Ord_Con_Reorder_D || x.m_Type == ImpExpType.KWD_Ord_Con_Reorder)
                                                : (x.m_Type == ImpExpType.KWD_Ord_Con_Reorder_KD || x.m_Type == ImpExpType.KWD_Ord_Con_Reorder);
                                        }
                                    // An order type other than New or Reorder admits New, the _KD
                                    // variant and the generic reorder item.
                                    default: return (x.m_Type == ImpExpType.KWD_Ord_Con_New || x.m_Type == ImpExpType.KWD_Ord_Con_Reorder_KD || x.m_Type == ImpExpType.KWD_Ord_Con_Reorder);
                                }
                        }
                        
                        break;
                    
                    // An unexpected mode shows the debug message box and excludes the item.
                    default: MyEnvironment.ShowDebugMsgBox(); return false;
                }

                return false;
            };

            return PopulateList(predicate);
        }

        /// <summary>
        /// Needs m_List1 from Init_ForExport. Each item must carry all the bits of m_ImpExpFlag
        /// plus the bits the version adds. An unknown version shows the debug box for every item
        /// and leaves the result empty.
        /// </summary>
        MyList<MyImpExpTypeItem> _LoadList2(ImpExpVers Vers)
        {
            Func<MyImpExpTypeItem, bool> predicate = delegate(MyImpExpTypeItem x)
            {
                ImpExpFlag Flag = m_ImpExpFlag;
                switch (Vers)
                {
                    case ImpExpVers.Kwd_13: Flag |= (ImpExpFlag)33; break;
                    case ImpExpVers.Kwd_20: Flag |= (ImpExpFlag)65; break;
                    // For Excel only the Excel format flag is added, so an item qualifies with Exp
                    // and Excel set.
                    case ImpExpVers.Excel: Flag |= ImpExpFlag.Excel; break;
                    default: MyEnvironment.ShowDebugMsgBox(); return false;
                }
                return x.IsFlagSet(Flag);
            };
            
            return new MyList<MyImpExpTypeItem>(m_List1.Where(predicate));
        }
        
        /// <summary>
        /// Tries in order: the current selection if it is still offered, then the first Stu or Con
        /// order item, then the first item matching the user's LRU types, then the first List-mode
        /// item, then the first item. It returns null only when m_List2 is empty.
        /// </summary>
        MyImpExpTypeItem _GetSel()
        {
            if (p_Sel != null && m_List2.Contains(p_Sel) == true)
            {
                return p_Sel;
            }
            
            MyImpExpTypeItem Match = m_List2.FirstOrDefault(
                delegate(MyImpExpTypeItem x)
                {
                    return (x.Mode == ImpExpFlag.Comb_Ord_Stu || x.Mode == ImpExpFlag.Comb_Ord_Con);
                }
                );

            if (Match != null)
            {
                return Match;
            }

            // The LRU list is the outer loop, so an earlier LRU type wins over an earlier list
            // position. The user record is reached through DbM_Cluster.M.
            foreach (ImpExpType t in DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_LruImpExpType)
            {
                Match = m_List2.FirstOrDefault(
                    delegate(MyImpExpTypeItem x)
                    {
                        return x.m_Type == t;
                    }
                    );

                if (Match != null)
                {
                    return Match;
                }
            }

            Match = m_List2.FirstOrDefault(
                delegate(MyImpExpTypeItem x)
                {
                    return (x.Mode == ImpExpFlag.List);
                }
                );

            if (Match != null)
            {
                return Match;
            }

            return m_List2.FirstOrDefault();
        }

        /// <summary>
        /// The order of steps is required. _LoadList2 reads m_ImpExpFlag and m_List1, and _GetSel
        /// reads m_List2.
        /// </summary>
        public void Init_ForExport(MyList<MyComboBoxItem> listVers, ImpExpVers Vers, MyList<MyGridRowBase> List, MyTblMain_Module Tbl)
        {
            m_ImpExpFlag = ImpExpFlag.Exp;
            m_ListComboBoxItemVers = listVers;
            
            m_List1 = _LoadList1(List, Tbl);
            m_List2 = _LoadList2(Vers);
            p_Sel = _GetSel();
        }

        /// <summary>
        /// Reuses m_List1 from Init_ForExport and keeps the current selection if the new version
        /// still offers it.
        /// </summary>
        public void OnVersChange(ImpExpVers Vers)
        {            
            m_List2 = _LoadList2(Vers);
            p_Sel = _GetSel();
        }

        /// <summary>
        /// Each combo entry wraps the item itself with m_Text as its label, in m_List2 order.
        /// </summary>
        public MyList<MyComboBoxItem> GetComboBoxList()
        {
            MyList<MyComboBoxItem> cd = new MyList<MyComboBoxItem>();

            foreach (MyImpExpTypeItem x in m_List2)
            {
                cd.Add(new MyComboBoxItem(x, x.m_Text));
            }

            return cd;
        }

        /// <summary>
        /// Returns the same list reference that Init_ForExport received, not a copy.
        /// </summary>
        public MyList<MyComboBoxItem> GetComboBoxList_FileFormat()
        {
            return m_ListComboBoxItemVers;
        }
    }
}
