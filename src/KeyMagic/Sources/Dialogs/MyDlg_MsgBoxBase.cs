/*
 * Builds the layout shared by both message box forms: an icon panel on the left, a control panel
 * filling the rest, and a button row at the bottom. p_IsTiny, supplied by the subclass, chooses
 * between compact and normal sizes throughout. AddButton fills the right-to-left button row that
 * the subclasses populate from their option flags.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace KeyMagic.Sources.Dialogs
{
    public abstract class MyDlg_MsgBoxBase : MyForm
    {
        #region Controls

        protected PictureBox      m_PictureBox;
        protected Panel           m_Panel_Img;
        protected Panel           m_Panel_Ctrl;
        protected Panel           m_Panel_Btn;
        protected FlowLayoutPanel m_Flow_Btn;

        #endregion

        protected MyDlg_MsgBoxBase(MyDlgData_MsgBox Data)
        : base(Data)
        {
        }

        /// <summary>
        /// Read inside OnMyInitComponents and AddButton. Both overrides return constants, so the
        /// value does not depend on any state set in a constructor.
        /// </summary>
        protected abstract bool p_IsTiny { get; }

        public MyDlgData_MsgBox p_Data { get { return DataAs<MyDlgData_MsgBox>(); } }

        public override void OnMyInitComponents()
        {
            m_PictureBox    = new PictureBox();
            m_Panel_Img     = new Panel();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Flow_Btn      = new FlowLayoutPanel();

            SuspendLayout();

            // Tiny places a 32-pixel icon at 12 in a 56-wide panel, leaving 12 pixels on each
            // side. Normal places a 48-pixel icon at 16 in a 76-wide panel, leaving 12 on the
            // right.
            m_PictureBox.Location   = p_IsTiny ? new Point(12, 12) : new Point(16, 16);
            m_PictureBox.Size       = p_IsTiny ? new Size(32, 32) : new Size(48, 48);
            m_PictureBox.TabStop    = false;
            m_PictureBox.Name       = "m_PictureBox";

            m_Panel_Img.Dock        = DockStyle.Left;
            m_Panel_Img.Width       = p_IsTiny ? 56 : 76;
            m_Panel_Img.Name        = "m_Panel_Img";
            m_Panel_Img.Controls.Add(m_PictureBox);

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_Flow_Btn.Dock          = DockStyle.Fill;
            // Right to left puts the first button added at the right edge. The padding keeps 8
            // pixels from that edge and 6 or 8 from the top.
            m_Flow_Btn.FlowDirection = FlowDirection.RightToLeft;
            m_Flow_Btn.Padding       = new Padding(0, p_IsTiny ? 6 : 8, 8, 0);
            // Keeps every button on one row even if they do not all fit.
            m_Flow_Btn.WrapContents  = false;
            m_Flow_Btn.Name          = "m_Flow_Btn";

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Height      = p_IsTiny ? 42 : 46;
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Flow_Btn);

            ClientSize      = p_IsTiny ? new Size(400, 200) : new Size(500, 400);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            MaximizeBox     = false;
            // The bottom panel is added last so it docks first and spans the full width. The image
            // panel then docks left above it, and the control panel fills what remains.
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Img);
            Controls.Add(m_Panel_Btn);
            Name            = GetType().Name;

            ResumeLayout(false);
        }

        protected Button AddButton(StrID TextID, DialogResult Result)
        {
            Button Btn = new Button();
            Btn.Size         = new Size(p_IsTiny ? 90 : 100, 26);
            // The 8-pixel left margin separates each button from its neighbour on the left.
            Btn.Margin       = new Padding(8, 0, 0, 0);
            Btn.Text         = MyCult.GetStr(TextID);
            // Named from the result; for example, DialogResult.OK gives m_Btn_OK.
            Btn.Name         = "m_Btn_" + Result.ToString();
            // Clicking the button closes the modal form with this result.
            Btn.DialogResult = Result;
            Btn.UseVisualStyleBackColor = true;
            m_Flow_Btn.Controls.Add(Btn);
            return Btn;
        }
    }
}
