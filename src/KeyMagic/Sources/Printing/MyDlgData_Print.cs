/*
 * Builds the set of printable documents for a print dialog and picks which one the dialog opens
 * with. It works in one of three modes: plain table records, table records with a consolidation
 * container (list documents only), or a key status change grouped by person (letters only). The
 * constructor stores the mode and input in a MyDocDataPool, then Load checks each document type in
 * the system template dictionary with CanPrintDoc. For each type that passes, Load clones the
 * template's used entries and wraps each in a MyPrintDoc, then GetLruPrintDoc chooses the layout
 * from the user's recently used documents. In key status change mode CanPrintDoc also caches
 * counts in the change data and sets the preferred letter type that GetLruPrintDoc reads, so Load
 * must call CanPrintDoc before GetLruPrintDoc.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Journal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
namespace KeyMagic.Sources.Printing
{
    /// <summary>
    /// Holds the candidate documents, the chosen layout and the input pool for one print dialog
    /// session; all state is filled during construction.
    /// </summary>
    public class MyDlgData_Print
    { public MyList<MyPrintDoc> p_PrintDocList { get; set; }
        public MyLayout p_Lay { get; set; }
        public bool m_No_Docus;
        public MyDocDataPool p_DocDataPool { get; set; }
        public MyCont_Cons p_Cons { get; set;  }
        public PrintDataMode p_Mode { get; set; }
        /// <summary>
        /// Starts as Unknown and is only set in KeyStateChg mode, from the new status of the first
        /// changed key. Once set, it makes GetLruPrintDoc prefer documents of this letter type.
        /// </summary>
        private DocuType m_PreferredLruDocuType;

        /// <summary>
        /// Every public constructor routes here. Load runs last because CanPrintDoc needs p_Mode,
        /// p_Cons and p_DocDataPool already assigned.
        /// </summary>
        private MyDlgData_Print(PrintDataMode Mode, MyTblMain_Module Tbl, MyList<MyGridRowBase> SelectedRec, MyCont_Cons Cons, MyChgKeyStatePrintData ChgKeyStatePrintData)
        {
            p_Mode = Mode;
            m_No_Docus = true;
            m_PreferredLruDocuType = DocuType.Unknown;
            p_Cons = Cons;
            // On an internal workstation with a consolidation container, only the first selected
            // record's exact type is checked. A mismatch shows a message box but construction
            // continues.
            if ((p_Cons != null) && MyEnvironment.p_IsWorkstation_Intern && (SelectedRec != null) && (SelectedRec.Count > 0))
            {   if ((SelectedRec[0].GetType() != typeof(MyRecMain_Consolidate))) { MessageBox.Show("wrong type to print"); }
            }
            p_DocDataPool = new MyDocDataPool(Tbl, SelectedRec, ChgKeyStatePrintData);
            Load();
        }
        public MyDlgData_Print(MyTblMain_Module Tbl, MyList<MyGridRowBase> SelectedRec) : this(PrintDataMode.Standard, Tbl, SelectedRec, null, null) { }
        /// <summary>
        /// A null container falls back to Standard mode, so callers can pass an optional
        /// consolidation without choosing the mode themselves.
        /// </summary>
        public MyDlgData_Print(MyTblMain_Module Tbl, MyList<MyGridRowBase> SelectedRec, MyCont_Cons Cons) : this(Cons == null ? PrintDataMode.Standard : PrintDataMode.Consolidate, Tbl, SelectedRec, Cons, null) { }
        /// <summary>
        /// Key status change printing has no table or selected records; the pool carries only the
        /// change data.
        /// </summary>
        public MyDlgData_Print(MyChgKeyStatePrintData ChgKeyStatePrintData) : this(PrintDataMode.KeyStateChg, null, null, null, ChgKeyStatePrintData) { }
        /// <summary>
        /// Returns whether documents of the given type fit the current mode and input. Invalid
        /// input shows a debug message and returns false. Any case that breaks out of the switches
        /// instead of returning ends at the final return false.
        /// </summary>
        private bool CanPrintDoc(DocuType Type) // remark: sequence of case testing is essential
        {
            DocuClassType TypeClass = MyCont_Docu.Type2Class(Type);
            switch (p_Mode)
            {   case PrintDataMode.Standard:
                    {   if ((p_DocDataPool.p_Tbl == null) || (p_DocDataPool.p_Recs == null) || (p_DocDataPool.p_Recs.Count <= 0))
                        { MyEnvironment.ShowDebugMsgBox("Print input not valid"); return false; }
                        switch (TypeClass)
                        {   case DocuClassType.List: return MyCont_Docu.DocuType2Tbl(Type) == p_DocDataPool.p_Tbl;
                            case DocuClassType.Order:
                                // Only Order and OrderCallback are accepted in this class. From
                                // the Order table exactly one record is required, Cyl and Key
                                // always pass, and every other table falls through to false.
                                if ((Type == DocuType.Order) || (Type == DocuType.OrderCallback))
                                { switch (p_DocDataPool.p_Tbl.p_TblID)
                                    {   case TblID_Main.Order: return p_DocDataPool.p_Recs.Count == 1; // only one record
                                        case TblID_Main.Cyl:
                                        case TblID_Main.Key: return true;   // check only in report
                                    }
                                }
                                break;
                            case DocuClassType.MatrixOrStruct:
                                switch (Type)
                                {   case DocuType.Matrix: switch (p_DocDataPool.p_Tbl.p_TblID)
                                        {   case TblID_Main.Person:
                                            case TblID_Main.Build:
                                            case TblID_Main.Suiting: break;
                                            case TblID_Main.LockSys: return p_DocDataPool.p_Recs.Count == 1;
                                            // Needs exactly one record that is a MyRecMain_Order,
                                            // and the order info must report a matrix or a
                                            // structure.
                                            case TblID_Main.Order:
                                                {   if (p_DocDataPool.p_Recs.Count == 1)
                                                    {   MyRecMain_Order Order = p_DocDataPool.p_Recs[0] as MyRecMain_Order;
                                                        if (Order != null)
                                                        {   MyLockSys_Cache.Get_OrderInfo(Order, out _, out bool HasMatrix, out bool HasStruct);
                                                            return HasMatrix || HasStruct;
                                                        } }
                                                    return false;
                                                }
                                            case TblID_Main.Cyl:
                                            case TblID_Main.Key:
                                                {   int LockSysID = ((IMyRecMain_KeyOrCyl)p_DocDataPool.p_Recs[0]).p_LockSysID;
                                                    if (LockSysID != 0)
                                                    {   return p_DocDataPool.p_Recs.All(r => ((IMyRecMain_KeyOrCyl)r).p_LockSysID == LockSysID);
                                                    } break;
                                                }
                                            case TblID_Main.KeySuiting:
                                                {   MyRecMain_Suiting Suiting = (MyRecMain_Suiting)p_DocDataPool.p_Recs[0];
                                                    int LockSysID = Suiting.p_LockSysID;
                                                    return p_DocDataPool.p_Recs.All(r => ((((MyRecMain_Suiting)r).p_LockSysID == LockSysID) && ((MyRecMain_Suiting)r).p_IsKeySuiting));
                                                }
                                            case TblID_Main.CylSuiting:
                                                {   MyRecMain_Suiting Suiting = (MyRecMain_Suiting)p_DocDataPool.p_Recs[0];
                                                    int LockSysID = Suiting.p_LockSysID;
                                                    return p_DocDataPool.p_Recs.All(r => ((((MyRecMain_Suiting)r).p_LockSysID == LockSysID) && ((MyRecMain_Suiting)r).p_IsCylSuiting));
                                                }
                                        } break;
                                    case DocuType.Struct:
                                        switch (p_DocDataPool.p_Tbl.p_TblID)
                                        {   case TblID_Main.LockSys:
                                                {   if (p_DocDataPool.p_Recs.Count == 1)
                                                    {   MyRecMain_LockSys LockSys = (MyRecMain_LockSys)p_DocDataPool.p_Recs[0];
                                                        // A structure is printable only for one lock system
                                                        // whose planning type is Unknown or KeyLink_CUPS.
                                                        return (LockSys.p_PlanningType == StuPlanningType.Unknown) || (LockSys.p_PlanningType == StuPlanningType.KeyLink_CUPS);
                                                    } break;
                                                }
                                            case TblID_Main.Cyl:
                                            case TblID_Main.Key:
                                                {   MyRecMain_LockSys rec_locksys = ((IMyRecMain_KeyOrCyl)p_DocDataPool.p_Recs[0]).GetForeignRec_LockSys();
                                                    if (rec_locksys != null)
                                                    {   if ((rec_locksys.p_PlanningType == StuPlanningType.Unknown) || (rec_locksys.p_PlanningType == StuPlanningType.KeyLink_CUPS))
                                                        {   return p_DocDataPool.p_Recs.All(r => ((IMyRecMain_KeyOrCyl)r).p_LockSysID == rec_locksys.p_ID);
                                                    }   }
                                                    break;
                                                }
                                        } break;
                                    // Any other MatrixOrStruct type is treated as invalid input.
                                    default: MyEnvironment.ShowDebugMsgBox("Print input not valid"); break;
                                }
                                break;
                            case DocuClassType.Letter:
                                switch (Type)
                                {   case DocuType.Letter_1:
                                    case DocuType.Letter_3:
                                        {   Status Stat;
                                            // Maps the letter to the key status it reports:
                                            // Letter_1 to reserved, Letter_3 to issued.
                                            switch (Type)
                                            {   case DocuType.Letter_1: Stat = Status.Key_Reserved; break;
                                                case DocuType.Letter_3: Stat = Status.Key_Issued; break;
                                                default: throw new Exception();
                                            }
                                            switch (p_DocDataPool.p_Tbl.p_TblID)
                                            {   case TblID_Main.JourKey: return p_DocDataPool.p_Recs.All(r => ((MyRecMain_JourKey)r).p_StatusNew == Stat);
                                                case TblID_Main.Key: return p_DocDataPool.p_Recs.All(r =>
                                                                                                   {   MyRecMain_Key Key = (MyRecMain_Key)r;
                                                                                                        return (Key.p_Status == Stat) && (Key.p_PersonID != 0);
                                                                                                    }); }
                                            break;
                                        }
                                    case DocuType.Letter_2:
                                    case DocuType.Letter_5:
                                        {   switch (p_DocDataPool.p_Tbl.p_TblID)
                                            {   case TblID_Main.Person: return true; // guaranteed when current letter 2
                                                // From the key table, every key must be issued and
                                                // assigned to a person.
                                                case TblID_Main.Key: return p_DocDataPool.p_Recs.All(r =>
                                                                                                    {   MyRecMain_Key Key = (MyRecMain_Key)r;
                                                                                                        return (Key.p_Status == Status.Key_Issued) && (Key.p_PersonID != 0);
                                                                                                    }); }
                                            break;}
                                    case DocuType.Letter_4:
                                    case DocuType.Letter_7:
                                        {   Status Stat;
                                            switch (Type)
                                            {   case DocuType.Letter_4: Stat = Status.Key_Defect; break;
                                                case DocuType.Letter_7: Stat = Status.Key_Loss; break;
                                                default: throw new Exception();
                                            }
                                            switch (p_DocDataPool.p_Tbl.p_TblID)
                                            {   case TblID_Main.JourKey: return p_DocDataPool.p_Recs.All(r =>
                                                                                                    {   MyRecMain_JourKey JourKey = (MyRecMain_JourKey)r;
                                                                                                        return (JourKey.p_StatusNew == Stat) && (JourKey.p_MainID != 0);
                                                                                                    });
                                                case TblID_Main.Key: return p_DocDataPool.p_Recs.All(r => ((MyRecMain_Key)r).p_Status == Stat);
                                            }
                                            break;
                                        }
                                    case DocuType.Letter_6:
                                        switch (p_DocDataPool.p_Tbl.p_TblID)
                                        {   case TblID_Main.JourKey: return p_DocDataPool.p_Recs.All(r =>
                                                                                                    {   MyRecMain_JourKey JourKey = (MyRecMain_JourKey)r;
                                                                                                        return (JourKey.p_StatusOld == Status.Key_Issued) && MyFldValues.IsKeyStatus_Depot(JourKey.p_StatusNew);
                                                                                                    }); }
                                        break;
                                }
                                break;
                        }
                    }
                    break;
                case PrintDataMode.Consolidate:
                    {   if ((p_DocDataPool.p_Tbl == null) || (p_DocDataPool.p_Recs == null) || (p_DocDataPool.p_Recs.Count <= 0) ||
                            (p_Cons == null) || !p_DocDataPool.p_Tbl.p_CanConsolidate)
                        { MyEnvironment.ShowDebugMsgBox("Print input not valid"); return false; }
                        return (TypeClass == DocuClassType.List) && (MyCont_Docu.DocuType2Tbl(Type) == p_DocDataPool.p_Tbl);
                    }
                case PrintDataMode.KeyStateChg:
                    {   if ((p_DocDataPool.p_ChgKeyStatePrintData != null) && (p_DocDataPool.p_ChgKeyStatePrintData.p_Dict != null) && (p_DocDataPool.p_ChgKeyStatePrintData.p_Dict.Count > 0))
                        {   Status NewStatus;
                            // Validation and counting run once and are cached via p_Calculated,
                            // because Load and HasAnyDocToPrint call this once per type. If
                            // validation fails, the flag stays false and the next call repeats the
                            // check.
                            if (!p_DocDataPool.p_ChgKeyStatePrintData.p_Calculated)
                            {   p_DocDataPool.p_ChgKeyStatePrintData.p_Count_AllKey = 0;
                                p_DocDataPool.p_ChgKeyStatePrintData.p_FirstChgStatusKey = null;
                                foreach (KeyValuePair<MyRecMain_Person, MyList<MyRecMain_Key>> Kvp in p_DocDataPool.p_ChgKeyStatePrintData.p_Dict)
                                {   if ((Kvp.Key.GetType() != typeof(MyRecMain_Person)) || (Kvp.Value.Count <= 0))
                                    { MyEnvironment.ShowDebugMsgBox("Print input not valid"); return false; }
                                    // The first key of the first person becomes the reference.
                                    // Every key of every person must share its status. Example:
                                    // person A with two issued keys and person B with one issued
                                    // key gives p_Count_AllKey = 3.
                                    if (p_DocDataPool.p_ChgKeyStatePrintData.p_FirstChgStatusKey == null)
                                    { p_DocDataPool.p_ChgKeyStatePrintData.p_FirstChgStatusKey = Kvp.Value[0]; }
                                    if (!Kvp.Value.All(r => (r.p_Status == p_DocDataPool.p_ChgKeyStatePrintData.p_FirstChgStatusKey.p_Status)))
                                    { MyEnvironment.ShowDebugMsgBox("Print input not valid"); return false; }
                                    p_DocDataPool.p_ChgKeyStatePrintData.p_Count_AllKey += Kvp.Value.Count;
                                }
                                p_DocDataPool.p_ChgKeyStatePrintData.p_Calculated = true;
                            }
                            if (p_DocDataPool.p_ChgKeyStatePrintData.p_FirstChgStatusKey == null)
                            { MyEnvironment.ShowDebugMsgBox("Print input not valid"); return false; }
                            NewStatus = p_DocDataPool.p_ChgKeyStatePrintData.p_FirstChgStatusKey.p_Status;
                            // The preferred letter is chosen on the first call that finds it
                            // Unknown. If no branch sets it, it stays Unknown and the choice is
                            // retried on later calls.
                            if (m_PreferredLruDocuType == DocuType.Unknown)
                            {   switch (NewStatus)
                                {   case Status.Key_Reserved: m_PreferredLruDocuType = DocuType.Letter_1; break;
                                    case Status.Key_Issued: m_PreferredLruDocuType = DocuType.Letter_3; break;
                                    case Status.Key_Defect: m_PreferredLruDocuType = DocuType.Letter_4; break;
                                    case Status.Key_Loss: m_PreferredLruDocuType = DocuType.Letter_7; break;
                                    default:
                                        // For other statuses, a depot status with Letter_6 allowed
                                        // prefers Letter_6; otherwise Letter_2 is preferred if
                                        // allowed; otherwise nothing is preferred.
                                        if (p_DocDataPool.p_ChgKeyStatePrintData.p_CanPrint_Letter_6 && MyFldValues.IsKeyStatus_Depot(NewStatus))
                                        { m_PreferredLruDocuType = DocuType.Letter_6; }
                                        else { if (p_DocDataPool.p_ChgKeyStatePrintData.p_CanPrint_Letter_2) { m_PreferredLruDocuType = DocuType.Letter_2; } }
                                        break;
                                }
                            }
                            // The per-type decision is the same status-to-letter rule exposed as
                            // CanPrintLetter.
                            return CanPrintLetter(Type, NewStatus, p_DocDataPool.p_ChgKeyStatePrintData.p_CanPrint_Letter_2, p_DocDataPool.p_ChgKeyStatePrintData.p_CanPrint_Letter_6);
                        }
                        break;
                    }
                default: MyEnvironment.ShowDebugMsgBox("Print input not valid"); break;
            }
            return false;
        }
        /// <summary>
        /// Pure mapping from letter type and new key status to printability. Letter_2 and Letter_6
        /// depend only on the caller's flags, whatever the status. Letter_5 and all non-letter
        /// types give false.
        /// </summary>
        public static bool CanPrintLetter(DocuType type, Status newStatus, bool canPrintLetter2, bool canPrintLetter6)
        {   switch (type)
            {   case DocuType.Letter_1: return newStatus == Status.Key_Reserved;
                case DocuType.Letter_2: return canPrintLetter2;
                case DocuType.Letter_3: return newStatus == Status.Key_Issued;
                case DocuType.Letter_4: return newStatus == Status.Key_Defect;
                case DocuType.Letter_5: return false;
                case DocuType.Letter_6: return canPrintLetter6;
                case DocuType.Letter_7: return newStatus == Status.Key_Loss;
                default: return false;
            }
        }
        /// <summary>
        /// Stops at the first type CanPrintDoc accepts. Unlike Load, it doesn't check whether any
        /// template of that type is marked used, so it can return true even when Load would list
        /// nothing.
        /// </summary>
        public bool HasAnyDocToPrint()
        {   switch(p_Mode)
            {   case PrintDataMode.Standard:
                    foreach (KeyValuePair<DocuType, MyList<MyCont_Docu>> Kvp in DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_Docu)
                    {   if (CanPrintDoc(Kvp.Key))
                        { return true; }
                    }
                    break;
                case PrintDataMode.Consolidate:
                    // Only list types whose table can consolidate are tried, matching what
                    // CanPrintDoc accepts in this mode.
                    foreach (DocuType t in DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_Docu.GetKeys(t => (MyCont_Docu.Type2Class(t) == DocuClassType.List) &&
                                                                                                                       MyCont_Docu.DocuType2Tbl(t).p_CanConsolidate))
                    {   if (CanPrintDoc(t))
                        { return true; }
                    }
                    break;
                case PrintDataMode.KeyStateChg:
                    // Only letter types are tried, since key status change printing accepts
                    // nothing else.
                    foreach (DocuType t in DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_Docu.GetKeys(t => MyCont_Docu.Type2Class(t) == DocuClassType.Letter))
                    {   if (CanPrintDoc(t))
                        { return true; }
                    }
                    break;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds p_PrintDocList from scratch, using the comparer from MyPrintDoc.NewComparer.
        /// </summary>
        private void Load()
        {   p_PrintDocList = new MyList<MyPrintDoc>(MyPrintDoc.NewComparer());
            foreach (KeyValuePair<DocuType, MyList<MyCont_Docu>> Kvp in DbM_Cluster.M.p_Rec_System.p_Container.p_Template.p_Dict_Docu)
            {   if (CanPrintDoc(Kvp.Key))
                {   foreach (MyCont_Docu CDocu in Kvp.Value.Where(x => x.p_Used))
                    {   MyCont_Docu CPrintDoc = CDocu.Container_Clone<MyCont_Docu>();
                        if (p_Mode == PrintDataMode.Consolidate)
                        {   MyCont_DocuObjTbl ObjTbl = CPrintDoc.p_Dict_Obj[DocuObjPos.Table][0] as MyCont_DocuObjTbl;
                            if (ObjTbl != null)
                            {   for (int i = 1; i < ObjTbl.p_List_Tbl.Count; i++) { ObjTbl.p_List_Tbl[i].p_Active = false; }
                                ObjTbl.p_List_Tbl[0].p_List_Fld = p_Cons.p_List;
                            } }
                        // Each print document shares the same data pool and mode.
                        MyPrintDoc PrintDoc = MyPrintDoc.New(CPrintDoc, PrintMode.Print, p_DocDataPool, p_Mode);
                        p_PrintDocList.Add(PrintDoc);
            }   } }
            // p_Lay stays unset when no document qualified, so callers must handle a missing
            // layout.
            MyPrintDoc LruPrintDoc = GetLruPrintDoc();
            if (LruPrintDoc != null) { p_Lay = new MyLayout(MyCont_Docu.Type2PrintLayoutID(LruPrintDoc.p_Docu.p_Type), LruPrintDoc); }
        }
        /// <summary>
        /// Picks a document in this order: a recently used document of the preferred type, then any
        /// document of the preferred type, then any recently used document, then the first listed.
        /// Example: if the preferred type is Letter_3 and the user last printed a list, a Letter_3
        /// document still wins.
        /// </summary>
        private MyPrintDoc GetLruPrintDoc()
        {   if (p_PrintDocList.Count == 0) { return null; }
            if (m_PreferredLruDocuType != DocuType.Unknown)
            {   MyPrintDoc Doc;
                // Recently used GUIDs are checked in stored order, and the first that matches a
                // listed document wins.
                foreach(Guid Guid in DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_LruDocu)
                {   Doc = p_PrintDocList.FirstOrDefault(d => (d.p_Docu.p_Guid == Guid) && (d.p_Docu.p_Type == m_PreferredLruDocuType));
                    if (Doc != null) { return Doc; }
                }
                Doc = p_PrintDocList.FirstOrDefault(d => d.p_Docu.p_Type == m_PreferredLruDocuType);
                if (Doc != null) { return Doc; }
            }
            foreach(Guid Guid in DbM_Cluster.M.p_Rec_User.p_Container.p_State.p_LruDocu)
            {   MyPrintDoc Doc = p_PrintDocList.FirstOrDefault(d => d.p_Docu.p_Guid == Guid);
                if (Doc != null) { return Doc; }
            }
            // Fallback when nothing was recently used; the empty case already returned null above.
            return p_PrintDocList[0];
        }
    }
}
