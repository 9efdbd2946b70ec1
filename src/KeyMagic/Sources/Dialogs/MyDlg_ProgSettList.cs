/*
 * Shared base for settings dialogs that edit a list. It builds a split with a tree pane on the
 * left and an editing pane on the right, Add and Remove buttons at the bottom left, and OK/Cancel
 * at the bottom right. Subclasses supply the InitDialog call, the tree contents and the Add/Remove
 * behavior through the two abstract handlers. This class only builds the controls and closes the
 * layout handler when the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KeyMagic.Sources.Dialogs
{
    public abstract class MyDlg_ProgSettList : MyForm
    {
        #region Controls

        protected SplitContainer  m_Split;
        protected Panel           m_Panel_Tree;
        protected Panel           m_Panel_Ctrl;
        protected Panel           m_Panel_Btn;
        protected Button          m_Btn_Add;
        protected Button          m_Btn_Remove;
        protected Button          m_Btn_OK;
        protected Button          m_Btn_Cancel;

        #endregion

        /// <summary>
        /// Both constructors only forward to MyForm; a subclass chooses whether to pass a data
        /// object.
        /// </summary>
        protected MyDlg_ProgSettList()
        : base()
        {
        }

        protected MyDlg_ProgSettList(object Data)
        : base(Data)
        {
        }

        public override void OnMyInitComponents()
        {
            m_Split         = new SplitContainer();
            m_Panel_Tree    = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_Add       = new Button();
            m_Btn_Remove    = new Button();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Tree.Dock   = DockStyle.Fill;
            m_Panel_Ctrl.Dock   = DockStyle.Fill;
            m_Split.Dock        = DockStyle.Fill;
            m_Split.Panel1.Controls.Add(m_Panel_Tree);
            m_Split.Panel2.Controls.Add(m_Panel_Ctrl);

            // Add and Remove carry no anchor, so they stay at the left edge while OK and Cancel
            // follow the right edge on resize.
            m_Btn_Add.Location      = new Point(8, 8);
            m_Btn_Add.Size          = new Size(100, 26);
            m_Btn_Add.Text          = MyCult.GetStr(StrID.Add);
            m_Btn_Add.UseVisualStyleBackColor = true;
            m_Btn_Add.Click        += new EventHandler(OnAddClick);

            m_Btn_Remove.Location   = new Point(118, 8);
            m_Btn_Remove.Size       = new Size(100, 26);
            m_Btn_Remove.Text       = MyCult.GetStr(StrID.Remove);
            m_Btn_Remove.UseVisualStyleBackColor = true;
            m_Btn_Remove.Click     += new EventHandler(OnRemoveClick);

            m_Btn_OK.Anchor         = AnchorStyles.Top | AnchorStyles.Right;
            // In the 780-wide panel, OK spans 560 to 660 and Cancel 670 to 770, leaving a 10-pixel
            // right margin.
            m_Btn_OK.Location       = new Point(560, 8);
            m_Btn_OK.Size           = new Size(100, 26);
            m_Btn_OK.Text           = MyCult.GetStr(StrID.OK);
            m_Btn_OK.UseVisualStyleBackColor = true;

            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(670, 8);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            // Only Cancel carries its own DialogResult. OK has none, so whether the dialog closes
            // on OK depends on the accept handling, not on the button.
            m_Btn_Cancel.DialogResult = DialogResult.Cancel;
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(780, 42);
            m_Panel_Btn.Controls.AddRange(new Control[] { m_Btn_Add, m_Btn_Remove, m_Btn_OK, m_Btn_Cancel });

            ClientSize      = new Size(780, 480);
            MinimumSize     = new Size(500, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Split);
            Controls.Add(m_Panel_Btn);
            // Taking the name from the runtime type gives each subclass its own form name, for
            // example MyDlg_ProgSettPrivileges.
            Name            = GetType().Name;

            p_VerSplit1     = m_Split;
            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        /// <summary>
        /// Wired to the Add and Remove clicks above; each subclass decides how items enter and
        /// leave its list and tree.
        /// </summary>
        protected abstract void OnAddClick(object sender, EventArgs e);

        protected abstract void OnRemoveClick(object sender, EventArgs e);

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            p_LayoutHandler.OnClose();
            base.OnFormClosed(e);
        }
    }
}
