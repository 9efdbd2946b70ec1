/*
 * Rebuilds the left side of the base structure as a horizontal split that holds two grid-and-strip
 * pairs, with an overview panel docked above it. It then registers these with the inherited
 * controls. The inherited m_Grid1 and m_Strip1 move into the upper panel of the split, and the new
 * m_Grid1b and m_Strip1b fill the lower one.
 */
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StructOverviewMixed : MyCtrl_Struct
    {
        #region Fields

        private MySplitContainer m_HorSplit2;
        private MyGrid m_Grid1b;
        private MyToolStrip m_Strip1b;
        private MyCtrl_OverviewHG m_OverviewHG;

        #endregion

        public MyCtrl_StructOverviewMixed(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        #region Overrides

        public override void OnInitDesignerCode()
        {
            base.OnInitDesignerCode();
            // Layout is suspended while the split and its children are built, so the controls are
            // not laid out again after every Add.
            this.SuspendLayout();

            this.m_HorSplit2 = new MySplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            this.m_Grid1b = new MyGrid { Dock = DockStyle.Fill, TabIndex = 1 };
            this.m_Strip1b = new MyToolStrip { Dock = DockStyle.Top };
            this.m_OverviewHG = new MyCtrl_OverviewHG { Dock = DockStyle.Top };

            // A WinForms control has only one parent, so adding m_Grid1 and m_Strip1 here takes
            // them out of the container the base class put them in.
            this.m_HorSplit2.Panel1.Controls.Add(this.m_Grid1);
            this.m_HorSplit2.Panel1.Controls.Add(this.m_Strip1);
            this.m_HorSplit2.Panel2.Controls.Add(this.m_Grid1b);
            this.m_HorSplit2.Panel2.Controls.Add(this.m_Strip1b);
            this.m_VerSplit1.Panel1.Controls.Add(this.m_HorSplit2);
            this.m_VerSplit1.Panel1.Controls.Add(this.m_OverviewHG);

            // ResumeLayout(false) ends the suspension without forcing an immediate layout pass.
            this.ResumeLayout(false);
        }

        public override void OnInitCode()
        {
            // Unlike MyCtrl_StructOverviewKeyOrCyl, this passes m_HorSplit2 and m_Grid1b in their
            // slots and moves m_Strip1 one slot later, with m_Strip1b after it.
            this.p_Data.RegisterCommonCtrl(this, this.m_OverviewHG,
                this.m_VerSplit1, this.m_VerSplit2, this.m_HorSplit1, this.m_HorSplit2, null,
                this.m_Grid1, this.m_Grid1b, this.m_Grid2, this.m_Grid3,
                null, this.m_Strip1, this.m_Strip1b, this.m_Strip2, this.m_Strip3, this.m_Strip4,
                this.m_Panel4);
        }

        #endregion
    }
}
