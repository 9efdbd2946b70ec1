/*
 * Shared form for the import and export wizards. The constructor links the data object back to
 * this form and binds the split container. It then hands the buttons, the status strip and a
 * layout handler over the right split panel to InitDialog, starting at the layout the subclass
 * names. Subclasses add only ShowDlg and their OK and worker handling; the controls themselves are
 * built here.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public abstract class MyDlg_ImpExp : MyForm
    {
        #region Controls

        protected SplitContainer  m_VerSplit;
        protected Panel           m_Panel_Main;
        protected Panel           m_Panel_Btn;
        protected Button          m_Btn_OK;
        protected Button          m_Btn_Cancel;
        protected MyStatusStrip   m_StatusStrip;

        #endregion

        protected MyDlg_ImpExp(MyDlgData_ImpExp Data, FormID ID, ImgID Img, string Title, LayoutID FirstLayID)
        : base(Data)
        {
            // Set before InitDialog, so the link exists before any layout is built from Data.
            Data.p_Form = this;
            // m_VerSplit and the other controls are only created in OnMyInitComponents, so that
            // method has to have run before this constructor body.
            BindDialogCtrls(m_VerSplit);
            InitDialog(ID, MyImageResource.GetImage(Img), Title, null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Main }, null),
                       new MyLayout(FirstLayID, Data), null, FormFlag.FormWorker | FormFlag.FormWorker_NoCloseWhenBusy);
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
            // The left pane gets 150 pixels. Only Panel2 receives content here: m_Panel_Main,
            // which the layout handler fills.
            m_VerSplit.SplitterDistance = 150;
            m_VerSplit.Name             = "m_VerSplit";
            m_VerSplit.Panel2.Controls.Add(m_Panel_Main);

            // The OK button is labelled Continue because each click in the subclasses moves the
            // wizard one step.
            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.Continue, m_Btn_Cancel, 680);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(680, 460);
            MinimumSize     = new Size(520, 340);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            // The split container is added first so the docked button panel and status strip,
            // added after it, claim their bottom space first.
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            // Named after the concrete subclass, for example MyDlg_Export.
            Name            = GetType().Name;

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }
    }
}
