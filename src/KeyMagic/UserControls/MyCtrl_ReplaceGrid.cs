/*
 * Shows one grid filling the control, whose contents come from the replace dialog's data object.
 * OnInitCtrls hands the grid to that data object and, when a replace mode is already set, calls
 * ReloadGridCol. That method builds fresh grid data, stores it back on the data object and loads
 * it without line numbers.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ReplaceGrid : MyUserControl
    {
        private MyGrid m_Grid;

        public MyGrid Grid
        {
            get { return m_Grid; }
        }

        private MyDlgData_ReplaceNew p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_ReplaceNew>(); }
        }

        public MyCtrl_ReplaceGrid(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid = new MyGrid();

            SuspendLayout();

            m_Grid.Dock = DockStyle.Fill;
            m_Grid.Name = "m_Grid";

            BackColor   = Color.White;
            Controls.Add(m_Grid);
            Name        = "MyCtrl_ReplaceGrid";
            Size        = new Size(500, 400);

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.Data;
        }

        public override void OnInitCtrls()
        {
            // The dialog data keeps a reference to this grid, so code holding that data object can
            // reach it.
            p_DlgData.m_Grid_Rep = m_Grid;
            // The grid is only filled when a replace mode is already set; otherwise it stays empty
            // until ReloadGridCol is called.
            if (p_DlgData.m_ReplaceModeSel != null)
            {
                ReloadGridCol();
            }
        }

        public void ReloadGridCol()
        {
            // The built data is saved on the dialog data before loading, so the stored data and
            // the grid's contents come from the same call.
            MyGridData data = p_DlgData.GetGridData();
            p_DlgData.m_GridData = data;
            m_Grid.QuickLoad(data, GridFlag.NoLineNumber);
            m_Grid.Refresh();
        }
    }
}
