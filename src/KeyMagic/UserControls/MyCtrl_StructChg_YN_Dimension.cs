/*
 * Lets the user edit eight count values of the MyStu_YN structure in the dialog data through
 * numeric spinners, and shows that structure's analysis text below them, refreshed as the values
 * change. OnInitDesignerCode builds one label-and-spinner row per entry of m_ElemTypes, and
 * OnWriteCtrlData loads the counts and the analysis. When the user changes a spinner, every count
 * is written back through OnReadCtrlData and the analysis is run again. The m_Lock flag keeps the
 * programmatic load in OnWriteCtrlData from triggering that write-back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StructChg_YN_Dimension : MyUserControl
    {
        /// <summary>
        /// The array order sets the row order from top to bottom. An element type added here also
        /// needs a case in GetText, otherwise its label shows the enum name.
        /// </summary>
        private static readonly StuElemType[] m_ElemTypes =
        {
            StuElemType.Cnt_YNC,
            StuElemType.Cnt_YNC_HG,
            StuElemType.Cnt_YNK,
            StuElemType.Cnt_HG,
            StuElemType.Cnt_G,
            StuElemType.Cnt_ES_GHS,
            StuElemType.Cnt_ES_HG,
            StuElemType.Cnt_ES_G,
        };

        private MyLabel         m_Label_Title;
        private MyTextBox       m_TextBox_Analyse;
        /// <summary>
        /// Filled once in OnInitDesignerCode and never rebuilt, unlike the description control's
        /// list; each spinner is paired with the element type it reads and writes.
        /// </summary>
        private MyList<Tuple<StuElemType, NumericUpDown>> m_List_Cnt;
        /// <summary>
        /// Set while OnWriteCtrlData assigns spinner values, so that OnValueChanged ignores those
        /// changes.
        /// </summary>
        private bool            m_Lock;

        private MyDlgData_LockSysNewOrChg p_DlgData
        {
            get { return p_FormDataAs<MyDlgData_LockSysNewOrChg>(); }
        }

        public MyCtrl_StructChg_YN_Dimension(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Label_Title       = new MyLabel();
            m_TextBox_Analyse   = new MyTextBox();
            m_List_Cnt          = new MyList<Tuple<StuElemType, NumericUpDown>>();

            SuspendLayout();

            m_Label_Title.Anchor            = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            m_Label_Title.Location          = new Point(10, 10);
            m_Label_Title.Size              = new Size(440, 23);
            m_Label_Title.p_Appearance      = LabelAppearance.Title;
            m_Label_Title.p_TextPosition    = TextPosition.Left_Center;
            m_Label_Title.TabStop           = false;
            Controls.Add(m_Label_Title);

            // Rows start at y 40 and step by 26 px; after the eight rows y is 248, which places
            // the analysis box at 254.
            int y = 40;
            foreach (StuElemType et in m_ElemTypes)
            {
                MyLabel label = new MyLabel
                {
                    Location        = new Point(10, y),
                    Size            = new Size(200, 23),
                    p_TextPosition  = TextPosition.Left_Center,
                    Text            = GetText(et),
                    TabStop         = false
                };
                // The spinner accepts values from 0 to 100000; the load below clamps stored values
                // to that maximum.
                NumericUpDown nud = new NumericUpDown
                {
                    Location    = new Point(220, y),
                    Size        = new Size(100, 23),
                    Minimum     = 0,
                    Maximum     = 100000
                };
                nud.ValueChanged += OnValueChanged;
                Controls.Add(label);
                Controls.Add(nud);
                m_List_Cnt.Add(Tuple.Create(et, nud));
                y += 26;
            }

            m_TextBox_Analyse.Anchor            = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_TextBox_Analyse.Location          = new Point(10, y + 6);
            m_TextBox_Analyse.Size              = new Size(440, 100);
            m_TextBox_Analyse.Name              = "m_TextBox_Analyse";
            m_TextBox_Analyse.p_TextBox.Multiline   = true;
            m_TextBox_Analyse.p_TextBox.ReadOnly    = true;
            m_TextBox_Analyse.p_TextBox.ScrollBars  = ScrollBars.Vertical;
            Controls.Add(m_TextBox_Analyse);

            BackColor   = Color.White;
            Name        = "MyCtrl_StructChg_YN_Dimension";
            // The height is y plus 116, that is the box top (y + 6) plus its 100 px height plus a
            // 10 px bottom margin; with eight rows it comes to 364.
            Size        = new Size(460, y + 116);

            ResumeLayout(false);
        }

        /// <summary>
        /// Composite labels join two culture strings through a "{0} ({1})" format; any type without
        /// a case falls back to ElemType.ToString().
        /// </summary>
        private static string GetText(StuElemType ElemType)
        {
            switch (ElemType)
            {
                case StuElemType.Cnt_YNC:       return MyCult.GetStr(StrID.Stu_YN_Cyl_GHS);
                case StuElemType.Cnt_YNC_HG:    return MyCult.GetStr_Format("{0} ({1})", StrID.Stu_YN_Cyl, StrID.Stu_HG_Short);
                case StuElemType.Cnt_YNK:       return MyCult.GetStr(StrID.Stu_YN_Key);
                case StuElemType.Cnt_HG:        return MyCult.GetStr(StrID.Stu_HG_p);
                case StuElemType.Cnt_G:         return MyCult.GetStr(StrID.Stu_G_p);
                case StuElemType.Cnt_ES_GHS:    return MyCult.GetStr_Format("{0} ({1})", StrID.Stu_ES_Short, StrID.Stu_GHS_Short);
                case StuElemType.Cnt_ES_HG:     return MyCult.GetStr_Format("{0} ({1})", StrID.Stu_ES_Short, StrID.Stu_HG_Short);
                case StuElemType.Cnt_ES_G:      return MyCult.GetStr_Format("{0} ({1})", StrID.Stu_ES_Short, StrID.Stu_G_Short);
                default:                        return ElemType.ToString();
            }
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Label_Title.Text = MyCult.GetStr(StrID.Dimension);
        }

        public override void OnWriteCtrlData()
        {
            MyStu_YN stu = p_DlgData.Stu as MyStu_YN;

            // Without the lock, each assigned Value would raise ValueChanged, and OnValueChanged
            // would write all spinners back into the structure while some still held the previous
            // record's values.
            m_Lock = true;
            foreach (var item in m_List_Cnt)
            {
                // A spinner is enabled only when a MyStu_YN structure is present and the dialog
                // allows dimension edits.
                item.Item2.Enabled = stu != null && p_DlgData.CanEdit_Struct_Dimension;
                // NumericUpDown throws when Value is set above Maximum, so stored counts are
                // capped; a stored 250000 is shown as 100000. A missing structure shows 0.
                item.Item2.Value = stu == null ? 0 : Math.Min(item.Item2.Maximum, stu.GetVal_Long(item.Item1));
            }
            m_Lock = false;
            // The analysis is written after the lock is released, and it also runs for a null
            // structure, where it clears the box.
            WriteAnalyse(stu);
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyStu_YN stu = p_DlgData.Stu as MyStu_YN;

            if (stu != null && p_DlgData.CanEdit_Struct_Dimension)
            {
                foreach (var item in m_List_Cnt)
                {
                    // Each spinner's decimal value is truncated to long and stored under its
                    // element type, so all eight counts are written on every read.
                    stu.SetVal_Long(item.Item1, (long)item.Item2.Value);
                }
            }
            return true;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            if (m_Lock)
            {
                return;
            }
            // A user change writes every count to the structure at once, then reruns the analysis
            // on the updated values.
            OnReadCtrlData(ReadReason.Unknown);
            WriteAnalyse(p_DlgData.Stu as MyStu_YN);
        }

        private void WriteAnalyse(MyStu_YN Stu)
        {
            if (Stu == null)
            {
                m_TextBox_Analyse.p_TextBox.Text = string.Empty;
                return;
            }
            // The analysis compares the structure against the total length requested in the dialog
            // data; if it finds any error, the box below is styled as an error.
            MyStuAnalyse analyse = Stu.DoAnalyse(p_DlgData.Len_Total_Requested);
            m_TextBox_Analyse.p_TextBox.Text = analyse.BuildMsg();
            m_TextBox_Analyse.p_DisplayStyle = analyse.HasAnyError ? TextBoxDisplayStyle.Error : TextBoxDisplayStyle.Normal;
        }
    }
}
