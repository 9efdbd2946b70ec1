/*
 * Holds the state behind a status-change dialog for keys, cylinders and orders: the affected rows,
 * the proposed new status and quantity, the combo box choices, and old/new values per field. One
 * constructor takes its mode from a grid's table and the other from a key add/remove operation;
 * both then call Load, which fills defaults, privileges, field entries and combo lists from the
 * rows. Synch_Jour and Synch_Img keep the journal controls and warning icons in step with
 * p_DoJournal and validation, and ReadFields validates the entries. Saving runs through
 * SetFldAndSplitAndSave, which may split a record by quantity, then CreateJour. OnAddOrRem chains
 * both for give-out and give-back, and AddPrintData gathers the person/key pairs that Print
 * offers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Printing;
using CommonControls;
using KeyMagic.Sources.DataBase;
using MyDbMaster = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;
using CommonClasses;
using KeyMagic.Properties;

namespace KeyMagic.Sources.Journal
{
    public class MyDlgData_ChgState : IDisposable
    {
        #region public Constants
        /// <summary>
        /// Quantity meaning the record's whole quantity: SetFldAndSplitAndSave never splits on it,
        /// and it is the value of the "All" item in the quantity combo.
        /// </summary>
        public const int QUANTITY_ALL=0;
        /// <summary>
        /// Marks that no quantity is chosen yet; NewComboBoxList_Quantity adds a "please select"
        /// item with this value when Load defaults to it.
        /// </summary>
        public const int QUANTITY_PLEASE_SELECT = -1;
        #endregion

        #region public Properties
        /// <summary>
        /// Set only by the constructors and read by Load, NewComboBoxList_Status,
        /// SetFldAndSplitAndSave and OnAddOrRem to pick their branch.
        /// </summary>
        public ChgStateMode p_Mode { get; set; }
        public FormID p_FormID { get; set;  }
        public LayoutID p_LayID { get; set; }
        public MyAddOrRem p_AddOrRem { get;  set; }
        public MyFldMain p_Fld_Status { get; set; }
        public MyFldMain p_Fld_Quantity { get; set; }
        public MyList<MyComboBoxItem> p_ComboBoxList_Quantity { get; set; }
        public MyList<MyComboBoxItem> p_ComboBoxList_Status { get; set; }
        public string p_Selection { get; set; }
        /// <summary>
        /// Target status for the selected rows; Status.Select means the user still has to pick one.
        /// </summary>
        public Status p_Status { get;  set; }


        /// <summary>
        /// Quantity to move: QUANTITY_ALL, QUANTITY_PLEASE_SELECT or a positive count that can
        /// cause a split.
        /// </summary>
        public int p_Quantity { get;  set; }
        public bool p_CanPrintLetter { get;  set; }
        MyComboBox p_StatusNew {  get;  set; }
        MyComboBox p_QuantityNew {  get;  set; }
        /// <summary>
        /// Set to true by Load only in Key_GiveOut mode.
        /// </summary>
        public bool p_HasOut  {  get;  set; }
        /// <summary>
        /// True in Key_GiveBack mode, and in Key_Chg mode when every selected key is issued or
        /// reserved.
        /// </summary>
        public bool p_HasBack  {  get;  set; }
        /// <summary>
        /// Gates quantity splitting in SetFldAndSplitAndSave and the quantity warning icon in
        /// Synch_Img.
        /// </summary>
        public bool p_HasOutBack { get { return p_HasOut || p_HasBack; } }
        /// <summary>
        /// describes selected Rows: empty, all have same Status or '...'
        /// </summary>
        public string p_StatusOld { get; set; }
        /// <summary>
        /// Either the shared quantity of all rows or the different-values text followed by up to
        /// seven row quantities from GetOldQuantity.
        /// </summary>
        public string p_QuantityOld { get;  set; }
        public bool p_CanChgState { get; set; }
        /// <summary>
        /// Starts from the journal privilege in Load; Synch_Jour, Synch_Img, ReadFields and
        /// CreateJour all honour it.
        /// </summary>
        public bool p_DoJournal { get; set; }
        public bool p_IsPrintPossible{  get;  set; }
        public string p_DifferentValues { get;  set; }
        /// <summary>
        /// One blank record per involved table (the main table and its journal), keyed by table id;
        /// changed values are copied from these into the real records through CpyFld.
        /// </summary>
        public MyDictionary<TblID_Main, MyDbMaster.MyRecB> p_NewRecDict { get; set; }
        public MyList<MyGridRowBase> p_Rows { get; set; }
        /// <summary>
        /// Table the rows in p_Rows come from, used for the selection text; it can differ from
        /// p_BaseTbl in the add/remove case.
        /// </summary>
        public MyTblMain_Module p_RowsTbl { get; set; }
        /// <summary>
        /// Table whose current record Load reads into p_Base_CurrRec, which OnAddOrRem uses as one
        /// side of the connection.
        /// </summary>
        public MyTblMain_Module p_BaseTbl { get;  set;  }
        public MyDbMaster.MyRecB p_Base_CurrRec { get;  set; }
        /// <summary>
        /// Null in the add/remove case.
        /// </summary>
        public MyGrid p_BaseGrid { get;  set; }
        /// <summary>
        /// stores newValue and OldValue<para/>
        /// </summary>
        public MyDictionary<FldID_Main, MyChgStateData_Rec> p_FldDict { get; set; }
        /// <summary>
        /// Built at the end of Load and rebuilt by AddPrintData if it is null.
        /// </summary>
        public MyChgKeyStatePrintData p_ChgKeyStatePrintData { get; set; }
        #endregion

        #region public Constructors
        /// <summary>
        /// for the Case, there are Selected Rows in a Grid
        /// </summary>
        public MyDlgData_ChgState(MyGrid Grid, MyTblMain_Module GridTbl)
        {
            // A null p_AddOrRem marks the grid case.
            p_AddOrRem = null;
            p_BaseTbl = p_RowsTbl = GridTbl;
            p_BaseGrid = Grid;
            // Load indexes p_Rows[0], so the grid needs at least one selected row.
            p_Rows = Grid.GetSelected();
            p_CanPrintLetter = false;
            // The grid's table picks the mode; any table other than key, order or cylinder throws.
            switch (GridTbl.p_TblID)
            {
                case TblID_Main.Key:
                    p_Mode = ChgStateMode.Key_Chg;
                    break;
                case TblID_Main.Order:
                    p_Mode = ChgStateMode.Ord_Chg; 
                    break;
                case TblID_Main.Cyl:
                    p_Mode = ChgStateMode.Cyl_Chg;
                    break;
                default:
                    throw new Exception();
            }
            // Load runs last because it needs p_Mode, p_Rows, p_BaseTbl and p_RowsTbl to be set.
            Load();
        }

        /// <summary>
        /// for the cases: add or remove
        /// </summary>
        public MyDlgData_ChgState(MyAddOrRem AddOrRem, MyTblMain_Module StatusTbl)
        {
            // Only key status tables are accepted; p_Add picks give-out over give-back.
            if (StatusTbl.p_TblID == TblID_Main.Key)
            {
                if (AddOrRem.p_Add)
                {
                    p_Mode = ChgStateMode.Key_GiveOut;
                }
                else
                {
                    p_Mode = ChgStateMode.Key_GiveBack;
                }
            }
            else
            {
                throw new Exception();
            }
            // Only the add-key-to-person and remove-key-from-person modes are handled; any other
            // mode throws.
            switch (AddOrRem.p_Mode)
            {
                case AddOrRemMode.AddKeyToPers:
                case AddOrRemMode.RemoveKeyFromPers:
                    // With a single grid selection the base table's current record is the only
                    // row; otherwise the rows are the selected rows of the removal grid.
                    if (AddOrRem.p_SingleGridSelection)
                    {
                        p_Rows = new MyList<MyGridRowBase>(AddOrRem.p_BaseTbl.LoadRec_Current());
                        p_RowsTbl = AddOrRem.p_BaseTbl;
                    }
                    else
                    {
                        p_Rows = AddOrRem.p_GridRem.GetSelected();
                        p_RowsTbl = AddOrRem.p_GridTbl;
                    }
                    break;
                default:
                    throw new Exception();
            }
            // Set after the switch so that Load can read the base table's current record as the
            // connected record.
            p_BaseTbl = AddOrRem.p_BaseTbl;
            p_BaseGrid = null;
            p_AddOrRem = AddOrRem;
            Load();
        }
        #endregion
        #region public Methods
        /// <summary>
        /// Resets all derived state and rebuilds it from p_Mode and p_Rows, so calling it again
        /// starts from scratch instead of adding to old dictionaries.
        /// </summary>
        public void Load()
        {
            p_DifferentValues = MyCult.GetStr(StrID.DifferentValues);
            p_Base_CurrRec = p_BaseTbl.LoadRec_Current();

            p_NewRecDict = new MyDictionary<TblID_Main, MyDbMaster.MyRecB>();
            p_FldDict = new MyDictionary<FldID_Main, MyChgStateData_Rec>();
            p_HasOut = p_HasBack = false;
            p_DoJournal = true;
            p_IsPrintPossible = p_CanChgState = false;
            p_Fld_Status = p_Fld_Quantity = null;

            // Picks the default target status and quantity per mode; modes without a sensible
            // default get Status.Select and QUANTITY_PLEASE_SELECT.
            switch (p_Mode)
            {
                case ChgStateMode.Key_Chg:
                case ChgStateMode.Key_GiveBack:
                    switch (p_Mode)
                    {
                        case ChgStateMode.Key_Chg:
                            // A key change counts as a give-back only if every selected key is
                            // issued or reserved; one key in a depot makes p_HasBack false.
                            p_HasBack =
                                p_Rows.All(r => MyFldValues.IsKeyStatus_IssuedOrReserved(((IMyRecMain_Status)r).p_Status));
                            break;
                        case ChgStateMode.Key_GiveBack:
                            p_HasBack = true;
                            break;
                        default:
                            throw new Exception();
                    }
                    if (p_HasBack)
                    {
                        // If all rows are reserved the default is Key_Issued; any mix, for example
                        // one issued and one reserved key, defaults to Key_Depot01.
                        if (p_Rows.All(r=>((IMyRecMain_Status)r).p_Status == Status.Key_Reserved))
                        {
                            p_Status = Status.Key_Issued;
                        }
                        else
                        {
                            p_Status = Status.Key_Depot01;
                        }
                        // Zero equals QUANTITY_ALL, so a give-back moves the whole quantity by
                        // default.
                        p_Quantity = 0;
                    }
                    else
                    {
                        p_Status = Status.Select;
                        p_Quantity = QUANTITY_PLEASE_SELECT;
                    }
                    break;
                case ChgStateMode.Cyl_Chg:
                    // This inner switch can only see Cyl_Chg here, so p_HasBack ends up false.
                    switch (p_Mode)
                    {
                        case ChgStateMode.Cyl_Chg:
                            p_HasBack = false;
                            break;
                        default:
                            throw new Exception();
                    }
                    p_Status = Status.Select;
                    p_Quantity = QUANTITY_PLEASE_SELECT;
                    break;
                case ChgStateMode.Ord_Chg:
                    p_HasBack = false;
                    p_Status = Status.Select;
                    p_Quantity = QUANTITY_PLEASE_SELECT;
                    break;
                case ChgStateMode.Key_GiveOut:
                    p_HasOut = true;
                    p_Status = Status.Key_Issued;
                    p_Quantity = QUANTITY_ALL;
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    throw new Exception();
            }

            // The first row serves as the reference for field texts, status and quantity
            // comparisons.
            MyDbMaster.MyRecB FirstRec = p_Rows[0] as MyDbMaster.MyRecB;

            // The field list lives only for the initial-text loop and is disposed by the using
            // block.
            using (MyList<FldID_Main> lstFld = new MyList<FldID_Main>())
            {
                // Per entity, sets privileges, form and layout ids, status/quantity fields, blank
                // records and the fields shown in the dialog.
                switch (p_Mode)
                {
                    case ChgStateMode.Key_Chg: 
                    case ChgStateMode.Key_GiveOut: 
                    case ChgStateMode.Key_GiveBack:
                        p_DoJournal = MyPrivilege.p_CreateKeyJour;
                        p_CanChgState = MyPrivilege.p_CanChg_KeyStat;
                        // Only the key modes set p_IsPrintPossible; cylinder and order changes
                        // keep the false set above, so AddPrintData collects nothing for them.
                        p_IsPrintPossible = MyPrivilege.p_CanPrint;
                        p_FormID = FormID.ChgState_Key;
                        p_LayID = LayoutID.State_Key;
                        p_Fld_Status = MyTblMain.p_Key.p_Fld_Status;
                        p_Fld_Quantity = MyTblMain.p_Key.p_Fld_Quantity;
                        p_NewRecDict.Add(TblID_Main.Key, DbM_Cluster.M.NewRec<MyRecMain_Key>());
                        p_NewRecDict.Add(TblID_Main.JourKey, DbM_Cluster.M.NewRec<MyRecMain_JourKey>());
                        lstFld.AddRange(new FldID_Main[]
                    {FldID_Main.Key_Status,FldID_Main.Key_Quantity,FldID_Main.Key_Repository,FldID_Main.Key_Deposit,FldID_Main.Key_ContNo,FldID_Main.Key_ReminderDate,
                     FldID_Main.JourKey_Date,FldID_Main.JourKey_Activity,FldID_Main.JourKey_Comment,FldID_Main.JourKey_Note }); 
                        break;
                    case ChgStateMode.Cyl_Chg:
                        p_DoJournal = MyPrivilege.p_CreateCylJour;
                        p_CanChgState = MyPrivilege.p_CanChg_CylStat;
                        p_FormID = FormID.ChgState_Cyl;
                        p_LayID = LayoutID.State_Cyl; 
                        p_Fld_Status = MyTblMain.p_Cyl.p_Fld_Status; 
                        p_Fld_Quantity = null; 
                        // The null assignment is overwritten at once, so cylinders do get a
                        // quantity field and a quantity combo, while orders keep it null.
                        p_Fld_Quantity = MyTblMain.p_Cyl.p_Fld_Quantity; 
                        p_NewRecDict.Add(TblID_Main.Cyl, DbM_Cluster.M.NewRec<MyRecMain_Cyl>());
                        p_NewRecDict.Add(TblID_Main.JourCyl, DbM_Cluster.M.NewRec<MyRecMain_JourCyl>());
                        lstFld.AddRange(new FldID_Main[]
                    { FldID_Main.Cyl_Status, FldID_Main.Cyl_ReminderDate, 
                    FldID_Main.JourCyl_Date,FldID_Main.JourCyl_Activity,FldID_Main.JourCyl_Comment,FldID_Main.JourCyl_Note }); 
                        break;
                    case ChgStateMode.Ord_Chg:
                        p_DoJournal = MyPrivilege.p_CreateOrdJour;
                        p_CanChgState = MyPrivilege.p_CanChg_OrdStat;
                        p_FormID = FormID.ChgState_Ord;
                        p_LayID = LayoutID.State_Ord; 
                        p_Fld_Status = MyTblMain.p_Order.p_Fld_Status; 
                        p_Fld_Quantity = null;
                        p_NewRecDict.Add(TblID_Main.Order, DbM_Cluster.M.NewRec<MyRecMain_Order>());
                        p_NewRecDict.Add(TblID_Main.JourOrd, DbM_Cluster.M.NewRec<MyRecMain_JourOrd>());
                        lstFld.AddRange(new FldID_Main[]
                    { FldID_Main.Order_Status, 
                    FldID_Main.JourOrd_Date,FldID_Main.JourOrd_Activity,FldID_Main.JourOrd_Comment,FldID_Main.JourOrd_Note  }); 
                        break;
                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        throw new Exception();
                }

                // Builds one MyChgStateData_Rec per field with the text the dialog starts with.
                foreach (FldID_Main fldID in lstFld)
                {
                    string FirstText;
                    MyFldMain Fld = MyFldMain.Get(fldID);
                    // Journal fields start empty, except the journal date, which starts with the
                    // current short date and time.
                    if (Fld.p_Tbl.p_IsJour)
                    {
                        if (Fld == Fld.p_Tbl.p_Fld_JourDate)
                        {
                            FirstText = DateTime.Now.ToShortDateString() + "  " + DateTime.Now.ToShortTimeString();
                        }
                        else
                        {
                            FirstText = string.Empty;
                        }
                    }
                    else if (Fld == Fld.p_Tbl.p_Fld_Status || Fld == Fld.p_Tbl.p_Fld_Quantity)
                    {
                        // Status and quantity are chosen through the combo boxes, so their text
                        // fields start empty.
                        FirstText = string.Empty;
                    }
                    else
                    {
                        // Other fields show the first row's display text, unless any row differs;
                        // for example repositories "A", "A", "B" give the different-values text.
                        FirstText = FirstRec.GetText_Disp(Fld);
                        if ((p_Rows.Count > 1) && !p_Rows.All(r => ((MyDbMaster.MyRecB)r).GetText_Disp(Fld) == FirstText))
                        {
                            FirstText = p_DifferentValues;
                        }
                    }
                    // Each entry gets a reference back to this object.
                    p_FldDict.Add(Fld.p_FldID, new MyChgStateData_Rec(this, Fld, FirstText));
                }
            }

            // A "please select" item is put at the top only when Load found no default status.
            p_ComboBoxList_Status = NewComboBoxList_Status(p_Status == Status.Select);
            Status FirstRec_Status = ((IMyRecMain_Status)FirstRec).p_Status;
            // If all rows share one status it is shown as the old status; when the default target
            // differs from it, that status is dropped from the choices, e.g. all Key_Depot01 with
            // default Select removes Key_Depot01.
            if (p_Rows.Count == 1 || p_Rows.All(r => ((IMyRecMain_Status)r).p_Status == FirstRec_Status))
            {
                p_StatusOld = MyFldValues.GetDispText(FirstRec_Status);
                if (p_Status != FirstRec_Status)
                {
                    p_ComboBoxList_Status.TryRemove(delegate (MyComboBoxItem ci)
                    {
                        return (Status)ci.p_Value == ((IMyRecMain_Status)FirstRec).p_Status;
                    });
                }
            }
            else
            {
                p_StatusOld = p_DifferentValues;
            }
            // For key change and give-back, Key_Issued stays on offer only if at least one
            // selected key is reserved.
            switch (p_Mode)
            {
                case ChgStateMode.Key_Chg: 
                case ChgStateMode.Key_GiveBack:
                    if (!p_Rows.Any(r => ((IMyRecMain_Status)r).p_Status == Status.Key_Reserved))
                    {
                        p_ComboBoxList_Status.TryRemove(delegate (MyComboBoxItem ci) { return (Status)ci.p_Value == Status.Key_Issued; });
                    }
                    break;
            }

            // Keys and cylinders have a quantity field and get a quantity combo; orders do not.
            if (p_Fld_Quantity != null)
            {
                // A "please select" item is added only when the default quantity is
                // QUANTITY_PLEASE_SELECT.
                p_ComboBoxList_Quantity = NewComboBoxList_Quantity(p_Quantity == QUANTITY_PLEASE_SELECT);
                if (p_Rows.Count == 1 || p_Rows.All(r => ((IMyRecMain_Status)r).p_Quantity == ((IMyRecMain_Status)FirstRec).p_Quantity))
                {
                    p_QuantityOld = ((IMyRecMain_Status)FirstRec).p_Quantity.ToString();
                }
                else
                {
                    p_QuantityOld = p_DifferentValues + ":   " + GetOldQuantity();
                }
            }

            p_Selection = p_RowsTbl.GetSelectionText(p_Rows.Count);
            p_ChgKeyStatePrintData = new MyChgKeyStatePrintData(p_HasOutBack, p_HasBack);
        }

        /// <summary>
        /// Joins the quantities of the first seven rows with commas and appends "..." when there
        /// are more; nine rows with quantities 1 to 9 give "1, 2, 3, 4, 5, 6, 7...". Load calls it
        /// only when p_Fld_Quantity is set.
        /// </summary>
        string GetOldQuantity()
        {
            const int MAX = 7;
            string r = string.Empty;
            for (int i = 0; i < Math.Min(p_Rows.Count, MAX); i++)
            {
                if (r.Length > 0)
                {
                    r += ", ";
                }
                r += ((MyDbMaster.MyRecB)p_Rows[i]).GetValue<int>(p_Fld_Quantity).ToString();
            }
            if (p_Rows.Count > MAX)
            {
                r += "...";
            }
            return r;
        }
        /// <summary>
        /// Starts from the mode's status list and, if asked, puts the Select item first.
        /// </summary>
        MyList<MyComboBoxItem> NewComboBoxList_Status(bool AddPleaseSelect)
        {
            MyList<MyComboBoxItem> r;
            switch (p_Mode)
            {
                case ChgStateMode.Key_Chg:
                    r = MyComboBoxHelper.NewKeyStat_Chg();
                    break;
                case ChgStateMode.Cyl_Chg:
                    r = MyComboBoxHelper.NewCylStat_Chg();
                    break;
                case ChgStateMode.Ord_Chg:
                    r = MyComboBoxHelper.NewOrdStat_Chg();
                    break;
                case ChgStateMode.Key_GiveOut:
                    r = MyComboBoxHelper.NewKeyStat_GiveOut();
                    break;
                case ChgStateMode.Key_GiveBack:
                    r = MyComboBoxHelper.NewKeyStat_GiveBack();
                    break;
                default:
                    throw new Exception();
            }
            if (AddPleaseSelect)
            {
                r.Insert(0, new MyComboBoxItem(Status.Select, MyFldValues.GetDispText(Status.Select)));
            }
            return r;
        }

        /// <summary>
        /// Offers item 0 ("All") and then the counts 1 to Max-1, where Max is the largest row
        /// quantity clamped to 0..1000; a single row with quantity 5 gives "5 - All", 1, 2, 3, 4.
        /// </summary>
        MyList<MyComboBoxItem> NewComboBoxList_Quantity(bool AddPleaseSelect)
        {
            MyList<MyComboBoxItem> r = new MyList<MyComboBoxItem>();
            const int MAX_Quantity_Display = 1000;
            // A negative largest quantity becomes 0 and one above 1000 becomes 1000, which caps
            // the list at about a thousand items.
            int Max = Math.Min(
                Math.Max(p_Rows.Max(row => ((IMyRecMain_KeyOrCyl)row).p_Quantity),
                0),
                MAX_Quantity_Display);

            if (AddPleaseSelect)
            {
                r.Add(new MyComboBoxItem(QUANTITY_PLEASE_SELECT, MyCult.GetStr_Dots(StrID.PleaseSelect)));
            }
            string Txt;
            // With several rows the counts are shown as per-row amounts; with one row the "All"
            // item also shows the total.
            if (p_Rows.Count > 1)
            {
                Txt = MyCult.GetStr(StrID.All);
            }
            else
            {
                Txt = MyCult.GetStr_Format("{0} - {1}", Max, StrID.All);
            }
            r.Add(new MyComboBoxItem(0, Txt));
            // With Max at 0 or 1 no numbered items are added, so only "All" (and perhaps "please
            // select") remain.
            for (int i = 1; i < Max; i++)
            {
                if (p_Rows.Count > 1)
                {
                    Txt = MyCult.GetStr_Format("{0} {1}", StrID.Per, i);
                }
                else
                {
                    Txt = i.ToString();
                }
                r.Add(new MyComboBoxItem(i, Txt));
            }
            return r;
        }

        /// <summary>
        /// Sets each field's warning icon: hidden for journal fields while journaling is off and
        /// for quantity when neither out nor back applies; otherwise shown only when reading the
        /// control fails validation.
        /// </summary>
        public void Synch_Img()
        {
            foreach (MyChgStateData_Rec Fld in p_FldDict.Values)
            {
                bool NoImage = false;
                if (!p_DoJournal && Fld.p_Fld.p_Tbl.p_IsJour)
                {
                    NoImage = true;
                }
                else if (Fld.p_Fld == p_Fld_Quantity)
                {
                    NoImage = !p_HasOutBack;
                }

                if (NoImage)
                {
                    Fld.p_PictureBox.p_DisplayStyle = PictureBoxDisplayStyle.Hidden;
                    Fld.p_PictureBox.p_Image = Resources.Transparent_16x16;
                }
                else
                {
                    if (Fld.ReadFromCtrl().m_Res == ValidationRes.OK)
                    {
                        Fld.p_PictureBox.p_DisplayStyle = PictureBoxDisplayStyle.Hidden;
                        Fld.p_PictureBox.p_Image = Resources.Transparent_16x16;
                    }
                    else
                    {
                        Fld.p_PictureBox.p_DisplayStyle = PictureBoxDisplayStyle.Normal;
                        Fld.p_PictureBox.p_SizeStyle = PictureBoxSizeStyle.CenterOtherwiseSize;
                        Fld.p_PictureBox.p_Image = Resources.Warning1_16x16;
                    }
                }
            }
        }

        /// <summary>
        /// For journal fields, turning journaling off saves the trimmed text and turning it on
        /// restores it, so the saved text must be stored before the controls are changed by
        /// ControlHelper.
        /// </summary>
        public void Synch_Jour()
        {
            foreach (MyChgStateData_Rec Fld in p_FldDict.Values)
            {
                if (Fld.p_Fld.p_Tbl.p_IsJour)
                {
                    if (p_DoJournal)
                    {
                        Fld.p_MyTextBox.p_TextBox.Text = Fld.p_SavedTextBoxText;
                    }
                    else
                    {
                        Fld.p_SavedTextBoxText = Fld.p_MyTextBox.p_TextBox.Text.Trim();
                    }
                    MyForm.ControlHelper(Fld.p_MyTextBox, false, p_DoJournal, !p_DoJournal);
                    MyForm.ControlHelper(Fld.p_Label, false, p_DoJournal, false);
                }
            }
        }

        /// <summary>
        /// Validates every non-journal field, plus journal fields only while journaling is on, and
        /// returns what OnErrShowDlg reports for the collected results.
        /// </summary>
        public bool ReadFields()
        {
            using (MyValidation Validation = new MyValidation())
            {
                foreach (MyChgStateData_Rec FldGrp in p_FldDict.GetValues<MyChgStateData_Rec>(rec => !rec.p_Fld.p_Tbl.p_IsJour || p_DoJournal))
                {
                    Validation.AddItem(FldGrp.ReadFromCtrl());
                }
                return Validation.OnErrShowDlg();
            }
        }

        /// <summary>
        /// Does nothing without a status record or with journaling off; otherwise builds a journal
        /// record from the given status and connected record, copies the changed journal fields
        /// from the blank journal record, and inserts it.
        /// </summary>
        public void CreateJour(IMyRecMain_Status RecStatus, MyDbMaster.MyRecB RecCon, Status Status)
        {
            if (RecStatus == null || !p_DoJournal)
            {
                return;
            }
            IMyRecMain_Jour Rec = RecStatus.NewJour(Status, RecCon);
            foreach (MyChgStateData_Rec FldGrp in p_FldDict.Values)
            {
                if (FldGrp.p_Fld.p_Tbl.p_IsJour && FldGrp.p_Changed)
                {
                    Rec.CpyFld(p_NewRecDict[FldGrp.p_Fld.p_TblID], FldGrp.p_Fld);
                }
            }
            Rec.InsertRec();
        }

        /// <summary>
        /// Applies the dialog's values to one status record, splitting it first when only part of
        /// its quantity moves, and saves the result; OldStatus is read before anything changes.
        /// </summary>
        public void SetFldAndSplitAndSave(
            IMyRecMain_Status Rec,
            MyDbMaster.MyRecB ConRec,
            out Status OldStatus,
            out bool Splitted,
            out IMyRecMain_Status RecChg)
        {
            OldStatus = Rec.p_Status;
            Splitted = false;
            // Splitting is considered only for give-out/give-back; QUANTITY_ALL and
            // QUANTITY_PLEASE_SELECT never split.
            if (p_HasOutBack)
            {
                switch (p_Quantity)
                {
                    case QUANTITY_ALL:
                        break;
                    case QUANTITY_PLEASE_SELECT:
                        MyEnvironment.ShowDebugMsgBox("p_Quantity not set");
                        break;
                    default:
                        // Splits only when the record holds more than the chosen amount: quantity
                        // 10 with 3 chosen splits, while 3 with 3 or 10 with 12 change the whole
                        // record.
                        Splitted = Rec.p_Quantity > 0 &&
                                   p_Quantity > 0 &&
                                   Rec.p_Quantity > p_Quantity;
                        break;
                }
            }

            if (Splitted)
            {
                // The copy takes the moved amount and the new status below, while the original
                // keeps the rest and is saved at once; 10 with 3 chosen leaves 7 on the original
                // and 3 on the copy.
                RecChg = (IMyRecMain_Status)Rec.Cpy(CpyMode.New_UniqueValues);
                RecChg.p_Quantity = p_Quantity;
                MyTblMain_Module Tbl = (MyTblMain_Module)RecChg.p_Tbl;
                // Keys and cylinders get a sort key for the copy from EnsureSortKey_Last(0).
                if (Tbl.p_IsKeyOrCyl)
                {
                    ((IMyRecMain_KeyOrCyl)RecChg).p_SortKey = Tbl.EnsureSortKey_Last(0);
                }
                Rec.p_Quantity -= p_Quantity;
                Rec.UpdateRec();
            }
            else
            {
                RecChg = Rec;
            }

            // Only the changed record (the copy when split) receives the new status.
            RecChg.SetStatus(p_Status);
            // A give-out links the record to the connected record; key change and give-back keep
            // the link only when the target status is issued or reserved and set it to 0
            // otherwise.
            switch (p_Mode)
            {
                case ChgStateMode.Key_GiveOut:
                    RecChg.p_StatConID = ConRec.p_ID;
                    break;
                case ChgStateMode.Key_Chg:
                case ChgStateMode.Key_GiveBack:
                    if (MyFldValues.IsKeyStatus_IssuedOrReserved(p_Status))
                    {
                        RecChg.p_StatConID = ConRec.p_ID;
                    }
                    else
                    {
                        RecChg.p_StatConID = 0;
                    }
                    break;
                case ChgStateMode.Cyl_Chg:
                    break;
                default:
                    break;
            }
            // Copies the user's changed non-journal fields; status and quantity are skipped
            // because they were set above.
            foreach (MyChgStateData_Rec FldGrp in p_FldDict.Values)
            {
                if (!FldGrp.p_Fld.p_Tbl.p_IsJour
                    && FldGrp.p_Fld != p_Fld_Status
                    && FldGrp.p_Fld != p_Fld_Quantity
                    && FldGrp.p_Changed)
                {
                    RecChg.CpyFld(p_NewRecDict[FldGrp.p_Fld.p_TblID], FldGrp.p_Fld);
                }
            }
            // An id of 0 means the record is new, for example a split copy, so it is inserted;
            // otherwise it is updated.
            if (RecChg.p_ID == 0)
            {
                RecChg.InsertRec();
            }
            else
            {
                RecChg.UpdateRec();
            }
        }

        /// <summary>
        /// Handles one record of a key add/remove: saves the status change, reports through the out
        /// values how the grids must change, then collects print data and writes the journal.
        /// </summary>
        public void OnAddOrRem(MyDbMaster.MyRecB BaseRec, MyDbMaster.MyRecB Rec, MyList<MyGridRowBase> UpdList,
            out MyDbMaster.MyFldB[] UpdFlds, out bool AddToGrid, out MyDbMaster.MyRecB RecAdd, out bool RemoveFromGrid)
        {
            // Defaults: remove the record from the source grid and add Rec itself to the target
            // grid.
            RemoveFromGrid = true;
            AddToGrid = true;
            RecAdd = Rec;
            UpdFlds = null;
            switch (p_Mode)
            {
                case ChgStateMode.Key_GiveOut:
                case ChgStateMode.Key_GiveBack:
                    IMyRecMain_Status RecStatus;
                    MyDbMaster.MyRecB ConRec;
                    bool ConIsKey;
                    // The base table decides the roles: from a person or building, Rec is the key
                    // and the base's current record is the connection; from a key or cylinder, the
                    // base's current record is the status record and Rec the connection.
                    switch (p_BaseTbl.p_TblID)
                    {
                        case TblID_Main.Person:
                        case TblID_Main.Build:
                            RecStatus = (IMyRecMain_Status)Rec;
                            ConRec = p_Base_CurrRec;
                            ConIsKey = false;
                            break;
                        case TblID_Main.Cyl:
                        case TblID_Main.Key:
                            RecStatus = (IMyRecMain_Status)p_Base_CurrRec;
                            ConRec = Rec;
                            ConIsKey = true;
                            break;
                        default:
                            throw new Exception();
                    }

                    Status OldStatus;
                    bool Splitted;
                    IMyRecMain_Status RecNew;
                    SetFldAndSplitAndSave(RecStatus, ConRec, out OldStatus, out Splitted, out RecNew);

                    // A split with a non-key connection keeps the original in the grid and adds
                    // the split-off copy instead.
                    if (Splitted && !ConIsKey)
                    {
                        RemoveFromGrid = false;
                        RecAdd = (MyDbMaster.MyRecB)RecNew;
                    }
                    // A reserved key given back as issued stays where it is, so neither grid
                    // changes.
                    if (p_Mode == ChgStateMode.Key_GiveBack &&
                        OldStatus == Status.Key_Reserved &&
                        RecNew.p_Status == Status.Key_Issued)
                    {
                        RemoveFromGrid = false;
                        AddToGrid = false;
                    }

                    // When ConRec is not a person, null is passed and AddPrintData uses the empty
                    // person.
                    AddPrintData(ConRec as MyRecMain_Person, RecNew as MyDbMaster.MyRecB);

                    // The journal entry is written for the changed record with the status it had
                    // before the change.
                    CreateJour(RecNew, ConRec, OldStatus);
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Collects one person/key pair for printing, but only while printing is allowed; a non-key
        /// record triggers a debug message and is skipped.
        /// </summary>
        public void AddPrintData(MyDbMaster.MyRecB ConRec, MyDbMaster.MyRecB StatRecChg)
        {
            if (p_IsPrintPossible)
            {
                MyRecMain_Key Key = StatRecChg as MyRecMain_Key;
                MyRecMain_Person Pers = ConRec == null ? MyRecMain_Person.EmptyPers : ConRec as MyRecMain_Person;
                if (Pers == null || Key == null)
                {
                    MyEnvironment.ShowDebugMsgBox("Pers or Key is null");
                    return;
                }
                // Recreated when missing, for example if AddPrintData runs after Dispose.
                if (p_ChgKeyStatePrintData == null)
                {
                    p_ChgKeyStatePrintData = new MyChgKeyStatePrintData(p_HasOutBack, p_HasBack);
                }
                p_ChgKeyStatePrintData.AddData(Pers, Key);
            }
        }
        /// <summary>
        /// Returns OK without showing a dialog when nothing was collected; otherwise returns the
        /// print dialog's result.
        /// </summary>
        public DialogResult Print()
        {
            DialogResult res = DialogResult.OK;

            MyDlgData_Print DlgDataPrint = new MyDlgData_Print(p_ChgKeyStatePrintData);
            if (DlgDataPrint.HasAnyDocToPrint())
            {
                res = MyDlg_Print.ShowDlg(DlgDataPrint);
            }
            return res;
        }

        /// <summary>
        /// Clears the lists, dictionaries and collected print data and drops the references; the
        /// object is not usable afterwards because Load and the save methods need them.
        /// </summary>
        public void Dispose()
        {
            if (p_Rows != null)
            {
                p_Rows.Clear();
                p_Rows = null;
            }
            if (p_ComboBoxList_Status != null)
            {
                p_ComboBoxList_Status.Clear();
                p_ComboBoxList_Status = null;
            }
            if (p_ComboBoxList_Quantity != null)
            {
                p_ComboBoxList_Quantity.Clear();
                p_ComboBoxList_Quantity = null;
            }
            if (p_FldDict != null)
            {
                p_FldDict.Clear();
                p_FldDict = null;
            }
            if (p_ChgKeyStatePrintData != null)
            {
                p_ChgKeyStatePrintData.p_Dict.Clear();
                p_ChgKeyStatePrintData = null;
            }
        }
        #endregion
    }
}
