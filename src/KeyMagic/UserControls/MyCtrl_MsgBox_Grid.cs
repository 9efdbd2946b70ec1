/*
 * Shows message box data as a bold heading label above a read-only, one-column grid with one row
 * per secondary line. OnInitCtrls fills both, and there is no refresh override, so later changes
 * to the data are not shown. The grid asks _GridActionHandler for its settings, and the handler
 * answers only the flags request.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_MsgBox_Grid : MyUserControl
    {
        #region Controls

        private Label   m_Label_Primary;
        private MyGrid  m_Grid;

        #endregion

        private MyDlgData_MsgBox p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_MsgBox>(); }
        }

        public MyCtrl_MsgBox_Grid(MyUserCtrlInitData InitData)
        : base(InitData)
        {
            p_UseTabStop = false;
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Primary = new Label();
            m_Grid          = new MyGrid();

            SuspendLayout();

            m_Label_Primary.Dock        = DockStyle.Top;
            m_Label_Primary.AutoSize    = false;
            m_Label_Primary.Height      = 48;
            m_Label_Primary.Padding     = new Padding(0, 16, 12, 8);
            m_Label_Primary.Font        = MyAppearance.Font_SansSerif_11_Bold;
            m_Label_Primary.ForeColor   = MyAppearance.Color_TextForeColor;
            m_Label_Primary.BackColor   = Color.Transparent;
            m_Label_Primary.Name        = "m_Label_Primary";

            m_Grid.Dock     = DockStyle.Fill;
            m_Grid.TabStop  = false;
            m_Grid.Name     = "m_Grid";

            Padding = new Padding(0, 2, 12, 8);
            Controls.Add(m_Grid);
            // The grid is added before the top-docked label. WinForms docks the last-added control
            // first, so the label takes the top strip and the grid fills the rest.
            Controls.Add(m_Label_Primary);
            Name = "MyCtrl_MsgBox_Grid";
            Size = new Size(400, 300);

            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            MyDlgData_MsgBox Data = p_DlgData;
            // Without dialog data neither the heading nor the grid is filled.
            if (Data == null) return;

            m_Label_Primary.Text = Data.p_Primary;

            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            foreach (string Line in Data.GetSecondaryLines()) Rows.Add(new MyGridRow_MsgBox(Line));
            // A single column with an empty header, matching the one text value each row carries.
            MyList<MyGridColumnBase> Cols = new MyList<MyGridColumnBase> { new MyGridCol_MsgBox(string.Empty) };

            m_Grid.BindGridData(new GridActionHandler(_GridActionHandler), new MyGridData(Rows, Cols));
            m_Grid.QuickLoad();
        }

        private object _GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                // Turns off line numbers and makes the grid read-only. Every other action gets
                // null.
                case GridAction.GetFlags: return GridFlag.NoLineNumber | GridFlag.IsRO;
            }
            return null;
        }
    }
}
