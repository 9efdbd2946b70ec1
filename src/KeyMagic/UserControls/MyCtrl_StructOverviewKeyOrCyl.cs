/*
 * Adds an overview panel at the top of the left panel of the first vertical split, then registers
 * it with the inherited splits, grids, strips and panel in the layout data. OnInitDesignerCode
 * must run before OnInitCode, because the registration passes the m_OverviewHG field that the
 * designer step creates.
 */
using System.Windows.Forms;
using CommonClasses;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StructOverviewKeyOrCyl : MyCtrl_Struct
    {
        #region Fields

        private MyCtrl_OverviewHG m_OverviewHG;

        #endregion

        public MyCtrl_StructOverviewKeyOrCyl(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        #region Overrides

        public override void OnInitDesignerCode()
        {
            base.OnInitDesignerCode();
            this.m_OverviewHG = new MyCtrl_OverviewHG { Dock = DockStyle.Top };
            this.m_VerSplit1.Panel1.Controls.Add(this.m_OverviewHG);
        }

        public override void OnInitCode()
        {
            // A null marks a slot this layout leaves empty. m_Strip1 sits here just after the
            // grids, where MyCtrl_StructOverviewMixed passes null.
            this.p_Data.RegisterCommonCtrl(this, this.m_OverviewHG,
                this.m_VerSplit1, this.m_VerSplit2, this.m_HorSplit1, null, null,
                this.m_Grid1, null, this.m_Grid2, this.m_Grid3,
                this.m_Strip1, null, null, this.m_Strip2, this.m_Strip3, this.m_Strip4,
                this.m_Panel4);
        }

        #endregion
    }
}
