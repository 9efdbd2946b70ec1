/*
 * Lets the user pick HG entries of the current structure from a checked list; the selection is
 * kept per HG number in the cache's lock system state. OnInitCtrls builds the list once, with a
 * parallel m_List_HGNr holding each entry's HG number. OnWriteCtrlData and OnReadCtrlData then
 * walk both lists by the same index to show and update that selection.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_FilterHG : MyUserControl
    {
        private MyLabel         m_Label_Title;
        private CheckedListBox  m_List_HG;
        /// <summary>
        /// HG numbers, index-aligned with the items of m_List_HG, which hold only display text.
        /// </summary>
        private MyList<int>     m_List_HGNr;

        private MyCtrlData_Struct p_Struct
        {
            get { return FindParam<MyCtrlData_Struct>(); }
        }

        public MyCtrl_FilterHG(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title   = new MyLabel();
            m_List_HG       = new CheckedListBox();

            SuspendLayout();

            m_Label_Title.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location          = new Point(10, 10);
            m_Label_Title.Size              = new Size(440, 23);
            m_Label_Title.p_Appearance      = LabelAppearance.Title;
            m_Label_Title.p_TextPosition    = TextPosition.Left_Center;
            m_Label_Title.TabStop           = false;

            m_List_HG.Anchor                = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List_HG.Location              = new Point(10, 40);
            m_List_HG.Size                  = new Size(440, 300);
            m_List_HG.CheckOnClick          = true;
            m_List_HG.IntegralHeight        = false;
            m_List_HG.Name                  = "m_List_HG";

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_List_HG);
            Name        = "MyCtrl_FilterHG";
            Size        = new Size(460, 350);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            MyStu_YN stu = p_Struct.m_stu_yn;

            m_Label_Title.Text = MyCult.GetStr(StrID.Stu_HG_p);
            m_List_HGNr = new MyList<int>();
            m_List_HG.Items.Clear();
            // With no structure, or one without HG, both lists stay empty, so the later write and
            // read loops run zero times.
            if (stu == null || !stu.Has_HG)
            {
                return;
            }
            // Items follow the order the state object returns, and that order fixes the index
            // mapping used later.
            foreach (MyOverviewHG item in p_Struct.m_cache.m_locksysState.GetListOrderOverviewHG(stu))
            {
                m_List_HGNr.Add(item.HG);
                m_List_HG.Items.Add(stu.GetDescHG(item.HG));
            }
        }

        public override void OnWriteCtrlData()
        {
            MyStu_YN stu = p_Struct.m_stu_yn;

            for (int i = 0; i < m_List_HGNr.Count; i++)
            {
                m_List_HG.SetItemChecked(i, p_Struct.m_cache.m_locksysState.IsSelectedOverviewHG(stu, m_List_HGNr[i]));
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyStu_YN stu = p_Struct.m_stu_yn;
            MyCont_LockSysState state = p_Struct.m_cache.m_locksysState;

            for (int i = 0; i < m_List_HGNr.Count; i++)
            {
                // The state offers only a toggle, so it is called only where stored selection and
                // checkbox differ. E.g. an entry stored as selected but left unchecked flips once
                // to unselected; matching entries are untouched.
                if (state.IsSelectedOverviewHG(stu, m_List_HGNr[i]) != m_List_HG.GetItemChecked(i))
                {
                    state.ToggleSelectedOverviewHG(stu, m_List_HGNr[i]);
                }
            }
            return true;
        }
    }
}
