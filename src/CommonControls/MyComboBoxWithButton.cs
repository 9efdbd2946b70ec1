/*
 * User control combining a MyComboBox with a narrow MyButton on its right. Forwarding properties
 * expose the combo's state and the button's image, tooltip and click callback. OnLayout sizes both
 * children on every layout pass, and the combo's selection changes are re-raised as this control's
 * own event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
    public class MyComboBoxWithButton : UserControl
    {
        private const int BTN_WIDTH = 25;

        private readonly MyComboBox m_ComboBox;
        private readonly MyButton m_Button;
        private readonly ToolTip m_ToolTip;

        public event EventHandler SelectedIndexChanged;

        public MyComboBoxWithButton()
        {
            m_ComboBox = new MyComboBox();
            // TabStop false keeps the button out of the tab order, so tabbing reaches only the
            // combo.
            m_Button = new MyButton { TabStop = false };
            m_ToolTip = new ToolTip();
            // Re-raises with this control as sender, so subscribers never see the inner combo box.
            m_ComboBox.SelectedIndexChanged += (s, e) => SelectedIndexChanged?.Invoke(this, e);
            Controls.Add(m_ComboBox);
            Controls.Add(m_Button);
            // Setting the size triggers a layout pass that places both children.
            Size = new Size(150, 23);
        }

        #region ComboBox

        public MyComboBox ComboBox
        {
            get { return m_ComboBox; }
        }

        public bool ComboBox_Enabled
        {
            get { return m_ComboBox.p_Enabled; }
            set { m_ComboBox.p_Enabled = value; }
        }

        public bool ComboBox_ReadOnly
        {
            get { return m_ComboBox.p_ReadOnly; }
            set { m_ComboBox.p_ReadOnly = value; }
        }

        public int ComboBox_SelectedIndex
        {
            get { return m_ComboBox.SelectedIndex; }
            set { m_ComboBox.SelectedIndex = value; }
        }

        public int p_LineSpace
        {
            get { return m_ComboBox.p_LineSpace; }
            set { m_ComboBox.p_LineSpace = value; }
        }

        public int p_LineHeight
        {
            get { return m_ComboBox.p_LineHeight; }
            set { m_ComboBox.p_LineHeight = value; }
        }

        public int p_Lines
        {
            get { return m_ComboBox.p_Lines; }
            set { m_ComboBox.p_Lines = value; }
        }

        public T SelectedItemValueAs<T>()
        {
            return m_ComboBox.SelectedItemValueAs<T>();
        }

        #endregion

        #region Button

        public bool Btn_Enabled
        {
            get { return m_Button.Enabled; }
            set { m_Button.Enabled = value; }
        }

        public Image Btn_Image
        {
            get { return m_Button.Image; }
            set { m_Button.Image = value; }
        }

        public string Btn_ToolTip
        {
            get { return m_ToolTip.GetToolTip(m_Button); }
            // The tooltip is attached to the button, not to the whole control.
            set { m_ToolTip.SetToolTip(m_Button, value); }
        }

        public OnBtnClick Btn_ClickFnct
        {
            get { return m_Button.ClickFnct; }
            set { m_Button.ClickFnct = value; }
        }

        public object Btn_ClickParam
        {
            get { return m_Button.ClickParam; }
            set { m_Button.ClickParam = value; }
        }

        #endregion

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            Rectangle rc = ClientRectangle;
            // The button is a fixed 25 px strip at the right edge, and the combo gets the rest
            // minus a 2 px gap, floored at 0 for narrow controls. E.g. width 150 gives the button
            // x 125 to 150 and the combo width 123.
            m_Button.Bounds = new Rectangle(rc.Right - BTN_WIDTH, rc.Top, BTN_WIDTH, rc.Height);
            m_ComboBox.Bounds = new Rectangle(rc.Left, rc.Top, Math.Max(0, rc.Width - BTN_WIDTH - 2), rc.Height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The ToolTip is a component outside Controls, so it is disposed here; the child
                // controls are disposed by the base through Controls.
                m_ToolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
