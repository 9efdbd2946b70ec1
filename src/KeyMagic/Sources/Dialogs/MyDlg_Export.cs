using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Export : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Main;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyList<MyGridRowBase> List, MyTblMain_Module Tbl)
        {
            DialogResult Res;
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB GotoRec;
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
        : base(Data)
        {
            Data.p_Form = this;
            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID.Export, MyImageResource.GetImage(ImgID.Export_16x16), MyCult.GetStr(StrID.Export), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Main }, null),
                       new MyLayout(LayoutID.Export_SelectType, Data), null, FormFlag.FormWorker | FormFlag.FormWorker_NoCloseWhenBusy);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Main    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();
            m_StatusStrip   = new MyStatusStrip();

            SuspendLayout();

            m_Panel_Main.Dock       = DockStyle.Fill;
            m_Panel_Main.Name       = "m_Panel_Main";

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.SplitterDistance = 150;
            m_VerSplit.Name             = "m_VerSplit";
            m_VerSplit.Panel2.Controls.Add(m_Panel_Main);

            m_Btn_OK.Anchor         = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_OK.Location       = new Point(460, 8);
            m_Btn_OK.Size           = new Size(100, 26);
            m_Btn_OK.Text           = MyCult.GetStr(StrID.Continue);
            m_Btn_OK.Name           = "m_Btn_OK";
            m_Btn_OK.UseVisualStyleBackColor = true;

            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(570, 8);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            m_Btn_Cancel.Name       = "m_Btn_Cancel";
            m_Btn_Cancel.DialogResult = DialogResult.Cancel;
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(680, 42);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_OK);
            m_Panel_Btn.Controls.Add(m_Btn_Cancel);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(680, 460);
            MinimumSize     = new Size(520, 340);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_Export";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            DialogResult = DialogResult.None;

            if (Worker_IsBusy()) return;

            if (p_Data.m_GotoRec != null)
            {
                DialogResult = DialogResult.Cancel;
                return;
            }

            if (p_Data.p_State == ImpExpState.Terminate)
            {
                DialogResult = p_Data.m_Stage == ImpExpStage.ImpExp_Done ? DialogResult.OK : DialogResult.Cancel;
                return;
            }

            ImpExpState Prev = p_Data.p_State;
            p_Data.DoNextSteps();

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

            if (p_Data.p_State == ImpExpState.QueryWebPage_ReadyToStart)
                p_Data.DoNextSteps();
        }
    }
}
