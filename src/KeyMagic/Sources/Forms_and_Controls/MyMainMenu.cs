/*
 * Builds the application's main menu bar and fills each top-level drop-down again every time it
 * opens. MyMainMenu is a singleton that listens for program events and, whenever a
 * database-related control event arrives, clears the main form's MenuStrip and recreates the
 * Project, Settings and Help top-level items. Each MyMainMenuTopLevelItem decides its contents
 * from its action ID in CreateDropDownOnTheFly, drawing on templates, recently used files,
 * modules, cultures, locations and help resources. After the items are built,
 * MyMainAction.IsEnabled sets each item's enabled state. MyMainMenuRenderer lets the shared
 * renderer tell top-level items and title rows apart.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using CommonControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace KeyMagic.Sources.Forms_and_Controls
{
    /// <summary>
    /// A menu-bar entry whose drop-down is built lazily. Its contents are discarded and rebuilt on
    /// every opening, so template lists, recent files and culture checks always reflect the current
    /// state.
    /// </summary>
    public class MyMainMenuTopLevelItem : MyMainMenuItem
    {
        #region Construction
        /// <summary>
        /// Passes false and a null parameter to the base item, so a top-level item carries no
        /// parameter for MyMainAction.IsEnabled.
        /// </summary>
        public MyMainMenuTopLevelItem(
            MainAction ActionID,
            Object TxtObj,
            ImgID ImgID,
            Boolean RightAligned,
            String ToolTipTxt)
             : base(ActionID, TxtObj, ImgID, false, RightAligned, ToolTipTxt, null)
        {
            // Hooking DropDownOpening is what makes the contents dynamic: without it the drop-down
            // would keep whatever CreateOrRefreshMenu built at menu creation time.
            this.DropDownOpening += new EventHandler(OnTopLevelDropDownOpening);
        }
        /// <summary>
        /// Short form used by MyMainMenu: warning icon, left aligned, no tooltip.
        /// </summary>
        public MyMainMenuTopLevelItem(
            MainAction ActionID,
            Object TxtObj)
            : this(ActionID, TxtObj, ImgID.Warning1_16x16, false, null)
        {
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Walks the item tree depth first and asks MyMainAction.IsEnabled about every
        /// MyMainMenuItem, using its action ID and parameter. Separators and other item types are
        /// skipped, and so are their children.
        /// </summary>
        private void _Enable(ToolStripItemCollection Items)
        {
            foreach (Object j in Items)
            {
                MyMainMenuItem Item = j as MyMainMenuItem;
                if (Item != null)
                {
                    Item.Enabled = MyMainAction.IsEnabled(Item.p_ActionID, Item.p_Param);
                    // Recursion reaches nested submenus such as the template list or the "More"
                    // group of recent files, so those are enabled by the same rules as direct
                    // children.
                    if (Item.DropDownItems.Count > 0)
                        _Enable(Item.DropDownItems);
                }
            }
        }
        /// <summary>
        /// The order matters. The drop-down is rebuilt first and then enabled, so the enable pass
        /// works on the fresh items and not on ones that were just cleared.
        /// </summary>
        private void OnTopLevelDropDownOpening(object sender, EventArgs e)
        {
            MyMainMenuTopLevelItem Item = (MyMainMenuTopLevelItem)sender;
            CreateDropDownOnTheFly();
            _Enable(Item.DropDownItems);
        }
        #endregion

        #region Menu Management
        /// <summary>
        /// Replaces the drop-down contents according to p_ActionID. Project and Sett_Proj collect
        /// their items in a list and pass it through _AddItems. Help adds items directly. Any other
        /// action ID leaves the drop-down empty, which makes CreateOrRefreshMenu leave that entry
        /// off the menu bar.
        /// </summary>
        public void CreateDropDownOnTheFly()
        {
            // Clearing first keeps repeated openings from stacking duplicate entries.
            DropDownItems.Clear();

            switch (p_ActionID)
            {
                case MainAction.Project:
                    using (MyList<ToolStripItem> Items = new MyList<ToolStripItem>())
                    {
                        #region New Project
                        // Parent for "new from template". Its children are an existing-project
                        // entry, then the system templates, then the custom templates, with a
                        // separator before each template group that is not empty.
                        MyMainMenuItem ProjectNew_ByTemplate = new MyMainMenuItem(
                            MainAction.ProjectNew_ByTemplate_Parent, StrID.NewWithTemplate, ImgID.New_16x16);

                        Items.Add(new MyMainMenuItem(MainAction.Title, StrID.CreateNewProj));
                        Items.Add(new MyMainMenuItem(MainAction.ProjectNew_ByTemplate_Default, MyCult.GetStr_Dots(StrID.New), ImgID.New_16x16));

                        using (MyList<ToolStripItem> SubItemList = new MyList<ToolStripItem>())
                        {
                            SubItemList.Add(new MyMainMenuItem(MainAction.ProjectNew_ByTemplate_Project,
                                MyCult.GetStr_Format("{0}: {1}...", StrID.Template, StrID.ExistingProject),
                                ImgID.New_16x16, false, false, MyCult.GetStr(StrID.ExistingProjDesc)));

                            // System templates are listed without a limit. Each menu item carries
                            // its template record as the parameter for the action.
                            MyList<MyRecProgSett_Template_Light> SysTemplateLightList = new MyList<MyRecProgSett_Template_Light>(DbP_Cluster.GetList_Template_Light_Sys());
                            if (SysTemplateLightList.Count > 0)
                            {
                                SubItemList.Add(new ToolStripSeparator());
                                foreach (MyRecProgSett_Template_Light i in SysTemplateLightList)
                                {
                                    SubItemList.Add(new MyMainMenuItem(MainAction.ProjectNew_ByTemplate,
                                        MyCult.GetStr_Format("{0}: {1}...", StrID.Template, i.p_Name),
                                        ImgID.New_16x16, false, false, i.p_Desc, i));
                                }
                            }

                            // Custom templates are capped at the first 15 returned.
                            MyList<MyRecProgSett_Template_Light> CusTemplateLightList = new MyList<MyRecProgSett_Template_Light>(DbP_Cluster.GetList_Template_Light_Cus().Take(15));
                            if (CusTemplateLightList.Count > 0)
                            {
                                SubItemList.Add(new ToolStripSeparator());
                                foreach (MyRecProgSett_Template_Light i in CusTemplateLightList)
                                {
                                    SubItemList.Add(new MyMainMenuItem(MainAction.ProjectNew_ByTemplate,
                                        MyCult.GetStr_Format("{0}: {1}...", StrID.Template, i.p_Name),
                                        ImgID.New_16x16, false, false, i.p_Desc, i));
                                }
                            }

                            // Post Processing
                            ProjectNew_ByTemplate.DropDownItems.AddRange(SubItemList.ToArray());
                        }
                        Items.Add(ProjectNew_ByTemplate);
                        #endregion

                        #region New Project By Import
                        // Both import entries share one two-line tooltip built from two string
                        // IDs.
                        MyMainMenuItem ProjectNew_ByImport = new MyMainMenuItem(
                            MainAction.ProjectNew_ByImport_Parent, StrID.NewWithImport, ImgID.New_16x16);
                        String ToolTip = MyCult.GetStr_Format("{0}\n{1}", StrID.ToolTip_Import1, StrID.ToolTip_Import2);
                        ProjectNew_ByImport.DropDownItems.AddRange(new ToolStripItem[]{
                            new MyMainMenuItem(MainAction.ProjectNew_ByImport_KWD, StrID.KWD, ImgID.Import_16x16, ToolTip),
                            new MyMainMenuItem(MainAction.ProjectNew_ByImport_Excel, StrID.Excel, ImgID.Excel_16x16, ToolTip)});
                        Items.Add(ProjectNew_ByImport);
                        #endregion

                        #region Open Project
                        Items.AddRange(new ToolStripItem[]{
                            new MyMainMenuItem(MainAction.Title, StrID.OpenExistingProj),
                            new MyMainMenuItem(MainAction.ProjectOpen_ByDlg, MyCult.GetStr_Dots(StrID.Open), ImgID.Open_16x16)});

                        #region File groupe by last uesd
                        // One group per file kind. itemMax caps how many recent files are
                        // collected; itemMore is how many appear inline before the rest move under
                        // a "More" submenu. Math.Min keeps itemMore from exceeding itemMax, giving
                        // 15 for project files and 5 each for KWD and Excel files.
                        MyDictionary<string, (int itemMax, int itemMore, MyList<String> fileList, ImgID ImgID, StrID StrID)> GroupMapping
                            = new MyDictionary<string, (int itemMax, int itemMore, MyList<String> fileList, ImgID ImgID, StrID StrID)>()
                            {
                                {MyPath.DotExtDb,
                                    (50, Math.Min(50, 15)  , new MyList<String>(), ImgID.Virtual_ProgLogo_16x16, StrID.ProjFiles)},
                                {MyPath.DotExtKwd,
                                    (20, Math.Min(20, 5), new MyList<String>(), ImgID.Import_16x16, StrID.KWDFiles)},
                                {MyPath.DotExtExcel,
                                    (20, Math.Min(20, 5), new MyList<String>(), ImgID.Excel_16x16, StrID.ExcelFiles)}};

                        // Blank entries in the recently used list are ignored before grouping.
                        foreach (String i in DbU_Cluster.GetLruFiles().Where(x => !String.IsNullOrWhiteSpace(x)))
                        {
                            // The extension is lowercased, and anything that is not the KWD or
                            // Excel extension (including no extension) is treated as a project
                            // database. This guarantees FileExt is always one of the three
                            // dictionary keys, so the indexer below cannot miss.
                            String FileExt = Path.GetExtension(i).ToLowerInvariant();
                            if (FileExt != MyPath.DotExtKwd && FileExt != MyPath.DotExtExcel) FileExt = MyPath.DotExtDb;
                            // The count is checked before adding, so a group accepts files while
                            // it holds itemMax or fewer, and the loop keeps scanning the rest of
                            // the list for other groups.
                            if (GroupMapping[FileExt].fileList.Count <= GroupMapping[FileExt].itemMax)
                                GroupMapping[FileExt].fileList.Add(i);
                        }

                        MyMainMenuItem GroupFileLastUsed = new MyMainMenuItem(MainAction.ProjectOpen_ByFile_Parent, StrID.RecentlyUsed);
                        foreach (KeyValuePair<string, (int itemMax, int itemMore, MyList<string> fileList, ImgID ImgID, StrID StrID)> i in GroupMapping)
                        {
                            // Groups with no files get neither a title nor entries.
                            if (i.Value.fileList.Count == 0) continue;

                            GroupFileLastUsed.DropDownItems.Add(new MyMainMenuItem(MainAction.Title, i.Value.StrID));

                            // Index numbers the labels from 1 within each group. Numbering keeps
                            // counting across the inline entries and the "More" submenu.
                            Int32 Index = 1;
                            MyMainMenuItem MoreItem = null;
                            foreach (String j in i.Value.fileList)
                            {
                                MyMainMenuItem FileItem = new MyMainMenuItem(MainAction.ProjectOpen_ByFile,
                                    String.Format("{0} {1}", Index, Path.GetFileName(j)),
                                    i.Value.ImgID, false, false, Path.GetDirectoryName(j), j);
                                // After the increment Index equals the file's position plus one,
                                // so Index <= itemMore + 1 means "one of the first itemMore
                                // files".
                                Index++;

                                // The second condition avoids a "More" submenu holding a single
                                // file. For KWD (itemMore 5): with 6 files all 6 are shown inline;
                                // with 7 files, files 1 to 5 are inline and 6 and 7 go under
                                // "More".
                                if (Index <= i.Value.itemMore + 1 || i.Value.fileList.Count == i.Value.itemMore + 1)
                                {
                                    GroupFileLastUsed.DropDownItems.Add(FileItem);
                                }
                                else
                                {
                                    // The "More" item is created only when the first file
                                    // overflows. It is appended after the group's inline entries
                                    // and before the next group's title.
                                    if (MoreItem == null)
                                    {
                                        MoreItem = new MyMainMenuItem(MainAction.ProjectOpen_ByFile_More, MyCult.GetStr_Dots(StrID.More));
                                        GroupFileLastUsed.DropDownItems.Add(MoreItem);
                                    }
                                    MoreItem.DropDownItems.Add(FileItem);
                                }
                            }
                        }

                        // The "recently used" parent is added only when at least one group
                        // produced entries.
                        if (GroupFileLastUsed.DropDownItems.Count > 0)
                            Items.Add(GroupFileLastUsed);
                        #endregion

                        #endregion

                        #region Import and Export
                        MyMainMenuItem ProjectImport = new MyMainMenuItem(MainAction.ProjectImport_Parent, StrID.Import, ImgID.Import_16x16);
                        ProjectImport.DropDownItems.AddRange(new ToolStripItem[]{
                            new MyMainMenuItem(MainAction.ProjectImport_KWD, StrID.KWD, ImgID.Import_16x16),
                            new MyMainMenuItem(MainAction.ProjectImport_Excel, StrID.Excel, ImgID.Excel_16x16)});
                        Items.AddRange(new ToolStripItem[]{
                            new MyMainMenuItem(MainAction.Title, StrID.OpenedProj),
                            ProjectImport,
                            new MyMainMenuItem(MainAction.ProjectExport, MyCult.GetStr_Dots(StrID.Export), ImgID.Export_16x16),
                            new MyMainMenuItem(MainAction.ProjectReminder, MyCult.GetStr_Dots(StrID.Reminders), ImgID.Reminder_16x16),
                            new MyMainMenuItem(MainAction.ProjectSaveCopyAs, MyCult.GetStr_Dots(StrID.SaveCopyAs), ImgID.Save_16x16),
                            new MyMainMenuItem(MainAction.ProjectClose, StrID.Close)});
                        #endregion

                        #region Program Main Menu
                        // The exit entry's text is formatted with the program name for the current
                        // program variant.
                        Items.AddRange(new ToolStripItem[]{
                            new MyMainMenuItem(MainAction.Title, StrID.Prog),
                            new MyMainMenuItem(MainAction.ProgramExit,
                                MyCult.GetStr_Format(StrID.TerminateProg, MyDefines.Name_Prog(MyDefines.m_ProgVariant)))});
                        #endregion

                        // Everything in the Project list goes through _AddItems. That call drops
                        // any item that is neither a MyMainMenuItem nor a ToolStripSeparator.
                        _AddItems(Items);
                    } // end : using (Items)
                    break;

                case MainAction.Sett_Proj:
                    using (MyList<ToolStripItem> Items = new MyList<ToolStripItem>())
                    {
                        #region Header : Default Settings
                        // One entry per document class, in the order of m_List_DocuClass_Ordered.
                        // Each entry carries the class value as its parameter.
                        MyMainMenuItem Default_DocuChromosome = new MyMainMenuItem(
                            MainAction.Sett_Proj_UserAll_DocuParent, StrID.PrintDocu_p, ImgID.Docu_16x16);
                        foreach (DocuClassType i in MyCont_Docu.m_List_DocuClass_Ordered)
                        {
                            Default_DocuChromosome.DropDownItems.Add(new MyMainMenuItem(
                                MainAction.Sett_Proj_UserAll_Docu, String.Format("{0}...", MyCont_Docu.Class2Text(i)), MyCont_Docu.Class2ImgID(i), i));
                        }

                        // Both description entries carry the current culture as their parameter.
                        MyMainMenuItem DescParent = new MyMainMenuItem(
                            MainAction.Sett_Proj_UserAll_DescParent, StrID.Desc_p, ImgID.FldDesc);
                        DescParent.DropDownItems.AddRange(new ToolStripItem[]{
                            new MyMainMenuItem(MainAction.Sett_Proj_UserAll_FldDescParent, MyCult.GetStr_Dots(StrID.Field_p), ImgID.FldDesc, MyCultureInfos.Current),
                            new MyMainMenuItem(MainAction.Sett_Proj_UserAll_StatusDescParent, MyCult.GetStr_Dots(StrID.Status), ImgID.FldDesc, MyCultureInfos.Current)});
                        #endregion

                        #region Header : User Settings
                        // Module Settings
                        MyMainMenuItem ModuleSettingsParent = new MyMainMenuItem(
                            MainAction.Sett_Proj_User_ModuleParent, StrID.Module, ImgID.Modules_16x16);
                        // Module entries follow the order returned by MyTblMain.Sort. Each entry
                        // carries its module record.
                        foreach (MyTblMain_Module i in MyTblMain.Sort(MyTblMain.p_TblList_Main))
                        {
                            ModuleSettingsParent.DropDownItems.Add(new MyMainMenuItem(
                                MainAction.Sett_Proj_User_Module, String.Format("{0}...", i.p_Text), i.p_ImgID, i));
                        }

                        // Lang & Locate
                        MyMainMenuItem MyMainMenuItem_Language = new MyMainMenuItem(MainAction.Lang_Parent, StrID.Language, ImgID.Earth_16x16);
                        // Every program culture gets an entry. The flag argument is true only for
                        // the culture whose ID matches the current one, and the culture object is
                        // passed as the parameter.
                        foreach (MyCult i in MyCultureInfos.List_ProgCult)
                        {
                            MyMainMenuItem_Language.DropDownItems.Add(new MyMainMenuItem(MainAction.Lang, i.p_DisplayName, i.p_ImgID,
                                i.p_ID == MyCultureInfos.Current.p_ID, false, null, i));
                        }

                        MyMainMenuItem MyMainMenuItem_Location = new MyMainMenuItem(MainAction.Location_Parent, StrID.Location, ImgID.Earth_16x16);
                        // Same pattern as the languages, with the current location flagged by
                        // matching m_ID against MyLocation.CurrentID.
                        foreach (MyLocation Loc in MyLocation.List)
                        {
                            MyMainMenuItem_Location.DropDownItems.Add(new MyMainMenuItem(MainAction.Location, Loc.TextExt, Loc.m_ImgID,
                                Loc.m_ID == MyLocation.CurrentID, false, null, Loc));
                        }
                        #endregion

                        #region Compilation of main menu item
                        // Title items act as section headers; MyMainMenuRenderer recognises them
                        // through MainAction.Title.
                        Items.AddRange(new ToolStripItem[]{
                            // Header : Default User Settings
                            new MyMainMenuItem(MainAction.Title, StrID.ProjSett_AllUser),
                            new MyMainMenuItem(MainAction.Sett_Proj_UserAll_AddressParent,
                                MyCult.GetStr_Dots(StrID.AddressAndLogos), ImgID.Address_16x16),
                            Default_DocuChromosome,
                            DescParent,
                            new MyMainMenuItem(MainAction.Sett_Proj_UserAll_Settings,
                                MyCult.GetStr_Dots(StrID.MoreSettings), ImgID.Settings_16x16),

                            // Header : User Settings
                            new MyMainMenuItem(MainAction.Title, StrID.ProjSett_User),
                            new MyMainMenuItem(MainAction.Sett_Proj_User_Privileges,
                                MyCult.GetStr_Dots(StrID.Privilege_p), ImgID.Privilege_16x16),
                            ModuleSettingsParent,
                            new MyMainMenuItem(MainAction.Sett_Proj_User_AssignementOfKeys,
                                MyCult.GetStr_Dots(StrID.KeyMapping), ImgID.AssignementOfKeys_16x16),

                            // Header : User Data
                            new MyMainMenuItem(MainAction.Title, StrID.WndUserData),
                            MyMainMenuItem_Language,
                            MyMainMenuItem_Location,
                            new MyMainMenuItem(MainAction.SaveLocation,
                                MyCult.GetStr_Dots(StrID.SaveLocation_p), ImgID.SaveLocation_16x16),

                            // Header : Program Setting
                            new MyMainMenuItem(MainAction.Title, MyCult.GetStr(StrID.ManageProgSett)),
                            new MyMainMenuItem(MainAction.Sett_Prog_ProgUsers,
                                MyCult.GetStr_Dots(StrID.ProgSett_User), ImgID.User_16x16),
                            new MyMainMenuItem(MainAction.Sett_Prog_Addresses,
                                MyCult.GetStr_Dots(StrID.AddressAndLogos), ImgID.Address_16x16),
                            new MyMainMenuItem(MainAction.Sett_Prog_Privileges,
                                MyCult.GetStr_Dots(StrID.TemplateFor_Priv), ImgID.Privilege_16x16),
                            new MyMainMenuItem(MainAction.Sett_Prog_Templates,
                                MyCult.GetStr_Dots(StrID.TemplateFor_Proj), ImgID.Template_16x16),
                            new MyMainMenuItem(MainAction.Sett_Prog_Common,
                                MyCult.GetStr_Dots(StrID.MoreSettings), ImgID.Settings_16x16)});
                        #endregion

                        // Sett_Proj items are filtered through _AddItems like the Project items.
                        _AddItems(Items);
                    } // end : using (Items)
                    break;

                // Help items go straight into DropDownItems without _AddItems filtering. Several
                // of them appear only when their resource is available.
                case MainAction.Help:
                    {
                        DropDownItems.Add(new MyMainMenuItem(MainAction.Title, StrID.Help));
                        DropDownItems.Add(new MyMainMenuItem(MainAction.Help_Support_Web,
                            MyCult.GetStr_Format("{0}: {1}", StrID.Support, StrID.Support_Address1),
                            ImgID.Phone_16x16));

                        // Each help resource comes from startup/update information. The main help
                        // and the release notes depend on the current culture; the KWD description
                        // does not.
                        MyUpdateInfo Helpkmp = MyStartup.GetUpdInfo(MyCultureInfos.Current.HelpStartupItemType);
                        MyUpdateInfo Helpkwd = MyStartup.GetUpdInfo(StartupItemType.Helpkwd);
                        MyUpdateInfo ReleaseNotes = MyStartup.GetUpdInfo(MyCultureInfos.Current.ReleaseNotesStartupItemType);

                        // Entries whose destination is not valid are left out, not shown disabled.
                        if (Helpkmp.UpdItemDest.IsValid)
                            DropDownItems.Add(new MyMainMenuItem(MainAction.Help_View_Help, MyCult.GetStr(StrID.View_Help), ImgID.Question_16x16));

                        if (Helpkwd.UpdItemDest.IsValid)
                            DropDownItems.Add(new MyMainMenuItem(MainAction.Help_View_KWD_Description, MyCult.GetStr(StrID.KWD_FormatDesc), ImgID.Question_16x16));

                        if (ReleaseNotes.UpdItemDest.IsValid)
                            DropDownItems.Add(new MyMainMenuItem(MainAction.Help_View_ReleaseNotes, MyCult.GetStr(StrID.ReleaseNotes), ImgID.ReleaseNotes_16x16));

                        // If resolving the path or checking the file throws, the empty catch means
                        // the license entry is simply omitted. The rest of the menu is still
                        // built.
                        try
                        {
                            if (File.Exists(MyPath.Get(MyPath.Path_LicenseAgreement, MyCultureInfos.Current.FileNameLicenseAgreement).LocalPathAndFile))
                                DropDownItems.Add(new MyMainMenuItem(MainAction.Help_View_LicenseAgreement, MyCult.GetStr(StrID.LicAgree), ImgID.License_16x16));
                        }
                        catch { }

                        // The update section is always added, whether or not any help entries
                        // appeared above it.
                        DropDownItems.Add(new MyMainMenuItem(MainAction.Title, StrID.Update_p));
                        DropDownItems.Add(new MyMainMenuItem(MainAction.Help_CheckForUpdates_Customers,
                            MyCult.GetStr_Dots(StrID.CheckFor_Upd), ImgID.Update_16x16));
                    }
                    break;

                // Returns with the drop-down already cleared, so unknown top-level actions show
                // nothing.
                default: return;
            }
        }
        /// <summary>
        /// Copies items into the drop-down while tidying separators. A separator is added only if
        /// something is already in the drop-down and the last added item was not a separator. Other
        /// items are added only if they are MyMainMenuItem. Separators are matched by exact type.
        /// </summary>
        private void _AddItems(IEnumerable<ToolStripItem> Items)
        {
            // A null sequence adds nothing and leaves the cleared drop-down empty.
            if (Items == null) return;

            Boolean IsLastAdedItemSeparator = false;
            foreach (ToolStripItem j in Items)
            {
                // Leading and doubled separators are rejected here. Example: [separator, A,
                // separator, separator, B] becomes [A, separator, B].
                Boolean Add = j.GetType() == typeof(ToolStripSeparator) ? (DropDownItems.Count > 0 && !IsLastAdedItemSeparator) :
                    ((j as MyMainMenuItem) != null ? (true) : (false));
                if (Add)
                {
                    DropDownItems.Add(j);
                    // Only items that were actually added update this flag, so a rejected item
                    // between two separators does not reset it.
                    IsLastAdedItemSeparator = j.GetType() == typeof(ToolStripSeparator);
                }
            }

            // A trailing separator is removed after the loop, so the drop-down never ends on one.
            // The non-short-circuit & has no side effects here, because both operands are plain
            // reads.
            if (DropDownItems.Count > 0 & IsLastAdedItemSeparator)
                DropDownItems.RemoveAt(DropDownItems.Count - 1);
        }
        #endregion
    }

    /// <summary>
    /// Singleton that keeps the menu bar in sync with program events. Its only public entry point
    /// is the static CreateOrRefreshMenu.
    /// </summary>
    public sealed class MyMainMenu
    {
        #region Construction
        /// <summary>
        /// Creating the instance runs the constructor, which is the only place the event
        /// subscription is made.
        /// </summary>
        private static readonly MyMainMenu _instance = new MyMainMenu();
        /// <summary>
        /// The private constructor ensures the handler is attached once, by the single static
        /// instance.
        /// </summary>
        private MyMainMenu()
        {
            MyEvent.p_ProgramEventHandler += new ProgramEventHandler(_OnProgEvent);
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Rebuilds the menu on Ctrl events whose flag parameter has at least one bit in common
        /// with CtrlFlag.DB_All. Other events and other flags are ignored.
        /// </summary>
        private void _OnProgEvent(Object Sender, ProgramEventArgs e)
        {
            if (e.EventID == ProgramEvent.Ctrl && (e.ParamAs<CtrlFlag>() & CtrlFlag.DB_All) != CtrlFlag.None)
            {
                CreateOrRefreshMenu();
            }
        }
        #endregion

        #region Menu Management : Creation & Enable/Disable
        public static void CreateOrRefreshMenu()
        {
            // Touching _instance makes sure the static initializer has run, and with it the event
            // subscription, before the first refresh. Calling a static method alone does not
            // guarantee this for a class without a static constructor.
            _instance.GetType();

            // Without a live main form there is no MenuStrip to fill, so the call does nothing.
            if (MyEnvironment.MainForm == null || MyEnvironment.MainForm.IsDisposed)
                return;

            MenuStrip MainMenu = MyEnvironment.MainForm.MainMenuStrip;
            // A new renderer is assigned on every refresh so that title and top-level items are
            // drawn by MyMainMenuRenderer.
            MainMenu.Renderer = new MyMainMenuRenderer();
            // Clearing leaves only the MyMainMenuTopLevelItem instances added below on the bar.
            // EnableTopLevelItem relies on this when it casts every item.
            MainMenu.Items.Clear();

            using (MyList<MyMainMenuTopLevelItem> TopLevelItems = new MyList<MyMainMenuTopLevelItem>())
            {
                TopLevelItems.AddRange(new MyMainMenuTopLevelItem[] {            
                new MyMainMenuTopLevelItem(MainAction.Project, StrID.Project),
                new MyMainMenuTopLevelItem(MainAction.Sett_Proj, StrID.Setting_p),
                new MyMainMenuTopLevelItem(MainAction.Help, StrID.Help)}
                );

            // Each drop-down is built once here only to learn whether it would be empty. Empty
            // top-level entries are left off the bar, and non-empty ones are rebuilt again on
            // every opening.
            foreach (MyMainMenuTopLevelItem i in TopLevelItems)
            {
                i.CreateDropDownOnTheFly();
                if (i.DropDownItems.Count > 0)
                    MainMenu.Items.Add(i);
            }
        } // end : using (TopLevelItems)

            // Runs after the bar is filled, so enabling sees the final set of top-level items.
            EnableTopLevelItem();
        }
        /// <summary>
        /// Enables each top-level entry through MyMainAction.IsEnabled. It reads MainForm without a
        /// null check, so it depends on CreateOrRefreshMenu's earlier check. The foreach cast
        /// requires every bar item to be a MyMainMenuTopLevelItem.
        /// </summary>
        private static void EnableTopLevelItem()
        {
            MenuStrip MainMenu = MyEnvironment.MainForm.MainMenuStrip;

            if (MainMenu != null)
            {
                foreach (MyMainMenuTopLevelItem i in MainMenu.Items)
                {
                    i.Enabled = MyMainAction.IsEnabled(i.p_ActionID, i.p_Param);
                }
            }
        }
        #endregion
    }


    /// <summary>
    /// Tells the shared renderer which items need top-level or title styling.
    /// </summary>
    public class MyMainMenuRenderer : MyRenderer
    {
        public override Boolean IsTopLevelItem(ToolStripItem item)
        {
            // Exact type comparison: only MyMainMenuTopLevelItem itself counts, not types derived
            // from it.
            return item.GetType() == typeof(MyMainMenuTopLevelItem);
        }
        public override Boolean IsTitleItem(ToolStripItem item)
        {
            // Any MyMainMenuItem with the Title action is a title row, at any depth. Other item
            // types, such as separators, are never titles.
            MyMainMenuItem ChromosomeItem = item as MyMainMenuItem;
            return ChromosomeItem != null ? (ChromosomeItem.p_ActionID == MainAction.Title) : (false);
        }
    }
}
