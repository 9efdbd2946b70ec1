/*
 * Asks whether to undo an order and runs the undo in a background worker. The first OK click
 * disables the button and starts the worker, which calls the data object's OrderUndo. On
 * completion the dialog marks itself done, updates the order's row in the grid when it is found
 * there, and closes with OK. The grid and order fields are kept only for that row update.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Order_Undo : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        private MyGrid          m_GridOrders;
        private MyRecMain_Order m_Order;
        /// <summary>
        /// Set once the worker has finished. A later OK click then just closes the dialog instead
        /// of starting another undo.
        /// </summary>
        private bool            m_Done;

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyGrid GridOrders, MyRecMain_Order Order)
        {
            // The nested using statements dispose the dialog first and the data object after it.
            using (MyDlgData_Order_Undo Data = new MyDlgData_Order_Undo(Order))
            using (MyDlg_Order_Undo Dlg = new MyDlg_Order_Undo(Data, GridOrders, Order))
            {
                return Dlg.ShowDialog(Owner);
            }
        }

        #endregion

        public MyDlg_Order_Undo(MyDlgData_Order_Undo Data, MyGrid GridOrders, MyRecMain_Order Order)
        : base(Data)
        {
            m_GridOrders = GridOrders;
            m_Order = Order;
            InitDialog(FormID.OrderUndo, MyImageResource.GetImage(ImgID.OrderUndo_16x16), MyCult.GetStr(StrID.Order_Undo), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       new MyLayout(LayoutID.OrderUndo_General, Data, Order), null, FormFlag.FormWorker | FormFlag.FormWorker_NoCloseWhenBusy);
        }

        public MyDlgData_Order_Undo p_Data { get { return DataAs<MyDlgData_Order_Undo>(); } }

        public override void OnMyInitComponents()
        {
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();
            m_StatusStrip   = new MyStatusStrip();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 480);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(480, 260);
            MinimumSize     = new Size(360, 200);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_Order_Undo";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // The result is reset to None first so the modal dialog stays open while the worker
            // runs; the finished path sets OK below.
            DialogResult = DialogResult.None;

            if (m_Done)
            {
                DialogResult = DialogResult.OK;
                return;
            }
            // Disabling OK stops a second click from starting another undo while the first one is
            // still running.
            m_Btn_OK.Enabled = false;
            Worker_Start(OrderUndo, 250, false, null);
        }

        private object OrderUndo(MyForm_Worker Worker)
        {
            p_Data.OrderUndo(this, Worker);
            return null;
        }

        public override void OnWorker_Completed()
        {
            m_Done = true;
            // The row is looked up by order ID. If the grid is null or no longer holds the order,
            // the grid is left untouched and the dialog still closes with OK.
            if (m_GridOrders != null && m_GridOrders.TryFindIndex(m_Order.p_ID, out int index))
            {
                m_GridOrders.UpdRow(index, m_Order, MyGrid.SelFlag.None);
                m_GridOrders.OnSelChanged();
                m_GridOrders.Refresh();
            }
            DialogResult = DialogResult.OK;
        }
    }
}
