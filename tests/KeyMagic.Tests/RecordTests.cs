using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using KeyMagic.Threading;
using KeyMagic.UserControls;
using Xunit;

namespace KeyMagic.Tests
{
    /// <summary>
    /// Each test works in a new project, rec.dkdb, and answers modal dialogs from Application.Idle
    /// with queued actions.
    /// </summary>
    public class RecordTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_rec_" + Path.GetRandomFileName());
        private readonly List<string> m_Shown = new List<string>();
        /// <summary>
        /// Each action answers one dialog.
        /// </summary>
        private Queue<Action<Form>> m_Answers = new Queue<Action<Form>>();
        private Form m_LastAnswered;

        public RecordTests()
        {
            Directory.CreateDirectory(m_Root);
            MyEnvironment.MainThread = Thread.CurrentThread;
            MyThreadPool.p_ThreadPool = new MyThreadPool();
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip"), m_Root);
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess);
            Assert.True(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess);
            Assert.True(DbU_Cluster.CreateOrOpen(_File("WndUserData.dksdb")).IsSuccess);
            MyEnvironment.p_HasConfig = false;
            DbU_Cluster.SetPath(PathIndex.Backup, _File("backup"));
            MyEnvironment.MainForm = Program.MainForm = new MainForm();
            Application.Idle += _OnIdle;
            Program.MainForm.Show();
            MethodInfo m = typeof(MyMainAction).GetMethod("_New", BindingFlags.NonPublic | BindingFlags.Static);
            var res = (MyDbResult)m.Invoke(null, new object[] { _File("rec.dkdb"), false, DbP_Cluster.GetRec_Template_Light_User_LoggedIn() });
            Assert.True(res.IsSuccess, res.m_Result + ": " + res.m_Msg);
            // painting a grid that holds main records ends the process with SIGSEGV under Mono/Xvfb: the views work hidden
            Program.MainForm.Hide();
        }

        public void Dispose()
        {
            Application.Idle -= _OnIdle;
            // Static, set by _LockSys; cleared so the next test does not start on a record of this
            // project.
            MyTblMain.p_LockSys.p_Module.p_CurrRecID = 0;
            Program.MainForm.Dispose();
            DbM_Cluster.Close();
            MyDb_Cluster.Close();
            DbP_Cluster.User_LoggedIn = null;
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        // answers the modal dialogs in turn: each answer sets the dialog's controls and presses a button; none cancels
        private void _Answer(params Action<Form>[] Answers) => m_Answers = new Queue<Action<Form>>(Answers);

        private void _OnIdle(object Sender, EventArgs E)
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && x != m_LastAnswered);
            if (f == null) return;
            m_LastAnswered = f;
            m_Shown.Add(f is MyDlg_MsgBoxTiny tiny ? tiny.p_Data.p_Primary : f.GetType().Name + ": " + f.Text);
            // An answer that throws is recorded in m_Shown, where the failure messages show it,
            // and its dialog is cancelled so the action still returns.
            try { if (m_Answers.Count > 0) m_Answers.Dequeue()(f); else f.DialogResult = DialogResult.Cancel; }
            catch (Exception ex) { m_Shown.Add(ex.ToString()); f.DialogResult = DialogResult.Cancel; }
            // A dialog still open after its answer has refused it, for example a blank number on
            // OK. Its visible text boxes are recorded after "refused: ", and it is cancelled.
            if (f.DialogResult != DialogResult.None) return;
            m_Shown.Add("refused: " + string.Join("|", _All(f).OfType<MyTextBox>().Where(c => c.Visible).Select(c => c.Text)));
            f.DialogResult = DialogResult.Cancel;
        }

        private static IEnumerable<Control> _All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(_All(x)));

        // the named control, by its Name or by the field of the view that holds it
        private static T _Ctrl<T>(Form f, string Name) where T : Control => (T)(f.Controls.Find(Name, true).FirstOrDefault() ?? _All(f).Select(c => c.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(c)).First(x => x != null));
        private static void _Press(Form f, string Btn) => _Ctrl<Button>(f, "m_Btn_" + Btn).PerformClick();

        // presses the button of a dialog whose worker does the job, and lets the worker end
        private static void _PressAndWait(Form f, string Btn)
        {
            _Press(f, Btn);
            // DoEvents lets the dialog's worker finish and close it while this waits, up to 30 s.
            Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return f.DialogResult != DialogResult.None; }, 30000));
        }

        private static T _Field<T>(object o, string Name) => (T)o.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>
        /// Read back from the database, not the cached record, so the assertions see what was
        /// stored.
        /// </summary>
        private static T _Reload<T>(MyTblMain Tbl, int ID) where T : MyGridRowBase => DbM_Cluster.M.LoadList_All(Tbl).Cast<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>().Where(r => r.p_ID == ID).Cast<T>().Single();

        private static MyCtrl_ModuleMask _View(LayoutID ID)
        {
            MyMainAction.OnAction(MainAction.ProjectChgLayout, ID);
            return Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
        }

        private static MyRecMain_LockSys _LockSys(SystemType Sys = SystemType.Other)
        {
            MyRecMain_LockSys ls = DbM_Cluster.M.NewRec_LockSys(Sys, StuPlanningType.Conventional);
            ls.InsertRec();
            // Made the current lock system; Dispose sets it back to 0.
            MyTblMain.p_LockSys.p_Module.p_CurrRecID = ls.p_ID;
            return ls;
        }

        private static MyRecMain_Key _Key(MyRecMain_LockSys ls, string Desc)
        {
            MyRecMain_Key k = DbM_Cluster.M.NewRec_Key(ls.p_ID);
            k.p_Desc = Desc;
            k.InsertRec();
            return k;
        }

        // the module's view with its records loaded and the first one current
        private static MyCtrl_ModuleMask _Loaded(LayoutID ID)
        {
            MyCtrl_ModuleMask view = _View(ID);
            view.OnHeavyLoadData(false);
            view.p_Grid.Select_First();
            return view;
        }

        private static MyCtrl_ModuleMask _Keys(params string[] Desc)
        {
            MyRecMain_LockSys ls = _LockSys();
            foreach (string d in Desc) _Key(ls, d);
            return _Loaded(LayoutID.Key);
        }

        // fills the new lock system dialog: a planning that needs no KeyLink right, a category, number and description
        private static Action<Form> _LockSysDlg(string Number) => f =>
        {
            _Ctrl<ComboBox>(f, "m_ComboBox_Planning").SelectedItem = StuPlanningType.Conventional_E;
            _Ctrl<ComboBox>(f, "m_ComboBox_ObjCat").SelectedItem = LockSys_ObjCat.ObjCat_NotDefined;
            _Ctrl<MyTextBox>(f, "m_TextBox_Number").p_TextBox.Text = Number;
            _Ctrl<MyTextBox>(f, "m_TextBox_SystemDesc").p_TextBox.Text = "Main building";
            _Press(f, "OK");
        };

        [Fact]
        public void RecNew_LockSys_SavesTheDialogsNumberAndDesc_AndAnEmptyNumberIsRefused()
        {
            MyCtrl_ModuleMask view = _View(LayoutID.LockSys);
            // The blank number is refused. The second answer is for the dialog that opens while
            // the first dialog is still being answered. The new-lock-system dialog is then
            // cancelled.
            _Answer(_LockSysDlg(" "), f => f.DialogResult = DialogResult.OK);
            view.OnContextAction(MainAction.RecNew, null);
            Assert.Empty(DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys));
            Assert.StartsWith("refused", m_Shown.Last());
            _Answer(_LockSysDlg("LS-1"));
            view.OnContextAction(MainAction.RecNew, null);
            Assert.True(DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys).Count == 1, string.Join("\n", m_Shown));
            MyRecMain_LockSys ls = DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys).Cast<MyRecMain_LockSys>().Single();
            Assert.Equal("LS-1", ls.p_Number);
            Assert.Equal("Main building", ls.p_SystemDesc);
            Assert.Equal(1, view.p_Grid.p_Count);
        }

        [Fact]
        public void RecNextAndPrev_MoveTheCurrentRow_AndKeepTheMasksEdit_AllOfItOnceARefusedValueIsCorrected()
        {
            MyCtrl_ModuleMask view = _Keys("A", "B");
            MyGridRowBase first = view.p_Grid.p_CurrentRow;
            // "one" is not a number, so moving to the next row is refused and the row stays.
            MyTextBox quantity = (MyTextBox)_Field<MyMaskInfo>(view, "m_MaskInfo").GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.Key_Quantity).m_Ctrl;
            ((MyTextBox)_Field<MyMaskInfo>(view, "m_MaskInfo").GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.Key_User).m_Ctrl).p_TextBox.Text = "Changed";
            quantity.p_TextBox.Text = "one";
            view.OnContextAction(MainAction.RecNext, null);
            Assert.Same(first, view.p_Grid.p_CurrentRow);
            // the grid's context menu, opening, warns of the refused value once, not once for each of its items
            int shown = m_Shown.Count;
            // Opening is raised directly through reflection, as if the menu were opened.
            typeof(ToolStripDropDown).GetMethod("OnOpening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view.p_Grid.ContextMenuStrip, new object[] { new System.ComponentModel.CancelEventArgs() });
            // Exactly one warning for the whole menu.
            Assert.Equal(shown + 1, m_Shown.Count);
            quantity.p_TextBox.Text = "3";
            view.OnContextAction(MainAction.RecNext, null);
            Assert.NotSame(first, view.p_Grid.p_CurrentRow);
            MyRecMain_Key stored = _Reload<MyRecMain_Key>(MyTblMain.p_Key, ((MyRecMain_Key)first).p_ID);
            // Both edits are written once the quantity is corrected.
            Assert.Equal(("Changed", 3), (stored.p_User, stored.p_Quantity));
            view.OnContextAction(MainAction.RecPrev, null);
            Assert.Same(first, view.p_Grid.p_CurrentRow);
        }

        [Fact]
        public void RowDblClick_InTheKeyGrid_ReturnsAndLeavesTheRowSelected()
        {
            MyCtrl_ModuleMask view = _Keys("A", "B");
            MyGridRowBase second = view.p_Grid.p_Data.p_Rows[1];
            view.p_Grid.SelectByRows(new MyList<MyGridRowBase>(second));
            // a double click leaves its row pending until the grid draws again
            typeof(MyGrid).GetField("m_DoubleClickRow_Pending", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(view.p_Grid, second);
            view.p_Grid.UnlockGraphic(false);
            Assert.Same(second, view.p_Grid.p_CurrentRow);
        }

        [Fact]
        public void ClipBoardCopy_HasTheHeaderLine_AndSemicolonRows()
        {
            MyCtrl_ModuleMask view = _Keys("A", "B");
            view.OnContextAction(MainAction.SelectAll, null);
            Assert.Equal(2, view.p_Grid.p_SelectedCount);
            view.OnContextAction(MainAction.Grid_ClipBoard_Copy, null);
            string[] lines = Clipboard.GetText().Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // The header line and one line for each of the two keys.
            Assert.Equal(3, lines.Length);
            Assert.Contains(";", lines[1]);
        }

        [Fact]
        public void RecCpy_ThreeCopiesOfACylinder_GetTheirOwnNumbers()
        {
            MyRecMain_Cyl cyl = DbM_Cluster.M.NewRec_Cyl(_LockSys().p_ID);
            cyl.p_DoorNumber = "D-1";
            cyl.InsertRec();
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Cyl);
            _Answer(f =>
            {
                _Ctrl<NumericUpDown>(f, "m_Num_Copies").Value = 3;
                _Ctrl<CheckBox>(f, "m_Check_CalcContNo").Checked = true;
                // Numbering starts at 5, so the three copies get 5, 6 and 7.
                _Ctrl<NumericUpDown>(f, "m_Num_ContNo").Value = 5;
                _PressAndWait(f, "OK");
            });
            view.OnContextAction(MainAction.RecCpy, null);
            var copies = DbM_Cluster.M.LoadList_All(MyTblMain.p_Cyl).Cast<MyRecMain_Cyl>().Where(c => c.p_ID != cyl.p_ID).ToList();
            Assert.True(copies.Count == 3, string.Join("\n", m_Shown));
            // Ordered as strings, which is the same order for single digits.
            Assert.Equal(new[] { "5", "6", "7" }, copies.Select(c => c.p_ContNo).OrderBy(x => x));
            Assert.All(copies, c => Assert.Equal("D-1", c.p_DoorNumber));
        }

        [Fact]
        public void RecDel_LockSys_DeletesTheEmptyOne_AndKeepsTheOneInUse()
        {
            _LockSys();
            MyRecMain_LockSys used = _LockSys();
            _Key(used, "A");
            MyCtrl_ModuleMask view = _Loaded(LayoutID.LockSys);
            view.OnContextAction(MainAction.SelectAll, null);
            MyDlgData_Delete data = null;
            _Answer(f =>
            {
                data = ((MyDlg_Delete)f).p_Data;
                _Press(f, "OK");
                // The first OK starts the deletion; the wait lasts until the worker is past
                // Working and OK is enabled again, and the second OK closes the dialog.
                Assert.True(SpinWait.SpinUntil(() => { Application.DoEvents(); return data.p_Stat > DelStat.Working && _Ctrl<Button>(f, "m_Btn_OK").Enabled; }, 30000));
                _Press(f, "OK");
            });
            view.OnContextAction(MainAction.RecDel, null);
            // Done_Error because the lock system that has a key is kept.
            Assert.True(data.p_Stat == DelStat.Done_Error, string.Join("\n", m_Shown));
            Assert.Equal(1, data.m_Dict_DeleteState[DeleteState.LockSys_With_KeyCylSuiting]);
            Assert.Equal(used.p_ID, DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys).Cast<MyRecMain_LockSys>().Single().p_ID);
            Assert.Equal(1, view.p_Grid.p_Count);
        }

        [Fact]
        public void RecSave_WritesTheMasksFieldsThatLiveInTheContainer()
        {
            MyRecMain_Cyl cyl = DbM_Cluster.M.NewRec_Cyl(_LockSys().p_ID);
            cyl.InsertRec();
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Cyl);
            ((MyTextBox)_Field<MyMaskInfo>(view, "m_MaskInfo").GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.Cyl_DoorNumber).m_Ctrl).p_TextBox.Text = "D-7";
            view.OnContextAction(MainAction.RecSave, null);
            Assert.Equal("D-7", _Reload<MyRecMain_Cyl>(MyTblMain.p_Cyl, cyl.p_ID).p_DoorNumber);
        }

        // the server stand-in's article data, loaded once
        private void _Articles()
        {
            // Key_Art_Cnt is static; the articles are unpacked and loaded only while none are
            // loaded yet.
            if (MyArtData.Key_Art_Cnt == 0)
            {
                ZipFile.ExtractToDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/article/art_1.0.0.0_0.0.0.51.zip"), m_Root);
                Assert.True(MyArtData.LoadNew(_File("art_1.0.0.0_0.0.0.51.dksdb")).IsSuccess);
            }
        }

        [Fact]
        public void KeyArticle_TheChosenArticleIsSaved_AndATypedFreeText()
        {
            _Articles();
            // The lock system's type is the default mechanical type of SysClass.Symelor, and the
            // key's articles are chosen for that type.
            MyRecMain_LockSys ls = _LockSys(MySysInfo.GetDefSysType_Mech(SysClass.Symelor));
            MyRecMain_Key key = _Key(ls, "A");
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Key);
            string chosen = null;
            _Answer(f =>
            {
                ComboBox art = _Ctrl<ComboBox>(f, "m_ComboBox_Art");
                art.SelectedItem = art.Items.Cast<MyComboBoxItem>().First(i => i.p_Value is MyArt a && a.ArtType == ArtType.Article);
                chosen = ((MyArt)((MyComboBoxItem)art.SelectedItem).p_Value).Desc;
                _Press(f, "OK");
            });
            view.OnContextAction(MainAction.KeyArticle, null);
            Assert.NotNull(chosen);
            Assert.Equal(chosen, _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).p_Article);

            // "Free text" takes the text typed in the dialog's text box
            _Answer(f =>
            {
                ComboBox art = _Ctrl<ComboBox>(f, "m_ComboBox_Art");
                art.SelectedItem = art.Items.Cast<MyComboBoxItem>().First(i => i.p_Value == MyArt.m_Art_FreeText);
                _Ctrl<MyTextBox>(f, "m_TextBox_Hint").p_TextBox.Text = "Special key 7";
                _Press(f, "OK");
            });
            view.OnContextAction(MainAction.KeyArticle, null);
            Assert.Equal("Special key 7", _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).GetText_Disp(MyFldMain.Get(FldID_Main.Key_Article_VirtDisp)));
        }

        [Fact]
        public void Epos_MadeForAKeyWithAnElectronicArticle_IsListedAndAssigned_AndNotOfferedWithoutOne()
        {
            _Articles();
            MyRecMain_LockSys ls = _LockSys(MySysInfo.GetDefSysType_Mech(SysClass.Symelor));
            MyRecMain_Key key = _Key(ls, "A");
            // An article name from the article data loaded by _Articles.
            key.p_Article = "K36-Key-Mechatronic";
            key.UpdateRec();
            MyRecMain_Key plain = _Key(ls, "B");
            plain.p_Article = "K36-Key";
            plain.UpdateRec();
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Key);
            string[] listed = null;
            _Answer(f =>
            {
                _Ctrl<MyTextBox>(f, "m_TextBox_NewDesc").p_TextBox.Text = "Badge 1";
                _Press(f, "New");
                listed = _Ctrl<ListBox>(f, "m_List_Epos").Items.Cast<MyComboBoxItem>().Select(i => i.GetText(0)).ToArray();
                _Press(f, "OK");
            });
            view.OnContextAction(MainAction.Epos, null);
            Assert.Contains("Badge 1", listed);
            Assert.Equal("Badge 1", _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).GetForeignRec_Epos().p_Desc);

            bool newOffered = true;
            view.OnContextAction(MainAction.RecNext, null);
            Assert.Equal(plain.p_ID, ((MyRecMain_Key)view.p_Grid.p_CurrentRow).p_ID);
            // The answer presses nothing, so the dialog is recorded as refused and cancelled.
            _Answer(f => newOffered = _Ctrl<Button>(f, "m_Btn_New").Enabled);
            view.OnContextAction(MainAction.Epos, null);
            Assert.False(newOffered);
        }

        [Fact]
        public void CylOfADoubleCylinderArticle_TypeABChosenInTheMask_KeepsItsSuitingOnSideB_AndTheMaskShowsEachSide()
        {
            _Articles();
            MyRecMain_Cyl cyl = DbM_Cluster.M.NewRec_Cyl(_LockSys(MySysInfo.GetDefSysType_Mech(SysClass.Symelor)).p_ID);
            cyl.p_Article = "K36-Cyl-Double";
            cyl.InsertRec();
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Cyl);
            MyMaskInfo mask = _Field<MyMaskInfo>(view, "m_MaskInfo");
            MyComboBox type = (MyComboBox)mask.m_FldInfo_Type.m_Ctrl;
            type.SelectedIndex = type.Items.Cast<MyComboBoxItem>().ToList().FindIndex(i => Equals(i.p_Value, CylType.Mech_A_NOT_EQUAL_B));
            view.OnContextAction(MainAction.RecSave, null);
            // The double cylinder article offers just these two types.
            Assert.Equal(new object[] { CylType.Mech_A_EQUAL_B, CylType.Mech_A_NOT_EQUAL_B }, type.Items.Cast<MyComboBoxItem>().Select(i => i.p_Value));

            cyl = _Reload<MyRecMain_Cyl>(MyTblMain.p_Cyl, cyl.p_ID);
            // Side A and side B get their suitings through these display fields; their IDs are
            // checked below.
            cyl.SetValue(MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispA), "1");
            cyl.SetValue(MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispB), "2");
            cyl.UpdateRec();
            cyl = _Reload<MyRecMain_Cyl>(MyTblMain.p_Cyl, cyl.p_ID);
            Assert.Equal(CylType.Mech_A_NOT_EQUAL_B, cyl.p_CylType);
            Assert.NotEqual(0, cyl.p_SuitingA_ID);
            Assert.NotEqual(0, cyl.p_SuitingB_ID);
            view = _Loaded(LayoutID.Cyl);
            // The mask's suiting text boxes show side A, then side B.
            Assert.Equal(new[] { "1", "2" }, _Field<MyMaskInfo>(view, "m_MaskInfo").GetList_FldInfo().Where(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_PanelInfo.m_GroupInfo.m_Group == MaskGroup.Con_Suiting_Other && x.m_Fld_Disp.p_FldID == FldID_Main.CylSuiting_Unique_VirtDisp).Select(x => ((MyTextBox)x.m_Ctrl).p_TextBox.Text));
        }

        [Fact]
        public void OrderAddr_TheBillingAddressIsSaved()
        {
            MyRecMain_Order order = DbM_Cluster.M.NewRec<MyRecMain_Order>();
            order.InsertRec();
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Order);
            // The address dialog's first text box is enough; the check looks for the text in any
            // of the address's place holders.
            _Answer(f => { _All(f).OfType<MyTextBox>().First().p_TextBox.Text = "ACME"; _Press(f, "OK"); });
            view.OnContextAction(MainAction.Order_Addr_Billing, null, MyFldMain.Get(FldID_Main.Order_Billing_VirtDisp));
            MyCont_AddressOrd addr = _Reload<MyRecMain_Order>(MyTblMain.p_Order, order.p_ID).p_Container.p_Addr_Billing;
            Assert.Contains("ACME", MyPlaceHolderInfo.GetPlaceHolder<MyCont_AddressOrd>().Select(ph => addr.GetPlaceHolderText(ph)));
        }

        [Fact]
        public void RecNew_InTheLockSystemsOrders_GivesTheOrderItsLockSystem()
        {
            MyRecMain_LockSys ls = _LockSys();
            _Loaded(LayoutID.LockSys_Order).OnContextAction(MainAction.RecNew, null);
            Assert.Equal(ls.p_ID, DbM_Cluster.M.LoadList_All(MyTblMain.p_Order).Cast<MyRecMain_Order>().Single().p_LockSysID);
        }

        [Fact]
        public void OrderCyls_OpenedAfterOrderKeys_ShowTheCylinderColumns()
        {
            MyRecMain_Order order = DbM_Cluster.M.NewRec<MyRecMain_Order>();
            order.InsertRec();
            // The order views show the items of the current order.
            MyTblMain.p_Order.p_CurrRecID = order.p_ID;
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Order_Key);
            // Order_Cyl is opened straight after Order_Key; its grid must show the cylinder's
            // columns, not those left from the keys.
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Order_Cyl);
            var view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<UserControls.MyTwoGridCtrl.MyCtrl_TwoGrid>();
            Assert.Equal(MyTblMain.p_Cyl.NewGridCol_List().Select(c => c.p_Text), _Field<MyGrid>(view, "myGrid1").p_Data.p_Columns.Select(c => c.p_Text));
        }

        [Fact]
        public void SelRecLockSys_MovesTheKeyToTheChosenLockSystem()
        {
            MyRecMain_LockSys other = _LockSys();
            MyCtrl_ModuleMask view = _Keys("A");
            MyRecMain_Key key = (MyRecMain_Key)view.p_Grid.p_CurrentRow;
            _Answer(f =>
            {
                MyGrid grid = _Ctrl<MyGrid>(f, "m_Grid");
                grid.SelectByRows(new MyList<MyGridRowBase>(grid.p_Data.p_Rows.Cast<MyRecMain_LockSys>().First(r => r.p_ID == other.p_ID)));
                _Press(f, "OK");
            });
            view.OnContextAction(MainAction.Sel_Rec_LockSys, null);
            Assert.Equal(other.p_ID, _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).p_LockSysID);
        }

        [Fact]
        public void SelRecSuiting_AssignsTheKeySuitingOfItsLockSystem()
        {
            MyCtrl_ModuleMask view = _Keys("A");
            MyRecMain_Key key = (MyRecMain_Key)view.p_Grid.p_CurrentRow;
            MyRecMain_Suiting suiting = DbM_Cluster.M.NewRec_Suiting(key.p_LockSysID, SuitingType.KeyNormal);
            suiting.InsertRec();
            _Answer(f =>
            {
                MyGrid grid = _Ctrl<MyGrid>(f, "m_Grid");
                grid.SelectByRows(new MyList<MyGridRowBase>(grid.p_Data.p_Rows[0]));
                _Press(f, "OK");
            });
            view.OnContextAction(MainAction.Sel_Rec_Suiting, null, MyFldMain.Get(FldID_Main.Key_FK_Suiting_ID), string.Empty);
            Assert.Equal(suiting.p_ID, _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).GetSuitingID(RecFlag.SideA));
        }

        [Fact]
        public void KeySuiting_NamedInItsMask_IsKeptWhenTheNextOneIsMade_AndListedByThatNameInTheKeysSuitingSelection()
        {
            MyRecMain_Key key = _Key(_LockSys(), "A");
            DbM_Cluster.M.NewRec_Suiting(key.p_LockSysID, SuitingType.KeyNormal).InsertRec();
            MyCtrl_ModuleMask view = _Loaded(LayoutID.LockSys_KeySuiting);
            MyMaskInfo mask = _Field<MyMaskInfo>(view, "m_MaskInfo");
            ((MyTextBox)mask.GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.KeySuiting_Unique_VirtDisp).m_Ctrl).p_TextBox.Text = "S7";
            ((MyTextBox)mask.GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.KeySuiting_Desc).m_Ctrl).p_TextBox.Text = "Entrance";
            // The named suiting is stored when RecNew makes the next one.
            view.OnContextAction(MainAction.RecNew, null);
            List<string> listed = null;
            // The rows are read, then the dialog is cancelled.
            _Answer(f => { listed = _Ctrl<MyGrid>(f, "m_Grid").p_Data.p_Rows.Cast<MyRecMain_Suiting>().Select(s => s.p_Unique_Disp + " " + s.p_Desc).ToList(); f.DialogResult = DialogResult.Cancel; });
            _Loaded(LayoutID.Key).OnContextAction(MainAction.Sel_Rec_Suiting, null, MyFldMain.Get(FldID_Main.Key_FK_Suiting_ID), string.Empty);
            Assert.Contains("S7 Entrance", listed);
        }

        [Fact]
        public void KeyPlan_NamesTheCylindersSuitingInItsColumnHeader()
        {
            MyRecMain_Cyl cyl = DbM_Cluster.M.NewRec_Cyl(_LockSys().p_ID);
            cyl.InsertRec();
            cyl.SetValue(MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispA), "Z1");
            cyl.UpdateRec();
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.LockSys_ScreenMatrix);
            MyMatrix matrix = _Field<MyMatrix>(Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_Matrix>(), "m_Matrix");
            MethodInfo text = typeof(MyMatrix).GetMethod("GetRecText", BindingFlags.NonPublic | BindingFlags.Static);
            // The matrix lists exactly the one cylinder, under its suiting's text.
            Assert.Equal(new object[] { "Z1" }, matrix.p_Data.GetList(matrix.p_Data.p_State.GetVerDataType(false)).Select(r => text.Invoke(null, new object[] { r })));
            // the text is drawn in the first column's header: right of the 180 px row headers, 120 px high
            using (Bitmap bmp = new Bitmap(400, 200))
            {
                matrix.Size = bmp.Size;
                matrix.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                // The sampled area is x 182 to 197 and y 1 to 118, inside the first header cell;
                // the border pixels are skipped.
                Assert.Contains(Enumerable.Range(1, 118).SelectMany(y => Enumerable.Range(182, 16).Select(x => bmp.GetPixel(x, y).GetBrightness())), b => b < 0.5);
            }
        }

        [Fact]
        public void ProjectTree_ListsTheStructureViews_AndAConventionalLockSystemsStructureShowsItsInfo()
        {
            _LockSys();
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.LockSys);
            // The tree is walked three levels deep.
            IEnumerable<TreeNode> nodes = Program.MainForm.p_TreeCtrl.p_TreeView.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>().SelectMany(m => new[] { m }.Concat(m.Nodes.Cast<TreeNode>()))));
            Assert.Equal(new[] { "LockSys_StructInfo", "Key_StructInfo", "Cyl_StructInfo" }, nodes.Select(n => ((MyLayout)n.Tag).p_ID.ToString()).Where(id => id.Contains("Struct")));
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.LockSys_StructInfo);
            Assert.Equal(StrID.InfoCtrl_NoStuYN, Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_Infos>().FindParam<MyCtrData_Infos>().p_TextObj);
        }

        [Fact]
        public void RemAndAdd_InTheTwoGridView_TakeAKeyFromTheLockSystemAndAssignItAgain()
        {
            MyRecMain_LockSys ls = _LockSys();
            MyRecMain_Key key = _Key(ls, "A");
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.LockSys_Key_Assignment);
            var view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<UserControls.MyTwoGridCtrl.MyCtrl_TwoGrid>();
            view.OnHeavyLoadData(false);
            MyGrid con = _Field<MyGrid>(view, "myGrid1"), available = _Field<MyGrid>(view, "myGrid2");
            con.SelectByRows(new MyList<MyGridRowBase>(con.p_Data.p_Rows.Cast<MyRecMain_Key>().Single()));
            view.OnContextAction(MainAction.Rem, con);
            // Removing the key from the lock system sets its lock system to 0.
            Assert.True(_Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).p_LockSysID == 0, string.Join("\n", m_Shown));
            // Reloaded, so the grid of keys without an assignment lists it.
            view.OnHeavyLoadData(false);
            available.SelectByRows(new MyList<MyGridRowBase>(available.p_Data.p_Rows.Cast<MyRecMain_Key>().First(k => k.p_ID == key.p_ID)));
            view.OnContextAction(MainAction.Add, available);
            Assert.Equal(ls.p_ID, _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID).p_LockSysID);
        }

        [Fact]
        public void Goto_TheKeysLockSystem_OpensTheLockSystemViewOnIt()
        {
            MyRecMain_LockSys first = _LockSys();
            MyCtrl_ModuleMask keys = _Keys("A");
            MyRecMain_LockSys ls = ((MyRecMain_Key)keys.p_Grid.p_CurrentRow).GetForeignRec_LockSys();
            // Another lock system is made current, so Goto has to move the view to the key's own.
            MyTblMain.p_LockSys.p_CurrRecID = first.p_ID;
            MyMainAction.OnAction(MainAction.Goto, MyTblMain.p_LockSys, ls);
            Assert.Equal(LayoutID.LockSys, Program.MainForm.p_LayoutHandler.GetCurrentLayID());
            MyCtrl_ModuleMask view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<MyCtrl_ModuleMask>();
            view.OnHeavyLoadData(false);
            Assert.Equal(ls.p_ID, ((MyRecMain_LockSys)view.p_Grid.p_CurrentRow).p_ID);
        }

        [Fact]
        public void Person_NewInTheMask_KeepsItsName_AndItsPictureIsShownAndRemoved()
        {
            MyCtrl_ModuleMask view = _View(LayoutID.Person);
            view.OnContextAction(MainAction.RecNew, null);
            MyRecMain_Person pers = (MyRecMain_Person)view.p_Grid.p_CurrentRow;
            MyMaskInfo mask = _Field<MyMaskInfo>(view, "m_MaskInfo");
            ((MyTextBox)mask.GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.TextBox && x.m_Fld_Write.p_FldID == FldID_Main.Person_Name1).m_Ctrl).p_TextBox.Text = "Miller";
            view.OnContextAction(MainAction.RecSave, null);
            Assert.True(_Reload<MyRecMain_Person>(MyTblMain.p_Pers, pers.p_ID).p_Name1 == "Miller", string.Join("\n", m_Shown));
            pers.Picture_Save(new System.Drawing.Bitmap(8, 8));
            // The mask is rewritten from the record, which now holds the picture.
            view.OnWriteCtrlData();
            Assert.NotNull(((MyPictureBox)mask.m_FldInfo_Picture.m_Ctrl).p_Image);
            MyLabel label = (MyLabel)mask.GetList_FldInfo().First(x => x.m_CtrlType == MaskCtrlType.Label && x.IsFlagSet(MaskFlag.Label_Btn)).m_Ctrl;
            label.p_BtnInfo.First(b => (MaskTag)b.p_Tag == MaskTag.Picture_Remove).OnClick();
            Assert.Null(pers.Picture_Load());
        }

        [Fact]
        public void PersonKeys_AKeyAddedToThePerson_IsListedAsHers()
        {
            MyRecMain_Person pers = DbM_Cluster.M.NewRec<MyRecMain_Person>();
            pers.p_Name1 = "Miller";
            pers.InsertRec();
            MyRecMain_Key key = _Key(_LockSys(), "A");
            _Loaded(LayoutID.Person);
            MyMainAction.OnAction(MainAction.ProjectChgLayout, LayoutID.Person_Key);
            var view = Program.MainForm.p_LayoutHandler.GetUserCtrl_First<UserControls.MyTwoGridCtrl.MyCtrl_TwoGrid>();
            view.OnHeavyLoadData(false);
            MyGrid con = _Field<MyGrid>(view, "myGrid1"), available = _Field<MyGrid>(view, "myGrid2");
            available.SelectByRows(new MyList<MyGridRowBase>(available.p_Data.p_Rows.Cast<MyRecMain_Key>().Single()));
            // OK for the dialog that adding the key shows.
            _Answer(f => _Press(f, "OK"));
            view.OnContextAction(MainAction.Add, available);
            MyRecMain_Key given = _Reload<MyRecMain_Key>(MyTblMain.p_Key, key.p_ID);
            Assert.True(given.p_PersonID == pers.p_ID, string.Join("\n", m_Shown));
            // A key given to a person is issued.
            Assert.Equal(Status.Key_Issued, given.p_Status);
            view.OnHeavyLoadData(false);
            Assert.Equal(key.p_ID, con.p_Data.p_Rows.Cast<MyRecMain_Key>().Single().p_ID);
        }

        // job 31 on persons: their default consolidation sums the balance and key quantity that the persons' keys make up
        [Fact]
        public void Persons_ConsolidatedAll_SumTheirKeysQuantityAndBalance_AndABalanceCellIsTheDepositPlusTheKeysDeposits()
        {
            MyRecMain_LockSys ls = _LockSys();
            // S1 has two persons with keys, quantity 2 with deposit 25 and quantity 3 with deposit
            // 10; S2 has one person and no key.
            foreach ((string Staff, int Quantity, float Deposit) in new[] { ("S1", 2, 25f), ("S1", 3, 10f), ("S2", 0, 0f) })
            {
                MyRecMain_Person pers = DbM_Cluster.M.NewRec<MyRecMain_Person>();
                pers.SetValue(FldID_Main.Person_StaffNumber, Staff); pers.p_Deposit = 5; pers.InsertRec();
                if (Quantity == 0) continue;
                MyRecMain_Key k = _Key(ls, Staff);
                k.p_PersonID = pers.p_ID; k.p_Quantity = Quantity; k.p_Deposit = Deposit; k.UpdateRec();
            }
            MyCtrl_ModuleMask view = _Loaded(LayoutID.Person);
            MyFldMain balance = MyFldMain.Get(FldID_Main.Person_Balance), quantity = MyFldMain.Get(FldID_Main.Person_KeyQuantity);
            Func<MyGridRowBase, string> cells = r => r.GetCellInfo(balance).m_Text1 + "|" + r.GetCellInfo(quantity).m_Text1;
            // Balance is the person's deposit plus the key's deposit: 5 + 25 = 30, 5 + 10 = 15,
            // and 5 without a key. The F2 text follows the current culture.
            Assert.Equal(new[] { $"{30.0:F2}|2", $"{15.0:F2}|3", $"{5.0:F2}|0" }, view.p_Grid.p_Data.p_Rows.Select(cells));
            view.OnContextAction(MainAction.Sett_Proj_User_Consolidate_Active_All, null, MyTblMain.p_Pers.p_Module.p_Cons_Active);
            // Grouped by staff number: S1 gives 30 + 15 = 45 with 2 + 3 = 5 keys, S2 gives 5 with
            // 0, and the total row gives 50 with 5.
            Assert.Equal(new[] { $"S1: {45.0:F2}|5", $"S2: {5.0:F2}|0", $": Total: {50.0:F2}|Total: 5" }, view.p_Grid.p_Data.p_Rows.Select(r => r.GetCellInfo(MyFldMain.Get(FldID_Main.Person_StaffNumber)).m_Text1 + ": " + cells(r)));
        }
    }
}
