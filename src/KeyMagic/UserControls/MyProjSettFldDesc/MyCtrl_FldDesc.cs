/*
 * Shows the rows of a MyGridData parameter in a sortable grid and lets the user edit the text of
 * the selected row in a text box docked below it. OnWriteCtrlData binds and loads the grid, and
 * each selection change copies the selected row's text into the box through _ShowSelected. Typing
 * in the box writes back through SetText and redraws the grid. The m_Locked flag is set only while
 * _ShowSelected fills the box, so that programmatic fill is not taken as user input.
 * OnReadCtrlData has nothing to copy, because edits are written to the row objects as they are
 * typed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls.MyProjSettFldDesc
{
    public class MyCtrl_FldDesc : MyUserControl
    {
        #region Controls

        private MyGrid      m_Grid;
        private Panel       m_Panel_Edit;
        private MyLabel     m_Label_Desc;
        private TextBox     m_TextBox_Desc;

        #endregion

        private bool m_Locked;

        /// <summary>
        /// Looked up again on every access rather than cached, so it can be null; OnWriteCtrlData
        /// tests it before binding.
        /// </summary>
        private MyGridData p_GridData
        {
            get { return FindParam<MyGridData>(); }
        }

        public MyCtrl_FldDesc(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid          = new MyGrid();
            m_Panel_Edit    = new Panel();
            m_Label_Desc    = new MyLabel();
            m_TextBox_Desc  = new TextBox();

            SuspendLayout();

            m_Grid.Dock                 = DockStyle.Fill;

            m_Label_Desc.Location       = new Point(6, 8);
            m_Label_Desc.Size           = new Size(150, 22);
            m_Label_Desc.p_TextPosition = TextPosition.Left_Center;
            m_TextBox_Desc.Location     = new Point(160, 8);
            m_TextBox_Desc.Width        = 300;
            // The left and right anchors let the box widen with the panel beyond its initial 300
            // pixels; it starts 4 pixels after the label's right edge (6 + 150 = 156).
            m_TextBox_Desc.Anchor       = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // This handler fires for the Text assignment in _ShowSelected as well as for typing,
            // which is why it checks m_Locked.
            m_TextBox_Desc.TextChanged += new EventHandler(_OnTextChanged);

            m_Panel_Edit.Dock           = DockStyle.Bottom;
            m_Panel_Edit.Height         = 38;
            m_Panel_Edit.Controls.Add(m_Label_Desc);
            m_Panel_Edit.Controls.Add(m_TextBox_Desc);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            // The grid is added first, so it is at the front of the z-order. WinForms docks from
            // the back, so the bottom panel takes its 38 pixels before the grid fills the rest.
            Controls.Add(m_Grid);
            Controls.Add(m_Panel_Edit);
            Name        = GetType().Name;

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Desc.Text = MyCult.GetStr(StrID.Text);
        }

        public override void OnWriteCtrlData()
        {
            MyGridData Data = p_GridData;
            if (Data == null) return;

            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler), Data);
            m_Grid.QuickLoad(Data);
            // Runs after QuickLoad so the box matches whatever selection the load leaves; with no
            // selected row the box ends up empty and disabled.
            _ShowSelected();
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            return true;
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            // The grid is sortable and shows no line numbers; every other action, apart from
            // SelectionChanged, gets null.
            case GridAction.GetFlags: return GridFlag.Sort | GridFlag.NoLineNumber;
            case GridAction.SelectionChanged: _ShowSelected(); break;
            }
            return null;
        }

        private MyGridRowBase _GetSelRow()
        {
            MyList<MyGridRowBase> Rows = m_Grid.GetSelected();
            // Only the first selected row is used; an empty selection gives null, which callers
            // treat as nothing to show or edit.
            return Rows.Count == 0 ? null : Rows[0];
        }

        protected virtual string GetText(MyGridRowBase Row)
        {
            // The default cast means any row that is not a MyGridRow_DescFld throws
            // InvalidCastException unless a derived class overrides this.
            return ((MyGridRow_DescFld)Row).p_Text;
        }

        protected virtual void SetText(MyGridRowBase Row, string Text)
        {
            MyGridRow_DescFld RowFld = (MyGridRow_DescFld)Row;
            // Blank or whitespace-only input is replaced by the field's default text for the row's
            // culture. The box keeps showing what was typed, while the grid shows the default
            // after the Refresh in _OnTextChanged.
            RowFld.p_Text = string.IsNullOrWhiteSpace(Text) ? RowFld.p_Fld.GetText_Default(RowFld.p_Cult) : Text;
        }

        private void _ShowSelected()
        {
            MyGridRowBase Row = _GetSelRow();
            m_Locked = true;
            m_TextBox_Desc.Enabled = Row != null;
            m_TextBox_Desc.Text = Row == null ? string.Empty : GetText(Row);
            m_Locked = false;
        }

        private void _OnTextChanged(object sender, EventArgs e)
        {
            if (m_Locked) return;
            MyGridRowBase Row = _GetSelRow();
            if (Row == null) return;

            SetText(Row, m_TextBox_Desc.Text);
            // Redraws the grid so the edited row shows its new text straight away.
            m_Grid.Refresh();
        }
    }
}
