/*
 * Shows a dialog that changes the status of records. It works either on the rows selected in a
 * grid or on records moved through a two-grid add/remove. Each entry point builds a data object
 * and beeps and cancels when no change is possible. Otherwise it shows the dialog and, after OK,
 * starts the add/remove when there is one and prints letters when allowed. In grid mode the accept
 * handler changes every row itself and journals each change. Split-off records are added to the
 * base grid.
 */
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Journal;
using KeyMagic.UserControls;
using MyDbMaster = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_ChgState : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// Grid mode: the rows are changed inside the dialog, and letters are printed only after
        /// OK.
        /// </summary>
        public static DialogResult ShowDlg_Chg(MyGrid Grid, MyTblMain_Module Tbl)
        {
            using (MyDlgData_ChgState Data = new MyDlgData_ChgState(Grid, Tbl))
            {
                if (!Data.p_CanChgState)
                {
                    SystemSounds.Beep.Play();
                    return DialogResult.Cancel;
                }
                using (MyDlg_ChgState Dlg = new MyDlg_ChgState(Data))
                {
                    DialogResult res = Dlg.ShowDialog(Program.MainForm);
                    if (res == DialogResult.OK && Data.p_CanPrintLetter)
                    {
                        Data.Print();
                    }
                    return res;
                }
            }
        }

        /// <summary>
        /// Add/remove mode: accepting does not change rows. The two-grid run is started after OK
        /// with Data.OnAddOrRem as its callback, and printing follows it.
        /// </summary>
        public static DialogResult ShowDlg_OutBack(MyAddOrRem AddOrRem, MyTblMain_Module Tbl)
        {
            using (MyDlgData_ChgState Data = new MyDlgData_ChgState(AddOrRem, Tbl))
            {
                if (!Data.p_CanChgState)
                {
                    SystemSounds.Beep.Play();
                    return DialogResult.Cancel;
                }
                using (MyDlg_ChgState Dlg = new MyDlg_ChgState(Data))
                {
                    DialogResult res = Dlg.ShowDialog(Program.MainForm);
                    if (res == DialogResult.OK)
                    {
                        AddOrRem.StartTwoGrid(Program.MainForm, null, Data.p_Base_CurrRec, new MyAddOrRem.AddOrRemCallback(Data.OnAddOrRem));
                        if (Data.p_CanPrintLetter)
                        {
                            Data.Print();
                        }
                    }
                    return res;
                }
            }
        }

        #endregion

        public MyDlg_ChgState(MyDlgData_ChgState Data)
        : base(Data)
        {
            InitDialog(Data.p_FormID, MyImageResource.GetImage(ImgID.StatusChange_16x16), MyCult.GetStr(StrID.StatChg), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       new MyLayout(Data.p_LayID, Data), null, FormFlag.None);
        }

        public MyDlgData_ChgState p_Data { get { return DataAs<MyDlgData_ChgState>(); } }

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

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 600);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(600, 480);
            MinimumSize     = new Size(480, 360);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_ChgState";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // DialogResult stays None while any check fails, so the dialog remains open. It
            // becomes OK only at the end.
            DialogResult = DialogResult.None;

            if (!p_LayoutHandler.OnReadData() || !p_Data.ReadFields())
            {
                return;
            }
            // Status.Select and QUANTITY_PLEASE_SELECT mean nothing has been chosen yet, so the
            // dialog beeps and stays open.
            if (p_Data.p_Status == Status.Select || (p_Data.p_HasOutBack && p_Data.p_Quantity == MyDlgData_ChgState.QUANTITY_PLEASE_SELECT))
            {
                SystemSounds.Beep.Play();
                return;
            }
            // Rows are changed here only in grid mode. With an add/remove the change is made later
            // through the callback.
            if (p_Data.p_AddOrRem == null)
            {
                ChgRows();
            }
            DialogResult = DialogResult.OK;
        }

        private void ChgRows()
        {
            MyList<MyGridRowBase> added = new MyList<MyGridRowBase>();

            foreach (MyGridRowBase row in p_Data.p_Rows)
            {
                IMyRecMain_Status rec = (IMyRecMain_Status)row;
                // A contact id of 0 means no person record is loaded.
                MyDbMaster.MyRecB conRec = rec.p_StatConID == 0 ? null : DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Person>(rec.p_StatConID, null);

                // When a key is changed to issued or reserved, rows without a loaded contact
                // person are skipped: no save, no print data and no journal entry.
                if (conRec == null && p_Data.p_Mode == ChgStateMode.Key_Chg && MyFldValues.IsKeyStatus_IssuedOrReserved(p_Data.p_Status))
                {
                    continue;
                }
                // The save may split the record. recChg is the record that was actually changed,
                // and when splitted is true it is a new row for the grid.
                p_Data.SetFldAndSplitAndSave(rec, conRec, out Status oldStatus, out bool splitted, out IMyRecMain_Status recChg);
                if (splitted)
                {
                    added.Add((MyGridRowBase)recChg);
                }
                p_Data.AddPrintData(conRec, recChg as MyDbMaster.MyRecB);
                p_Data.CreateJour(recChg, conRec, oldStatus);
            }

            // New split rows are added, then the selection is updated and the grid refreshed to
            // show the new status.
            if (p_Data.p_BaseGrid != null)
            {
                if (added.Count > 0)
                {
                    p_Data.p_BaseGrid.AddRow(added);
                }
                p_Data.p_BaseGrid.OnSelChanged();
                p_Data.p_BaseGrid.Refresh();
            }
        }
    }
}
