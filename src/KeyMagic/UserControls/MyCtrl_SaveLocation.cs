/*
 * Lists save locations in a read-only grid, with two buttons below it for editing the selected
 * row. Change opens a folder browser at the row's current path and stores the chosen folder. The
 * second button sets the row's path to an empty string. Both act on the first selected row only,
 * write into the row object directly and then refresh the grid, which is why OnReadCtrlData has
 * nothing to collect.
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
    public class MyCtrl_SaveLocation : MyUserControl
    {
        #region Controls

        private MyGrid      m_Grid;
        private Panel       m_Panel_Btn;
        private Button      m_Btn_Change;
        private Button      m_Btn_Default;

        #endregion

        private MyDlgData_SaveLocation p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_SaveLocation>(); }
        }

        public MyCtrl_SaveLocation(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Grid          = new MyGrid();
            m_Panel_Btn     = new Panel();
            m_Btn_Change    = new Button();
            m_Btn_Default   = new Button();

            SuspendLayout();

            m_Grid.Dock             = DockStyle.Fill;
            m_Grid.Name             = "m_Grid";

            // The two buttons sit side by side in the bottom panel: each is 140 wide, so Change
            // spans 0 to 140 and the second starts at 150, leaving a 10-pixel gap.
            m_Btn_Change.Location   = new Point(0, 6);
            m_Btn_Change.Size       = new Size(140, 26);
            m_Btn_Change.Name       = "m_Btn_Change";
            m_Btn_Change.UseVisualStyleBackColor = true;
            m_Btn_Change.Click     += new EventHandler(_OnChangeClick);

            m_Btn_Default.Location  = new Point(150, 6);
            m_Btn_Default.Size      = new Size(140, 26);
            m_Btn_Default.Name      = "m_Btn_Default";
            m_Btn_Default.UseVisualStyleBackColor = true;
            m_Btn_Default.Click    += new EventHandler(_OnDefaultClick);

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Height      = 38;
            m_Panel_Btn.Controls.Add(m_Btn_Change);
            m_Panel_Btn.Controls.Add(m_Btn_Default);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_Grid);
            // Because the panel is added after the fill-docked grid, WinForms lays it out first,
            // so it claims the bottom 38 pixels and the grid fills what remains.
            Controls.Add(m_Panel_Btn);
            Name        = "MyCtrl_SaveLocation";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Btn_Change.Text   = MyCult.GetStr(StrID.Change);
            // The Default button shows the Remove text, matching its handler, which empties the
            // row's path.
            m_Btn_Default.Text  = MyCult.GetStr(StrID.Remove);
            m_Btn_Change.ForeColor = m_Btn_Default.ForeColor = MyAppearance.Color_TextForeColor;

            // Binds the grid to the dialog data's grid data; the flags come from
            // _GridActionHandler.
            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler), p_DlgData.m_GridData);
        }

        public override void OnWriteCtrlData()
        {
            m_Grid.QuickLoad(p_DlgData.m_GridData);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // There is nothing to read back, because the button handlers change the rows
            // themselves.
            return true;
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
            // Read-only, so paths can only be changed through the two buttons; every other action
            // gets null.
            case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            }
            return null;
        }

        private MyGridRow_SaveLoc _GetSelRow()
        {
            MyList<MyGridRowBase> Rows = m_Grid.GetSelected();
            // With no selection, both handlers return without doing anything; with several
            // selected rows, only the first counts.
            if (Rows.Count == 0) return null;
            // The as-cast yields null for a row of another type, which callers treat the same as
            // no selection.
            return Rows[0] as MyGridRow_SaveLoc;
        }

        private void _OnChangeClick(object sender, EventArgs e)
        {
            MyGridRow_SaveLoc Row = _GetSelRow();
            if (Row == null) return;

            using (FolderBrowserDialog Dlg = new FolderBrowserDialog())
            {
                // The browser opens at the path the row currently reports through GetPath_Force.
                Dlg.SelectedPath = Row.GetPath_Force();
                // Cancelling leaves the row unchanged and skips the refresh.
                if (Dlg.ShowDialog(FindForm()) != DialogResult.OK) return;
                Row.SetPath(Dlg.SelectedPath);
            }
            // Redraws the grid so it shows the new path.
            m_Grid.Refresh();
        }

        private void _OnDefaultClick(object sender, EventArgs e)
        {
            MyGridRow_SaveLoc Row = _GetSelRow();
            if (Row == null) return;

            // An empty string clears the path stored on this row.
            Row.SetPath(string.Empty);
            m_Grid.Refresh();
        }
    }
}
