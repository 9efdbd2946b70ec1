/*
 * Shows a modal search dialog over a module table and its grid. The OK button reads the search
 * fields from the layout, runs DoFind on MyDlgData_Find and writes the data back to the layout.
 * When rows matched, it stores the result in the data object before closing. ShowDlg then maps the
 * dialog outcome to a DlgResult_Find.
 */
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlg_Find : MyForm
    {
        #region Controls

        private Panel           m_Panel_Ctrl;
        private Panel           m_Panel_Btn;
        private Button          m_Btn_OK;
        private Button          m_Btn_Cancel;
        private MyStatusStrip   m_StatusStrip;

        #endregion

        #region static ShowDlg

        public static DlgResult_Find ShowDlg(IWin32Window Owner, MyTblMain_Module Tbl, MyGrid Grid)
        {
            // The stacked usings dispose the dialog before the data object, so Data.Result is
            // still readable here. Any close other than OK yields Cancel.
            using (MyDlgData_Find Data = new MyDlgData_Find(Tbl, Grid))
            using (MyDlg_Find Dlg = new MyDlg_Find(Data))
            {
                return Dlg.ShowDialog(Owner) == DialogResult.OK ? Data.Result : DlgResult_Find.Cancel;
            }
        }

        #endregion

        public MyDlg_Find(MyDlgData_Find Data)
        : base(Data)
        {
            InitDialog(FormID.Find, MyImageResource.GetImage(ImgID.FindDlg_16x16), MyCult.GetStr(StrID.FindExt), null, null,
                       m_Btn_OK, m_Btn_Cancel, m_StatusStrip, null, null,
                       new MyLayoutHandler(this, new UserCtrlID[] { UserCtrlID.Row1_Col2 }, new Panel[] { m_Panel_Ctrl }, null),
                       new MyLayout(LayoutID.Find, Data), null, FormFlag.None);
        }

        public MyDlgData_Find p_Data { get { return DataAs<MyDlgData_Find>(); } }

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

            InitBtnPanel(m_Panel_Btn, m_Btn_OK, StrID.Find, m_Btn_Cancel, 600);

            m_StatusStrip.Dock      = DockStyle.Bottom;
            m_StatusStrip.Name      = "m_StatusStrip";

            ClientSize      = new Size(600, 440);
            MinimumSize     = new Size(480, 320);
            StartPosition   = FormStartPosition.CenterParent;
            ShowInTaskbar   = false;
            MinimizeBox     = false;
            // Added in this order so the status strip docks first at the bottom, the button panel
            // above it, and the fill panel takes what is left.
            Controls.Add(m_Panel_Ctrl);
            Controls.Add(m_Panel_Btn);
            Controls.Add(m_StatusStrip);
            Name            = "MyDlg_Find";

            p_AcceptBtn     = m_Btn_OK;
            p_CancelBtn     = m_Btn_Cancel;

            ResumeLayout(false);
        }

        public override void OnAcceptBtnClick()
        {
            // None keeps the form open for each early return below.
            DialogResult = DialogResult.None;

            // When OnReadData returns false, the dialog stays open and no search runs.
            if (!p_LayoutHandler.OnReadData())
            {
                return;
            }
            MyList<MyGridRowBase> rows = p_Data.DoFind();
            // The layout is refreshed before the empty check, so the controls reflect the search
            // even when nothing matched.
            p_LayoutHandler.OnWriteData();
            if (rows.Count == 0)
            {
                // No match: a beep, and the dialog stays open for another attempt.
                SystemSounds.Beep.Play();
                return;
            }
            // One row selects that record and more rows select a list; for example, 3 matches give
            // SelectList.
            p_Data.ApplyResult(rows, rows.Count == 1 ? DlgResult_Find.SelectRec : DlgResult_Find.SelectList);
            DialogResult = DialogResult.OK;
        }
    }
}
