/*
 * Shows a print document as a paged preview, with a top bar holding previous and next buttons, a
 * page label and a zoom list. The document is looked up with FindParam<MyPrintDoc>.
 * OnHeavyLoadData calls RenderPreview(false), which renders again only when IsRenderingRequired
 * says so, loads the document data if needed and hands the rendered pages to the preview control.
 * The preview's StartPageChanged and PageCountChanged events drive _RefreshNav, so the label and
 * buttons follow the preview after paging and after rendering. Zoom entries map by position to a
 * ZoomMode array in _OnZoomChanged, so the item order set in OnInitCtrls must match that array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using CoolPrintPreview;
using KeyMagic.Print;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Print_Preview : MyUserControl
    {
        #region Controls

        private CoolPrintPreviewControl m_Preview;
        private Panel                   m_Panel_Nav;
        private Button                  m_Btn_Prev;
        private Button                  m_Btn_Next;
        private Label                   m_Label_Page;
        private ComboBox                m_Combo_Zoom;

        #endregion

        #region Members

        /// <summary>
        /// The last document handed to rendering, compared by reference in IsRenderingRequired; it
        /// is set before the render attempt, so it is recorded even when rendering fails.
        /// </summary>
        private MyPrintDoc  m_RenderedDoc;

        #endregion

        public MyCtrl_Print_Preview(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_Preview       = new CoolPrintPreviewControl();
            m_Panel_Nav     = new Panel();
            m_Btn_Prev      = new Button();
            m_Btn_Next      = new Button();
            m_Label_Page    = new Label();
            m_Combo_Zoom    = new ComboBox();

            SuspendLayout();

            m_Preview.Dock          = DockStyle.Fill;
            m_Preview.Name          = "m_Preview";
            m_Preview.ZoomMode      = ZoomMode.FullPage;
            // Both events share one handler, so the label and buttons are refreshed after paging
            // and after a new page set arrives.
            m_Preview.StartPageChanged += new EventHandler(_OnPageChanged);
            m_Preview.PageCountChanged += new EventHandler(_OnPageChanged);

            m_Btn_Prev.Location     = new Point(4, 5);
            m_Btn_Prev.Size         = new Size(32, 24);
            m_Btn_Prev.Text         = "<";
            m_Btn_Prev.Name         = "m_Btn_Prev";
            m_Btn_Prev.UseVisualStyleBackColor = true;
            m_Btn_Prev.Click       += new EventHandler(_OnPrevClick);

            m_Label_Page.Location   = new Point(40, 9);
            m_Label_Page.Size       = new Size(150, 18);
            m_Label_Page.TextAlign  = ContentAlignment.MiddleCenter;
            m_Label_Page.Name       = "m_Label_Page";

            m_Btn_Next.Location     = new Point(194, 5);
            m_Btn_Next.Size         = new Size(32, 24);
            m_Btn_Next.Text         = ">";
            m_Btn_Next.Name         = "m_Btn_Next";
            m_Btn_Next.UseVisualStyleBackColor = true;
            m_Btn_Next.Click       += new EventHandler(_OnNextClick);

            m_Combo_Zoom.Location   = new Point(236, 6);
            m_Combo_Zoom.Size       = new Size(110, 22);
            m_Combo_Zoom.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Combo_Zoom.Name       = "m_Combo_Zoom";
            m_Combo_Zoom.SelectedIndexChanged += new EventHandler(_OnZoomChanged);

            m_Panel_Nav.Dock        = DockStyle.Top;
            m_Panel_Nav.Height      = 34;
            m_Panel_Nav.Controls.AddRange(new Control[] { m_Btn_Prev, m_Label_Page, m_Btn_Next, m_Combo_Zoom });

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            // The Fill preview is added before the Top panel because docking works from the end of
            // the collection: the panel is placed first, and the preview fills what is left below
            // it.
            Controls.Add(m_Preview);
            Controls.Add(m_Panel_Nav);
            Name        = "MyCtrl_Print_Preview";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.No;
        }

        public override void OnInitCtrls()
        {
            m_Combo_Zoom.Items.Clear();
            // The four entries are positional: indexes 0 to 3 become FullPage, PageWidth, TwoPages
            // and ActualSize in _OnZoomChanged. Selecting index 0 fires SelectedIndexChanged and
            // sets FullPage again, which matches the designer setting.
            m_Combo_Zoom.Items.AddRange(new object[] { "1 " + MyCult.GetStr(StrID.Page), MyCult.GetStr(StrID.Page) + " \u2194", "2 " + MyCult.GetStr(StrID.Page_p), "100 %" });
            m_Combo_Zoom.SelectedIndex = 0;
            // Before any rendering the page count is 0, so the label stays empty.
            _RefreshNav();
        }

        public override void OnHeavyLoadData(bool SetFocus)
        {
            RenderPreview(false);
        }

        #region Rendering

        /// <summary>
        /// True when a different document instance is given, when the preview holds no pages (for
        /// example after a failed render), or when the document reports that its data must still be
        /// loaded; a null document never needs rendering.
        /// </summary>
        public bool IsRenderingRequired(MyPrintDoc PrintDoc)
        {
            if (PrintDoc == null)
                return false;
            return m_RenderedDoc != PrintDoc || m_Preview.PageCount == 0 || PrintDoc.IsDocDataLoadRequired();
        }

        public void RenderPreview(bool Force)
        {
            MyPrintDoc PrintDoc = FindParam<MyPrintDoc>();
            if (PrintDoc == null)
                return;
            // Force skips the check and renders even the same, already rendered document again.
            if (!Force && !IsRenderingRequired(PrintDoc))
                return;
            PrintDoc.Ensure_Initialization();
            using (new MyWaitCursor(150))
            {
                m_RenderedDoc = PrintDoc;
                try
                {
                    // Data is loaded here only if the document asks for it; otherwise the loaded
                    // data is rendered as it is.
                    if (PrintDoc.IsDocDataLoadRequired())
                        PrintDoc.LoadDocData(null);
                    m_Preview.SetPages(CoolPrintPreviewControl.RenderPages(PrintDoc));
                }
                catch
                {
                    // Any exception leaves the preview empty; because PageCount is then 0, the
                    // next RenderPreview call tries to render again even for the same document.
                    m_Preview.SetPages(null);
                }
            }
            _RefreshNav();
        }

        #endregion

        #region Navigation

        private void _RefreshNav()
        {
            int Count = m_Preview.PageCount;
            // StartPage is zero-based, so StartPage 2 with Count 5 shows the third page of five,
            // using the localized words from StrID.Page and StrID.Of.
            m_Label_Page.Text = Count == 0 ? string.Empty : MyCult.GetStr_Format("{0} {1} {2} {3}", StrID.Page, m_Preview.StartPage + 1, StrID.Of, Count);
            m_Btn_Prev.Enabled = m_Preview.StartPage > 0;
            // For example, with Count 5 the button is enabled for StartPage 3 and disabled for
            // StartPage 4, the last page.
            m_Btn_Next.Enabled = m_Preview.StartPage < Count - 1;
        }

        private void _OnPageChanged(object sender, EventArgs e)
        {
            _RefreshNav();
        }

        private void _OnPrevClick(object sender, EventArgs e)
        {
            // The label and buttons are not updated here; the StartPageChanged subscription
            // updates them.
            m_Preview.StartPage--;
        }

        private void _OnNextClick(object sender, EventArgs e)
        {
            m_Preview.StartPage++;
        }

        private void _OnZoomChanged(object sender, EventArgs e)
        {
            ZoomMode[] Modes = new ZoomMode[] { ZoomMode.FullPage, ZoomMode.PageWidth, ZoomMode.TwoPages, ZoomMode.ActualSize };
            // Index -1 (nothing selected) or any index past the array leaves the zoom unchanged.
            if (m_Combo_Zoom.SelectedIndex >= 0 && m_Combo_Zoom.SelectedIndex < Modes.Length)
                m_Preview.ZoomMode = Modes[m_Combo_Zoom.SelectedIndex];
        }

        #endregion
    }
}
