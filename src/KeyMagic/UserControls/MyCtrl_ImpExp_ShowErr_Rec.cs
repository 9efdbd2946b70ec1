/*
 * Shows the records of one error grid in the upper pane of a horizontal split, and the error text
 * of the current record in the lower pane. OnWriteCtrlData loads the grid from the
 * MyImpExpErr_GridInfo parameter and fills the text. Selection changes refresh the text, and
 * p_SelRec exposes the current record to the hosting form. Double-clicking a row asks the hosting
 * dialog to go to the record when that dialog has a goto button.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_ImpExp_ShowErr_Rec : MyUserControl
    {
        private SplitContainer  m_HorSplit;
        private MyGrid          m_Grid;
        private TextBox         m_TextBox_Err;

        private MyImpExpErr_GridInfo p_GridInfo
        {
            get { return FindParam<MyImpExpErr_GridInfo>(); }
        }

        /// <summary>
        /// Record of the current row, or null when there is no current row or the row does not
        /// implement IMyImpExpErrRow.
        /// </summary>
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_SelRec
        {
            get
            {
                IMyImpExpErrRow Row = m_Grid.p_CurrentRow as IMyImpExpErrRow;
                return Row == null ? null : Row.p_Rec;
            }
        }

        public MyCtrl_ImpExp_ShowErr_Rec(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_HorSplit      = new SplitContainer();
            m_Grid          = new MyGrid();
            m_TextBox_Err   = new TextBox();

            SuspendLayout();

            m_HorSplit.Dock             = DockStyle.Fill;
            m_HorSplit.Orientation      = Orientation.Horizontal;
            // Places the splitter 260 pixels from the top, which sets the height of the grid pane.
            m_HorSplit.SplitterDistance = 260;
            m_HorSplit.Name             = "m_HorSplit";

            m_Grid.Dock = DockStyle.Fill;
            m_Grid.Name = "m_Grid";

            m_TextBox_Err.Dock          = DockStyle.Fill;
            m_TextBox_Err.Multiline     = true;
            m_TextBox_Err.ReadOnly      = true;
            m_TextBox_Err.ScrollBars    = ScrollBars.Vertical;
            m_TextBox_Err.BackColor     = Color.White;
            m_TextBox_Err.Name          = "m_TextBox_Err";

            m_HorSplit.Panel1.Controls.Add(m_Grid);
            m_HorSplit.Panel2.Controls.Add(m_TextBox_Err);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_HorSplit);
            Name        = "MyCtrl_ImpExp_ShowErr_Rec";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler));
        }

        public override void OnWriteCtrlData()
        {
            MyImpExpErr_GridInfo GridInfo = p_GridInfo;
            // Without grid data the grid keeps whatever it already shows, and the text still
            // follows its current row.
            if (GridInfo != null && GridInfo.m_GridData != null)
                m_Grid.QuickLoad(GridInfo.m_GridData, GridFlag.DoColAutoSizeAfterLoad);
            // Runs after loading, so the text matches the row that is current once the data is in.
            _ShowErrText();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return true;
        }

        private void _ShowErrText()
        {
            IMyImpExpErrRow Row = m_Grid.p_CurrentRow as IMyImpExpErrRow;
            // Empty text when no error row is current.
            m_TextBox_Err.Text = Row == null ? string.Empty : Row.GetErrText();
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            case GridAction.GetFlags: return GridFlag.IsRO;
            // Keeps the lower pane in step with the selected row.
            case GridAction.SelectionChanged: _ShowErrText(); return null;
            case GridAction.RowDblClick:
                {
                    MyDlg_ImpExp_ShowErr_Goto();
                    return null;
                }
            }
            return null;
        }

        private void MyDlg_ImpExp_ShowErr_Goto()
        {
            Sources.Dialogs.MyDlg_ImpExp_ShowErr Dlg = p_FormAs<Sources.Dialogs.MyDlg_ImpExp_ShowErr>();
            // Goto happens only inside MyDlg_ImpExp_ShowErr, and only when its data says it has a
            // goto button; anywhere else the double-click has no effect.
            if (Dlg != null && Dlg.p_Data.m_HasGotoBtn) Dlg.OnGoto();
        }
    }
}
