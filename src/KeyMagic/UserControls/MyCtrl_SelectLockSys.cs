/*
 * Lets the user pick one lock system from a read-only grid of the cached lock systems, showing
 * number, description, system type and planning type. OnWriteCtrlData reloads the grid and selects
 * the row whose ID matches the dialog's current selection. OnReadCtrlData stores the first
 * selected row back, and a row double-click triggers the form's accept handling.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_SelectLockSys : MyUserControl
    {
        private MyGrid m_Grid;

        private MyDlg_SelectLockSys p_Dlg
        {
            get { return p_FormAs<MyDlg_SelectLockSys>(); }
        }

        public MyCtrl_SelectLockSys(MyUserCtrlInitData InitData)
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
            Dock        = DockStyle.Fill;
            Controls.Add(m_Grid);
            Name        = "MyCtrl_SelectLockSys";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            MyGridData Data = new MyGridData(MyLockSys_Cache.GetList_LockSys(),
                MyGridCol_Main.NewGridCol_List(FldID_Main.LockSys_Number, FldID_Main.LockSys_SystemDesc, FldID_Main.LockSys_Info_SysType_Virt, FldID_Main.LockSys_Info_PlanningType_Virt));
            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler), Data);
        }

        public override void OnWriteCtrlData()
        {
            // Reloads first, so the row list searched below is current.
            m_Grid.QuickLoad();
            MyRecMain_LockSys Current = p_Dlg.p_Selected;
            if (Current == null) return;
            // Matches by p_ID rather than by reference, so a selected record held elsewhere still
            // finds its row; the first match wins and the loop stops.
            for (int i = 0; i < m_Grid.p_Data.p_Rows.Count; i++)
            {
                MyRecMain_LockSys Rec = m_Grid.p_Data.p_Rows[i] as MyRecMain_LockSys;
                if (Rec != null && Rec.p_ID == Current.p_ID)
                {
                    m_Grid.SelectByRows(i, new MyList<MyGridRowBase>(Rec));
                    break;
                }
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Reading always reports success; whatever the grid returns as the first selected lock
            // system replaces the dialog's selection.
            p_Dlg.p_Selected = m_Grid.GetFirstSelectedAs<MyRecMain_LockSys>();
            return true;
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            // Double-clicking a row calls the form's accept handling directly.
            case GridAction.RowDblClick: p_Form.OnAcceptBtnClick(); return null;
            }
            return null;
        }
    }
}
