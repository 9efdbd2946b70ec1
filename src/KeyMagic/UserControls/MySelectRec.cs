/*
 * Fills the single read-only grid of a MyDlg_SelectRec dialog with the dialog's rows and columns.
 * It preselects the row whose record ID matches the dialog's current selection, and on read stores
 * the first selected record back into the dialog. The grid data is bound once in OnInitCtrls, so
 * OnWriteCtrlData only reloads it. A double click on a row triggers the form's accept action.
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
    public class MySelectRec : MyUserControl
    {
        private MyGrid m_Grid;

        private MyDlg_SelectRec p_Dlg
        {
            get { return p_FormAs<MyDlg_SelectRec>(); }
        }

        public MySelectRec(MyUserCtrlInitData InitData)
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
            Name        = "MySelectRec";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            // The MyGridData is built here from the dialog's rows and columns, before any write;
            // OnWriteCtrlData calls QuickLoad with no argument, which relies on this binding.
            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler), new MyGridData(p_Dlg.p_Rows, p_Dlg.p_Columns));
        }

        public override void OnWriteCtrlData()
        {
            m_Grid.QuickLoad();
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB Current = p_Dlg.p_Selected;
            if (Current == null) return;
            // Matches by record ID rather than by reference, so an equal record held as a
            // different object is still found. Rows that are not MyRecB are skipped.
            for (int i = 0; i < m_Grid.p_Data.p_Rows.Count; i++)
            {
                MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec = m_Grid.p_Data.p_Rows[i] as MyDbMaster<TblID_Main, FldID_Main>.MyRecB;
                if (Rec != null && Rec.p_ID == Current.p_ID)
                {
                    // Passes the row index together with a one-row list; only the first match is
                    // selected, because of the break.
                    m_Grid.SelectByRows(i, new MyList<MyGridRowBase>(Rec));
                    break;
                }
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Overwrites p_Selected on every read, whatever the reason.
            p_Dlg.p_Selected = m_Grid.GetFirstSelectedAs<MyDbMaster<TblID_Main, FldID_Main>.MyRecB>();
            return true;
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            // A double click accepts the dialog as if its accept button had been pressed.
            case GridAction.RowDblClick: p_Form.OnAcceptBtnClick(); return null;
            }
            return null;
        }
    }
}
