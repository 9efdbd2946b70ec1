/*
 * Edits the matrix print object's display options: eight check boxes map one-to-one onto boolean
 * properties of the document's matrix object, and a font is chosen through a dialog.
 * OnWriteCtrlData copies the matrix values into the controls under the m_Writing guard. Each later
 * user change reads all the boxes back and re-renders the first preview control found in the
 * layout. When the document is missing or holds no matrix object, writing and reading do nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PrintSett_MatrixOpt : MyUserControl
    {
        #region Controls

        private CheckBox    m_Check_ShowCyl;
        private CheckBox    m_Check_ShowKey;
        private CheckBox    m_Check_ShowE;
        private CheckBox    m_Check_KeyInLine;
        private CheckBox    m_Check_RotateZM;
        private CheckBox    m_Check_HdrLeft;
        private CheckBox    m_Check_KeyPacked;
        private CheckBox    m_Check_CylPacked;
        private Label       m_Label_Font;
        private Button      m_Btn_Font;

        #endregion

        /// <summary>
        /// True while OnWriteCtrlData fills the check boxes, so their CheckedChanged events do not
        /// read half-set values back or re-render the preview.
        /// </summary>
        private bool m_Writing;

        /// <summary>
        /// Null when no document is found or its matrix position holds no objects; every caller
        /// then returns early, so a document without a matrix leaves the controls inert.
        /// </summary>
        private MyCont_DocuObjMatrix p_DocuObjMatrix
        {
            get
            {
                MyPrintDoc Doc = FindParam<MyPrintDoc>();
                return Doc == null || Doc.p_Docu.p_Dict_Obj[DocuObjPos.Matrix].Count == 0 ? null : Doc.p_Docu.p_DocuObj_Matrix;
            }
        }

        /// <summary>
        /// Builds a fresh array on each call; the order must match the Names array in
        /// OnInitDesignerCode, because index i gives each box its caption and its vertical slot.
        /// </summary>
        private CheckBox[] p_Checks
        {
            get { return new CheckBox[] { m_Check_ShowCyl, m_Check_ShowKey, m_Check_ShowE, m_Check_KeyInLine, m_Check_RotateZM, m_Check_HdrLeft, m_Check_KeyPacked, m_Check_CylPacked }; }
        }

        public MyCtrl_PrintSett_MatrixOpt(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Check_ShowCyl     = new CheckBox();
            m_Check_ShowKey     = new CheckBox();
            m_Check_ShowE       = new CheckBox();
            m_Check_KeyInLine   = new CheckBox();
            m_Check_RotateZM    = new CheckBox();
            m_Check_HdrLeft     = new CheckBox();
            m_Check_KeyPacked   = new CheckBox();
            m_Check_CylPacked   = new CheckBox();
            m_Label_Font        = new Label();
            m_Btn_Font          = new Button();

            SuspendLayout();

            CheckBox[] Checks = p_Checks;
            string[] Names = new string[] { "ShowCyl", "ShowKey", "ShowE", "KeyInLine", "RotateZM", "HdrLeft", "KeyPacked", "CylPacked" };
            for (int i = 0; i < Checks.Length; i++)
            {
                // Rows are 28 pixels apart starting at 12, so the eighth box (i = 7) sits at y =
                // 208 and the font row below it starts at 20 + 8 × 28 = 244.
                Checks[i].Location  = new Point(12, 12 + i * 28);
                Checks[i].Size      = new Size(300, 22);
                Checks[i].Text      = Names[i];
                Checks[i].CheckedChanged += new EventHandler(_OnChanged);
            }
            m_Label_Font.Location   = new Point(12, 20 + Checks.Length * 28);
            m_Label_Font.Size       = new Size(220, 20);
            m_Btn_Font.Location     = new Point(236, 16 + Checks.Length * 28);
            m_Btn_Font.Size         = new Size(80, 26);
            m_Btn_Font.UseVisualStyleBackColor = true;
            m_Btn_Font.Click       += new EventHandler(_OnFontClick);

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.AddRange(Checks);
            Controls.Add(m_Label_Font);
            Controls.Add(m_Btn_Font);
            Name        = "MyCtrl_PrintSett_MatrixOpt";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Btn_Font.Text = MyCult.GetStr(StrID.Font);
        }

        public override void OnWriteCtrlData()
        {
            MyCont_DocuObjMatrix Mx = p_DocuObjMatrix;
            if (Mx == null)
                return;
            // Setting Checked raises CheckedChanged; the flag is cleared in finally so that an
            // exception cannot leave later user clicks ignored.
            m_Writing = true;
            try
            {
                m_Check_ShowCyl.Checked     = Mx.p_ShowCyl;
                m_Check_ShowKey.Checked     = Mx.p_ShowKey;
                m_Check_ShowE.Checked       = Mx.p_ShowE;
                m_Check_KeyInLine.Checked   = Mx.p_KeyInLine;
                m_Check_RotateZM.Checked    = Mx.p_RotateZM;
                m_Check_HdrLeft.Checked     = Mx.p_HdrLeft;
                m_Check_KeyPacked.Checked   = Mx.p_KeyPacked;
                m_Check_CylPacked.Checked   = Mx.p_CylPacked;
                _RefreshFont(Mx);
            }
            finally
            {
                m_Writing = false;
            }
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            MyCont_DocuObjMatrix Mx = p_DocuObjMatrix;
            if (Mx == null)
                return true;
            // All eight flags are written back at once, whichever box changed; the result is
            // always true because nothing here is validated.
            Mx.p_ShowCyl    = m_Check_ShowCyl.Checked;
            Mx.p_ShowKey    = m_Check_ShowKey.Checked;
            Mx.p_ShowE      = m_Check_ShowE.Checked;
            Mx.p_KeyInLine  = m_Check_KeyInLine.Checked;
            Mx.p_RotateZM   = m_Check_RotateZM.Checked;
            Mx.p_HdrLeft    = m_Check_HdrLeft.Checked;
            Mx.p_KeyPacked  = m_Check_KeyPacked.Checked;
            Mx.p_CylPacked  = m_Check_CylPacked.Checked;
            return true;
        }

        private void _RefreshFont(MyCont_DocuObjMatrix Mx)
        {
            // A blank font string clears the label instead of being converted; otherwise the font
            // is built only for its display text and then disposed at once.
            if (string.IsNullOrWhiteSpace(Mx.p_Font))
            {
                m_Label_Font.Text = string.Empty;
                return;
            }
            using (Font f = Mx.p_Font.ConvertToFont())
                m_Label_Font.Text = MyFldValues.GetDispText(f);
        }

        private void _RefreshPreview()
        {
            // Reads the controls into the matrix first, so the preview renders the new values.
            OnReadCtrlData(ReadReason.Unknown);
            MyCtrl_Print_Preview Preview = p_LayHandler.GetUserCtrl_First<MyCtrl_Print_Preview>();
            if (Preview != null)
                Preview.RenderPreview(true);
        }

        private void _OnChanged(object sender, EventArgs e)
        {
            if (!m_Writing)
                _RefreshPreview();
        }

        private void _OnFontClick(object sender, EventArgs e)
        {
            MyCont_DocuObjMatrix Mx = p_DocuObjMatrix;
            if (Mx == null)
                return;
            // The dialog starts on the stored font; on cancel the method returns before p_Font is
            // touched, so nothing changes and no preview is drawn.
            using (FontDialog Dlg = new FontDialog())
            {
                Dlg.ShowEffects = false;
                using (Font f = Mx.p_Font.ConvertToFont())
                {
                    Dlg.Font = f;
                    if (Dlg.ShowDialog(FindForm()) != DialogResult.OK)
                        return;
                }
                // The chosen font is stored as a string, the same form that _RefreshFont converts
                // back for the label.
                Mx.p_Font = Dlg.Font.ConvertToString();
            }
            _RefreshFont(Mx);
            _RefreshPreview();
        }
    }
}
