/*
 * Hosts a MyMatrix view of matrix data passed in as MyMatrixCtrlData, with a tool strip holding a
 * title, a protect toggle and a selection-mode list. OnInitCtrls builds the strip, loads the
 * matrix data and hands it to the view through OnWriteCtrlData. Toggling protection writes the
 * flag to both the matrix data and its screen state, and a mouse release on the view saves the
 * matrix through DbM_Cluster under the lock system's ID.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Matrix : MyUserControl
    {
        #region Fields

        private MyMatrix m_Matrix;
        private ToolStripButton m_BtnProtected;
        private ToolStripComboBox m_CmbSelectMode;

        #endregion

        #region Create

        public MyCtrl_Matrix(MyUserCtrlInitData InitData)
            : base(InitData)
        {
        }

        /// <summary>
        /// Title label in the bold title font, with 20 pixels of padding on its right to keep it
        /// apart from the items that follow.
        /// </summary>
        public static ToolStripLabel New_TitelLabel(string Text, Image Img)
        {
            return CreateToolStripLabel(null, Text, Img, MyAppearance.Font_TitleBold, new Padding(0, 0, 20, 0));
        }

        #endregion

        #region Overrides

        public override void OnInitDesignerCode()
        {
            SuspendLayout();
            m_Matrix = new MyMatrix();
            m_Matrix.Dock = DockStyle.Fill;
            m_Matrix.Name = "m_Matrix";
            m_Matrix.MouseUp += OnMatrixMouseUp;
            Controls.Add(m_Matrix);
            Name = "MyCtrl_Matrix";
            Size = new Size(600, 400);
            ResumeLayout(false);
        }

        public override void OnInitCtrls()
        {
            MyMatrixCtrlData CtrlData = FindParam<MyMatrixCtrlData>();

            m_BtnProtected = new ToolStripButton(MyCult.GetStr(StrID.Protect_Matrix));
            m_BtnProtected.CheckOnClick = true;
            m_BtnProtected.Click += OnBtnClick_Protected;

            m_CmbSelectMode = new ToolStripComboBox();
            m_CmbSelectMode.DropDownStyle = ComboBoxStyle.DropDownList;
            // The list holds every MxSelectMode value; Standard is selected before the handler is
            // attached, so that first selection does not reach OnSelectModeChanged.
            foreach (MxSelectMode Mode in Enum.GetValues(typeof(MxSelectMode)))
            {
                m_CmbSelectMode.Items.Add(Mode);
            }
            m_CmbSelectMode.SelectedItem = MxSelectMode.Standard;
            m_CmbSelectMode.SelectedIndexChanged += OnSelectModeChanged;

            RefreshToolStripItems(p_Strip, New_TitelLabel(p_InitData.p_TreeNodeText, p_InitData.p_ImgSmall), m_BtnProtected, m_CmbSelectMode);

            // Without control data nothing is loaded and OnWriteCtrlData returns at once, so the
            // view gets no data.
            if (CtrlData != null)
            {
                CtrlData.p_MatrixScreenData.p_MxData.Load(CtrlData.m_load_data, null);
            }
            OnWriteCtrlData();
        }

        public override void OnWriteCtrlData()
        {
            MyMatrixCtrlData CtrlData = FindParam<MyMatrixCtrlData>();
            if (CtrlData == null)
            {
                return;
            }
            // The toggle shows the protection stored in the data, and the view is handed the
            // screen data it draws.
            m_BtnProtected.Checked = CtrlData.p_MatrixScreenData.p_MxData.Protected;
            m_Matrix.p_Data = CtrlData.p_MatrixScreenData;
        }

        #endregion

        #region Events

        private void OnBtnClick_Protected(object sender, EventArgs e)
        {
            MyMatrixCtrlData CtrlData = FindParam<MyMatrixCtrlData>();
            if (CtrlData == null)
            {
                return;
            }
            // The flag is kept in both the data and the screen state, then the view is repainted
            // to show the new state.
            CtrlData.p_MatrixScreenData.p_MxData.Protected = m_BtnProtected.Checked;
            CtrlData.p_MatrixScreenData.p_State.p_Matrix_Protected = m_BtnProtected.Checked;
            m_Matrix.Invalidate();
        }

        private void OnMatrixMouseUp(object sender, MouseEventArgs e)
        {
            MyMatrixCtrlData CtrlData = FindParam<MyMatrixCtrlData>();
            // Nothing is saved without control data or while the matrix is null.
            if (CtrlData == null || CtrlData.p_MatrixScreenData.p_MxData.m_Matrix == null)
            {
                return;
            }
            DbM_Cluster.M.Matrix_Save(CtrlData.p_MatrixScreenData.p_MxData.m_Matrix, CtrlData.p_MatrixScreenData.p_LockSys.p_ID);
        }

        private void OnSelectModeChanged(object sender, EventArgs e)
        {
            // The pattern passes only MxSelectMode items; anything else leaves the view's mode
            // unchanged.
            if (m_CmbSelectMode.SelectedItem is MxSelectMode Mode)
            {
                m_Matrix.p_SelectMode = Mode;
            }
        }

        #endregion
    }
}
