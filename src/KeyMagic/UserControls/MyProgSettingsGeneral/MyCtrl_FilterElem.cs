/*
 * Shows the element types of a structure's Key and Cyl tables as a checked list and keeps the
 * checks in step with the filter selection in the cached state object. OnInitCtrls builds two
 * parallel lists, the object types and their display texts, whose indexes match. OnWriteCtrlData
 * walks them by index to set checks from the state, and OnReadCtrlData walks them to toggle the
 * state until it matches the checks.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls.MyProgSettingsGeneral
{
    public class MyCtrl_FilterElem : MyUserControl
    {
        private MyLabel         m_Label_Title;
        private CheckedListBox  m_List_Elem;
        /// <summary>
        /// Index i holds the object type for item i of m_List_Elem. Both lists must stay in step
        /// for reads and writes to reach the right type.
        /// </summary>
        private MyList<StuObjType> m_List_ObjType;

        private MyCtrlData_Struct p_Struct
        {
            get { return FindParam<MyCtrlData_Struct>(); }
        }

        public MyCtrl_FilterElem(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title   = new MyLabel();
            m_List_Elem     = new CheckedListBox();

            SuspendLayout();

            m_Label_Title.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location          = new Point(10, 10);
            m_Label_Title.Size              = new Size(440, 23);
            m_Label_Title.p_Appearance      = LabelAppearance.Title;
            m_Label_Title.p_TextPosition    = TextPosition.Left_Center;
            m_Label_Title.TabStop           = false;

            m_List_Elem.Anchor              = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List_Elem.Location            = new Point(10, 40);
            m_List_Elem.Size                = new Size(440, 300);
            // CheckOnClick ticks an item on the first click. With IntegralHeight off, the list
            // fills its anchored height exactly instead of snapping to whole rows.
            m_List_Elem.CheckOnClick        = true;
            m_List_Elem.IntegralHeight      = false;
            m_List_Elem.Name                = "m_List_Elem";

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_List_Elem);
            Name        = "MyCtrl_FilterElem";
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

            m_Label_Title.Text = MyCult.GetStr(StrID.Elements);
            // Both lists are reset before filling. With no structure both stay empty, and the
            // write and read loops do nothing.
            m_List_ObjType = new MyList<StuObjType>();
            m_List_Elem.Items.Clear();
            if (stu == null)
            {
                return;
            }
            // Key entries come before Cyl entries, and a table missing from the dictionary is
            // skipped.
            foreach (TblID_Main tblID in new[] { TblID_Main.Key, TblID_Main.Cyl })
            {
                if (!stu.m_Dict_Info.TryGetValue(tblID, out var dict))
                {
                    continue;
                }
                // Only fixed objects whose m_HasObj value reads as true in the structure are
                // listed.
                foreach (MyStuObjFix fix in dict.p_List.Where(x => stu.GetVal_Bool(x.m_HasObj)))
                {
                    m_List_ObjType.Add(fix.m_Type);
                    // Each item shows the Key or Cyl label, a colon and the object's display
                    // pattern.
                    m_List_Elem.Items.Add(MyCult.GetStr_Format("{0}: {1}", tblID == TblID_Main.Key ? StrID.Key : StrID.Cyl, stu.Obj_ToString_Disp_Pattern(tblID, fix.m_Type)));
                }
            }
        }

        public override void OnWriteCtrlData()
        {
            MyCont_LockSysState state = p_Struct.m_cache.m_locksysState;

            for (int i = 0; i < m_List_ObjType.Count; i++)
            {
                m_List_Elem.SetItemChecked(i, state.IsSelectedFilterElem(m_List_ObjType[i]));
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyCont_LockSysState state = p_Struct.m_cache.m_locksysState;

            for (int i = 0; i < m_List_ObjType.Count; i++)
            {
                // The state offers a toggle rather than a setter, so it is toggled only where it
                // differs from the check box. A type that is selected but unchecked becomes
                // unselected, and matching entries are left alone.
                if (state.IsSelectedFilterElem(m_List_ObjType[i]) != m_List_Elem.GetItemChecked(i))
                {
                    state.ToggleSelectedFilterElem(m_List_ObjType[i]);
                }
            }
            return true;
        }
    }
}
