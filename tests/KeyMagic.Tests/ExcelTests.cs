/*
 * Drives the key module's Excel import and export dialogs end to end, each test in its own
 * temporary folder. The constructor unpacks the application-data archive into the folder, opens
 * the system and customer databases and logs in. Dispose closes the databases and deletes the
 * folder. A test builds a project with _NewProject, writes a workbook through Excel interop or
 * exports one with _Export, then steps the import dialog with _Import or _ImportDialog and checks
 * the stored keys with _Keys. The helpers share static state (DbM_Cluster.M,
 * MyDlgData_Import.p_Import, the logged-in user), so the constructor's opening and login must come
 * before any project call.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Forms_and_Controls;
using Xl = Microsoft.Office.Interop.Excel;
using Xunit;

namespace KeyMagic.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder and login, and
    /// Dispose undoes the static state the constructor set.
    /// </summary>
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// A random folder name under the temp path keeps runs apart. Every database and workbook
        /// of a test goes here through _File, and Dispose deletes it recursively.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), "km_xl_" + Path.GetRandomFileName());

        public ExcelTests()
        {
            Directory.CreateDirectory(m_Root);
            // Culture and location are initialised before the database cluster and the licence
            // start, and all of these run before any database is opened below.
            MyCultureInfos.Init(CultureInfo.CurrentUICulture);
            MyLocation.Init_StartUp(CultureInfo.CurrentCulture);
            MyDb_Cluster.Init();
            TestLicense.Start_FirstInstallation();
            // The path climbs from the test binaries folder to the archive. Extracting it yields
            // the .dksdb system database that the next line opens.
            string zip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../../stubs/WebServer/data/customer/2/appdata/keymag/appdata_1.0.0.0_1.0.1.0.zip");
            ZipFile.ExtractToDirectory(zip, m_Root);
            // The system data opens read-only for several processes and the customer database is
            // created when absent. Login(null) must succeed so that User_LoggedIn is set, because
            // _NewProject reads its template from it.
            Assert.True(DbP_Cluster.Sys_Open_MultiprocessReadOnly(_File("appdata_1.0.0.0_1.0.1.0.dksdb")).IsSuccess);
            Assert.True(DbP_Cluster.Cus_CreateOrOpen(_File("custdata.dksdb")).IsSuccess);
            Assert.True(MainForm.Login(null));
        }

        public void Dispose()
        {
            // The databases are closed before the folder is deleted, because Windows does not
            // delete files that are still open. Clearing User_LoggedIn keeps the next test from
            // starting with this login.
            MyDb_Cluster.Close();
            DbP_Cluster.User_LoggedIn = null;
            Directory.Delete(m_Root, true);
        }

        private string _File(string Name) => Path.Combine(m_Root, Name);

        private void _NewProject(string Name)
        {
            // Closing any open project first leaves exactly one project open in DbM_Cluster.M.
            // That project is created from the all-user and user templates of the logged-in user's
            // template record.
            if (DbM_Cluster.M.m_IsOpen) DbM_Cluster.M.Close();
            MyRecAppData_Template t = DbP_Cluster.LoadRec_Template(DbP_Cluster.User_LoggedIn.p_Template_Guid);
            Assert.True(DbM_Cluster.M.CreateAndOpen_ExclusiveReadWrite(_File(Name), t.p_Container.p_AllUser_Template, t.p_Container.p_User_Template).IsSuccess);
        }

        private static void _Wait(MyForm Form)
        {
            // The condition calls DoEvents, so form messages are processed while the worker runs.
            // SpinUntil returns false after 60 000 ms and the assert fails instead of hanging. The
            // extra DoEvents then handles messages posted just as the worker stopped.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { Application.DoEvents(); return !Form.Worker_IsBusy(); }, 60000));
            Application.DoEvents();
        }

        /// <summary>
        /// Each call moves the dialog's state machine on once and waits for any work it started, so
        /// a state asserted afterwards is settled.
        /// </summary>
        private static void _Step(MyDlgData_ImpExp Data, MyForm Form) { Data.DoNextSteps(); _Wait(Form); }

        // writes the cells through the stand-in, as Excel would save them
        private string _WriteXlsx(string Name, object[,] Cells)
        {
            // Value2 takes the whole 2-D array in one assignment, so Cells[0,*] becomes sheet row
            // 1, the title row. For a 3×2 array the range is A1:B3. The book is closed without
            // saving again, and Excel quits.
            Xl.Application app = new Xl.Application();
            Xl.Workbook book = app.Workbooks.Add(Missing.Value);
            ((Xl.Worksheet)book.ActiveSheet).get_Range("A1", Missing.Value).get_Resize(Cells.GetLength(0), Cells.GetLength(1)).Value2 = Cells;
            book.SaveAs(_File(Name));
            book.Close(false);
            app.Quit();
            return _File(Name);
        }

        // the import dialog's steps; Columns are the key fields picked in its column combo boxes (from the module's import list), by title row; an existing lock system is picked before a new one
        private static MyImport_Excel _Import(string FileName, params FldID_Main[] Columns) => _Import(FileName, true, Columns);

        /// <summary>
        /// PickLockSys is true through the shorter overload. With false no lock system is set, and
        /// the last step is expected to stay at Options_ReadyToRead, which the warning test relies
        /// on.
        /// </summary>
        private static MyImport_Excel _Import(string FileName, bool PickLockSys, params FldID_Main[] Columns) => _ImportDialog(FileName, (Data, Dlg, Imp) =>
        {
            // The first two steps bring the dialog to Options_ReadyToRead. A preview grid with
            // columns shows that the sheet was read.
            _Step(Data, Dlg);
            Assert.Equal(ImpExpState.Options_ReadyToDisplay, Data.p_State);
            _Step(Data, Dlg);
            Assert.Equal(ImpExpState.Options_ReadyToRead, Data.p_State);
            Assert.NotEmpty(_Ctrls(Dlg).OfType<MyGrid>().Single().p_Data.p_Columns);
            // With a title row, m_List_Rows[0] holds the headers, which the loop below compares
            // against field titles.
            Imp.m_SrcTitle = Excel_SrcTitle.Yes;
            Imp.m_Tbl = MyTblMain.p_Key;
            // Null combo values are skipped. Ordering by a bool puts false before true, so with
            // IDs 4 and 0 both listed, the record with ID 4 is chosen.
            if (PickLockSys) Imp.m_LockSys = Imp.m_List_ComboBox_LockSys.Select(x => (MyRecMain_LockSys)x.p_Value).Where(x => x != null).OrderBy(x => x.p_ID == 0).First();
            foreach (MyImpExcel_Col Col in Imp.m_List_Cols)
            {
                // A column gets a field only when its header cell equals the field's display text
                // and that field is one of Columns in the key table's import list. For example, a
                // header equal to _T(Key_Note) maps to Key_Note only when Key_Note was passed.
                Col.m_Fld = MyTblMain.p_Key.GetListAll<MyFldMain>(MyListType.Import_Other).Where(f => Columns.Contains(f.p_FldID)).FirstOrDefault(f => f.p_Text_AorB == Imp.m_List_Rows[0].AccessFld(Col.m_Off));
                // GUID fields become the unique match key, other fields plain assignments, and
                // columns without a field are ignored.
                Col.m_Type = Col.m_Fld == null ? DestFldType.Ignore : Col.m_Fld.p_IsGuid ? DestFldType.Unique : DestFldType.Assigne;
            }
            _Step(Data, Dlg);
            // Without a lock system the step refuses to move on, so the dialog stays at reading
            // options.
            Assert.Equal(PickLockSys ? ImpExpState.Import_ReadyToStart : ImpExpState.Options_ReadyToRead, Data.p_State);
        });

        // the import dialog on FileName: Options takes it through its option steps; when they leave it ready, the import runs to its end
        private static MyImport_Excel _ImportDialog(string FileName, Action<MyDlgData_Import, MyDlg_Import, MyImport_Excel> Options)
        {
            using (MyDlgData_Import Data = new MyDlgData_Import(FileName))
            {
                // Load must succeed before the dialog is built on the data. The dialog is disposed
                // before the data.
                Assert.True(Data.Load());
                using (MyDlg_Import Dlg = new MyDlg_Import(Data))
                {
                    Dlg.Show();
                    // The import object is read from a static after Show. It is reset to null
                    // before returning, so a later dialog in the same test does not see it.
                    MyImport_Excel Imp = (MyImport_Excel)MyDlgData_Import.p_Import;
                    Options(Data, Dlg, Imp);
                    // The import runs only when the options left the dialog ready; otherwise the
                    // dialog is closed with nothing imported.
                    if (Data.p_State == ImpExpState.Import_ReadyToStart)
                    {
                        // Job_Import runs on the dialog's worker, and a finished import leaves the
                        // state at Terminate.
                        Dlg.Worker_Start(Imp.Job_Import, 0, false, null);
                        _Wait(Dlg);
                        Assert.Equal(ImpExpState.Terminate, Data.p_State);
                    }
                    MyDlgData_Import.p_Import = null;
                    return Imp;
                }
            }
        }

        // picks the item of the options grid's combo box at (Col, Row), as a click on the cell and on the item does
        private static void _Choose(MyGrid Grid, int Col, int Row, Func<object, bool> Match)
        {
            // Creating the dynamic control at the cell must leave exactly one combo box on the
            // grid, as Single() demands. FindIndex gives -1 when no item matches, which clears the
            // selection.
            Grid.CreateDynCtrl(new System.Drawing.Point(Col, Row));
            MyComboBox cb = Grid.Controls.OfType<MyComboBox>().Single();
            cb.SelectedIndex = cb.Items.Cast<MyComboBoxItem>().ToList().FindIndex(x => Match(x.p_Value));
            Application.DoEvents();
        }

        /// <summary>
        /// Depth-first walk that yields each child before its descendants, so grids nested in
        /// panels are found.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> _Ctrls(Control Parent) => Parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(_Ctrls(c)));

        /// <summary>
        /// This display text is what the import matches headers against, so a workbook header built
        /// with it maps to that field.
        /// </summary>
        private static string _T(FldID_Main Fld) => MyFldMain.Get(Fld).p_Text_AorB;

        /// <summary>
        /// Each key becomes "Note|Quantity", and the strings are sorted so that comparisons ignore
        /// record order: "Cellar|1" comes before "Main door|3".
        /// </summary>
        private static string[] _Keys() =>
            DbM_Cluster.M.LoadList_All(MyTblMain.p_Key).Cast<MyRecMain_Key>().Select(r => r.p_Note + "|" + r.p_Quantity).OrderBy(s => s).ToArray();

        [Fact]
        public void KeyList_ImportsIntoTheKeyModule_OfANewProject()
        {
            // The quantity is given once as the number 3 and once as the text "1", and both are
            // expected to import as quantities.
            string file = _WriteXlsx("keys.xlsx", new object[,] { { _T(FldID_Main.Key_Note), _T(FldID_Main.Key_Quantity) }, { "Main door", 3 }, { "Cellar", "1" } });
            _NewProject("a.dkdb");
            MyImport_Excel imp = _Import(file, FldID_Main.Key_Note, FldID_Main.Key_Quantity);

            // The title row is counted in m_List_Rows, so two data rows give 3.
            Assert.Equal(3, imp.m_List_Rows.Count);
            Assert.Equal(new[] { "Cellar|1", "Main door|3" }, _Keys());
            Assert.Single(DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys));
        }

        [Fact]
        public void RowWithoutItsKeyIdentifier_IsReported_AndNotImported()
        {
            // The second data row has no GUID, and GUID is the unique match column, so that row
            // cannot be placed.
            string file = _WriteXlsx("bad.xlsx", new object[,] { { _T(FldID_Main.Key_GUID), _T(FldID_Main.Key_Note) }, { Guid.NewGuid().ToString(), "Main door" }, { null, "Back door" } });
            _NewProject("b.dkdb");
            MyImport_Excel imp = _Import(file, FldID_Main.Key_GUID, FldID_Main.Key_Note);

            // Offset 1 is the note column. The row is expected to be Ignored with exactly one
            // unique-field hint, and the error dialog data counts one hint.
            MyImpExcel_Row bad = imp.m_List_Rows.Single(r => r.AccessFld(1) == "Back door");
            Assert.Equal(ImpExcel_RowMode.Ignored, bad.m_Mode);
            Assert.Equal(ImpErrExcel.Hint_Src_Fld_Unique, bad.m_List_Errors.Cast<MyImpErr_Excel>().Single().m_Err);
            Assert.Equal(1, imp.ErrDlg_LoadInfo(null).m_Count_Hint);
            Assert.Equal(new[] { "Main door" }, _Keys().Select(s => s.Split('|')[0]));
        }

        [Fact]
        public void KeyList_WithoutALockSystemPicked_IsRefusedWithAWarning()
        {
            string file = _WriteXlsx("nols.xlsx", new object[,] { { _T(FldID_Main.Key_Note), _T(FldID_Main.Key_Quantity) }, { "Main door", 3 } });
            _NewProject("e.dkdb");
            var shown = new System.Collections.Generic.List<string>();
            // Answers each modal form other than the import dialog once, recording its type and
            // closing it with OK. The DialogResult check skips a form already answered on an
            // earlier idle.
            EventHandler answer = (o, e) =>
            {
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal && x.Visible && !(x is MyDlg_Import));
                if (f == null || f.DialogResult != DialogResult.None) return;
                shown.Add(f.GetType().Name);
                f.DialogResult = DialogResult.OK;
            };
            Application.Idle += answer;
            // The handler is removed in finally, so a failed import cannot leave it answering
            // forms in later tests.
            try { _Import(file, false, FldID_Main.Key_Note, FldID_Main.Key_Quantity); } finally { Application.Idle -= answer; }

            // The message box is the only form shown, and no key is stored.
            Assert.Equal(new[] { nameof(MyDlg_MsgBox) }, shown);
            Assert.Empty(_Keys());
        }

        [Fact]
        public void KeyList_ImportedIntoAnOpenProject_UpdatesItsKeysByGuid()
        {
            _NewProject("f.dkdb");
            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.InsertRec();
            MyRecMain_Key key = DbM_Cluster.M.NewRec_Key(lockSys.p_ID);
            key.p_Note = "Main door"; key.p_Quantity = 3; key.InsertRec();
            // The key's displayed GUID text is written as the match value, so the import finds the
            // existing key through it.
            string file = _WriteXlsx("upd.xlsx", new object[,] { { _T(FldID_Main.Key_GUID), _T(FldID_Main.Key_Quantity) }, { key.GetText_Disp(MyFldMain.Get(FldID_Main.Key_GUID)), 5 } });
            MyImport_Excel imp = _Import(file, FldID_Main.Key_GUID, FldID_Main.Key_Quantity);

            // Row 1 is the first data row. It is marked as an update, so quantity 3 becomes 5 in
            // place and the note stays.
            Assert.Equal(ImpExcel_RowMode.Upd, imp.m_List_Rows[1].m_Mode);
            Assert.Equal(new[] { "Main door|5" }, _Keys());
        }

        [Fact]
        public void KeyList_ImportedIntoAnOpenProject_MapsTheColumnsChosenInTheOptionsComboBoxes()
        {
            _NewProjectWithKeys("i.dkdb");
            int lockSysID = DbM_Cluster.M.LoadList_All(MyTblMain.p_LockSys).Cast<MyRecMain_LockSys>().Single().p_ID;
            string file = _WriteXlsx("cb.xlsx", new object[,] { { "Name", "Remark" }, { "Anna", "Front door" } });
            // Unlike _Import, options are set through the grid's combo boxes: cell (1,0) is the
            // title row, (1,1) the target table and (1,2) the lock system. In grid row 4, columns
            // 0 and 1 give the sheet's "Name" and "Remark" columns the fields Key_User and
            // Key_Note.
            _ImportDialog(file, (Data, Dlg, Imp) =>
            {
                _Step(Data, Dlg);
                MyGrid grid = _Ctrls(Dlg).OfType<MyGrid>().Single();
                _Choose(grid, 1, 0, v => Equals(v, Excel_SrcTitle.Yes));
                _Choose(grid, 1, 1, v => v == MyTblMain.p_Key);
                _Choose(grid, 1, 2, v => (v as MyRecMain_LockSys)?.p_ID == lockSysID);
                _Choose(grid, 0, 4, v => ((Tuple<DestFldType, MyFldMain>)v).Item2?.p_FldID == FldID_Main.Key_User);
                _Choose(grid, 1, 4, v => ((Tuple<DestFldType, MyFldMain>)v).Item2?.p_FldID == FldID_Main.Key_Note);
                // Two more steps are needed here before the dialog is ready to import.
                _Step(Data, Dlg);
                _Step(Data, Dlg);
                Assert.Equal(ImpExpState.Import_ReadyToStart, Data.p_State);
            });
            MyRecMain_Key anna = DbM_Cluster.M.LoadList_All(MyTblMain.p_Key).Cast<MyRecMain_Key>().Single(k => k.p_User == "Anna");
            Assert.Equal(new object[] { "Front door", lockSysID }, new object[] { anna.p_Note, anna.p_LockSysID });
            // The two keys of _NewProjectWithKeys plus the imported one make 3.
            Assert.Equal(3, _Keys().Length);
        }

        private MyList<MyGridRowBase> _NewProjectWithKeys(string Name)
        {
            // Builds lock system "LS-1" with keys Main door ×3 and Cellar ×1, returned as grid
            // rows so that export tests can pass a selection.
            _NewProject(Name);
            MyRecMain_LockSys lockSys = DbM_Cluster.M.NewRec_LockSys(SystemType.Other, StuPlanningType.Conventional);
            lockSys.p_Number = "LS-1";
            lockSys.InsertRec();
            MyList<MyGridRowBase> keys = new MyList<MyGridRowBase>();
            foreach (var k in new[] { Tuple.Create("Main door", 3), Tuple.Create("Cellar", 1) })
            {
                MyRecMain_Key key = DbM_Cluster.M.NewRec_Key(lockSys.p_ID);
                key.p_Note = k.Item1; key.p_Quantity = k.Item2; key.InsertRec();
                keys.Add(key);
            }
            return keys;
        }

        // the export dialog's steps for the key module's rows (none: all keys), Excel picked as format
        private string _Export(MyList<MyGridRowBase> Rows, string Name)
        {
            using (MyDlgData_Export Data = new MyDlgData_Export(Rows, MyTblMain.p_Key))
            {
                Data.Load();
                // Excel is picked through both p_Version and OnVersChange.
                Data.p_Version = ImpExpVers.Excel;
                Data.m_ImpExpType.OnVersChange(ImpExpVers.Excel);
                using (MyDlg_Export Dlg = new MyDlg_Export(Data))
                {
                    Dlg.Show();
                    _Step(Data, Dlg);
                    Assert.IsType<MyExport_Excel>(MyDlgData_Export.p_Export);
                    // After the first step the dialog waits for a file name. The test sets the
                    // name and moves the state on itself, and the next step runs the export to
                    // Terminate.
                    Assert.Equal(ImpExpState.QueryFileName_ReadyToStart, Data.p_State);
                    Data.p_FileName = _File(Name);
                    Data.p_State = ImpExpState.Export_ReadyToStart;
                    _Step(Data, Dlg);
                    Assert.Equal(ImpExpState.Terminate, Data.p_State);
                }
            }
            return _File(Name);
        }

        [Fact]
        public void ExportedKeys_ImportAgain_WithTheSameRecords()
        {
            // An empty row list exports all keys. Imported into a second project with GUID, note
            // and quantity mapped, the title row plus two keys gives 3 rows and the same
            // Note|Quantity set.
            _NewProjectWithKeys("c.dkdb");
            string[] before = _Keys();
            string file = _Export(new MyList<MyGridRowBase>(), "keys.xlsx");

            _NewProject("d.dkdb");
            MyImport_Excel imp = _Import(file, FldID_Main.Key_GUID, FldID_Main.Key_Note, FldID_Main.Key_Quantity);
            Assert.Equal(3, imp.m_List_Rows.Count);
            Assert.Equal(before, _Keys());
        }

        [Fact]
        public void SelectedKeys_ExportToAnExcelList_OfOnlyThoseKeys()
        {
            MyList<MyGridRowBase> keys = _NewProjectWithKeys("g.dkdb");
            _Export(new MyList<MyGridRowBase>(), "sel.xlsx");
            // keys[1] is Cellar. This export reuses the file name of the full export above, and
            // the import of the file must yield only Cellar.
            string file = _Export(new MyList<MyGridRowBase>(keys[1]), "sel.xlsx");

            _NewProject("h.dkdb");
            _Import(file, FldID_Main.Key_Note, FldID_Main.Key_Quantity);
            Assert.Equal(new[] { "Cellar|1" }, _Keys());
        }

        [Fact]
        public void Export_OffersExcel_OnlyForModulesWithExcelFields()
        {
            _NewProject("o.dkdb");
            // Builds a throwaway export data object for a module and checks whether its
            // file-format list offers Excel.
            Func<MyTblMain_Module, bool> offersExcel = Tbl =>
            {
                using (MyDlgData_Export Data = new MyDlgData_Export(new MyList<MyGridRowBase>(), Tbl))
                {
                    Data.Load();
                    return Data.m_ImpExpType.GetComboBoxList_FileFormat().Any(x => (ImpExpVers)x.p_Value == ImpExpVers.Excel);
                }
            };
            Assert.True(offersExcel(MyTblMain.p_Key));
            Assert.False(offersExcel(MyTblMain.p_LockSys));
            Assert.False(offersExcel(MyTblMain.p_Order));
        }
    }
}
