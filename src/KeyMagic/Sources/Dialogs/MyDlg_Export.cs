/*
 * Drives the export wizard. ShowDlg loads a MyDlgData_Export for the given rows and table, shows
 * the shared import/export form, and afterwards navigates to a record if one was chosen. Each OK
 * click advances the data object's state machine through DoNextSteps, and worker completion can
 * advance it once more.
 */
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Export : MyDlg_ImpExp
    {
        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyList<MyGridRowBase> List, MyTblMain_Module Tbl)
        {
            DialogResult Res;
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB GotoRec;
            // GotoRec is copied out before Data is disposed. Navigation runs only after the dialog
            // and the data object are both gone, and only when the record's table is a
            // MyTblMain_Module.
            using (MyDlgData_Export Data = new MyDlgData_Export(List, Tbl))
            {
                Data.Load();
                using (MyDlg_Export Dlg = new MyDlg_Export(Data))
                {
                    Res = Dlg.ShowDialog(Owner);
                }
                GotoRec = Data.m_GotoRec;
            }

            if (GotoRec != null)
            {
                MyTblMain_Module Module = GotoRec.p_Tbl as MyTblMain_Module;
                if (Module != null) MyMainAction.OnAction(MainAction.Goto, Module, GotoRec);
            }
            return Res;
        }

        #endregion

        public MyDlgData_Export p_Data { get { return DataAs<MyDlgData_Export>(); } }

        public MyDlg_Export(MyDlgData_Export Data)
        : base(Data, FormID.Export, ImgID.Export_16x16, MyCult.GetStr(StrID.Export), LayoutID.Export_SelectType)
        {
        }

        public override void OnAcceptBtnClick()
        {
            DialogResult = DialogResult.None;

            if (Worker_IsBusy()) return;

            // A chosen record closes the dialog with Cancel; ShowDlg then performs the Goto.
            if (p_Data.m_GotoRec != null)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }

            if (p_Data.p_State == ImpExpState.Terminate)
            {
                // Terminate closes the dialog: OK only when the stage reached ImpExp_Done,
                // otherwise Cancel.
                DialogResult = p_Data.m_Stage == ImpExpStage.ImpExp_Done ? DialogResult.OK : DialogResult.Cancel;
                return;
            }

            ImpExpState Prev = p_Data.p_State;
            p_Data.DoNextSteps();

            // If this step moved into a ReadyToStart state, the next step is taken at once, so
            // starting needs no second click.
            if (p_Data.p_State != Prev && (p_Data.p_State == ImpExpState.QueryFileName_ReadyToStart || p_Data.p_State == ImpExpState.QueryWebPage_ReadyToStart))
                p_Data.DoNextSteps();
        }

        public override void OnWorker_Completed()
        {
            if (Worker_IsCancelled())
            {
                DialogResult = DialogResult.Cancel;
                return;
            }

            // A worker run that leaves the state at QueryWebPage_ReadyToStart continues without
            // waiting for a click.
            if (p_Data.p_State == ImpExpState.QueryWebPage_ReadyToStart)
                p_Data.DoNextSteps();
        }
    }
}
