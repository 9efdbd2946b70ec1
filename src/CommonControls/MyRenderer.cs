/*
 * Paints ToolStrip items in the application's own colours by overriding the
 * ToolStripProfessionalRenderer hooks. Items of an unexpected type are passed on to the base
 * renderer. Menu items share a 22-pixel image column at their left edge: OnRenderItemImage and
 * OnRenderImageMargin paint that column, and the background and separator painters start to the
 * right of it. Strip-dependent backgrounds come from MyRenderDrawInfo.GetColorBack. Two virtual
 * hooks, IsTopLevelItem and IsTitleItem, let derived renderers switch on extra branches.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
  /// <summary>
  /// Renderer for rendering ToolStrip Controls
  /// </summary>
  public class MyRenderer : ToolStripProfessionalRenderer
  {
    #region --- Class variables ---
    /// <summary>
    /// Built once by the static constructor and shared by every renderer instance. Colours are
    /// therefore read from MyAppearance only when the type is first used.
    /// </summary>
    private static MyRenderDrawInfo m_DrawInfo;
    #endregion --- Class variables ---

    #region --- Constructor ---
    static MyRenderer()
    {
      m_DrawInfo = new MyRenderDrawInfo();
    }
    /// <summary>
    /// Constructor to instanciate a ToolStrip renderer class
    /// </summary>
    public MyRenderer()
      : base()
    {
      RoundedEdges = false;
    }
    #endregion --- Constructor ---

    #region --- DropDown ---
    /// <summary>
    /// Method to determine if item is toplevel, normaly not used as menubars are not 
    /// supported
    /// </summary>
    /// <param name="item">ToolStripItem</param>
    /// <returns>true if Item is toplevel else false</returns>
    public virtual bool IsTopLevelItem(ToolStripItem item)
    {
      // With this default, the top-level branch in OnRenderMenuItemBackground only runs in a
      // derived renderer that overrides this method.
      return false;
    }
    #endregion --- DropDown ---

    #region --- Title ---
    /// <summary>
    /// Method to determine if item is TitleItem
    /// </summary>
    /// <param name="item">ToolStripItem</param>
    /// <returns>true if Item is Title else false</returns>
    public virtual bool IsTitleItem(ToolStripItem item)
    {
      // With this default, the title branches in OnRenderItemImage and OnRenderMenuItemBackground
      // only run in a derived renderer that overrides this method.
      return false;
    }
    #endregion --- Title ---

    #region --- Item infos ---
    protected override void OnRenderItemImage(ToolStripItemImageRenderEventArgs e)
    {
      ToolStripMenuItem rMenuItem = e.Item as ToolStripMenuItem;

      if (rMenuItem == null)
      {
        base.OnRenderItemImage(e);
        return;
      }

      Image rImage;

      if (rMenuItem.Enabled)
      {
        // The checks are tried in order: title, then checked, then selected, then the plain image
        // colour. A checked item therefore keeps its checked colour even while hovered.
        Color rColor = IsTitleItem(rMenuItem) ? m_DrawInfo.cBackTitle : (rMenuItem.Checked ? m_DrawInfo.cBackMenuImageChecked : rMenuItem.Selected ? m_DrawInfo.cBackMenuSelected : m_DrawInfo.cBackMenuImage);

        // The image column is 22 pixels wide and inset by one pixel at the top and left. For a
        // content rectangle of (2,2,200,20) this fills (3,3,22,19). Disabled items get no fill
        // here.
        e.Graphics.FillRectangle(rColor, new Rectangle(rMenuItem.ContentRectangle.Left + 1, rMenuItem.ContentRectangle.Top + 1, 22, rMenuItem.ContentRectangle.Height - 1));
      }

      if (rMenuItem.Checked)
      {
        // The check frame covers the same 22-pixel column without the inset, e.g. (2,2,22,20). It
        // is drawn for checked items whether or not they are enabled.
        Rectangle rRectCheck = new Rectangle(rMenuItem.ContentRectangle.Left, rMenuItem.ContentRectangle.Top, 22, rMenuItem.ContentRectangle.Height);

        e.Graphics.DrawRectangleBorder(rRectCheck, m_DrawInfo.cBorderItem);
      }

      // Disabled items draw the result of MakeWatermark on the image instead of the image itself.
      rImage = rMenuItem.Enabled ? e.Image : e.Image.MakeWatermark();
      e.Graphics.DrawImage(rImage, e.ImageRectangle);
    }

    protected override void OnRenderDropDownButtonBackground(ToolStripItemRenderEventArgs e)
    {
      ToolStripDropDownButton rDropDownButton = e.Item as ToolStripDropDownButton;

      if (rDropDownButton == null)
      {
        base.OnRenderDropDownButtonBackground(e);
        return;
      }

      if (rDropDownButton.Selected)
      {
        // Width-1 and Height-1 keep the right and bottom edges of the hover rectangle inside the
        // item. The line at the content rectangle's right edge minus one marks off the arrow part.
        e.Graphics.FillRectangle(m_DrawInfo.cBorderItem, m_DrawInfo.cBackBtnHoover, new Rectangle(0, 0, e.Item.Width - 1, e.Item.Height - 1));
        e.Graphics.DrawLine(m_DrawInfo.cBorderItem, rDropDownButton.ContentRectangle.Right - 1, 0, rDropDownButton.ContentRectangle.Right - 1, e.Item.Height - 1);
      }
      else
      {
        // Without hover, only the content rectangle is painted, in the owning strip's background
        // colour.
        e.Graphics.FillRectangle(m_DrawInfo.GetColorBack(e.ToolStrip), e.Item.ContentRectangle);
      }
    }

    protected override void OnRenderSplitButtonBackground(ToolStripItemRenderEventArgs e)
    {
      ToolStripSplitButton rSplitButton = e.Item as ToolStripSplitButton;

      if (rSplitButton == null)
      {
        base.OnRenderSplitButtonBackground(e);
        return;
      }

      Rectangle rBoundsArrow = rSplitButton.DropDownButtonBounds;

      if (rSplitButton.Selected)
      {
        e.Graphics.FillRectangle(m_DrawInfo.cBorderItem, m_DrawInfo.cBackBtnHoover, new Rectangle(0, 0, e.Item.Width - 1, e.Item.Height - 1));
        // The divider sits at the content right edge minus the arrow width plus two. With Right 40
        // and an arrow 11 wide, it falls at x 31.
        e.Graphics.DrawLine(m_DrawInfo.cBorderItem, rSplitButton.ContentRectangle.Right - rBoundsArrow.Width + 2, 0, rSplitButton.ContentRectangle.Right - rBoundsArrow.Width + 2, e.Item.Height - 1);
      }
      else
      {
        e.Graphics.FillRectangle(m_DrawInfo.GetColorBack(e.ToolStrip), e.Item.ContentRectangle);
      }
      // The arrow is painted after the background in both states, so the fill never covers it. It
      // always points down in ControlText.
      this.OnRenderArrow(new ToolStripArrowRenderEventArgs(e.Graphics, rSplitButton, rBoundsArrow, SystemColors.ControlText, ArrowDirection.Down));
    }


    protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
    {
      ToolStripButton rButton = e.Item as ToolStripButton;

      if (rButton == null)
      {
        base.OnRenderButtonBackground(e);
        return;
      }

      Color rColor;
      Color rBorder;

      if (rButton.Selected)
      {
        if (rButton.Checked)
        {
          rColor = m_DrawInfo.cBackBtnHooverChecked;
          rBorder = m_DrawInfo.cBorderItem;
        }
        else
        {
          rColor = m_DrawInfo.cBackBtnHoover;
          rBorder = m_DrawInfo.cBorderItem;
        }
      }
      else if (rButton.Checked)
      {
        rColor = m_DrawInfo.cBackBtnChecked;
        rBorder = m_DrawInfo.cBorderItem;
      }
      else
      {
        // For a button that is neither hovered nor checked, border and fill share the strip
        // background, so no visible frame appears.
        rBorder = rColor = m_DrawInfo.GetColorBack(e.ToolStrip);
      }

      e.Graphics.FillRectangle(rBorder, rColor, new Rectangle(0, 0, rButton.Width - 1, rButton.Height - 1));
    }
    #endregion --- Item infos ---

    #region --- Item background ---
    protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
    {
      ToolStripMenuItem rMenuItem = e.Item as ToolStripMenuItem;

      if (rMenuItem == null)
      {
        base.OnRenderMenuItemBackground(e);
        return;
      }

      if (IsTitleItem(rMenuItem))
      {
        e.Graphics.FillRectangle(m_DrawInfo.cBackTitle, new Rectangle(0, 0, rMenuItem.Bounds.Width, rMenuItem.Bounds.Height));
        return;
      }

      Rectangle rRect;

      if (IsTopLevelItem(rMenuItem))
      {
        // Top-level items are inset three pixels on each side, so the width shrinks by six.
        rRect = new Rectangle(rMenuItem.ContentRectangle.Left + 3, rMenuItem.ContentRectangle.Top, rMenuItem.ContentRectangle.Width - 6, rMenuItem.ContentRectangle.Height);
      }
      else if (rMenuItem.Selected)
      {
        rRect = rMenuItem.ContentRectangle;
      }
      else
      {
        // Unselected items start at x 27, leaving the image column painted by OnRenderImageMargin
        // and OnRenderItemImage untouched.
        rRect = new Rectangle(27, 0, rMenuItem.Width, rMenuItem.Height);
      }

      if (rMenuItem.Enabled)
      {
        if (rMenuItem.Selected)
        {
          e.Graphics.FillRectangle(m_DrawInfo.cBorderItem, m_DrawInfo.cBackMenuSelected, rRect);
          return;
        }
        else
        {
          e.Graphics.FillRectangle(m_DrawInfo.cBackMenu, rRect);
        }
      }
      else
      {
        // Disabled items get no fill at all. When selected, they get only a border.
        if (rMenuItem.Selected)
        {
          e.Graphics.DrawRectangleBorder(rRect, m_DrawInfo.cBorderItem);
        }
      }
    }

    #endregion --- Item background ---

    #region --- Separator ---

    protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
    {
      ToolStripSeparator rSeparator = e.Item as ToolStripSeparator;

      // Vertical separators, and items that are not ToolStripSeparator, use the base drawing.
      if (e.Vertical || rSeparator == null)
      {
        base.OnRenderSeparator(e);
        return;
      }

      // The fill starts at x 25, to the right of the image column. The line starts 22 pixels in
      // from the separator's left edge, at half its height.
      e.Graphics.FillRectangle(m_DrawInfo.cBackMenu, new Rectangle(25, 0, rSeparator.Width, e.Item.Height));
      e.Graphics.DrawLine(m_DrawInfo.cSeparatorLine, rSeparator.Bounds.Left + 22, rSeparator.Bounds.Height / 2, rSeparator.Bounds.Right, rSeparator.Bounds.Height / 2);
    }
    #endregion --- Separator ---

    #region --- Base methods ---
    /// <summary>
    /// Method to render ToolStrip background
    /// </summary>
    /// <param name="e">Render event args</param>
    protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
    {
      Rectangle rRect = e.ToolStrip.ClientRectangle;

      e.Graphics.FillRectangle(m_DrawInfo.GetColorBack(e.ToolStrip), rRect);

      // The type must be exactly MyToolStrip, so subclasses and status strips get no bottom line.
      // The line is drawn two pixels above the client bottom.
      if (e.ToolStrip.GetType() == typeof(MyToolStrip))
      {
        e.Graphics.DrawLine(m_DrawInfo.cBorder, rRect.X, rRect.Bottom - 2, rRect.Right, rRect.Bottom - 2);
      }
    }


    /// <summary>
    /// Method to render ToolStrip Image Margin
    /// </summary>
    /// <param name="e">Render event args</param>
    protected override void OnRenderImageMargin(ToolStripRenderEventArgs e)
    {
      // Fills the area the base renderer passes as the image margin with the same colour used for
      // unchecked image cells.
      e.Graphics.FillRectangle(m_DrawInfo.cBackMenuImage, e.AffectedBounds);
    }
    #endregion --- Base methods ---
  }
}
