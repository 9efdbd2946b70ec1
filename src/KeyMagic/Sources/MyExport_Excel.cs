/*
 * Exports the records of one table into a new Excel workbook through Office interop, in two worker
 * jobs. Job_Analyse runs Analyse, which resets the lists and stops with an error if Excel is not
 * installed. Otherwise it gathers the distinct import fields as columns and the records from the
 * dialog's list, or from the whole table when that list is empty. Job_Export runs Export, which
 * fills a two-dimensional array with a header row and one row per record. It writes that array in
 * a single range assignment, saves to the chosen file, then quits Excel and releases the COM
 * objects. Export depends on the lists that Analyse filled. Errors collected along the way feed
 * the error dialog, and DisplayGridData shows a count summary after either job succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Threading;
using Microsoft.Office.Interop.Excel;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic.Sources
{
    public class MyExport_Excel : IMyExp
    {
        #region Member

        private MyDlgData_Export m_DlgData;
        private MyList<MyRecB> m_List_Rec;
        private MyList<MyFldMain> m_List_Fld;
        private MyList<IMyImpExpErrItem> m_List_Err;

        #endregion

        #region Constructor

        public MyExport_Excel(MyDlgData_Export DlgData)
        {
            m_DlgData = DlgData;
            m_List_Rec = new MyList<MyRecB>();
            m_List_Fld = new MyList<MyFldMain>();
            m_List_Err = new MyList<IMyImpExpErrItem>();
        }

        #endregion

        #region Export

        public string QueryFileName()
        {
            return MyMainAction.SaveFileDlg(PathIndex.Lru_ImpOrExp, StrID.Export, StrID.DlgFilter_Save_Excel, m_DlgData.p_Tbl.p_TextPlural);
        }

        public void QueryShowWebPortal()
        {
            // Always turns the web page off for this export type.
            m_DlgData.m_ShowSymelorWebPage = false;
        }

        private MyImpExpResult Analyse(MyForm_Worker Worker)
        {
            // Clearing first stops a repeated analysis from piling up fields, records or errors.
            m_List_Err.Clear();
            m_List_Rec.Clear();
            m_List_Fld.Clear();

            if (!m_DlgData.IsExcelInstalled())
            {
                m_List_Err.Add(new MyExpErr_Excel(ExpErrExcel.Err_Excel_NotInstalled));
                // No field or record is collected in this case, so the error list holds the only
                // entry.
                return MyImpExpResult.m_Res_Error;
            }

            MyTblMain_Module Tbl = m_DlgData.p_Tbl;
            // Unique-import fields come first, then the others; a field that appears in both lists
            // is kept once, at its first position.
            foreach (MyFldMain Fld in Tbl.GetListAll<MyFldMain>(MyListType.Import_Unique).Concat(Tbl.GetListAll<MyFldMain>(MyListType.Import_Other)))
            {
                if (!m_List_Fld.Contains(Fld))
                {
                    m_List_Fld.Add(Fld);
                }
            }

            // A null or empty selection falls back to loading the whole table. With three selected
            // rows, only those three are exported. Rows that are not MyRecB are dropped by OfType.
            IEnumerable<MyGridRowBase> Rows = (m_DlgData.p_List != null && m_DlgData.p_List.Count > 0) ? m_DlgData.p_List : DbM_Cluster.M.LoadList_All(Tbl, Worker);
            foreach (MyRecB Rec in Rows.OfType<MyRecB>())
            {
                // Cancellation is checked per record, so a cancelled analysis leaves a partly
                // filled record list.
                if (Worker.p_IsCancellationPending)
                {
                    return MyImpExpResult.m_Res_Cancelled;
                }
                m_List_Rec.Add(Rec);
            }

            return new MyImpExpResult(ImpExpResult.OK, ImpExpState.QueryFileName_ReadyToStart);
        }

        public object Job_Analyse(MyForm_Worker Worker)
        {
            return m_DlgData.Job(LayoutID.Export_Info, ImpExpState.Analyse_Running, ImpExpStep.Analyse_Enter, ImpExpStep.Analyse_Leave, ImpExpStage.Analyse_Done, Analyse, 1000, Worker);
        }

        private MyImpExpResult Export(MyForm_Worker Worker)
        {
            // The array has one extra row for the header: 2 records and 3 fields give a 3×3 array
            // whose row 0 holds the field captions.
            object[,] Values = new object[m_List_Rec.Count + 1, m_List_Fld.Count];
            for (int Col = 0; Col < m_List_Fld.Count; Col++)
            {
                Values[0, Col] = m_List_Fld[Col].p_Text_AorB;
            }
            for (int Row = 0; Row < m_List_Rec.Count; Row++)
            {
                if (Worker.p_IsCancellationPending)
                {
                    return MyImpExpResult.m_Res_Cancelled;
                }
                for (int Col = 0; Col < m_List_Fld.Count; Col++)
                {
                    // Cells hold the display text of each field, so the sheet receives formatted
                    // strings rather than raw values.
                    Values[Row + 1, Col] = m_List_Rec[Row].GetText_Disp(m_List_Fld[Col]);
                }
            }

            Microsoft.Office.Interop.Excel.Application App = null;
            Workbook Book = null;
            Worksheet Sheet = null;
            Range Range = null;
            try
            {
                App = new Microsoft.Office.Interop.Excel.Application();
                // Alerts are switched off so Excel shows no prompts, such as an overwrite question
                // when SaveAs targets an existing file.
                App.DisplayAlerts = false;
                Book = App.Workbooks.Add(Missing.Value);
                Sheet = (Worksheet)Book.ActiveSheet;
                // The range starts at A1 and is resized to the array's size, so one Value2
                // assignment writes every cell. Math.Max keeps the column count at least 1.
                Range = Sheet.get_Range("A1", Missing.Value).get_Resize(Values.GetLength(0), Math.Max(Values.GetLength(1), 1));
                Range.Value2 = Values;
                Book.SaveAs(m_DlgData.p_FileName);
                // Closing with false discards changes made after the save.
                Book.Close(false);
            }
            catch
            {
                // The error is recorded for the error dialog, then the exception is rethrown to
                // the caller.
                m_List_Err.Add(new MyExpErr_Excel(ExpErrExcel.Err));
                throw;
            }
            finally
            {
                // Quit runs in finally so the Excel process is shut down on failure too. The COM
                // references are then released from range up to application.
                if (App != null)
                {
                    App.Quit();
                }
                MyImport_Excel.ReleaseComObject(Range, Sheet, Book, App);
            }

            return new MyImpExpResult(ImpExpResult.OK, ImpExpState.Terminate);
        }

        public object Job_Export(MyForm_Worker Worker)
        {
            return m_DlgData.Job(LayoutID.Export_Info, ImpExpState.Export_Running, ImpExpStep.Export_Enter, ImpExpStep.Export_Leave, ImpExpStage.ImpExp_Done, Export, 1000, Worker);
        }

        #endregion

        #region IMyImpExp

        public void DisplayGridData(MyGrid Grid, ImpExpStep Step, MyImpExpResult Result)
        {
            // The custom summary appears only for OK results at the leave step of either job;
            // every other case uses the base display.
            if (Result.p_Result == ImpExpResult.OK && (Step == ImpExpStep.Analyse_Leave || Step == ImpExpStep.Export_Leave))
            {
                Grid.QuickLoad(m_DlgData.NewGridData(
                    new MyGridCol_ImpExpInfo[]
                    {
                        MyGridCol_ImpExpInfo.New_Result(0, m_DlgData.GetText_Step(Result.p_Result, Step), GridColumnFlag.Marked_A),
                        new MyGridCol_ImpExpInfo(1, MyCult.GetStr(StrID.Module)),
                        new MyGridCol_ImpExpInfo(2, MyCult.GetStr(StrID.Count), true),
                    },
                    new MyGridRow_ImpExpInfo[]
                    {
                        new MyGridRow_ImpExpInfo(new string[] { MyCult.GetStr(StrID.OK), m_DlgData.p_Tbl.p_TextPlural, m_List_Rec.Count.ToString() }, new System.Drawing.Image[] { Properties.Resources.OK_16x16, null, null }),
                    }),
                    GridFlag.AllowAllZoom | GridFlag.UseHeaderX2_W | GridFlag.IsRO);
                return;
            }
            m_DlgData.DisplayGridData_Base(Grid, Step, Result);
        }

        public MyImpExpErr_Info ErrDlg_LoadInfo(object Param)
        {
            MyList<MyImpExpErr_GridInfo> List_GridInfo = new MyList<MyImpExpErr_GridInfo>
            {
                new MyImpExpErr_GridInfo(m_DlgData.p_Tbl, m_DlgData.p_Tbl.p_TextPlural, m_DlgData.p_Tbl.p_ImgID, m_DlgData.NewGridData(
                    new MyGridCol_ImpExpInfo[] { new MyGridCol_ImpExpInfo(0, MyCult.GetStr_Format("{0} / {1}", StrID.Error, StrID.Hint)) },
                    m_List_Err.Select(x => new MyGridRow_ImpExpInfo(new string[] { x.Format() }, new System.Drawing.Image[] { null }))))
            };
            // IsError splits the entries into errors and hints for the two counts.
            return new MyImpExpErr_Info(false, false, m_List_Err.Count(x => x.IsError()), m_List_Err.Count(x => !x.IsError()), List_GridInfo, 0);
        }

        public void ErrDlg_Show(IWin32Window owner, object Param)
        {
            // The goto record is cleared on every call, but the dialog opens only when there is at
            // least one entry.
            m_DlgData.m_GotoRec = null;
            if (m_List_Err.Count > 0)
            {
                MyDlg_ImpExp_ShowErr.ShowDlg(owner, this, Param);
            }
        }

        public IEnumerable<IMyImpExpErrItem> GetError(ImpExpStep Step)
        {
            // Step is ignored; every step gets the same list.
            return m_List_Err;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            // After Dispose the lists are null, so Analyse, Export and the error methods must not
            // be called again.
            if (m_List_Rec != null)
            {
                m_List_Rec.Clear();
                m_List_Rec = null;
            }
            if (m_List_Fld != null)
            {
                m_List_Fld.Clear();
                m_List_Fld = null;
            }
            if (m_List_Err != null)
            {
                m_List_Err.Clear();
                m_List_Err = null;
            }
        }

        #endregion
    }
}
