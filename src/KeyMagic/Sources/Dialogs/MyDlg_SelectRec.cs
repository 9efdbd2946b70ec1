using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_SelectRec : MyForm
    {
        #region Controls

        private SplitContainer  m_VerSplit;
        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;

        #endregion

        #region static ShowDlg

        /// <summary>
        /// Picks a suiting for the key or cylinder in the grid's current row and writes it to
        /// FldMain. Returns true only when the record was updated.
        /// </summary>
        public static bool ShowDlg(IWin32Window Owner, MyGrid Grid, MyFldMain FldMain, MyRecMain_LockSys RecLockSys, string SGtoUse)
        {
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB RecMain = Grid.p_CurrentRow as MyDbMaster<TblID_Main, FldID_Main>.MyRecB;
            IMyRecMain_KeyOrCyl RecKeyOrCyl = RecMain as IMyRecMain_KeyOrCyl;
            // The current row must be a key or cylinder, and a lock system is required.
            if (RecKeyOrCyl == null || RecLockSys == null) return false;

            // A row whose write table is Cyl uses cylinder suitings. Every other key or cylinder
            // row uses key suitings.
            bool IsCyl = RecMain.p_Tbl.p_TblID_Write == TblID_Main.Cyl;
            TblID_Main TblID = IsCyl ? TblID_Main.CylSuiting : TblID_Main.KeySuiting;

            MyList<MyGridRowBase> Rows = MyLockSys_Cache.GetList(RecLockSys.p_ID, TblID);
            MyList<MyGridColumnBase> Columns = IsCyl
                ? MyGridCol_Main.NewGridCol_List(FldID_Main.CylSuiting_Unique_VirtDisp, FldID_Main.CylSuiting_Desc)
                : MyGridCol_Main.NewGridCol_List(FldID_Main.KeySuiting_Unique_VirtDisp, FldID_Main.KeySuiting_Desc);

            MyRecMain_Suiting Current = RecKeyOrCyl.GetForeignRec_Suiting(FldMain);
            // A non-blank SGtoUse overrides the preselection when, once trimmed, it exactly and
            // case-sensitively equals a suiting's display value. The first match wins, and with no
            // match the row's current suiting stays preselected.
            if (!string.IsNullOrWhiteSpace(SGtoUse))
            {
                // Every row in the cached list must be a MyRecMain_Suiting, since the foreach cast
                // throws otherwise.
                foreach (MyRecMain_Suiting Suiting in Rows)
                {
                    if (Suiting.p_Unique_Disp == SGtoUse.Trim())
                    {
                        Current = Suiting;
                        break;
                    }
                }
            }

            using (MyDlg_SelectRec Dlg = new MyDlg_SelectRec(IsCyl ? LayoutID.Select_CylSuiting : LayoutID.Select_KeySuiting,
                                                             IsCyl ? FormID.SelectCylSuiting : FormID.SelectKeySuiting, Rows, Columns, Current))
            {
                if (Dlg.ShowDialog(Owner) != DialogResult.OK) return false;

                MyRecMain_Suiting Selected = Dlg.p_Selected as MyRecMain_Suiting;
                if (Selected == null) return false;
                // A suiting from a different lock system is rejected with a warning and nothing is
                // written.
                if (Selected.p_LockSysID != RecLockSys.p_ID)
                {
                    MyDlg_MsgBox.ShowDlg_Warning(Owner, StrID.No_Suiting);
                    return false;
                }

                // The suiting ID is set before UpdateRec, and the grid is refreshed afterwards.
                RecKeyOrCyl.SetSuitingID(FldMain, Selected.p_ID);
                RecMain.UpdateRec();
                Grid.OnSelChanged();
                Grid.Refresh();
                return true;
            }
        }

        #endregion

        public MyList<MyGridRowBase>                        p_Rows      { get; private set; }
        public MyList<MyGridColumnBase>                     p_Columns   { get; private set; }
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB    p_Selected  { get; set; }

        /// <summary>
        /// A generic record picker. Current is preselected and may be null.
        /// </summary>
        public MyDlg_SelectRec(LayoutID LayID, FormID FormID, MyList<MyGridRowBase> Rows, MyList<MyGridColumnBase> Columns, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Current)
        {
            p_Rows      = Rows;
            p_Columns   = Columns;
            p_Selected  = Current;
            MyLayout Lay = new MyLayout(LayID);
            BindDialogCtrls(m_VerSplit);
            InitDialog(FormID, Lay.p_Img, Lay.p_Text, null, null,
                       m_Btn_OK, m_Btn_Cancel, null, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       Lay);
        }

        public override void OnMyInitComponents()
        {
            m_VerSplit      = new SplitContainer();
            m_Panel_Ctrl    = new Panel();
            m_Panel_Btn     = new Panel();
            m_Btn_OK        = new Button();
            m_Btn_Cancel    = new Button();

            SuspendLayout();

            m_Panel_Ctrl.Dock       = DockStyle.Fill;
            m_Panel_Ctrl.Name       = "m_Panel_Ctrl";

            m_VerSplit.Dock             = DockStyle.Fill;
            m_VerSplit.Orientation      = Orientation.Vertical;
            m_VerSplit.Size             = new Size(600, 378);
            m_VerSplit.SplitterDistance = 150;
            m_VerSplit.Name             = "m_VerSplit";
            m_VerSplit.Panel2.Controls.Add(m_Panel_Ctrl);

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.OK, m_Btn_Cancel, 600);

            ClientSize      = new Size(600, 420);
            MinimumSize     = new Size(400, 300);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            Controls.Add(m_VerSplit);
            Controls.Add(m_Panel_Btn);
            Name            = "MyDlg_SelectRec";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // The dialog stays open unless the input reads successfully and a record is selected.
            DialogResult = (p_LayoutHandler.OnReadData() && p_Selected != null) ? DialogResult.OK : DialogResult.None;
        }
    }
}
