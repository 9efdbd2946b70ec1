/*
 * Shows a yes/no radio pair for the p_Opt_GenZeroItems flag of the MyCont_AllUser_Template found
 * among the parameters. OnInitCtrls sets the localized texts and styling. OnWriteCtrlData sets the
 * pair from the flag, and OnReadCtrlData stores whether "yes" is checked. When no template is
 * found, both methods leave everything as it is.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ProjSett_Options : MyUserControl
    {
        #region Controls

        private MyLabel         m_Label_TitleGenZeroItems;
        private RadioButton     m_Radio_GenZeroItemsYes;
        private RadioButton     m_Radio_GenZeroItemsNo;

        #endregion

        /// <summary>
        /// May be null. Writing and reading then do nothing.
        /// </summary>
        private MyCont_AllUser_Template p_Template
        {
            get { return FindParam<MyCont_AllUser_Template>(); }
        }

        public MyCtrl_ProjSett_Options(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_TitleGenZeroItems   = new MyLabel();
            m_Radio_GenZeroItemsYes     = new RadioButton();
            m_Radio_GenZeroItemsNo      = new RadioButton();

            SuspendLayout();

            m_Label_TitleGenZeroItems.Location          = new Point(10, 10);
            m_Label_TitleGenZeroItems.Size              = new Size(580, 23);
            m_Label_TitleGenZeroItems.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_TitleGenZeroItems.p_Appearance      = LabelAppearance.Title;
            m_Label_TitleGenZeroItems.p_TextPosition    = TextPosition.Left_Center;

            // The two radios sit 26 px apart below the title: "yes" at 40 and "no" at 66.
            m_Radio_GenZeroItemsYes.Location    = new Point(12, 40);
            m_Radio_GenZeroItemsYes.Size        = new Size(570, 24);
            m_Radio_GenZeroItemsYes.UseVisualStyleBackColor = true;

            m_Radio_GenZeroItemsNo.Location     = new Point(12, 66);
            m_Radio_GenZeroItemsNo.Size         = new Size(570, 24);
            m_Radio_GenZeroItemsNo.UseVisualStyleBackColor = true;

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            // Both radios share this parent, so WinForms keeps at most one of them checked.
            Controls.Add(m_Label_TitleGenZeroItems);
            Controls.Add(m_Radio_GenZeroItemsYes);
            Controls.Add(m_Radio_GenZeroItemsNo);
            Name        = "MyCtrl_ProjSett_Options";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_TitleGenZeroItems.Text  = MyCult.GetStr(StrID.GenZeroItemTitel);
            m_Radio_GenZeroItemsYes.Text    = MyCult.GetStr(StrID.GenZeroItemBtnYes);
            m_Radio_GenZeroItemsNo.Text     = MyCult.GetStr(StrID.GenZeroItemBtnNo);
            foreach (RadioButton r in new[] { m_Radio_GenZeroItemsYes, m_Radio_GenZeroItemsNo })
            {
                r.ForeColor = MyAppearance.Color_TextForeColor;
                r.Font      = MyAppearance.Font_Label;
            }
        }

        public override void OnWriteCtrlData()
        {
            MyCont_AllUser_Template Template = p_Template;
            if (Template == null) return;

            m_Radio_GenZeroItemsYes.Checked = Template.p_Opt_GenZeroItems;
            // Both buttons are set explicitly, so exactly one is checked after writing.
            m_Radio_GenZeroItemsNo.Checked  = !Template.p_Opt_GenZeroItems;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyCont_AllUser_Template Template = p_Template;
            if (Template != null)
                Template.p_Opt_GenZeroItems = m_Radio_GenZeroItemsYes.Checked;
            return true;
        }
    }
}
