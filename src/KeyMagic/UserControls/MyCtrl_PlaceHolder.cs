/*
 * Lists every placeholder value whose class is known, next to its class text, in a two-column
 * details list. Activating an item copies that placeholder's text to the clipboard.
 * OnInitDesignerCode builds the list and must run before OnInitCtrls, which sets the font and
 * column headers and refills the rows.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PlaceHolder : MyUserControl
    {
        private ListView m_List;

        public MyCtrl_PlaceHolder(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_List = new ListView();
            m_List.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_List.Location = new Point(10, 10);
            m_List.Size = new Size(560, 580);
            m_List.View = View.Details;
            m_List.FullRowSelect = true;
            m_List.MultiSelect = false;
            m_List.HideSelection = false;
            // Headers are left empty here and get their localised text in OnInitCtrls.
            m_List.Columns.Add(string.Empty, 260);
            m_List.Columns.Add(string.Empty, 260);
            m_List.Name = "m_List";
            m_List.ItemActivate += _OnItemActivate;
            Controls.Add(m_List);
            Name = "MyCtrl_PlaceHolder";
            Size = new Size(580, 600);
            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            // A tool strip, when present, gets a label built from the init data.
            if (p_Strip != null) RefreshToolStripItems(p_Strip, CreateToolStripLabel(null, p_InitData));
            m_List.Font = MyAppearance.Font_Label;
            m_List.Columns[0].Text = MyCult.GetStr(StrID.Placeholder);
            m_List.Columns[1].Text = MyCult.GetStr(StrID.Desc);

            m_List.BeginUpdate();
            // The list is cleared first, so calling this again rebuilds the rows instead of
            // appending to them.
            m_List.Items.Clear();
            foreach (PlaceHolder ph in Enum.GetValues(typeof(PlaceHolder)))
            {
                PlaceHolderClass phc = MyPlaceHolderInfo.GetClass(ph);
                // Values whose class is Unknown are left out of the list.
                if (phc == PlaceHolderClass.Unknown) continue;
                ListViewItem Item = new ListViewItem(MyPlaceHolderInfo.PlaceHolder2Str(ph));
                Item.SubItems.Add(MyPlaceHolderInfo.GetClassText(phc));
                // The enum value is kept with the displayed string.
                Item.Tag = ph;
                m_List.Items.Add(Item);
            }
            m_List.EndUpdate();
        }

        private void _OnItemActivate(object sender, EventArgs e)
        {
            // Activation can arrive with no selection, and then nothing is copied. Because
            // MultiSelect is off, the first selected item is the only one.
            if (m_List.SelectedItems.Count == 0) return;
            Clipboard.SetText(m_List.SelectedItems[0].Text);
        }
    }
}
