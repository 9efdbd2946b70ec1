/*
 * Runs the import wizard for one file. ShowDlg loads MyDlgData_Import and shows the shared
 * import/export form, titled with the file name. The first step runs from OnHeavyLoads and each OK
 * click advances one more. Worker completion closes the dialog on cancel, or fires an overview
 * event after a finished import.
 */
using System.Windows.Forms;
using CommonClasses;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Import : MyDlg_ImpExp
    {
        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, string FileName)
        {
            using (MyDlgData_Import Data = new MyDlgData_Import(FileName))
            {
                // If loading fails, Cancel is returned and no form is shown.
                if (!Data.Load()) return DialogResult.Cancel;
                using (MyDlg_Import Dlg = new MyDlg_Import(Data))
                {
                    return Dlg.ShowDialog(Owner);
                }
            }
        }

        #endregion

        public MyDlgData_Import p_Data { get { return DataAs<MyDlgData_Import>(); } }

        public MyDlg_Import(MyDlgData_Import Data)
        : base(Data, FormID.Import, ImgID.Import_16x16, MyCult.GetStr_Format("{0} - {1}", StrID.Import, Data.p_FileNameOnly), LayoutID.Import_Info)
        {
        }

        public override void OnHeavyLoads()
        {
            // Takes the first wizard step without waiting for a click.
            p_Data.DoNextSteps();
        }

        public override void OnAcceptBtnClick()
        {
            DialogResult = DialogResult.None;

            // Clicks during a worker run are ignored.
            if (Worker_IsBusy()) return;

            if (p_Data.p_State == ImpExpState.Terminate)
            {
                // Terminate closes the dialog: OK only when the stage reached ImpExp_Done,
                // otherwise Cancel.
                DialogResult = p_Data.m_Stage == ImpExpStage.ImpExp_Done ? DialogResult.OK : DialogResult.Cancel;
                return;
            }

            p_Data.DoNextSteps();
        }

        public override void OnWorker_Completed()
        {
            // A cancelled run closes with Cancel. A finished one fires the CtrlFlag.Overview event
            // and leaves the dialog open.
            if (Worker_IsCancelled()) DialogResult = DialogResult.Cancel;
            else if (p_Data.m_Stage == ImpExpStage.ImpExp_Done) MyEvent.FireProgEventCtrl(this, CtrlFlag.Overview);
        }
    }
}
