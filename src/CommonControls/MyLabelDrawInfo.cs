/*
 * Holds the set of colors used to draw labels, title labels and label buttons, for the enabled,
 * disabled, error and marked states. The constructor picks every color once: when
 * MyDefines.IsNewLook is set, most come from fixed RGB values, and otherwise they come from
 * MyAppearance by ColorID. The error colors, the marked foreground and the selected button
 * background always come from MyAppearance, whatever the look.
 */
using CommonClasses;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls
{
    public class MyLabelDrawInfo
    {
        public Color cBorder;
        public Color cBorderDisabled;
        public Color cFore;
        public Color cForeDisabled;
        public Color cForeError;
        public Color cForeMarked;
        public Color cBack;
        public Color cBackDisabled;
        public Color cBackError;
        public Color cBackTitle;
        public Color cBackTitleDisabled;
        public Color cForeTitleDarkRed;
        public Color cBackMarked;
        public Color cBackMarkedDisabled;
        public Color cBorderTitle;
        public Color cBorderTitleDisabled;

        public Color cBackBtn;
        public Color cBackBtnDisabled;
        public Color cBackBtnSelected;

        /// <summary>
        /// The look flag and the appearance colors are read only here. An instance built before
        /// either one changes keeps the old colors unless its public fields are reassigned.
        /// </summary>
        public MyLabelDrawInfo()
        {
            cBack               = MyDefines.IsNewLook ? Color.FromArgb(240, 240, 240) : MyAppearance.GetColor(ColorID.Label_Back);
            cBackTitle          = MyDefines.IsNewLook ? Color.FromArgb(230, 230, 230) : MyAppearance.GetColor(ColorID.Label_Back);
            cBackDisabled       = MyDefines.IsNewLook ? Color.FromArgb(240, 240, 240) : MyAppearance.GetColor(ColorID.Label_Back_Disabled);
            cBackTitleDisabled  = MyDefines.IsNewLook ? Color.FromArgb(230, 230, 230) : MyAppearance.GetColor(ColorID.Label_Back_Disabled);
            cBackMarked         = MyDefines.IsNewLook ? Color.FromArgb(234, 249, 190) : MyAppearance.GetColor(ColorID.Label_Back_Marked);
            // In the new look, a disabled marked label gets the plain background gray, so it loses
            // the green marking. The old look reuses the enabled marked color.
            cBackMarkedDisabled = MyDefines.IsNewLook ? Color.FromArgb(240, 240, 240) : MyAppearance.GetColor(ColorID.Label_Back_Marked);
            cBackError          = MyAppearance.GetColor(ColorID.Label_Back_Error);
            cFore               = MyDefines.IsNewLook ? Color.FromArgb( 36,  36,  36) : MyAppearance.GetColor(ColorID.Label_Fore);
            // This is the only color that is a fixed value in both looks.
            cForeTitleDarkRed   = Color.DarkRed;
            cForeDisabled       = MyDefines.IsNewLook ? Color.FromArgb(100, 100, 100) : MyAppearance.GetColor(ColorID.Label_Fore_Disabled);
            cForeError          = MyAppearance.GetColor(ColorID.Label_Fore_Error);
            cForeMarked         = MyAppearance.GetColor(ColorID.Label_Fore_Marked);
            // In the new look, the border has the same gray as the background, so it does not
            // show. Title borders use the darker 190 gray instead.
            cBorder             = MyDefines.IsNewLook ? Color.FromArgb(240, 240, 240) : MyAppearance.GetColor(ColorID.Label_Border);
            cBorderDisabled     = MyDefines.IsNewLook ? Color.FromArgb(240, 240, 240) : MyAppearance.GetColor(ColorID.Label_Border_Disabled);
            cBorderTitle        = MyDefines.IsNewLook ? Color.FromArgb(190, 190, 190) : MyAppearance.GetColor(ColorID.Label_Border);
            cBorderTitleDisabled= MyDefines.IsNewLook ? Color.FromArgb(190, 190, 190) : MyAppearance.GetColor(ColorID.Label_Border_Disabled);

            cBackBtn            = MyDefines.IsNewLook ? Color.White                   : MyAppearance.GetColor(ColorID.Label_Back_Btn);
            cBackBtnDisabled    = MyDefines.IsNewLook ? Color.FromArgb(240, 240, 240) : MyAppearance.GetColor(ColorID.Label_Back_Btn_Disabled);
            cBackBtnSelected    = MyAppearance.GetColor(ColorID.Label_Back_Btn_Selected);
        }
    }
}
