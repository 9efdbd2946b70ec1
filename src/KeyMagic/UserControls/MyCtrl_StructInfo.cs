/*
 * Control with no child controls of its own. At init it finds a MyRecMain_LockSys among its
 * parameters, then fills the base toolbar with a label and creates a MyModMenu_Struct over itself,
 * refreshing that menu whenever the control is refreshed.
 */
using System.Drawing;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StructInfo : MyUserControl
    {
        #region Fields

        public MyRecMain_LockSys m_rec_locksys;
        private MyModMenu_Struct m_Menu;

        #endregion

        public MyCtrl_StructInfo(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        #region Overrides

        public override void OnInitDesignerCode()
        {
            this.SuspendLayout();
            this.Name = "MyCtrl_StructInfo";
            this.Size = new Size(800, 520);
            this.ResumeLayout(false);
        }

        public override void OnInitCode()
        {
            this.m_rec_locksys = this.FindParam<MyRecMain_LockSys>();
        }

        public override void OnInitCtrls()
        {
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            this.m_Menu = new MyModMenu_Struct(this);
            this.m_Menu.Refresh();
        }

        public override void OnRefreshCtrls()
        {
            // The null check covers a refresh that runs before OnInitCtrls has created the menu.
            this.m_Menu?.Refresh();
        }

        #endregion
    }
}
