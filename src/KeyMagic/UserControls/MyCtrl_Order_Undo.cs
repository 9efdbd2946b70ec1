/*
 * An information page for undoing an order: a title label naming the order above a read-only
 * multiline box with a fixed explanatory text. The order comes from the parameters passed in. The
 * page registers no data handling and only fills its texts in OnInitCtrls.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Order_Undo : MyUserControl
    {
        private MyLabel     m_Label_Title;
        private MyTextBox   m_TextBox_Info;

        private MyRecMain_Order p_Order
        {
            get { return FindParam<MyRecMain_Order>(); }
        }

        public MyCtrl_Order_Undo(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title = new MyLabel();
            m_TextBox_Info = new MyTextBox();

            SuspendLayout();

            // The title stretches horizontally with the control.
            m_Label_Title.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location          = new Point(10, 10);
            m_Label_Title.Size              = new Size(440, 23);
            m_Label_Title.p_Appearance      = LabelAppearance.Title;
            m_Label_Title.p_TextPosition    = TextPosition.Left_Center;
            m_Label_Title.Name              = "m_Label_Title";
            m_Label_Title.TabStop           = false;

            // The info box stretches in both directions as the control resizes.
            m_TextBox_Info.Anchor           = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_Info.Location         = new Point(10, 40);
            m_TextBox_Info.Size             = new Size(440, 120);
            m_TextBox_Info.Name             = "m_TextBox_Info";
            m_TextBox_Info.p_TextBox.Multiline  = true;
            m_TextBox_Info.p_TextBox.ReadOnly   = true;

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_TextBox_Info);
            Name        = "MyCtrl_Order_Undo";
            Size        = new Size(460, 170);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.No;
        }

        public override void OnInitCtrls()
        {
            MyRecMain_Order order = p_Order;
            // Without an order parameter the title is the plain caption. Otherwise the caption is
            // followed by a colon and the order's number, built through the "{0}: {1}" format.
            m_Label_Title.Text = order == null ? MyCult.GetStr(StrID.Order_Undo) : MyCult.GetStr_Format("{0}: {1}", StrID.Order_Undo, order.p_Number);
            m_TextBox_Info.p_TextBox.Text = MyCult.GetStr(StrID.Order_UndoInfo);
        }
    }
}
