/*
 * Edits one of an order's four addresses in a modal dialog. ShowDlg takes the order from the
 * grid's current row, turns away protected records, and hands the dialog a copy of the address
 * chosen by the field ID. Only on OK is that copy written into the matching slot, the record
 * updated and the grid refreshed. GetAddr and the write-back switch both map field IDs to address
 * slots, so an added address field has to appear in both.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_OrderAddress : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyGrid Grid, MyFldMain FldMain)
        {
            MyRecMain_Order RecOrder = Grid.p_CurrentRow as MyRecMain_Order;
            // A current row of any other type, or no current row at all, ends the call as Cancel
            // without any message.
            if (RecOrder == null) return DialogResult.Cancel;

            if (FldMain.IsReadOnly_Protect(RecOrder))
            {
                MyDlg_MsgBox.ShowDlg_Protect(Owner);
                return DialogResult.Cancel;
            }

            // Because the dialog edits a copy, changes dropped with Cancel never reach the record;
            // the record only receives the copy once the dialog returns OK.
            MyCont_AddressOrd Addr = new MyCont_AddressOrd();
            Addr.CpyFrom(GetAddr(RecOrder, FldMain.p_FldID));

            using (MyDlg_OrderAddress Dlg = new MyDlg_OrderAddress(Addr, FldMain))
            {
                DialogResult Result = Dlg.ShowDialog(Owner);
                if (Result == DialogResult.OK)
                {
                    // This switch has no default case, so a field ID outside these four leaves
                    // every address unchanged, although UpdateRec and the grid refresh still run.
                    switch (FldMain.p_FldID)
                    {
                        case FldID_Main.Order_Billing_VirtDisp:     RecOrder.p_Container.p_Addr_Billing     = Addr; break;
                        case FldID_Main.Order_Recipient_VirtDisp:   RecOrder.p_Container.p_Addr_Recipient   = Addr; break;
                        case FldID_Main.Order_Sender_VirtDisp:      RecOrder.p_Container.p_Addr_Sender      = Addr; break;
                        case FldID_Main.Order_Shipping_VirtDisp:    RecOrder.p_Container.p_Addr_Shipping    = Addr; break;
                    }
                    RecOrder.UpdateRec();
                    Grid.OnSelChanged();
                    Grid.Refresh();
                }
                return Result;
            }
        }

        /// <summary>
        /// Any field ID other than recipient, sender or shipping falls back to the billing address,
        /// including the billing ID itself.
        /// </summary>
        public static MyCont_AddressOrd GetAddr(MyRecMain_Order RecOrder, FldID_Main FldID)
        {
            switch (FldID)
            {
                case FldID_Main.Order_Recipient_VirtDisp:   return RecOrder.p_Container.p_Addr_Recipient;
                case FldID_Main.Order_Sender_VirtDisp:      return RecOrder.p_Container.p_Addr_Sender;
                case FldID_Main.Order_Shipping_VirtDisp:    return RecOrder.p_Container.p_Addr_Shipping;
                default:                                    return RecOrder.p_Container.p_Addr_Billing;
            }
        }

        #endregion

        /// <summary>
        /// The address being edited. ShowDlg passes in its copy, so this is the same instance that
        /// gets stored on the record after OK.
        /// </summary>
        public MyCont_AddressOrd p_Addr { get; private set; }

        public MyDlg_OrderAddress(MyCont_AddressOrd Addr, MyFldMain FldMain)
        {
            p_Addr = Addr;
            InitDialog(FormID.OrderAddress, MyImageResource.GetImage(ImgID.Address_16x16), FldMain.p_Text, null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       LayoutID.Select_Address);
        }

        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_Btn_OK.Anchor         = AnchorStyles.Top | AnchorStyles.Right;
            // In the 640-wide panel, OK spans 380 to 480 and Cancel 490 to 590, leaving a 50-pixel
            // right margin that the right anchor keeps on resize.
            m_Btn_OK.Location       = new Point(380, 8);
            m_Btn_OK.Size           = new Size(100, 26);
            m_Btn_OK.Text           = MyCult.GetStr(StrID.OK);
            m_Btn_OK.Name           = "m_Btn_OK";
            m_Btn_OK.UseVisualStyleBackColor = true;

            m_Btn_Cancel.Anchor     = AnchorStyles.Top | AnchorStyles.Right;
            m_Btn_Cancel.Location   = new Point(490, 8);
            m_Btn_Cancel.Size       = new Size(100, 26);
            m_Btn_Cancel.Text       = MyCult.GetStr(StrID.Cancel);
            m_Btn_Cancel.Name       = "m_Btn_Cancel";
            m_Btn_Cancel.DialogResult = DialogResult.Cancel;
            m_Btn_Cancel.UseVisualStyleBackColor = true;

            m_Panel_Btn.Dock        = DockStyle.Bottom;
            m_Panel_Btn.Size        = new Size(640, 42);
            m_Panel_Btn.Name        = "m_Panel_Btn";
            m_Panel_Btn.Controls.Add(m_Btn_OK);
            m_Panel_Btn.Controls.Add(m_Btn_Cancel);

            ClientSize      = new Size(640, 480);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_OrderAddress";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // If the layout handler cannot read its controls back into the address, the result
            // stays None and the dialog remains open. Nothing is stored here; ShowDlg does the
            // write-back after OK.
            DialogResult = p_LayoutHandler.OnReadData() ? DialogResult.OK : DialogResult.None;
        }
    }
}
