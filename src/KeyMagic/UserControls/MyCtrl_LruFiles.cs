/*
 * Lists recently used project files and lets the user open one, open or create another project, or
 * drop an entry. _Fill rebuilds the list from DbU_Cluster.GetLruFiles on each refresh, language
 * changes included, and keeps each full path in the item's Tag, which _SelectedFile reads back.
 * The button states follow the selection through _EnableBtns, which asks MyMainAction whether each
 * action is allowed at that moment. Opening and the other project actions are posted with
 * BeginInvoke, so they run once the current event handler has returned.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_LruFiles : MyUserControl
    {
        #region Fields
        private ListView m_List;
        private Button m_Btn_Open;
        private Button m_Btn_OpenDlg;
        private Button m_Btn_New;
        private Button m_Btn_Remove;
        #endregion

        #region Construction
        public MyCtrl_LruFiles(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();

            m_List = new ListView();
            m_List.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List.Location = new Point(10, 10);
            m_List.Size = new Size(580, 330);
            m_List.View = View.Details;
            m_List.FullRowSelect = true;
            m_List.MultiSelect = false;
            m_List.HideSelection = false;
            // Item images are looked up by key in this shared image list, which is why _Fill
            // passes the ImgID name as a string.
            m_List.SmallImageList = MyImageResource.m_ImgList;
            m_List.Columns.Add("Name", 220);
            m_List.Columns.Add("Path", 260);
            m_List.Columns.Add("Date", 120);
            m_List.Name = "m_List";
            m_List.TabIndex = 0;
            // Double-click or Enter on an item opens it the same way as the Open button.
            m_List.ItemActivate += (s, e) => _OpenSelected();
            m_List.SelectedIndexChanged += (s, e) => _EnableBtns();

            m_Btn_Open    = _NewBtn(0, (s, e) => _OpenSelected());
            m_Btn_OpenDlg = _NewBtn(1, (s, e) => _DoAction(MainAction.ProjectOpen_ByDlg));
            m_Btn_New     = _NewBtn(2, (s, e) => _DoAction(MainAction.ProjectNew_ByTemplate_Default));
            m_Btn_Remove  = _NewBtn(3, (s, e) => _RemoveSelected());

            Controls.Add(m_List);
            Name = "MyCtrl_LruFiles";
            Size = new Size(600, 400);
            ResumeLayout(false);
        }

        /// <summary>
        /// Buttons sit in one row along the bottom, 150 pixels apart: index 2 gets x = 10 + 2 * 150
        /// = 310. The list has tab index 0, so buttons 0 to 3 take 1 to 4.
        /// </summary>
        private Button _NewBtn(int Index, EventHandler Click)
        {
            Button b = new Button();
            b.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            b.Location = new Point(10 + Index * 150, 350);
            b.Size = new Size(140, 30);
            b.TabIndex = Index + 1;
            b.UseVisualStyleBackColor = true;
            b.Click += Click;
            Controls.Add(b);
            return b;
        }
        #endregion

        #region Layout
        public override void OnInitCtrls()
        {
            // OnRefreshCtrls runs once here and again on each language change, setting the texts
            // and filling the list.
            RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            m_List.Font = MyAppearance.Font_Label;
            OnRefreshCtrls();
        }

        public override void OnRefreshCtrls()
        {
            m_List.Columns[0].Text = MyCult.GetStr(StrID.Name);
            m_List.Columns[1].Text = MyCult.GetStr(StrID.Path);
            m_List.Columns[2].Text = MyCult.GetStr(StrID.Date);
            m_Btn_Open.Text    = MyCult.GetStr(StrID.Open);
            m_Btn_OpenDlg.Text = MyCult.GetStr_Dots(StrID.Open);
            m_Btn_New.Text     = MyCult.GetStr_Dots(StrID.NewProject);
            m_Btn_Remove.Text  = MyCult.GetStr(StrID.Remove);
            _Fill();
        }

        public override void OnProgEventCtrl(object Sender, CtrlFlag Flags)
        {
            base.OnProgEventCtrl(Sender, Flags);
            // Only a language change redraws the texts and refills the list.
            if ((Flags & CtrlFlag.Lang) != 0) OnRefreshCtrls();
        }

        public override void OnSetInitialFocus()
        {
            m_List.Focus();
        }

        private void _Fill()
        {
            m_List.BeginUpdate();
            m_List.Items.Clear();
            foreach (string FileName in DbU_Cluster.GetLruFiles())
            {
                // Blank entries are skipped, not shown.
                if (string.IsNullOrWhiteSpace(FileName)) continue;
                bool Exists = File.Exists(FileName);
                string Ext = Path.GetExtension(FileName).ToLowerInvariant();
                // The extension is compared in lower case with MyPath.DotExtKwd and
                // MyPath.DotExtExcel; any other file gets the mapped program logo.
                ImgID Img = Ext == MyPath.DotExtKwd ? ImgID.Import_16x16 : Ext == MyPath.DotExtExcel ? ImgID.Excel_16x16 : MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                ListViewItem Item = new ListViewItem(Path.GetFileName(FileName), Img.ToString());
                Item.SubItems.Add(Path.GetDirectoryName(FileName));
                // Files that no longer exist stay listed, grayed and without a date, so they can
                // still be removed; the date uses the short general "g" format.
                Item.SubItems.Add(Exists ? File.GetLastWriteTime(FileName).ToString("g") : string.Empty);
                Item.Tag = FileName;
                if (!Exists) Item.ForeColor = SystemColors.GrayText;
                m_List.Items.Add(Item);
            }
            // The first entry is preselected so Open works at once.
            if (m_List.Items.Count > 0) m_List.Items[0].Selected = true;
            m_List.EndUpdate();
            _EnableBtns();
        }

        private string _SelectedFile()
        {
            // Null when nothing is selected; callers return early on null.
            return m_List.SelectedItems.Count == 0 ? null : m_List.SelectedItems[0].Tag as string;
        }

        private void _EnableBtns()
        {
            string FileName = _SelectedFile();
            // Open needs a selected file that still exists on disk and that MyMainAction allows
            // for that path; Remove needs only a selection.
            m_Btn_Open.Enabled = FileName != null && File.Exists(FileName) && MyMainAction.IsEnabled(MainAction.ProjectOpen_ByFile, new object[] { FileName });
            m_Btn_Remove.Enabled = FileName != null;
            m_Btn_OpenDlg.Enabled = MyMainAction.IsEnabled(MainAction.ProjectOpen_ByDlg);
            m_Btn_New.Enabled = MyMainAction.IsEnabled(MainAction.ProjectNew_ByTemplate_Default);
        }
        #endregion

        #region Actions
        private void _OpenSelected()
        {
            string FileName = _SelectedFile();
            if (FileName == null) return;
            // Opening a file that has gone removes its entry instead and rebuilds the list.
            if (!File.Exists(FileName))
            {
                _RemoveSelected();
                return;
            }
            // The path is read before posting, so a refill of the list before the call runs does
            // not change which file opens.
            BeginInvoke(new MethodInvoker(() => MyMainAction.OnAction(MainAction.ProjectOpen_ByFile, FileName)));
        }

        private void _DoAction(MainAction Action)
        {
            BeginInvoke(new MethodInvoker(() => MyMainAction.OnAction(Action)));
        }

        private void _RemoveSelected()
        {
            string FileName = _SelectedFile();
            if (FileName == null) return;
            // After removal the list is rebuilt, which puts the selection back on the first entry.
            DbU_Cluster.OnLruFileRemove(FileName);
            _Fill();
        }
        #endregion
    }
}
