/*
 * Collects the colours used to paint tool strips, status strips and menus, reading each one from
 * MyAppearance by ColorID when an instance is built. GetColorBack then picks a strip background
 * from the strip's concrete type and its ToolStripAppearance. Most colours are public fields that
 * the renderer reads directly. The plain and marked strip backgrounds are private and reached only
 * through GetColorBack.
 */
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;

namespace CommonControls
{
  public class MyRenderDrawInfo
  {
    #region --- Fields ---
    /// <summary>
    /// Background for strips whose appearance is Default, or whose appearance value matches no
    /// other case in GetColorBack.
    /// </summary>
    private Color cBack;
    /// <summary>
    /// Backgrounds for strips set to the Marked0 and Marked1 appearances.
    /// </summary>
    private Color cBackMarked0, cBackMarked1;

    public Color cBackMenu;

    public Color cBackMenuSelected;

    public Color cBackMenuImage;

    public Color cBackMenuImageChecked;

    public Color cBackBtn;

    public Color cBackBtnHoover;

    public Color cBackBtnHooverChecked;

    public Color cBackBtnChecked;

    public Color cBorderItem;
    public Color cBorder;

    public Color cSeparatorLine;

    public Color cBackTitle;
    #endregion --- Fields ---

    #region --- Constructor ---
    public MyRenderDrawInfo()
    {
      // When MyDefines.IsNewLook is set, the border is a fixed grey of 190,190,190 and the
      // ToolStrip_Border entry is not read.
      this.cBorder = MyDefines.IsNewLook ? Color.FromArgb(190, 190, 190) : MyAppearance.GetColor(ColorID.ToolStrip_Border);
      this.cBack = MyAppearance.GetColor(ColorID.ToolStrip_Back);
      this.cBackMarked0 = MyAppearance.GetColor(ColorID.ToolStrip_Back_Marked0);
      this.cBackMarked1 = MyAppearance.GetColor(ColorID.ToolStrip_Back_Marked1);

      this.cBorderItem = MyAppearance.GetColor(ColorID.ToolStrip_Border_MenuItem);

      this.cBackMenu = MyAppearance.GetColor(ColorID.Menu_Back);
      this.cBackMenuSelected = MyAppearance.GetColor(ColorID.Menu_Back_Selected);
      this.cBackMenuImage = MyAppearance.GetColor(ColorID.Menu_Back_Image);
      this.cBackMenuImageChecked = MyAppearance.GetColor(ColorID.Menu_Back_Image_Checked);

      this.cBackBtn = MyAppearance.GetColor(ColorID.ToolStrip_Back_Btn);
      this.cBackBtnHoover = MyAppearance.GetColor(ColorID.ToolStrip_Back_Btn_Hoover);
      this.cBackBtnHooverChecked = MyAppearance.GetColor(ColorID.ToolStrip_Back_Btn_HooverChecked);
      this.cBackBtnChecked = MyAppearance.GetColor(ColorID.ToolStrip_Back_Btn_Checked);

      this.cSeparatorLine = MyAppearance.GetColor(ColorID.Menu_Separator_Line);

      this.cBackTitle = MyAppearance.GetColor(ColorID.Menu_Back_Title);
    }
    #endregion --- Constructor ---

    #region --- Methods ---
    /// <summary>
    /// MyToolStrip and MyStatusStrip map Marked0 and Marked1 to their marked colours and anything
    /// else to cBack. Any other strip gets cBackMenu.
    /// </summary>
    public Color GetColorBack(ToolStrip toolStrip)
    {
      MyToolStrip rMyToolStrip = toolStrip as MyToolStrip;

      if (rMyToolStrip != null)
      {
        switch (rMyToolStrip.GetAppearance())
        {
          case ToolStripAppearance.Marked0:
            return cBackMarked0;
          case ToolStripAppearance.Marked1:
            return cBackMarked1;
          case ToolStripAppearance.Default:
          default:
            return cBack;
        }
      }

      // Reached only when the strip is not a MyToolStrip.
      MyStatusStrip rMyStatusStrip = toolStrip as MyStatusStrip;

      if (rMyStatusStrip != null)
      {
        switch (rMyStatusStrip.GetAppearance())
        {
          case ToolStripAppearance.Marked0:
            return cBackMarked0;
          case ToolStripAppearance.Marked1:
            return cBackMarked1;
          case ToolStripAppearance.Default:
          default:
            return cBack;
        }
      }
      return cBackMenu;
    }
    #endregion --- Methods ---
  }
}
