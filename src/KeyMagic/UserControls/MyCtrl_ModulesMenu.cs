/*
 * Builds a start menu with one button and one label for each of nine fixed layouts, placed in
 * columns of six. OnInitDesignerCode creates the controls once. OnRefreshCtrls then sets each
 * button's text, image and enabled state, and each label's count text, from the matching layout.
 * Index i means the same layout in m_Modules, m_Btns and m_Lbls. A click switches to the button's
 * layout through the main action dispatcher, and language or overview program events repeat the
 * refresh.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ModulesMenu : MyUserControl
    {
        /// <summary>
        /// This order sets each button's grid position and tab index. OnRefreshCtrls indexes m_Btns
        /// and m_Lbls in parallel with this array.
        /// </summary>
        private static readonly LayoutID[] m_Modules = new LayoutID[]
        {
            LayoutID.LockSys, LayoutID.Key, LayoutID.Cyl, LayoutID.Person, LayoutID.Build, LayoutID.Order,
            LayoutID.JourKey, LayoutID.JourCyl, LayoutID.JourOrd
        };
        private MyList<Button> m_Btns = new MyList<Button>();
        private MyList<Label> m_Lbls = new MyList<Label>();

        public MyCtrl_ModulesMenu(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            for (int i = 0; i < m_Modules.Length; i++)
            {
                // Columns fill top to bottom, six rows each. For example, index 7 gives Col 1 and
                // Row 1, so its button sits at (350, 70) and its label at (580, 70).
                int Col = i / 6;
                int Row = i % 6;
                // The Tag holds the layout ID, which _OnBtnClick reads back to know which layout
                // to open.
                Button b = new Button
                {
                    Location = new Point(20 + Col * 330, 20 + Row * 50),
                    Size = new Size(220, 40),
                    TabIndex = i,
                    UseVisualStyleBackColor = true,
                    Tag = m_Modules[i],
                    ImageAlign = ContentAlignment.MiddleLeft,
                    TextImageRelation = TextImageRelation.ImageBeforeText,
                    ImageList = MyImageResource.m_ImgList
                };
                b.Click += _OnBtnClick;
                Label l = new Label
                {
                    Location = new Point(250 + Col * 330, 20 + Row * 50),
                    Size = new Size(80, 40),
                    TextAlign = ContentAlignment.MiddleLeft,
                    BackColor = Color.Transparent
                };
                m_Btns.Add(b);
                m_Lbls.Add(l);
                Controls.Add(b);
                Controls.Add(l);
            }
            Name = "MyCtrl_ModulesMenu";
            Size = new Size(700, 340);
            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            for (int i = 0; i < m_Modules.Length; i++)
            {
                MyLayout Lay = new MyLayout(m_Modules[i]);
                m_Btns[i].Text = Lay.p_Text;
                m_Btns[i].ImageKey = Lay.p_ImgID.ToString();
                m_Btns[i].Font = MyAppearance.Font_Label;
                m_Btns[i].ForeColor = MyAppearance.Color_TextForeColor;
                m_Btns[i].Enabled = MyMainAction.IsEnabled(MainAction.ProjectChgLayout, new object[] { m_Modules[i] });
                m_Lbls[i].Font = MyAppearance.Font_Label;
                m_Lbls[i].ForeColor = MyAppearance.Color_TextForeColor;
                // Journal layouts show the count of the shared journal table rather than their own
                // table's count. A layout without a table gets an empty label.
                m_Lbls[i].Text = Lay.p_Tbl == null ? string.Empty : MyCount.GetDispText(Lay.p_Tbl.p_IsJour ? MyTblMain.p_JourCommon : Lay.p_Tbl);
            }
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            // Either flag triggers a full redo of the texts, images, enabled states and counts;
            // nothing happens while p_InitData is null.
            if ((Flags & (CtrlFlag.Language | CtrlFlag.Overview)) != 0 && p_InitData != null) OnRefreshCtrls();
        }

        public override void OnSetInitialFocus()
        {
            if (m_Btns.Count > 0) m_Btns[0].Focus();
        }

        private void _OnBtnClick(object sender, EventArgs e)
        {
            LayoutID ID = (LayoutID)((Button)sender).Tag;
            // BeginInvoke queues the layout change, so it runs after this click handler has
            // returned rather than inside it.
            BeginInvoke(new MethodInvoker(() => MyMainAction.OnAction(MainAction.ProjectChgLayout, ID)));
        }
    }
}
