/*
 * Shows the rows of a grid in a modal dialog, ordered by the module's user-defined sort. On OK it
 * writes a new sort key to each row's record in the dialog's current order, then re-sorts and
 * refreshes the source grid. ShowDlg opens the dialog and puts back the grid selection it captured
 * beforehand. The constructor builds and sorts m_Rows and gives that list to the layout shown in
 * the control panel. OnAcceptBtnClick assigns keys only after the layout has read its data.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_UserDefSort : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        private MyGrid                  m_GridItems;
        private MyTblMain_Module        m_Module;
        private MyRecMain_LockSys       m_LockSys;
        /// <summary>
        /// A separate list built from the grid's rows and sorted by the module's user-defined
        /// comparer. Its order when OK is pressed decides which record gets which new sort key.
        /// </summary>
        private MyList<MyGridRowBase>   m_Rows;

        #region static ShowDlg

        public static DialogResult ShowDlg(IWin32Window Owner, MyGrid GridItems, MyTblMain_Module Module, MyRecMain_LockSys LockSys)
        {
            MyList<MyGridRowBase> Selected = GridItems.GetSelected();
            using (MyDlg_UserDefSort Dlg = new MyDlg_UserDefSort(GridItems, Module, LockSys))
            {
                DialogResult Result = Dlg.ShowDialog(Owner);
                // Reapplies the selection taken before the dialog opened, because an accepted
                // dialog re-sorts the grid's rows and refreshes the grid.
                GridItems.SelectByRows(Selected); // the dialog's grid selects the same rows
                return Result;
            }
        }

        #endregion

        public MyDlg_UserDefSort(MyGrid GridItems, MyTblMain_Module Module, MyRecMain_LockSys LockSys)
        : base(null)
        {
            m_GridItems = GridItems;
            m_Module = Module;
            m_LockSys = LockSys;
            m_Rows = new MyList<MyGridRowBase>(GridItems.p_Data.p_Rows);
            // The dialog starts in the same comparer order that OnAcceptBtnClick later applies to
            // the grid.
            m_Rows.SortExt(Module.NewComparer_GridRow_UserDefSort());
            InitDialog(FormID.UserDefSort, MyImageResource.GetImage(ImgID.UserDefSort_16x16), MyCult.GetStr(StrID.UserDefSort), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       new MyLayout(LayoutID.UserDefSort, Module, GridItems, m_Rows), null, FormFlag.None);
        }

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

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 700);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(700, 500);
            MinimumSize     = new Size(480, 320);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_UserDefSort";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // None keeps the form open if reading fails; OK is set only after every record has
            // been saved.
            DialogResult = DialogResult.None;

            if (!p_LayoutHandler.OnReadData())
            {
                return;
            }

            // The lock system ID is passed only for key or cylinder suiting modules that have a
            // lock system. Any other module gets 0.
            int lockSysID = m_Module.p_IsKeyOrCylSuiting && m_LockSys != null ? m_LockSys.p_ID : 0;
            foreach (MyRecB rec in m_Rows)
            {
                // Rows are asked for the next key one after another in m_Rows' order, so their
                // list position becomes their key order. Each record is stored right away with
                // UpdateRec.
                rec.SetValue<string>(m_Module.p_Fld_SortKey, DbM_Cluster.M.New_SortKey_Next(m_Module, lockSysID));
                rec.UpdateRec();
            }

            // Re-sorting with the same comparer makes the grid follow the keys just written before
            // Refresh redraws it.
            m_GridItems.p_Data.p_Rows.SortExt(m_Module.NewComparer_GridRow_UserDefSort());
            m_GridItems.Refresh();
            DialogResult = DialogResult.OK;
        }
    }
}
