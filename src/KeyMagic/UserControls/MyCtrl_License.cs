/*
 * Shows license details in a read-only grid, offers an order button, and provides the static
 * dialog that hosts such pages. The grid rows come from MyCtrl_ProgInfos.AddRows_License on each
 * heavy load. Both the public ShowDlg and the order button go through _ShowDlg. _ShowDlg builds a
 * modal form with a fill panel and a close button, then passes a layout ID to InitDialog. The
 * license view uses LayoutID.License, and the order button opens LayoutID.LicenseData in a second,
 * larger dialog on top of it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public partial class MyCtrl_License : MyUserControl
    {
        private Button m_Btn_Order;

        public MyCtrl_License(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            InitializeComponent();
            m_Btn_Order = new Button();
            m_Btn_Order.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // Positions depend on the height left by InitializeComponent: the button sits 40 px
            // above the bottom and the grid is cut to leave 60 px; the Bottom anchor keeps the
            // button there on resize.
            m_Btn_Order.Location = new Point(10, Height - 40);
            m_Btn_Order.Size = new Size(200, 30);
            m_Btn_Order.TabIndex = 1;
            m_Btn_Order.UseVisualStyleBackColor = true;
            m_Btn_Order.Click += _OnOrder;
            myGrid1.Height = Height - 60;
            Controls.Add(m_Btn_Order);
        }

        public override void OnInitCtrls()
        {
            myGrid1.BindGridData(GridActionHandler);
            m_Btn_Order.Text = MyCult.GetStr_Dots(StrID.Order_License);
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            // The tool strip label is refreshed only when a strip exists.
            if (p_Strip != null) RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            myGrid1.HeavyLoad(NewRows());
        }

        private object GridActionHandler(MyGrid Grid, GridAction Action, MyGridActionArg Arg)
        {
            switch (Action)
            {
                case GridAction.GetFlags:
                    return GridFlag.NoLineNumber | GridFlag.NoSel_Row | GridFlag.NoHotCell | GridFlag.IsRO | GridFlag.NoSelectAfterLoad;

                case GridAction.GetColumns:
                    return new MyList<MyGridColumnBase>
                    {
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Description),
                        new MyGridCol_ProgInfos(FldID_Main.NoTbl_ProgInfos_Value)
                    };
            }
            return null;
        }

        private MyList<MyGridRowBase> NewRows()
        {
            MyList<MyGridRowBase> Rows = new MyList<MyGridRowBase>();
            MyCtrl_ProgInfos.AddRows_License(Rows);
            return Rows;
        }

        private void _OnOrder(object sender, EventArgs e)
        {
            _ShowDlg(FindForm(), FormID.LicenseData, LayoutID.LicenseData, StrID.Order_License, new Size(670, 600));
        }

        public static void ShowDlg(IWin32Window Owner)
        {
            _ShowDlg(Owner, FormID.License, LayoutID.License, StrID.License, new Size(600, 400));
        }

        private static void _ShowDlg(IWin32Window Owner, FormID ID, LayoutID LayID, StrID Title, Size Size)
        {
            using (MyForm Dlg = new MyForm())
            {
                Panel Pan = new Panel { Dock = DockStyle.Fill };
                Dlg.Controls.Add(Pan);
                // The Cancel result together with CancelButton lets both this button and the
                // Escape key close the dialog.
                Button Btn_Close = new Button { Text = MyCult.GetStr(StrID.Close), Name = "m_Btn_Close", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom, Height = 30 };
                Dlg.Controls.Add(Btn_Close);
                Dlg.CancelButton = Btn_Close;
                Dlg.ClientSize = Size;
                Dlg.ShowInTaskbar = false;
                Dlg.StartPosition = FormStartPosition.CenterParent;
                // The panel added above is handed to the layout handler as the host for the single
                // Row1_Col2 slot, and LayID selects the layout loaded into the dialog.
                Dlg.InitDialog(ID, null, MyCult.GetStr(Title), null, null, null, null, null, null, null,
                               new MyLayoutHandler(Dlg, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { Pan }, null),
                               new MyLayout(LayID), null, FormFlag.None);
                // Blocks until the dialog closes; the using block disposes the form afterwards.
                Dlg.ShowDialog(Owner);
            }
        }
    }
}
