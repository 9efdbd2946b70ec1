/*
 * Central palette and font table for the UI. A static constructor turns color groups, each written
 * once with the ColorIDs that share it, into a map from ColorID to that group's color array.
 * GetColor then picks one entry of the array using the program variant and the IsNewLook flag in
 * MyDefines. Fonts are built once as static fields and handed out by property getters, and a few
 * getters choose between two fonts by IsNewLook on each call. All state is static and is in place
 * before first use, because static field initializers run before the static constructor.
 */
using System.Drawing;

namespace CommonClasses
{
    public static class MyAppearance
    {
        /// <summary>
        /// These are the base colors, and the arrays below read them. Each one must stay declared
        /// above its first use: static initializers run in textual order, so a color read before
        /// its own initializer has run would be the default Color value.
        /// </summary>
        private static Color cGreen1 = Color.FromArgb(234, 248, 190);
        private static Color cGreen2 = Color.FromArgb(219, 232, 178);
        private static Color cGreen3 = Color.FromArgb(209, 240, 117);
        private static Color cGreen4 = Color.FromArgb(195, 216, 126);
        private static Color cGreen5 = Color.FromArgb(157, 173, 101);
        private static Color cGreen6 = Color.FromArgb(90, 156, 0);
        /// <summary>
        /// This has the same RGB as cGreen6 with alpha set to 50 of 255, so it draws translucent
        /// over whatever lies beneath.
        /// </summary>
        private static Color cGreen6Alpha = Color.FromArgb(50, cGreen6);

        private static Color cBlueDK0 = Color.FromArgb(247, 248, 251);
        private static Color cBlueDK3 = Color.FromArgb(239, 241, 248);
        private static Color cBlueDK4 = Color.FromArgb(227, 232, 243);
        private static Color cBlueDK5 = Color.FromArgb(200, 209, 232);
        private static Color cBlueDK6 = Color.FromArgb(0, 53, 149);
        private static Color cBlueDK7 = Color.FromArgb(121, 140, 170);

        private static Color cBlueKM0 = Color.FromArgb(228, 233, 239);
        private static Color cBlueKM5 = Color.FromArgb(83, 111, 140);
        private static Color cBlueKM6 = Color.FromArgb(44, 60, 89);

        private static Color cBlue0 = Color.FromArgb(188, 197, 222);
        private static Color cBlue1 = Color.FromArgb(216, 226, 255);

        private static Color cOrange3 = Color.FromArgb(246, 185, 72);

        private static Color cRed0 = Color.FromArgb(205, 68, 30);
        /// <summary>
        /// These are translucent forms of cRed0 at alpha 20, 80 and 150. They depend on cRed0
        /// already being initialized above them.
        /// </summary>
        private static Color cRed0Alpha20 = Color.FromArgb(20, cRed0);
        private static Color cRed0Alpha80 = Color.FromArgb(80, cRed0);
        private static Color cRed0Alpha150 = Color.FromArgb(150, cRed0);
        private static Color cRed2 = Color.FromArgb(255, 164, 130);
        private static Color cRed3 = Color.FromArgb(255, 198, 159);
        private static Color cRed4 = Color.FromArgb(239, 122, 51);
        private static Color cRed5 = Color.FromArgb(255, 127, 35);
        private static Color cRed6 = Color.FromArgb(231, 204, 190);
        private static Color cRed7 = Color.FromArgb(241, 215, 201);

        private static Color cYellow0 = Color.FromArgb(255, 253, 215);
        private static Color cYellow1 = Color.FromArgb(242, 240, 204);

        private static Color cGray1 = Color.FromArgb(240, 240, 240);
        private static Color cGray2 = Color.FromArgb(230, 230, 230);
        private static Color cGray3 = Color.FromArgb(224, 224, 224);
        private static Color cGray4 = Color.FromArgb(220, 220, 220);
        private static Color cGray5 = Color.FromArgb(215, 215, 215);
        private static Color cGray6 = Color.FromArgb(200, 200, 200);
        private static Color cGray7 = Color.FromArgb(190, 190, 190);
        private static Color cGray8 = Color.FromArgb(171, 171, 171);
        private static Color cGray9 = Color.FromArgb(135, 135, 135);
        private static Color cGray10 = Color.FromArgb(100, 100, 100);
        private static Color cGray11 = Color.FromArgb(36, 36, 36);


        #region Color

        /// <summary>
        /// These are the color groups, and an array's length tells GetColor how to pick. One entry
        /// serves every variant and look. Two entries mean the default variant, then KeyMag, in
        /// both looks. Four entries mean default and KeyMag for the old look, followed by default
        /// and KeyMag for the new look.
        /// </summary>
        private static Color[] ca0 = new Color[] { cGreen1 };

        /// <summary>
        /// ca1 and ca5 hold the same colors but are separate arrays, so either group can be
        /// recolored by editing its own array without touching the other's IDs.
        /// </summary>
        private static Color[] ca1 = new Color[] { cBlueDK4, cBlueDK4 };
        private static Color[] ca2 = new Color[] { Color.White, cBlueDK4 };
        private static Color[] ca3 = new Color[] { Color.White };
        private static Color[] ca4 = new Color[] { cBlueDK7, cBlueDK7 };
        private static Color[] ca5 = new Color[] { cBlueDK4, cBlueDK4 };
        private static Color[] ca6 = new Color[] { cBlueDK3, cBlueDK3 };
        private static Color[] ca7 = new Color[] { cBlueKM5, cBlueKM5 };
        private static Color[] ca8 = new Color[] { cBlueDK0, cBlueDK0 };

        private static Color[] ca9 = new Color[] { cGray1 };
        private static Color[] ca10 = new Color[] { cGray3 };

        private static Color[] ca11 = new Color[] { cOrange3, cOrange3 };
        private static Color[] ca12 = new Color[] { cGray8, cGray8 };
        private static Color[] ca13 = new Color[] { cBlue1 };
        private static Color[] ca14 = new Color[] { cBlueKM6, cBlueKM6 };
        private static Color[] ca15 = new Color[] { cGreen4 };
        private static Color[] ca16 = new Color[] { cGreen3 };
        private static Color[] ca17 = new Color[] { cRed2, cRed2 };
        private static Color[] ca18 = new Color[] { cGreen5 };

        private static Color[] ca20 = new Color[] { cBlueDK5 };
        private static Color[] ca21 = new Color[] { cBlue0 };
        private static Color[] ca23 = new Color[] { cRed0Alpha150 };
        private static Color[] ca24 = new Color[] { cRed0Alpha80 };


        /// <summary>
        /// The colors differ by variant only. The default program variant gets cBlueDK6 and KeyMag
        /// gets cBlueKM6, whatever the look.
        /// </summary>
        private static Color[] ca25 = new Color[] { cBlueDK6, cBlueKM6 };
        /// <summary>
        /// This is the same single color as ca23 but a separate group, so Matrix_Border_Wire can
        /// change without touching Matrix_Border_Selected.
        /// </summary>
        private static Color[] ca26 = new Color[] { cRed0Alpha150 };
        private static Color[] ca27 = new Color[] { cRed0Alpha20 };
        private static Color[] ca28 = new Color[] { cYellow0 };
        private static Color[] ca29 = new Color[] { cRed0 };
        /// <summary>
        /// In this four-entry group, both variants get cBlueDK0 in the old look and both get cGray1
        /// in the new look.
        /// </summary>
        private static Color[] ca30 = new Color[] { cBlueDK0, cBlueDK0, cGray1, cGray1 };
        private static Color[] ca31 = new Color[] { cBlueDK4, cBlueDK4, cGray1, cGray1 };
        private static Color[] ca32 = new Color[] { cRed4, cRed4 };
        private static Color[] ca33 = new Color[] { Color.Black, Color.Black };

        private static Color[] ca34 = new Color[] { cBlueDK4, Color.White };
        private static Color[] ca35 = new Color[] { cGray2 };

        private static Color[] ca36 = new Color[] { Color.White, Color.White, cGray1, cGray1 };
        private static Color[] ca37 = new Color[] { cBlueKM6, cBlueKM6, cGray11, cGray11 };
        private static Color[] ca38 = new Color[] { cBlueKM5, cBlueKM5, cGray9, cGray9 };

        private static Color[] ca40 = new Color[] { cBlueKM6, cBlueKM6, cGray7, cGray7 };

        private static Color[] ca41 = new Color[] { cYellow0,cYellow0,cYellow1,cYellow1 };
        private static Color[] ca42 = new Color[] { cGreen2 };
        private static Color[] ca43 = new Color[] { cGray4 };
        private static Color[] ca44 = new Color[] { cGray9 };
        private static Color[] ca45 = new Color[] { cGray5 };
        private static Color[] ca46 = new Color[] { cBlueDK7, cBlueDK7, cGray6, cGray6 };
        private static Color[] ca47 = new Color[] { cBlueKM6, cBlueKM6, cGray6, cGray6 };
        private static Color[] ca48 = new Color[] { cBlueDK4, cBlueDK4, Color.White, Color.White };
        private static Color[] ca49 = new Color[] { cGray10 };
        private static Color[] ca50 = new Color[] { cGray11 };
        private static Color[] ca51 = new Color[] { cRed6 };
        private static Color[] ca52 = new Color[] { cRed7 };


        /// <summary>
        /// Maps each ColorID to the array of the group it belongs to. It is filled only by the
        /// static constructor and read only by GetColor; an ID never added is not found, and
        /// GetColor answers it with red.
        /// </summary>
        private static MyDictionary<ColorID, Color[]> m_Dict = new MyDictionary<ColorID, Color[]>();  

        #endregion

        #region Font

        /// <summary>
        /// Fonts are created once, and every getter hands out the same instance on each call.
        /// Disposing a font obtained through a getter would affect every other caller of that
        /// getter.
        /// </summary>
        private static Font m_Segoe_9 = new Font("Segoe UI", 9, FontStyle.Regular);
        private static Font m_Segoe_10 = new Font("Segoe UI", 10, FontStyle.Regular);
        private static Font m_Segoe_10_8 = new Font("Segoe UI", 10.8f, FontStyle.Regular);
        private static Font m_Segoe_12 = new Font("Segoe UI", 12, FontStyle.Regular);
        private static Font m_Segoe_10_Var_Small = new Font("Segoe UI Variable Small", 10, FontStyle.Regular);
        private static Font m_Segoe_9_bold = new Font("Segoe UI", 9, FontStyle.Bold);

        /// <summary>
        /// The semibold weight comes from the family name Segoe UI Semibold, which is why the style
        /// stays Regular.
        /// </summary>
        private static Font m_Segoe_10_semibold = new Font("Segoe UI Semibold", 10, FontStyle.Regular);
        private static Font m_Segoe_10_3_semibold = new Font("Segoe UI Semibold", 10.3f, FontStyle.Regular);

        /// <summary>
        /// FontName_Verdana and FontName_SansSerif are properties, not fields. These initializers
        /// can therefore use them even though they are declared at the end of the class.
        /// </summary>
        private static Font m_SS_7 = new Font(FontName_Verdana, 7);
        private static Font m_SS_8 = new Font(FontName_SansSerif, 8);
        private static Font m_SS_8_5 = new Font(FontName_SansSerif, 8.5f);
        private static Font m_SS_9_5 = new Font(FontName_SansSerif, 9.5f);
        private static Font m_Font_11_Pt_Regular = new Font(FontName_SansSerif, 11);
        private static Font m_Font_10_Pt_Regular = new Font(FontName_Verdana, 10);
        private static Font m_SS_10 = new Font(FontName_SansSerif, 10);
        private static Font m_SS_11 = new Font(FontName_SansSerif, 11);
        private static Font m_SS_12 = new Font(FontName_SansSerif, 12);
        private static Font m_SS_16 = new Font(FontName_SansSerif, 16);
        private static Font m_SS_10_Bold = new Font(FontName_SansSerif, 10, FontStyle.Bold);
        private static Font m_CON_10_Bold = new Font("Consolas", 10, FontStyle.Bold);
        private static Font m_CON_9 = new Font("Consolas", 9, FontStyle.Regular);
        private static Font m_CON_10 = new Font("Consolas", 10, FontStyle.Regular);
        private static Font m_LUCIDA_10_5 = new Font("Lucida Sans", 10.5f, FontStyle.Regular);
        private static Font m_CON_11 = new Font("Consolas", 11, FontStyle.Regular);
        private static Font m_Font_GridTitle = new Font(FontName_SansSerif, 12, FontStyle.Bold);
        private static Font m_SS_9 = new Font(FontName_SansSerif, 9);
        private static Font m_SS_9_B = new Font(FontName_SansSerif, 9, FontStyle.Bold);
        private static Font m_SS_8_B = new Font(FontName_SansSerif, 8, FontStyle.Bold);
        private static Font m_Font_8_Pt_Regular = new Font(FontName_SansSerif, 8);
        private static Font m_SS_11_B = new Font(FontName_SansSerif, 11, FontStyle.Bold);
        private static Font m_SS_13_B = new Font(FontName_SansSerif, 13, FontStyle.Bold);
        private static Font m_SS_13 = new Font(FontName_SansSerif, 13, FontStyle.Regular);

        #endregion


        /// <summary>
        /// Builds m_Dict. The groups are listed as array-to-IDs pairs so that each color choice is
        /// written once, and the loops at the end invert them into ID-to-array entries. This runs
        /// after all field initializers, so every ca array is already set when it is added.
        /// </summary>
        static MyAppearance()
        {
            // This is a temporary map keyed by the group arrays. It is only used to feed the loops
            // below and is not kept after the constructor ends.
            MyDictionary<Color[], MyList<ColorID>> dict = new MyDictionary<Color[], MyList<ColorID>>();

            // ca0 holds a single color, so every selection, hover and marked ID listed here gets
            // cGreen1 in every variant and look.
            dict.Add(ca0, new MyList<ColorID>(
                ColorID.Label_Back_Marked,
                ColorID.Label_Back_Btn_Selected,
                ColorID.TextBox_Back_MarkedA,
                ColorID.ComboBox_Back_Selected,
                ColorID.Grid_Back_Row_Selected,
                ColorID.MenuBtn_Back_Hoover,
                ColorID.MenuBtn_Back_Hoover_Selected,
                ColorID.MenuBtn_Back_Selected,
                ColorID.MenuTbl_Back_Selected,
                ColorID.Menu_Back_Selected,
                ColorID.WaitCtrl_Back_ProgressBar,
                ColorID.Button_BackHover,
                ColorID.Button_BackMarked,
                ColorID.RichTextBox_Back_MarkedB,
                ColorID.Matrix_Back_Row_Marked,
                ColorID.Matrix_Back_Cross_Changeable_Marked,
                ColorID.OverviewHG_Back_Wire,
                ColorID.OverviewHG_Back_Wire_Alternate,
                ColorID.ToolStrip_Back_Btn_Hoover,
                ColorID.ToolStrip_Back_Btn_Checked,
                ColorID.ToolStrip_Back_Marked1));

            // ca1 repeats cBlueDK4, so these backgrounds keep that color for both variants and
            // both looks.
            dict.Add(ca1, new MyList<ColorID>(
                ColorID.Label_Back,
                ColorID.Label_Back_Title,
                ColorID.Label_Back_Btn,
                ColorID.RichTextBox_Back_ReadOnly,
                ColorID.Grid_Back_Area_TotAndSel,
                ColorID.Grid_Back_Area_Unused,
                ColorID.ScrollBase_Back,
            ColorID.ProgBar_Back,
                ColorID.CheckBox_Back
                ));

            dict.Add(ca2, new MyList<ColorID>(
                ColorID.MainPicture_Back,
                ColorID.MenuBtn_Back,
                ColorID.Splash_Back_AreaB
                ));

            // ca3 holds only white, so every ID here is white regardless of variant or look.
            dict.Add(ca3, new MyList<ColorID>(
                                ColorID.RichTextBox_Back,
                                ColorID.ToolStrip_Back_Btn,
                                ColorID.Ctrl_Back_TreeView,
                                ColorID.WaitCtrl_Back,
                                ColorID.Grid_Back_Row,
                                ColorID.Grid_Back_Row_Unused,
                                ColorID.Overview_Back_Row,
                                ColorID.Matrix_Back_Overview_Row,
                                ColorID.Matrix_Back_Row,
                                ColorID.Matrix_Back_Error,
                                ColorID.Matrix_Back_Cross_Changeable,
                                ColorID.MenuTbl_Back_Row,
                                ColorID.TextBox_Back,
                                ColorID.Menu_Back,
                                ColorID.ToolStrip_Back,
                                ColorID.ComboBox_Back_Error1,
                                ColorID.Menu_Back_Image,
                                ColorID.Form_Back,
                                ColorID.OverviewHG_Back,
                                ColorID.Matrix_Back_Cross_OutOfRange,
                                ColorID.Matrix_Back_Cross_OutOfRange_Alternate,
                                ColorID.Matrix_Back_Row_OutOfRange,
                                ColorID.Matrix_Back_Row_OutOfRange_Alternate,
                                ColorID.Matrix_Back_Row_Wire_OutOfRange,
                                ColorID.Matrix_Back_Row_Wire_OutOfRange_Alternate,
                                ColorID.ComboBox_Back,
                                ColorID.Button_BackNormal,
                                ColorID.ToolStrip_Back_Marked0,
                                ColorID.Matrix_Back_Overview,
                                ColorID.Matrix_Back_Cross
                                ));

            dict.Add(ca4, new MyList<ColorID>(
                ColorID.Button_BorderDisabled,
                ColorID.ToolStrip_Border,
                ColorID.ComboBox_Arrow_Disabled,
                ColorID.Label_Border_Disabled,
                ColorID.Menu_Separator_Line,
                ColorID.PictureBox_Border_Disabled,
                ColorID.Label_Fore_Disabled,
                ColorID.CheckBox_Fore_Disabled,
                ColorID.ScrollBase_Tringle_Back
                ));

            dict.Add(ca5, new MyList<ColorID>(
                ColorID.Grid_Back_Area_LineNumber,
                ColorID.Grid_Back_ColTitel,
                ColorID.Overview_Back_Title,
                ColorID.Grid_Back_Title
                ));

            dict.Add(ca6, new MyList<ColorID>(
                ColorID.MenuTbl_Back_Row_Alternate
                ));

            dict.Add(ca7, new MyList<ColorID>(
                ColorID.Splitter_Back,
                ColorID.Panel_Border
                ));

            dict.Add(ca8, new MyList<ColorID>(
                ColorID.Label_Back_Disabled,
                ColorID.RichTextBox_Back_Disabled,
                ColorID.Button_BackDisabled,
                ColorID.Label_Back_Btn_Disabled
                ));


            dict.Add(ca9, new MyList<ColorID>(
                ColorID.Menu_Back_Title,
                ColorID.OverviewHG_Back_Alternate,
                ColorID.Matrix_Back_Overview_Row_Alternate,
                ColorID.Matrix_Back_Row_Alternate,
                ColorID.Matrix_Back_Error_Alternate,
                ColorID.Matrix_Back_Cross_Changeable_Alternate
                ));

            dict.Add(ca10, new MyList<ColorID>(
                ColorID.Grid_Back_Row_Alternate,
                ColorID.Grid_Back_Row_Unused_Alternate,
                ColorID.Overview_Back_Row_Alternate,
                ColorID.Print_Error_Back
                ));
            dict.Add(ca11, new MyList<ColorID>(ColorID.Label_Back_Working));

            dict.Add(ca12, new MyList<ColorID>(ColorID.Ctrl_Back_Preview));

            // Wire rows and wire crosses in the matrix share cBlue1 for their changeable,
            // out-of-range, marked and plain states, alternate rows included.
            dict.Add(ca13, new MyList<ColorID>(
                ColorID.Matrix_Back_Cross_Wire_Changeable,
                ColorID.Matrix_Back_Cross_Wire_Changeable_Alternate,
                ColorID.Matrix_Back_Cross_Wire_OutOfRange,
                ColorID.Matrix_Back_Cross_Wire_OutOfRange_Alternate,
                ColorID.Matrix_Back_Cross_Wire_Marked,
                ColorID.Matrix_Back_Cross_Wire_Marked_Alternate,
                ColorID.Matrix_Back_Row_Wire,
                ColorID.Matrix_Back_Row_Wire_Alternate,
                ColorID.Matrix_Back_Row_Wire_Marked,
                ColorID.Matrix_Back_Row_Wire_Marked_Alternate
                ));


            // ca14 covers borders and foreground text. Both of its entries are cBlueKM6, so the
            // variant does not change them.
            dict.Add(ca14, new MyList<ColorID>(
                ColorID.ComboBox_Arrow,
                ColorID.RichTextBox_Border,
                ColorID.Label_Border,
                ColorID.Print_LayoutItem_Border,
                ColorID.ProgBar_BackBar,
                ColorID.GridCell_Border_Marked,
                ColorID.Button_Border,
                ColorID.PictureBox_Border,
                ColorID.ToolStrip_Fore,
                ColorID.Label_Fore,
                ColorID.CheckBox_Border,
                ColorID.ScrollBase_Tringle_Back_Hit,
                ColorID.ScrollBase_Border,
                ColorID.RichTextBox_Fore,
                ColorID.RadioButton_Fore
                ));

            dict.Add(ca15, new MyList<ColorID>(
                ColorID.OverviewHG_Back_Wire_NotChangeable,
                ColorID.Matrix_Back_Cross_NotChangeable_Marked
                ));

            dict.Add(ca16, new MyList<ColorID>(
                ColorID.Grid_Back_ColTitle_A,
                ColorID.Menu_Back_Image_Checked,
                ColorID.Button_BackMarkedHoover,
                ColorID.ToolStrip_Back_Btn_HooverChecked
                ));

            dict.Add(ca17, new MyList<ColorID>(
                ColorID.ComboBox_Border_Marked,
                ColorID.Grid_Back_ColTitle_B
                ));

            dict.Add(ca18, new MyList<ColorID>(
                ColorID.Button_BorderMarked,
                ColorID.Matrix_Back_Cross_NotChangeable_Marked_Alternate
                ));

            dict.Add(ca20, new MyList<ColorID>(ColorID.TextBox_Fore_Dimmed));

            dict.Add(ca21, new MyList<ColorID>(
                ColorID.Matrix_Back_Cross_Wire_NotChangeable,
                ColorID.Matrix_Back_Cross_Wire_NotChangeable_Alternate
                ));

            dict.Add(ca23, new MyList<ColorID>(ColorID.Matrix_Border_Selected));

            dict.Add(ca24, new MyList<ColorID>(ColorID.Matrix_Back_Selected));



            dict.Add(ca25, new MyList<ColorID>(
                ColorID.MainMenu_Border,
                ColorID.MenuBtn_Border,
                ColorID.MenuBtn_Border_Selected,
                ColorID.MainMenu_Fore_Text,
                ColorID.Splash_Fore_Text,
                ColorID.Splash_Border,
                ColorID.ToolStrip_Border_MenuItem,
                ColorID.MenuTbl_Fore_Text,
                ColorID.MenuTbl_Border
                )); 

            dict.Add(ca26, new MyList<ColorID>(ColorID.Matrix_Border_Wire));

            dict.Add(ca27, new MyList<ColorID>(ColorID.Matrix_Back_Wire));

            // Error backgrounds take cYellow0, and so do the RichTextBox marked-A background and
            // column title C.
            dict.Add(ca28, new MyList<ColorID>(
                ColorID.Label_Back_Error,
                ColorID.TextBox_Back_Error,
                ColorID.RichTextBox_Back_Error,
                ColorID.Grid_Back_Error,
                ColorID.ComboBox_Back_Error2,
                ColorID.RichTextBox_Back_MarkedA,
                ColorID.Grid_Back_ColTitle_C
                ));

            // cRed0 serves both the error and marked foreground IDs here and TextBox_Back_FadeIn.
            dict.Add(ca29, new MyList<ColorID>(
                ColorID.Label_Fore_Error,
                ColorID.TextBox_Back_FadeIn,
                ColorID.Print_Error_Fore,
                ColorID.Splash_Fore_Text_Marked,
                ColorID.TextBox_Fore_Error,
                ColorID.ComboBox_Fore_Error1,
                ColorID.ComboBox_Fore_Error2,
                ColorID.Grid_Fore_Error,
                ColorID.Grid_Fore_Marked,
                ColorID.RichTextBox_Fore_Error,
                ColorID.Label_Fore_Marked,
                ColorID.ToolStrip_Fore_Marked
                ));

            // ca30 and ca31 differ only in their old-look color; in the new look both give cGray1.
            dict.Add(ca30, new MyList<ColorID>(
                ColorID.ComboBox_Back_Disabled,
                ColorID.ComboBox_Arrow_Back_Disabled,
                ColorID.TextBox_Back_Disabled,
                ColorID.TextBox_Back_Btn_Disabled
                ));

            dict.Add(ca31, new MyList<ColorID>(
                ColorID.ComboBox_Back_ReadOnly,
                ColorID.TextBox_Back_ReadOnly
                ));

            // Focused borders of buttons, combo boxes, rich text boxes and text boxes all take
            // cRed4 for both variants.
            dict.Add(ca32, new MyList<ColorID>(
                ColorID.Button_BorderFocused,
                ColorID.ComboBox_Border_Focused,
                ColorID.RichTextBox_Border_Focused ,
                ColorID.TextBox_Border_Focused
                ));

            dict.Add(ca33, new MyList<ColorID>(ColorID.Menu_Fore_Text));

            dict.Add(ca34, new MyList<ColorID>(
                ColorID.MainMenu_Back,
                ColorID.Splash_Back_AreaA
                 ));

            dict.Add(ca35, new MyList<ColorID>(
                                ColorID.WaitCtrl_Back_Title,
                                ColorID.Panel_Back,
                                ColorID.OverviewHG_Back_Title,
                                ColorID.Matrix_Back_Overview_Title,
                                ColorID.Matrix_Back_Number_Tot,
                                ColorID.Matrix_Back_Title,
                                ColorID.Matrix_Back_Ctrl
                                ));

            // Ctrl_Back is the only ID in ca36. It is white in the old look and cGray1 in the new
            // look, for both variants.
            dict.Add(ca36, new MyList<ColorID>(ColorID.Ctrl_Back));

            dict.Add(ca37, new MyList<ColorID>(
                                ColorID.WaitCtrl_Fore_Title,
                                ColorID.GridCell_Border,
                                ColorID.TextBox_Fore,
                                ColorID.Matrix_Fore_Text,
                                ColorID.OverviewHG_Fore_Text,
                                ColorID.ComboBox_Fore,
                                ColorID.Button_Fore_Text,
                                ColorID.Button_Fore_Text_Hover,
                                ColorID.CheckBox_Fore
                                ));

            dict.Add(ca38, new MyList<ColorID>(ColorID.ProgBar_Border));


            // ca40 gives cBlueKM6 in the old look and cGray7 in the new look for these borders,
            // backgrounds and disabled button text.
            dict.Add(ca40, new MyList<ColorID>(
                                ColorID.Grid_Border,
                                ColorID.Matrix_Border_Medium,
                                ColorID.Matrix_Back_Cross_NotChangeable_Alternate,
                                ColorID.OverviewHG_Back_NotChangeable_Alternate,
                                ColorID.OverviewHG_Border_Dark,
                                ColorID.Button_Fore_Text_Disabled
                                ));

            dict.Add(ca41, new MyList<ColorID>(ColorID.Grid_Back_Error_Alternate));

            dict.Add(ca42, new MyList<ColorID>(
                ColorID.Grid_Back_Row_Selected_Alternate,
                ColorID.Matrix_Back_Row_Marked_Alternate,
                ColorID.Matrix_Back_Cross_Changeable_Marked_Alternate
                ));

            dict.Add(ca43, new MyList<ColorID>(
                ColorID.Matrix_Border_Light,
                ColorID.OverviewHG_Border_Light
                ));

            dict.Add(ca44, new MyList<ColorID>(ColorID.Matrix_Border_Dark));

            dict.Add(ca45, new MyList<ColorID>(
                ColorID.Matrix_Back_Cross_NotChangeable,
                ColorID.OverviewHG_Back_NotChangeable
                ));

            dict.Add(ca46, new MyList<ColorID>(
                ColorID.ComboBox_Border_Disabled,
                ColorID.ComboBox_Border_ReadOnly,
                ColorID.TextBox_Border_Disabled,
                ColorID.TextBox_Border_ReadOnly
                ));

            dict.Add(ca47, new MyList<ColorID>(
                ColorID.ComboBox_Border, 
                ColorID.TextBox_Border
                ));

            dict.Add(ca48, new MyList<ColorID>(
                ColorID.ComboBox_Arrow_Back,
                ColorID.TextBox_Back_Btn
                ));

            dict.Add(ca49, new MyList<ColorID>(
                ColorID.TextBox_Fore_Disabled,
                ColorID.ComboBox_Fore_Disabled,
                ColorID.RadioButton_Fore_Disabled
                ));

            dict.Add(ca50, new MyList<ColorID>(ColorID.Grid_Fore));

            dict.Add(ca51, new MyList<ColorID>(
            ColorID.Grid_Back_Cell_Marked_Selected_Alternate,
            ColorID.Grid_Back_Cell_Marked_Alternate
                ));

            dict.Add(ca52, new MyList<ColorID>(
                ColorID.Grid_Back_Cell_Marked_Selected, 
                ColorID.Grid_Back_Cell_Marked,
                ColorID.TextBox_Back_MarkedB
                ));

            // Inverts the group map. Every ColorID of a group is stored against that group's
            // array, so all IDs of one group share a single array object in m_Dict.
            foreach (var pair in dict)
            {
                foreach (ColorID colorID in pair.Value)
                {
                    m_Dict.Add(colorID, pair.Key);
                }
            }
        }


        /// <summary>
        /// Returns the color for ID under the current variant and look. The index is 0 for the
        /// default variant or 1 for KeyMag, plus 2 when IsNewLook is set, giving a value from 0 to
        /// 3. Nothing is cached, so a change to either setting takes effect on the next call.
        /// </summary>
        public static Color GetColor(ColorID ID)
        {
            int index;
            // Every variant other than KeyMag uses the default column.
            switch (MyDefines.m_ProgVariant)
            {
                case ProgVariant.KeyMag:
                    index = 1;
                    break;
                default:
                    index = 0;
                    break;
            }

            // For example, KeyMag with the new look gives index 3. Ctrl_Back (ca36, four entries)
            // then returns entry 3, cGray1, and Label_Back (ca1, two entries) returns entry 3 - 2
            // = 1, cBlueDK4.
            if (MyDefines.IsNewLook)
            {
                index += 2;
            }

            if (m_Dict.TryGetValue(ID, out Color[] colors) && index >= 0 && index < 4)
            {
                // An array length other than 1, 2 or 4 matches no case and falls through to the
                // red result below.
                switch (colors.Length)
                {
                    case 1: return colors[0];
                    // Two-entry groups ignore the look. Subtracting 2 maps indexes 2 and 3 back to
                    // 0 and 1, the default and KeyMag colors.
                    case 2:
                        if (index >= 2)
                        {
                            return colors[index - 2];
                        }
                        else
                        {
                            return colors[index];
                        }
                    // Four-entry groups use the index directly, so all four combinations of
                    // variant and look can differ.
                    case 4: return colors[index];
                }
            }
            // Reached when ID has no group or its array has an unsupported length. Red is returned
            // instead of throwing.
            return Color.Red;
        }



        /// <summary>
        /// This is a fixed factor of 0.45, the same value that DisabledIntensityB returns.
        /// </summary>
        public static float DisabledIntensityA
        {
            get { return 0.45f; }
        }

        public static float DisabledIntensityB
        {
            get { return 0.45f; }
        }


        /// <summary>
        /// Builds a new Color on each call with the same RGB as cBlueKM6. It does not go through
        /// GetColor, so variant and look have no effect on it.
        /// </summary>
        public static Color Color_BaseDarkDark
        {
            get
            {
                return Color.FromArgb(44, 60, 89);
            }
        }

        /// <summary>
        /// This returns whatever Color_BaseDarkDark returns, so both change together.
        /// </summary>
        public static Color Color_TextForeColor
        {
            get
            {
                return Color_BaseDarkDark;
            }
        }

        #region Font Getter

        /// <summary>
        /// The Segoe UI getters from here on always return their fixed field; only Font_Grid and
        /// Font_GridBold further down switch fonts.
        /// </summary>
        public static Font Font_Segoe_9
        {
            get { return m_Segoe_9; }
        }

        public static Font Font_Segoe_10
        {
            get { return m_Segoe_10; }
        }
        public static Font Font_Segoe_10_8
        {
            get { return m_Segoe_10_8; }
        }
        public static Font Font_Segoe_12
        {
            get { return m_Segoe_12; }
        }

        public static Font Font_Segoe_10_Var_Small
        {
            get { return m_Segoe_10_Var_Small; }
        }
        public static Font Font_Segoe_9_Bold
        {
            get { return m_Segoe_9_bold; }
        }

        public static Font Font_Segoe_10_3_SemiBold
        {
            get { return m_Segoe_10_3_semibold; }
        }

        /// <summary>
        /// m_SS_7 is built with FontName_Verdana, so this returns Verdana at 7 point.
        /// </summary>
        public static Font Font_Print_Small
        {
            get { return m_SS_7; }
        }

        public static Font Font_SansSerif_8
        {
            get { return m_SS_8; }
        }

        public static Font Font_SansSerif_9_5
        {
            get { return m_SS_9_5; }
        }

        /// <summary>
        /// Returns MS Sans Serif 11 point from m_Font_11_Pt_Regular, which is a separate instance
        /// from m_SS_11 with the same family and size.
        /// </summary>
        public static Font Font_Title
        {
            get { return m_Font_11_Pt_Regular; }
        }

        /// <summary>
        /// m_Font_10_Pt_Regular is built with FontName_Verdana, so print text uses Verdana at 10
        /// point.
        /// </summary>
        public static Font Font_Print
        {
            get { return m_Font_10_Pt_Regular; }
        }

        public static Font Font_SansSerif_10
        {
            get { return m_SS_10; }
        }

        /// <summary>
        /// The font is chosen on each call from IsNewLook: Segoe UI 10 in the new look and MS Sans
        /// Serif 10 otherwise. A caller that stores the result will not follow a later change of
        /// the look.
        /// </summary>
        public static Font Font_Grid
        {
            get { return MyDefines.IsNewLook ? m_Segoe_10 : m_SS_10 ; }
        }

        /// <summary>
        /// Font_Label, Font_TextBox and Font_SansSerif_10 all return the same m_SS_10 instance.
        /// </summary>
        public static Font Font_Label
        {
            get { return m_SS_10; }
        }

        public static Font Font_TextBox
        {
            get { return m_SS_10; }
        }

        public static Font Font_SansSerif_12
        {
            get { return m_SS_12; }
        }

        public static Font Font_SansSerif_16
        {
            get { return m_SS_16; }
        }

        /// <summary>
        /// The new look gives Segoe UI Semibold 10. Otherwise it returns bold MS Sans Serif 10, the
        /// same instance that Font_LabelBold and Font_PrintBold return.
        /// </summary>
        public static Font Font_GridBold
        {
            get { return MyDefines.IsNewLook ? m_Segoe_10_semibold : m_SS_10_Bold ; }
        }

        public static Font Font_LabelBold
        {
            get { return m_SS_10_Bold; }
        }

        public static Font Font_PrintBold
        {
            get { return m_SS_10_Bold; }
        }

        public static Font Font_Cons_10_Bold
        {
            get { return m_CON_10_Bold; }
        }

        public static Font Font_Cons_9
        {
            get { return m_CON_9; }
        }

        public static Font Font_Cons_10
        {
            get { return m_CON_10; }
        }

        public static Font Font_Lucida_10_5
        {
            get { return m_LUCIDA_10_5; }
        }

        public static Font Font_Cons_11
        {
            get { return m_CON_11; }
        }

        /// <summary>
        /// This is the same Consolas 11 instance as Font_Cons_11. Consolas is monospaced, so
        /// characters line up in columns.
        /// </summary>
        public static Font Font_GridFixPitch
        {
            get { return m_CON_11; }
        }

        /// <summary>
        /// Returns bold MS Sans Serif at 12 point.
        /// </summary>
        public static Font Font_GridTitle
        {
            get { return m_Font_GridTitle; }
        }




        /// <summary>
        /// Font_Menu and Font_SansSerif_9 share the m_SS_9 instance.
        /// </summary>
        public static Font Font_Menu
        {
            get { return m_SS_9; }
        }

        public static Font Font_SansSerif_9
        {
            get { return m_SS_9; }
        }

        public static Font Font_SansSerif_9_Bold
        {
            get { return m_SS_9_B; }
        }

        public static Font Font_SansSerif_8_Bold
        {
            get { return m_SS_8_B; }
        }

        /// <summary>
        /// m_Font_8_Pt_Regular has the same family and size as m_SS_8 but is a different object.
        /// Font_LabelSmall and Font_SansSerif_8 therefore look alike but are not the same instance.
        /// </summary>
        public static Font Font_LabelSmall
        {
            get { return m_Font_8_Pt_Regular; }
        }

        public static Font Font_SansSerif_11_Bold
        {
            get { return m_SS_11_B; }
        }

        /// <summary>
        /// Font_SansSerif_11_Bold, Font_ProgressBarBold and Font_TitleBold all share m_SS_11_B.
        /// </summary>
        public static Font Font_ProgressBarBold
        {
            get { return m_SS_11_B; }
        }

        public static Font Font_TitleBold
        {
            get { return m_SS_11_B; }
        }

        public static Font Font_SansSerif_13_Bold
        {
            get { return m_SS_13_B; }
        }

        public static Font Font_SansSerif_13
        {
            get { return m_SS_13; }
        }




        /// <summary>
        /// This is the family name used by most font fields above. Those fields read it once during
        /// type initialization, so the fonts they build keep the name they got at that time.
        /// </summary>
        public static string FontName_SansSerif
        {
            get { return "MS Sans Serif"; }
        }

        /// <summary>
        /// This is the family name for m_SS_7 and m_Font_10_Pt_Regular, the fonts behind
        /// Font_Print_Small and Font_Print.
        /// </summary>
        public static string FontName_Verdana
        {
            get { return "Verdana"; }
        }

        #endregion
    }
}
