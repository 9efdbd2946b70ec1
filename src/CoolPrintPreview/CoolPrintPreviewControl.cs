/*
 * Print preview control that renders a PrintDocument into one bitmap per page and paints one or
 * two pages zoomed and centred. RenderPages calls the document's protected begin, page and end
 * print methods by reflection with a preview controller swapped in. It draws each page onto a 150
 * dpi bitmap, and SetPages stores the result and clamps the start page. GetImageRectangle works
 * out the page rectangle from the zoom mode, rewriting m_Zoom for every mode except Custom.
 * UpdateScrollBars sizes the scroll area from it, and OnPaint draws it. Paging keys and
 * left-button dragging move between pages and pan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

namespace CoolPrintPreview
{
  public class CoolPrintPreviewControl : UserControl
  {
    #region Members

    /// <summary>
    /// Gap in pixels around pages and between the two pages in TwoPages mode.
    /// </summary>
    const int MARGIN = 4;
    /// <summary>
    /// Page sizes, in hundredths of an inch, are scaled by 150/100 to get bitmap pixels.
    /// </summary>
    const int PREVIEW_DPI = 150;

    PrintDocument m_Document;
    ZoomMode m_ZoomMode;
    double m_Zoom;
    int m_StartPage;
    /// <summary>
    /// Last mouse position while dragging, used to work out each move's offset.
    /// </summary>
    Point m_PtLast;
    /// <summary>
    /// -1 marks the metafile conversion factors as not yet computed.
    /// </summary>
    PointF m_Himm2Pix = new PointF(-1, -1);
    List<Image> m_ImgList = new List<Image>();

    #endregion

    #region Constructor

    public CoolPrintPreviewControl()
    {
      BackColor = SystemColors.AppWorkspace;
      m_ZoomMode = ZoomMode.FullPage;
      m_Zoom = 1;
      m_StartPage = 0;
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
      AutoScroll = true;
    }

    #endregion

    #region Events

    public event EventHandler StartPageChanged;
    public event EventHandler PageCountChanged;
    public event EventHandler ZoomModeChanged;

    protected virtual void OnStartPageChanged(EventArgs e)
    {
      StartPageChanged?.Invoke(this, e);
    }

    protected virtual void OnPageCountChanged(EventArgs e)
    {
      PageCountChanged?.Invoke(this, e);
    }

    protected virtual void OnZoomModeChanged(EventArgs e)
    {
      ZoomModeChanged?.Invoke(this, e);
    }

    #endregion

    #region Properties

    [DefaultValue(null)]
    public PrintDocument Document
    {
      get { return m_Document; }
      set
      {
        // Assigning the same document again does not re-render. RefreshPreview does that.
        if (value != m_Document)
        {
          m_Document = value;
          RefreshPreview();
        }
      }
    }

    [DefaultValue(ZoomMode.FullPage)]
    public ZoomMode ZoomMode
    {
      get { return m_ZoomMode; }
      set
      {
        if (value != m_ZoomMode)
        {
          // Only the scroll area is recomputed here. The zoom value is rewritten later, inside
          // GetImageRectangle.
          m_ZoomMode = value;
          UpdateScrollBars();
          OnZoomModeChanged(EventArgs.Empty);
        }
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public double Zoom
    {
      get { return m_Zoom; }
      set
      {
        // Setting Zoom always switches to Custom, even to an equal value. The value is clamped to
        // 0.1 through 10. When the mode changes, ZoomModeChanged fires twice: once from the
        // ZoomMode setter and once here.
        if (value != m_Zoom || ZoomMode != ZoomMode.Custom)
        {
          ZoomMode = ZoomMode.Custom;
          m_Zoom = Math.Min(Math.Max(value, .1), 10);
          UpdateScrollBars();
          OnZoomModeChanged(EventArgs.Empty);
        }
      }
    }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int StartPage
    {
      get { return m_StartPage; }
      set
      {
        // Clamps to 0 through PageCount-1. With no pages the upper limit is -1, and the second
        // test lifts the value back to 0. Example: with 5 pages, 9 becomes 4.
        if (value > PageCount - 1) value = PageCount - 1;
        if (value < 0) value = 0;
        if (value != m_StartPage)
        {
          m_StartPage = value;
          UpdateScrollBars();
          OnStartPageChanged(EventArgs.Empty);
        }
      }
    }

    [Browsable(false)]
    public int PageCount
    {
      get { return m_ImgList.Count; }
    }

    [Browsable(false)]
    public IList<Image> PageImages
    {
      // Wraps the current list. SetPages replaces that list, so a wrapper taken earlier keeps
      // showing the old pages.
      get { return m_ImgList.AsReadOnly(); }
    }

    #endregion

    #region Pages

    public void RefreshPreview()
    {
      // A null document clears the preview.
      SetPages(m_Document == null ? null : RenderPages(m_Document));
    }

    public static List<Image> RenderPages(PrintDocument Document)
    {
      List<Image> Pages = new List<Image>();
      // The saved controller is restored in finally so later real printing uses it again.
      PrintController SavedController = Document.PrintController;
      PageSettings Settings = Document.DefaultPageSettings;
      Size Paper;
      Rectangle MarginBounds;
      try
      {
        // Paper size is in hundredths of an inch, with width and height swapped for landscape.
        // Each side of the margin bounds is kept at least 1.
        Paper = Settings.Landscape ? new Size(Settings.PaperSize.Height, Settings.PaperSize.Width) : new Size(Settings.PaperSize.Width, Settings.PaperSize.Height);
        Margins m = Settings.Margins;
        MarginBounds = new Rectangle(m.Left, m.Top, Math.Max(Paper.Width - m.Left - m.Right, 1), Math.Max(Paper.Height - m.Top - m.Bottom, 1));
      }
      catch (InvalidPrinterException)
      {
        // Fallback when the printer is invalid: Bounds serves as the margin area, and paper size
        // adds its offset on both sides. Example: Bounds at (25,25) sized 800x1050 gives paper
        // 850x1100.
        MarginBounds = Settings.Bounds;
        Paper = new Size(MarginBounds.Width + 2 * MarginBounds.X, MarginBounds.Height + 2 * MarginBounds.Y);
      }
      Rectangle PageBounds = new Rectangle(Point.Empty, Paper);

      // These methods are protected on PrintDocument. Calling them by reflection raises the
      // document's print events without sending anything to a printer.
      BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;
      MethodInfo OnBeginPrint = typeof(PrintDocument).GetMethod("OnBeginPrint", Flags);
      MethodInfo OnPrintPage = typeof(PrintDocument).GetMethod("OnPrintPage", Flags);
      MethodInfo OnEndPrint = typeof(PrintDocument).GetMethod("OnEndPrint", Flags);
      try
      {
        Document.PrintController = new PreviewPrintController();
        PrintEventArgs PrintArgs = new PrintEventArgs();
        OnBeginPrint.Invoke(Document, new object[] { PrintArgs });
        // Cancelling in BeginPrint returns an empty list, and OnEndPrint is not called.
        if (PrintArgs.Cancel)
          return Pages;
        bool More = true;
        // The 10000-page cap stops a document that keeps reporting more pages.
        while (More && Pages.Count < 10000)
        {
          // Example: 850x1100 paper gives a 1275x1650 bitmap, never smaller than 1x1.
          Bitmap Bmp = new Bitmap(Math.Max(Paper.Width * PREVIEW_DPI / 100, 1), Math.Max(Paper.Height * PREVIEW_DPI / 100, 1));
          Bmp.SetResolution(PREVIEW_DPI, PREVIEW_DPI);
          PrintPageEventArgs PageArgs;
          using (Graphics g = Graphics.FromImage(Bmp))
          {
            g.Clear(Color.White);
            // An inch unit at scale 0.01 lets the page handler draw in hundredths of an inch, as
            // on a printer.
            g.PageUnit = GraphicsUnit.Inch;
            g.PageScale = 0.01f;
            PageArgs = new PrintPageEventArgs(g, MarginBounds, PageBounds, Settings);
            OnPrintPage.Invoke(Document, new object[] { PageArgs });
          }
          // A cancelled page is discarded and rendering stops, but OnEndPrint still runs.
          if (PageArgs.Cancel)
          {
            Bmp.Dispose();
            break;
          }
          Pages.Add(Bmp);
          More = PageArgs.HasMorePages;
        }
        OnEndPrint.Invoke(Document, new object[] { PrintArgs });
      }
      finally
      {
        Document.PrintController = SavedController;
      }
      return Pages;
    }

    /// <summary>
    /// A null sequence clears the pages, and null entries are skipped. The start page is clamped
    /// without raising StartPageChanged. PageCountChanged fires only when the count differs.
    /// </summary>
    public void SetPages(IEnumerable<Image> Pages)
    {
      int OldCount = m_ImgList.Count;
      m_ImgList = new List<Image>();
      if (Pages != null)
        foreach (Image Img in Pages)
          if (Img != null)
            m_ImgList.Add(Img);
      if (m_StartPage > m_ImgList.Count - 1)
        m_StartPage = Math.Max(m_ImgList.Count - 1, 0);
      UpdateScrollBars();
      Invalidate();
      if (OldCount != m_ImgList.Count)
        OnPageCountChanged(EventArgs.Empty);
    }

    #endregion

    #region Paint

    /// <summary>
    /// Left empty because OnPaint fills the whole client area itself, which avoids a second fill.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      using (Brush br = new SolidBrush(BackColor))
        e.Graphics.FillRectangle(br, ClientRectangle);

      Image Img = GetImage(StartPage);
      if (Img != null)
      {
        Rectangle rc = GetImageRectangle(Img);
        // Pages too small to show are not drawn.
        if (rc.Width > 2 && rc.Height > 2)
        {
          rc.Offset(AutoScrollPosition);
          if (m_ZoomMode != ZoomMode.TwoPages)
            RenderPage(e.Graphics, Img, rc);
          else
          {
            // In TwoPages mode the rectangle was fitted for double width, so it is halved less the
            // margin. Example: width 1004 gives two 500 px pages. The second page's rectangle is
            // recomputed and shifted 504 px to the right.
            rc.Width = (rc.Width - MARGIN) / 2;
            RenderPage(e.Graphics, Img, rc);
            Img = GetImage(StartPage + 1);
            if (Img != null)
            {
              rc = GetImageRectangle(Img);
              rc.Width = (rc.Width - MARGIN) / 2;
              rc.Offset(rc.Width + MARGIN, 0);
              rc.Offset(AutoScrollPosition);
              RenderPage(e.Graphics, Img, rc);
            }
          }
        }
      }
      base.OnPaint(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      UpdateScrollBars();
      base.OnSizeChanged(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      // Panning starts only when a scroll area exists, which is in PageWidth, ActualSize and
      // Custom modes.
      if (e.Button == MouseButtons.Left && AutoScrollMinSize != Size.Empty)
      {
        Cursor = Cursors.NoMove2D;
        m_PtLast = new Point(e.X, e.Y);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp(e);
      // The NoMove2D cursor doubles as the dragging flag.
      if (e.Button == MouseButtons.Left && Cursor == Cursors.NoMove2D)
        Cursor = Cursors.Default;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (Cursor == Cursors.NoMove2D)
      {
        int dx = e.X - m_PtLast.X;
        int dy = e.Y - m_PtLast.Y;
        if (dx != 0 || dy != 0)
        {
          Point pt = AutoScrollPosition;
          // AutoScrollPosition reads as negative and is set as positive, hence the negation, and
          // the content follows the mouse. Example: scrolled to 100, dragging 10 px right sets 90.
          AutoScrollPosition = new Point(-(pt.X + dx), -(pt.Y + dy));
          m_PtLast = new Point(e.X, e.Y);
        }
      }
    }

    protected override bool IsInputKey(Keys keyData)
    {
      // These keys are treated as input keys rather than being used for focus navigation.
      switch (keyData)
      {
        case Keys.Left:
        case Keys.Up:
        case Keys.Right:
        case Keys.Down:
        case Keys.PageUp:
        case Keys.PageDown:
        case Keys.Home:
        case Keys.End:
          return true;
      }
      return base.IsInputKey(keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      if (e.Handled)
        return;
      switch (e.KeyCode)
      {
        case Keys.PageUp:
          // The StartPage setter clamps, so PageUp on the first page and PageDown on the last do
          // nothing.
          StartPage--;
          e.Handled = true;
          break;
        case Keys.PageDown:
          StartPage++;
          e.Handled = true;
          break;
        case Keys.Home:
          StartPage = 0;
          e.Handled = true;
          break;
        case Keys.End:
          StartPage = PageCount - 1;
          e.Handled = true;
          break;
      }
    }

    Image GetImage(int Page)
    {
      // Out-of-range pages give null, which callers treat as nothing to draw.
      return Page > -1 && Page < PageCount ? m_ImgList[Page] : null;
    }

    /// <summary>
    /// Sets m_Zoom for every mode except Custom, which keeps the stored zoom. Example in FullPage:
    /// a 600x800 client and a 1275x1650 page give zoom about 0.47, a page about 600x776, a 12 px
    /// top offset, then a 4 px inset on each side.
    /// </summary>
    Rectangle GetImageRectangle(Image Img)
    {
      Size sz = GetImageSizeInPixels(Img);
      Rectangle rc = new Rectangle(0, 0, sz.Width, sz.Height);
      Rectangle rcCli = ClientRectangle;
      switch (m_ZoomMode)
      {
        case ZoomMode.ActualSize:
          m_Zoom = 1;
          break;
        case ZoomMode.TwoPages:
          // Two pages sit side by side, so the width is doubled before fitting.
          rc.Width *= 2;
          goto case ZoomMode.FullPage;
        case ZoomMode.FullPage:
          {
            double zoomX = rc.Width > 0 ? rcCli.Width / (double)rc.Width : 0;
            double zoomY = rc.Height > 0 ? rcCli.Height / (double)rc.Height : 0;
            m_Zoom = Math.Min(zoomX, zoomY);
          }
          break;
        case ZoomMode.PageWidth:
          m_Zoom = rc.Width > 0 ? rcCli.Width / (double)rc.Width : 0;
          break;
      }
      rc.Width = (int)(rc.Width * m_Zoom);
      rc.Height = (int)(rc.Height * m_Zoom);

      // Centring applies only when the page is smaller than the client area. A larger page starts
      // at the origin so it can scroll.
      int dx = (rcCli.Width - rc.Width) / 2;
      if (dx > 0) rc.X += dx;
      int dy = (rcCli.Height - rc.Height) / 2;
      if (dy > 0) rc.Y += dy;

      rc.Inflate(-MARGIN, -MARGIN);
      if (m_ZoomMode == ZoomMode.TwoPages)
        rc.Inflate(-MARGIN / 2, 0);
      return rc;
    }

    Size GetImageSizeInPixels(Image Img)
    {
      // PhysicalDimension is in pixels for bitmaps and in hundredths of a millimetre for
      // metafiles. The latter are converted with the screen dpi divided by 2540.
      SizeF szf = Img.PhysicalDimension;
      if (Img is Metafile)
      {
        if (m_Himm2Pix.X < 0)
        {
          // Computed once per control from a screen Graphics, then reused.
          using (Graphics g = CreateGraphics())
          {
            m_Himm2Pix.X = g.DpiX / 2540f;
            m_Himm2Pix.Y = g.DpiY / 2540f;
          }
        }
        szf.Width *= m_Himm2Pix.X;
        szf.Height *= m_Himm2Pix.Y;
      }
      return Size.Truncate(szf);
    }

    static void RenderPage(Graphics g, Image Img, Rectangle rc)
    {
      // The steps are a black frame shifted one pixel, a white fill, the image scaled bicubically,
      // then frames that thicken the bottom and right edges.
      rc.Offset(1, 1);
      g.DrawRectangle(Pens.Black, rc);
      rc.Offset(-1, -1);
      g.FillRectangle(Brushes.White, rc);
      g.InterpolationMode = InterpolationMode.HighQualityBicubic;
      g.DrawImage(Img, rc);
      g.DrawRectangle(Pens.Black, rc);
      rc.Width++;
      rc.Height++;
      g.DrawRectangle(Pens.Black, rc);
      rc.Offset(1, 1);
      g.DrawRectangle(Pens.Black, rc);
    }

    void UpdateScrollBars()
    {
      Rectangle rc = Rectangle.Empty;
      Image Img = GetImage(StartPage);
      if (Img != null)
        rc = GetImageRectangle(Img);
      Size scrollSize = new Size(0, 0);
      // FullPage and TwoPages fit the client area, so they get a 0x0 scroll area, which turns
      // scrolling off. PageWidth scrolls only vertically.
      switch (m_ZoomMode)
      {
        case ZoomMode.PageWidth:
          scrollSize = new Size(0, rc.Height + 2 * MARGIN);
          break;
        case ZoomMode.ActualSize:
        case ZoomMode.Custom:
          scrollSize = new Size(rc.Width + 2 * MARGIN, rc.Height + 2 * MARGIN);
          break;
      }
      // Assigned only when the size changes, which avoids a needless layout.
      if (scrollSize != AutoScrollMinSize)
        AutoScrollMinSize = scrollSize;
      Invalidate();
    }

    #endregion
  }
}
