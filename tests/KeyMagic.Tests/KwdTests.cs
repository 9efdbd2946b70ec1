/*
 * Exercises KWD text import and export against new projects in a temporary folder. The constructor
 * prepares cultures, location, databases and a first-installation license, extracts the
 * application-data zip, opens the system and customer databases, and logs in without a form.
 * Import and export run through their real dialogs, shown modelessly. The helpers advance the
 * dialog data's state machine with DoNextSteps, set the file name directly instead of asking for
 * one, and pump messages until the form's worker is idle. Records are compared as sorted,
 * pipe-joined strings per table. This lets a round trip, field and header errors, overwrite
 * options, the order-right refusal and selective exports be checked by value.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using Xunit;

namespace KeyMagic.Tests
{
    public class KwdTests : IDisposable
    {
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_kwd_" + Path.GetRandomFileName());

        public KwdTests()
        {
            Directory.CreateDirectory(m_Root);
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            string zip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip");
            ZipFile.ExtractToDirectory(zip, m_Root);
            _AssertOK(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")));
            _AssertOK(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")));
            // Login must succeed here, because _NewProject reads the logged-in user's template.
            Assert.True(MainForm.Login(null));
        }

        public void Dispose()
        {
            MyDb_Cluster.Close();
            // The logged-in user is cleared so the next test's constructor logs in anew.
            DbP_Cluster.User_LoggedIn = null;
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name)
        {
            return Path.Combine(m_Root, Name);
        }

        private static string _Data(string Name)
        {
            // Prepared .kwd files are read from the Data folder three levels above the build
            // output.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../Data", Name);
        }

        private static void _AssertOK(MyDbResult Res)
        {
            Assert.True(Res.IsSuccess, Res.m_Result + ": " + Res.m_Msg);
        }

        private void _NewProject(string Name)
        {
            // Any open project is closed first, so one test can create several projects, as the
            // round trip does with a.dkdb and b.dkdb.
            if (DbM_Cluster.M.m_IsOpen) DbM_Cluster.M.Close();
            MyRecAppData_Template template = DbP_Cluster.LoadRec_Template(DbP_Cluster.User_LoggedIn.p_Template_Guid);
            // The new project is built from the two user template containers of the logged-in
            // user's template.
            _AssertOK(DbM_Cluster.M.CreateAndOpen_ExclusiveReadWrite(_File(Name), template.p_Container.p_AllUser_Template, template.p_Container.p_User_Template));
        }

        private static void _Wait(MyForm Form)
        {
            // DoEvents runs on each spin so the worker's UI work is processed, with a 60 s limit.
            // One more DoEvents after the worker ends handles what it posted last.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { Application.DoEvents(); return !Form.Worker_IsBusy(); }, 60000));
            Application.DoEvents();
        }

        private static void _Step(MyDlgData_ImpExp Data, MyForm Form)
        {
            // DoNextSteps advances p_State by one stage of the dialog data's state machine.
            // Callers check the new state after each wait.
            Data.DoNextSteps();
            _Wait(Form);
        }

        private static MyKwdImp _Import(string FileName, MatchMode KeyFields = MatchMode.Unknown)
        {
            using (MyDlgData_Import Data = new MyDlgData_Import(FileName))
            {
                Assert.True(Data.Load());
                using (MyDlg_Import Dlg = new MyDlg_Import(Data))
                {
                    Dlg.Show();
                    // p_Import is static and holds the importer created by Load, so it is read
                    // here and cleared before returning.
                    MyKwdImp Imp = (MyKwdImp)MyDlgData_Import.p_Import;
                    _Step(Data, Dlg);
                    // A match mode other than Unknown overrides the key module's field matching
                    // after the analysis step and before the import runs.
                    if (KeyFields != MatchMode.Unknown) Imp.m_Dict_Rid2ModImp[KwdRid.Key].m_MatchFld.m_Mode = KeyFields;
                    // The options step runs only when the analysis leaves options to display.
                    if (Data.p_State == ImpExpState.Options_ReadyToDisplay) _Step(Data, Dlg);
                    // The import worker starts only when the import is ready. After a header
                    // error, the importer is returned with its errors and nothing is written.
                    if (Data.p_State == ImpExpState.Import_ReadyToStart)
                    {
                        Dlg.Worker_Start(Imp.Job_Import, 0, false, null);
                        _Wait(Dlg);
                        Assert.Equal(ImpExpState.Terminate, Data.p_State);
                    }
                    MyDlgData_Import.p_Import = null;
                    return Imp;
                }
            }
        }

        private void _Export(string FileName)
        {
            // An empty selection with the undefined table gives the whole-project KWD_All export.
            using (MyDlgData_Export Data = new MyDlgData_Export(new MyList<MyGridRowBase>(), MyTblMain.p_Undefined))
            {
                Data.Load();
                using (MyDlg_Export Dlg = new MyDlg_Export(Data))
                {
                    Dlg.Show();
                    Assert.Equal(ImpExpType.KWD_All, Data.p_Type);
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpState.QueryFileName_ReadyToStart, Data.p_State);
                    Assert.IsType<MyKwdExp>(MyDlgData_Export.p_Export);
                    // The file dialog is skipped: the name is set directly and the state is moved
                    // on to the analysis.
                    Data.p_FileName = FileName;
                    Data.p_State = ImpExpState.Analyse_ReadyToStart;
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpState.Export_ReadyToStart, Data.p_State);
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpState.Terminate, Data.p_State);
                    Assert.Equal(ImpExpStage.ImpExp_Done, Data.m_Stage);
                }
            }
        }

        private static string[] _Rows<TRec>(MyTblMain Tbl, Func<TRec, string> Text)
        {
            // Sorting makes the comparison independent of insertion and storage order.
            return DbM_Cluster.M.LoadList_All(Tbl).Cast<TRec>().Select(Text).OrderBy(s => s).ToArray();
        }

        private static string[][] _Records()
        {
            return new[]
            {
                _Rows<MyRecMain_LockSys>(MyTblMain.p_LockSys, r => r.p_SysType + "|" + r.p_Number + "|" + r.p_SystemDesc),
                _Rows<MyRecMain_Key>(MyTblMain.p_Key, r => r.p_Desc + "|" + r.p_Quantity + "|" + (r.p_PersonID != 0)),
                _Rows<MyRecMain_Cyl>(MyTblMain.p_Cyl, r => r.p_Desc + "|" + r.p_DoorNumber + "|" + r.p_Quantity),
            };
        }

        [Fact]
        public void ExportedProject_ImportsIntoANewProject_WithTheSameRecords()
        {
            _NewProject("a.dkdb");
            DbM dbm = DbM_Cluster.M;
            MyRecMain_LockSys lockSys = dbm.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.p_Number = "LS-7";
            lockSys.p_SystemDesc = "Town hall";
            lockSys.InsertRec();
            MyRecMain_Person person = dbm.NewRec<MyRecMain_Person>();
            person.p_Name1 = "Meier";
            person.InsertRec();
            foreach (var k in new[] { Tuple.Create("Main door", 3), Tuple.Create("Cellar", 1) })
            {
                MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
                key.p_Desc = k.Item1;
                key.p_Quantity = k.Item2;
                key.p_PersonID = k.Item2 == 3 ? person.p_ID : 0;
                key.InsertRec();
            }
            MyRecMain_Cyl cyl = dbm.NewRec_Cyl(lockSys.p_ID);
            cyl.p_Desc = "Entrance";
            cyl.p_DoorNumber = "E01";
            cyl.p_Quantity = 2;
            cyl.InsertRec();
            string[][] before = _Records();

            _Export(_File("a.kwd"));
            // The file is read and written back with Encoding.Default, so the edited file keeps
            // the encoding the export used.
            string text = File.ReadAllText(_File("a.kwd"), System.Text.Encoding.Default);
            // Each record type starts a CRLF-separated line. "K;" marks keys and "P;" the person
            // line.
            Assert.Contains("\r\nK;", text);
            Assert.Contains("Main door", text);
            Assert.Contains("Entrance", text);
            Assert.Contains("\r\nP;Meier;", text);
            // the cylinder's line last, after an empty line and without a line break
            string cylLine = text.Split(new[] { "\r\n" }, StringSplitOptions.None).Single(l => l.Contains("Entrance"));
            // The cylinder line and its CRLF are cut out, trailing whitespace is trimmed, and
            // "\r\n\r\n" plus the line is appended. The file then ends on that record with no
            // final line break.
            File.WriteAllText(_File("a.kwd"), text.Replace(cylLine + "\r\n", "").TrimEnd() + "\r\n\r\n" + cylLine, System.Text.Encoding.Default);

            _NewProject("b.dkdb");
            MyKwdImp imp = _Import(_File("a.kwd"));
            Assert.Equal(ImpExpResult.OK, imp.m_Result.p_Result);

            // xUnit compares the nested arrays element by element, so every table must match
            // exactly.
            Assert.Equal(before, _Records());
        }

        private static ImpErrKwd[] _Errors(MyKwdRecImp Rec)
        {
            // A record with no error list yields an empty array, so tests can assert emptiness
            // without a null check.
            return Rec.m_List_Err == null ? new ImpErrKwd[0] : Rec.m_List_Err.Cast<MyImpErr_KWD>().Select(e => e.m_Err).ToArray();
        }

        [Fact]
        public void KeyWithoutItsLockSystemKey_IsReportedAsImportError_AndNotInserted()
        {
            _NewProject("c.dkdb");
            MyKwdImp imp = _Import(_Data("KeyWithoutLockSysKey.kwd"));

            // The bad key has exactly one error, a field error on its lock-system reference. The
            // lock-system record itself stays error-free, yet the whole import reports Error.
            MyKwdRecImp bad = imp.m_Dict_Rid2ModImp[KwdRid.Key].m_List_Rec.Single(r => r.AccessFld(KwdFid.K_Desc) == "Back door");
            MyImpErr_KWD err = bad.m_List_Err.Cast<MyImpErr_KWD>().Single();
            Assert.Equal(ImpErrKwd.Err_Fld, err.m_Err);
            Assert.Equal((int)KwdFid.K_FK_LockSys_Mech, err.m_Fld);
            Assert.True(err.IsError());
            Assert.Empty(_Errors(imp.m_Dict_Rid2ModImp[KwdRid.LockSys].m_List_Rec.Single()));
            Assert.Equal(ImpExpResult.Error, imp.m_Result.p_Result);
            // Index 1 of _Records holds the keys, so the key must not appear among the project's
            // key rows.
            Assert.DoesNotContain("Back door|1", _Records()[1]);
        }

        [Fact]
        public void UnknownIdField_IsReportedAsHeaderError_AndNothingIsImported()
        {
            _NewProject("d.dkdb");
            MyKwdImp imp = _Import(_Data("UnknownIdField.kwd"));

            // A header error stops the import before any record is written, so both the key table
            // and the lock-system table stay empty.
            Assert.Contains(ImpErrKwd.Err_Header_IdFld, _Errors(imp.m_Rec_Header));
            Assert.Equal(ImpExpResult.Error, imp.m_Result.p_Result);
            Assert.Empty(_Records()[1]);
            Assert.Empty(_Records()[0]);
        }

        [Fact]
        public void ImportIntoTheOpenProject_OverwritesKeyFieldsAsTheOptionSays()
        {
            _NewProject("u.dkdb");
            DbM dbm = DbM_Cluster.M;
            MyRecMain_LockSys lockSys = dbm.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
            key.p_Desc = "Gate";
            key.p_Note = "from file";
            key.p_Quantity = 2;
            key.InsertRec();
            _Export(_File("u.kwd"));
            // The project is changed after the export: the note is emptied and the quantity goes
            // from 2 to 5.
            key.p_Note = string.Empty;
            key.p_Quantity = 5;
            key.UpdateRec();

            // OnlyEmpty fills the empty note from the file but keeps quantity 5. A single row
            // proves the file's key matched the existing one instead of being added.
            Assert.Equal(ImpExpResult.OK, _Import(_File("u.kwd"), MatchMode.Fld_OverWrite_OnlyEmpty).m_Result.p_Result);
            Assert.Equal(new[] { "Gate|from file|5" }, _Rows<MyRecMain_Key>(MyTblMain.p_Key, r => r.p_Desc + "|" + r.p_Note + "|" + r.p_Quantity));

            // OverWrite_All also takes the file's quantity, 2.
            Assert.Equal(ImpExpResult.OK, _Import(_File("u.kwd"), MatchMode.Fld_OverWrite_All).m_Result.p_Result);
            Assert.Equal(new[] { "Gate|from file|2" }, _Rows<MyRecMain_Key>(MyTblMain.p_Key, r => r.p_Desc + "|" + r.p_Note + "|" + r.p_Quantity));
        }

        [Fact]
        public void OrderExport_WithoutTheOrderRight_IsRefused_AndTheRecordsStayProjected()
        {
            _NewProject("o.dkdb");
            DbM dbm = DbM_Cluster.M;
            MyRecMain_LockSys lockSys = dbm.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            MyRecMain_Order order = dbm.NewRec<MyRecMain_Order>();
            order.p_Number = "O-1";
            order.p_Type = OrderType.New;
            order.p_LockSysID = lockSys.p_ID;
            order.InsertRec();
            MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
            key.p_OrderID = order.p_ID;
            key.InsertRec();
            string[] texts = null;
            // Any message box opened during the step is answered from Idle. The handler records
            // all its control texts, since the message sits in a child control, and presses OK.
            EventHandler answer = (o, e) =>
            {
                // Requiring DialogResult None skips a box that has already been answered but is
                // not yet hidden.
                MyDlg_MsgBox box = Application.OpenForms.OfType<MyDlg_MsgBox>().FirstOrDefault(f => f.Visible && f.DialogResult == DialogResult.None);
                if (box == null) return;
                texts = _All(box).Select(c => c.Text).ToArray();
                box.DialogResult = DialogResult.OK;
            };

            using (MyDlgData_Export Data = new MyDlgData_Export(new MyList<MyGridRowBase> { order }, MyTblMain.p_Order))
            {
                Data.Load();
                Assert.Equal(ImpExpType.KWD_Ord_Con_New, Data.m_ImpExpType.p_Sel.m_Type);
                using (MyDlg_Export Dlg = new MyDlg_Export(Data))
                {
                    Dlg.Show();
                    Application.Idle += answer;
                    // The handler is attached only around the step, so no later dialog is answered
                    // by it.
                    try { _Step(Data, Dlg); } finally { Application.Idle -= answer; }
                    // After the refusal, the state returns to reading the options instead of going
                    // on to a file name.
                    Assert.Equal(ImpExpState.Options_ReadyToRead, Data.p_State);
                }
            }

            Assert.Contains(texts, t => t.Contains(MyCult.GetStr(StrID.LicWithoutOrderRight)));
            // The refused export leaves the key projected and writes no key journal entry.
            Assert.Equal(Status.Key_Projected, dbm.LoadList_All(MyTblMain.p_Key).Cast<MyRecMain_Key>().Single().p_Status);
            Assert.Empty(dbm.LoadList_All(MyTblMain.p_JourKey));
        }

        [Fact]
        public void ExportOfSelectedKeys_WritesOnlyThoseKeys_WithTheirLockSystem()
        {
            _NewProject("s.dkdb");
            DbM dbm = DbM_Cluster.M;
            MyRecMain_LockSys lockSys = dbm.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.p_Number = "LS-3";
            lockSys.InsertRec();
            MyRecMain_Key[] keys = new[] { "Gate", "Garage" }.Select(d =>
            {
                MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
                key.p_Desc = d;
                key.InsertRec();
                return key;
            }).ToArray();

            using (MyDlgData_Export Data = new MyDlgData_Export(new MyList<MyGridRowBase> { keys[1] }, MyTblMain.p_Key))
            {
                Data.Load();
                // A selection of keys gives the key-list export type.
                Assert.Equal(ImpExpType.List_Key, Data.m_ImpExpType.p_Sel.m_Type);
                using (MyDlg_Export Dlg = new MyDlg_Export(Data))
                {
                    Dlg.Show();
                    _Step(Data, Dlg);
                    Data.p_FileName = _File("s.kwd");
                    Data.p_State = ImpExpState.Analyse_ReadyToStart;
                    _Step(Data, Dlg);
                    // The first step after the file name runs the analysis, and the second writes
                    // the file.
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpStage.ImpExp_Done, Data.m_Stage);
                }
            }

            string[] lines = File.ReadAllLines(_File("s.kwd"), System.Text.Encoding.Default);
            // Only the selected key is written, as the only "K;" line. Its lock system appears as
            // an "L;" line with the number in the fourth field.
            Assert.Single(lines, l => l.StartsWith("K;"));
            Assert.Contains(lines, l => l.StartsWith("K;") && l.Contains(";Garage;"));
            Assert.Contains(lines, l => l.StartsWith("L;;;LS-3;"));
        }

        [Fact]
        public void LockSystemExport_WithOptionsShown_WritesTheTickedModules()
        {
            _NewProject("l.dkdb");
            DbM dbm = DbM_Cluster.M;
            MyRecMain_LockSys lockSys = dbm.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            MyRecMain_Order order = dbm.NewRec<MyRecMain_Order>();
            order.p_Number = "O-2";
            order.p_LockSysID = lockSys.p_ID;
            order.InsertRec();
            MyRecMain_Key key = dbm.NewRec_Key(lockSys.p_ID);
            key.p_OrderID = order.p_ID;
            key.InsertRec();

            using (MyDlgData_Export Data = new MyDlgData_Export(new MyList<MyGridRowBase> { lockSys }, MyTblMain.p_LockSys))
            {
                Data.Load();
                // The total lock-system export is picked from the combo list instead of the type
                // chosen by default.
                Data.m_ImpExpType.p_Sel = Data.m_ImpExpType.GetComboBoxList().Select(i => (MyImpExpTypeItem)i.p_Value).Single(t => t.m_Type == ImpExpType.KWD_Lock_Total);
                using (MyDlg_Export Dlg = new MyDlg_Export(Data))
                {
                    Dlg.Show();
                    // With options shown, the first step displays the module list. At least one
                    // module starts unticked.
                    Data.m_checkbox_show_opt.Checked = true;
                    _Step(Data, Dlg);
                    CheckedListBox modules = _All(Dlg).OfType<CheckedListBox>().Single();
                    Assert.Contains(false, modules.Items.Cast<object>().Select((m, i) => modules.GetItemChecked(i)));
                    // Every module is ticked before the options are read. The next step then asks
                    // for a file name.
                    for (int i = 0; i < modules.Items.Count; i++) modules.SetItemChecked(i, true);
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpState.QueryFileName_ReadyToStart, Data.p_State);
                    Data.p_FileName = _File("l.kwd");
                    Data.p_State = ImpExpState.Analyse_ReadyToStart;
                    _Step(Data, Dlg);
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpStage.ImpExp_Done, Data.m_Stage);
                }
            }

            string text = File.ReadAllText(_File("l.kwd"), System.Text.Encoding.Default);
            Assert.Contains("\r\nK;", text);
            // With all modules ticked, the order is written as an "S;" line carrying its number in
            // the fourth field.
            Assert.Contains("\r\nS;;;O-2;", text);
        }

        private static System.Collections.Generic.IEnumerable<Control> _All(Control Parent)
        {
            // The recursion is depth-first: each control is yielded before its descendants, and
            // the parent itself is not yielded.
            foreach (Control c in Parent.Controls)
            {
                yield return c;
                foreach (Control d in _All(c)) yield return d;
            }
        }
    }
}
