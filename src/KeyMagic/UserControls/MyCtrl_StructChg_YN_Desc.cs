/*
 * Shows one description text box per HG entry and per HG/G pair of the MyStu_YN structure in the
 * dialog data, and writes the edited texts back into that structure's Desc. OnWriteCtrlData
 * rebuilds every row and the list of (HG, G, text box) entries on each call. OnReadCtrlData walks
 * that list and stores the trimmed texts, so a read that comes before any write changes nothing.
 * Boxes are read-only and nothing is written back unless the dialog data grants
 * CanEdit_Struct_Desc.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StructChg_YN_Desc : MyUserControl
    {
        private MyLabel     m_Label_Title;
        private Panel       m_Panel_Desc;
        /// <summary>
        /// Each entry holds the HG and G indexes a row was built for plus its text box, with G set
        /// to 0 for HG-only rows; the field stays null until the first OnWriteCtrlData.
        /// </summary>
        private MyList<Tuple<int, int, MyTextBox>> m_List_Desc;

        private MyDlgData_LockSysNewOrChg p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_LockSysNewOrChg>(); }
        }

        public MyCtrl_StructChg_YN_Desc(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title   = new MyLabel();
            m_Panel_Desc    = new Panel();

            SuspendLayout();

            m_Label_Title.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location          = new Point(10, 10);
            m_Label_Title.Size              = new Size(440, 23);
            m_Label_Title.p_Appearance      = LabelAppearance.Title;
            m_Label_Title.p_TextPosition    = TextPosition.Left_Center;
            m_Label_Title.TabStop           = false;

            m_Panel_Desc.Anchor             = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_Panel_Desc.Location           = new Point(10, 40);
            m_Panel_Desc.Size               = new Size(440, 300);
            m_Panel_Desc.AutoScroll         = true;
            m_Panel_Desc.Name               = "m_Panel_Desc";

            BackColor   = Color.White;
            Controls.Add(m_Label_Title);
            Controls.Add(m_Panel_Desc);
            Name        = "MyCtrl_StructChg_YN_Desc";
            Size        = new Size(460, 350);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnWriteCtrlData()
        {
            m_Label_Title.Text = MyCult.GetStr(StrID.Desc);
            // A new list and an emptied panel on every write keep rows and list entries
            // one-to-one, with no leftovers from an earlier structure.
            m_List_Desc = new MyList<Tuple<int, int, MyTextBox>>();
            m_Panel_Desc.SuspendLayout();
            m_Panel_Desc.Controls.Clear();

            // If the dialog's structure is missing or is not a MyStu_YN, the panel is left empty
            // and the list has no entries.
            MyStu_YN stu = p_DlgData.Stu as MyStu_YN;
            if (stu != null)
            {
                if (stu.GetVal_Bool(StuElemType.Has_HG))
                {
                    // Indexes are 1-based and inclusive. For example, with Cnt_HG 2, Cnt_G 3 and
                    // Has_G set, the rows are HG1, HG1/G1 to HG1/G3, HG2 and HG2/G1 to HG2/G3,
                    // which makes 8 rows.
                    for (int hg = 1; hg <= stu.GetVal_Long(StuElemType.Cnt_HG); hg++)
                    {
                        AddRow(stu, hg, 0, stu.ToString_Elem_Disp_HG(hg));
                        if (stu.GetVal_Bool(StuElemType.Has_G))
                        {
                            for (int g = 1; g <= stu.GetVal_Long(StuElemType.Cnt_G); g++)
                            {
                                AddRow(stu, hg, g, string.Format("{0} / {1}", stu.ToString_Elem_Disp_HG(hg), stu.ToString_Elem_Disp_G(g)));
                            }
                        }
                    }
                }
                else if (stu.GetVal_Bool(StuElemType.Has_G))
                {
                    for (int g = 1; g <= stu.GetVal_Long(StuElemType.Cnt_G); g++)
                    {
                        // Without HG, each G row is keyed with HG 1 rather than 0, so its
                        // description is stored under (1, g).
                        AddRow(stu, 1, g, stu.ToString_Elem_Disp_G(g));
                    }
                }
            }
            m_Panel_Desc.ResumeLayout(true);
        }

        private void AddRow(MyStu_YN Stu, int HG, int G, string Text)
        {
            // Rows are placed 26 px apart, leaving a 3 px gap below each 23 px control; for
            // example, the third row (Count 2) sits at y 54.
            int y = 2 + m_List_Desc.Count * 26;
            MyLabel label = new MyLabel
            {
                Location        = new Point(0, y),
                Size            = new Size(140, 23),
                p_TextPosition  = TextPosition.Left_Center,
                Text            = Text,
                TabStop         = false
            };
            MyTextBox tb = new MyTextBox
            {
                Location    = new Point(144, y),
                Size        = new Size(280, 23)
            };
            tb.p_TextBox.Text = Stu.Desc.Get(HG, G);
            // The box still shows the stored text when editing is not allowed, but it cannot be
            // changed.
            tb.p_TextBox.ReadOnly = !p_DlgData.CanEdit_Struct_Desc;
            m_Panel_Desc.Controls.Add(label);
            m_Panel_Desc.Controls.Add(tb);
            m_List_Desc.Add(Tuple.Create(HG, G, tb));
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyStu_YN stu = p_DlgData.Stu as MyStu_YN;

            // Every path returns true, so this control never blocks the dialog's read; it only
            // skips the write-back when there is nothing to store or editing is not allowed.
            if (stu == null || m_List_Desc == null || !p_DlgData.CanEdit_Struct_Desc)
            {
                return true;
            }
            foreach (var item in m_List_Desc)
            {
                // Leading and trailing whitespace is removed before storing, and entries are
                // updated or added by their (HG, G) key.
                stu.Desc.UpdateOrAdd(item.Item1, item.Item2, item.Item3.p_TextBox.Text.Trim());
            }
            return true;
        }
    }
}
