/*
 * Builds the description of one cell in a settings grid (column flags, width, text, image, error
 * and highlight state) from a column ID and a row ID, and writes edits made in that cell's combo
 * box or text box back to shared dialog data. State that outlives a call is kept only in the
 * static m_Data. Each instance is a short-lived view made by New, which runs the private
 * constructor for defaults and comparers and then Init, a switch over column and row. The static
 * ComboBox_Action and TextBox_Action handlers build a fresh instance for the cell on every call.
 * They fill the control from m_Data on init and write the chosen value back on change or destroy.
 * The ten feature item rows reach their feature list through the static row table and
 * AccessFeatures, and a real combo change on any row except Object_Category calls
 * m_Data.OnChanged_BaseFld.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace KeyMagic.UserControls
{
    /////////////////////////////////////////////////////////////////
    public class MyGridInfo_StuGeneral
    {
        /// <summary>
        /// Shared by every instance and by the static handlers, and every property accessor below
        /// reads and writes through it. It must be assigned before New or Init reaches a row that
        /// reads it, since nearly every row case dereferences it.
        /// </summary>
        static public MyDlgData_LockSysNewOrChg m_Data;

        /// <summary>
        /// Column and row this instance describes; Init stores them first, and the fill and change
        /// methods switch on m_RowID alone.
        /// </summary>
        public GridColID_StuGeneral m_ColID;
        public GridRowID_StuGeneral m_RowID;

        /// <summary>
        /// Output fields read by the grid to lay out and draw the cell. Init assigns most of them
        /// per case, but ORs into m_CellInfo_Flag and m_Grid_Flag, so those start from the
        /// constructor's None values.
        /// </summary>
        public GridColumnFlag m_Col_Flag;
        public GridCellFlag m_Cell_Flag;//onlyInitFlag
        public CellInfoFlag m_CellInfo_Flag;//onlyInitFlag
        public string m_Cell_Text;
        /// <summary>
        /// Set either directly (Location row) or from the Img object that Init resolves at its end.
        /// </summary>
        public Image m_Cell_Img;
        public bool m_Cell_BackMarked;
        /// <summary>
        /// True marks the cell as being in error; each row derives it from the compatibility,
        /// combination or license checks in m_Data.
        /// </summary>
        public bool m_Cell_OnError;
        public GridFlag m_Grid_Flag;
        public int m_Col_Width;//onlyInitFlag

        /// <summary>
        /// Built in the constructor as closures over this instance; the system comparer reads Loc
        /// when it runs, so sorting reflects the location stored in m_Data at fill time.
        /// </summary>
        MyComparer_WithDelegate<SystemType> m_Comparer_Sys;
        MyComparer_WithDelegate<object> m_Comparer_ObjCat;

        /// <summary>
        /// Loc, Sys, PlanningType, ObjCat and Brand pass straight through to m_Data, so a write
        /// from a change method lands in the shared dialog data at once.
        /// </summary>
        MyLocation Loc
        {
            get { return m_Data.Location; }
            set { m_Data.Location = value; }
        }
        SystemType Sys
        {
            get { return m_Data.Type_Sys; }
            set { m_Data.Type_Sys = value; }
        }
        Sys2Art Sys2Art
        {
            get
            {
                MySysInfo Info;
                Sys2Art r;

                // Returns a mapping only when all three lookups succeed: the system info is found,
                // it is an article system, and the dictionary holds its mapped type. A failure at
                // any step, such as an article system whose mapped type has no entry, gives null.
                if (MySysInfo.TryGet_Info_BySysType(Sys, out Info) && Info.IsArticleSys && MyArtData.m_Dict_SysArt.TryGetValue(Info.m_SysTypeMapped, out r))
                {
                    return r;
                }
                return null;
            }
        }
        /// <summary>
        /// Maps each of the ten feature item rows to (slot index 0–4, isKey), with isKey true for
        /// the Key rows and false for the Cyl rows. A row not in this table makes AccessFeatures
        /// return null.
        /// </summary>
        static MyDictionary<GridRowID_StuGeneral, Tuple<int, bool>> m_dict = new MyDictionary<GridRowID_StuGeneral, Tuple<int, bool>>()
        {
            { GridRowID_StuGeneral.LockSys_Feature_Key_Item0, Tuple.Create(0, true) },
            { GridRowID_StuGeneral.LockSys_Feature_Key_Item1, Tuple.Create(1, true) },
            { GridRowID_StuGeneral.LockSys_Feature_Key_Item2, Tuple.Create(2, true) },
            { GridRowID_StuGeneral.LockSys_Feature_Key_Item3, Tuple.Create(3, true) },
            { GridRowID_StuGeneral.LockSys_Feature_Key_Item4, Tuple.Create(4, true) },
            { GridRowID_StuGeneral.LockSys_Feature_Cyl_Item0, Tuple.Create(0, false) },
            { GridRowID_StuGeneral.LockSys_Feature_Cyl_Item1, Tuple.Create(1, false) },
            { GridRowID_StuGeneral.LockSys_Feature_Cyl_Item2, Tuple.Create(2, false) },
            { GridRowID_StuGeneral.LockSys_Feature_Cyl_Item3, Tuple.Create(3, false) },
            { GridRowID_StuGeneral.LockSys_Feature_Cyl_Item4, Tuple.Create(4, false) },
        };

        /// <summary>
        /// Looks up the row's slot, then asks m_Data.FeatureInfo for the list, passing the isKey
        /// flag first and the index second. canEdit is false on any miss, and null is returned for
        /// unknown rows and missing lists alike.
        /// </summary>
        public MyFeatureList AccessFeatures(GridRowID_StuGeneral RowID, out bool canEdit)
        {
            canEdit = false;
            Tuple<int, bool> IndexAndIsKeyFeature;

            if (!m_dict.TryGetValue(RowID, out IndexAndIsKeyFeature))
            {
                return null;
            }

            MyFeatureList fl;

            if (m_Data.FeatureInfo.TryGetFeatureListByIndex(IndexAndIsKeyFeature.Item2, IndexAndIsKeyFeature.Item1, out fl))
            {
                // Edit permission is decided by m_Data from the currently selected feature and the
                // key/Cyl flag.
                canEdit = m_Data.CanEditFeature(fl.FeatureSel, IndexAndIsKeyFeature.Item2);

                if (!canEdit)
                {
                    // A read-only row whose selection is a default gets a fresh MyFeature carrying
                    // MyOpt.Feature_Default, so it shows the plain default instead of another
                    // default option. This writes into the list itself, not only into the returned
                    // value.
                    if (fl.FeatureSel.IsDefault)
                    {
                        fl.FeatureSel = new MyFeature(fl.Var, string.Empty, MyOpt.Feature_Default);
                    }
                }
                return fl;
            }
            return null;
        }
        /// <summary>
        /// Convenience overload for callers that need only the list; the permission result is
        /// discarded.
        /// </summary>
        public MyFeatureList AccessFeatures(GridRowID_StuGeneral RowID)
        {
            bool canEdit;

            return AccessFeatures(RowID, out canEdit);
        }
        StuPlanningType PlanningType
        {
            get { return m_Data.PlanningType; }
            set { m_Data.PlanningType = value; }
        }
        LockSys_ObjCat ObjCat
        {
            get { return m_Data.ObjCat; }
            set { m_Data.ObjCat = value; }
        }
        string Brand
        {
            get { return m_Data.Brand; }
            set { m_Data.Brand = value; }
        }
        /// <summary>
        /// Private, so instances come only from New, and every instance therefore also passes
        /// through Init. These defaults are overridden per column. The width of 100 survives only
        /// when ColID matches no column case, as with New().
        /// </summary>
        MyGridInfo_StuGeneral()
        {
            m_Cell_Flag = GridCellFlag.None;
            m_CellInfo_Flag = CellInfoFlag.None;
            m_Cell_Text = string.Empty;
            m_Cell_Img = null;
            m_Cell_BackMarked = false;
            m_Cell_OnError = false;
            m_Grid_Flag = GridFlag.None;
            m_Col_Width = 100;

            // compatible systems first, then other classes last, then by display text
            m_Comparer_Sys = new MyComparer_WithDelegate<SystemType>(new ComparerDelegate<SystemType>((SystemType A, SystemType B) =>
            {
                // Orders first by compatibility with the current Loc, then puts non-Other classes
                // before SysClass.Other, then compares display text. Example: A compatible and B
                // not gives -1, so A sorts first whatever the names. Both compatible, with A Other
                // and B not, gives 1. Equal on both tests falls to string comparison.
                bool CompatibleA = Loc.IsCompatible(A);
                bool CompatibleB = Loc.IsCompatible(B);

                if (CompatibleA && !CompatibleB)
                {
                    return -1;
                }
                if (!CompatibleA && CompatibleB)
                {
                    return 1;
                }

                SysClass ClassA = MySysInfo.GetClass(A);
                SysClass ClassB = MySysInfo.GetClass(B);

                if (ClassA == SysClass.Other && ClassB != SysClass.Other)
                {
                    return 1;
                }
                if (ClassA != SysClass.Other && ClassB == SysClass.Other)
                {
                    return -1;
                }
                return MyFldValues.GetDispText(A).CompareTo(MyFldValues.GetDispText(B));
            }));

            // "please select" first, "not defined" last, then by display text
            m_Comparer_ObjCat = new MyComparer_WithDelegate<object>(new ComparerDelegate<object>((object A, object B) =>
            {
                // Both arguments are cast to LockSys_ObjCat, so the sorted list may hold only that
                // enum. Example: PleaseSelect (0) against any other value gives -1. NotDefined (2)
                // against an ordinary value (1) gives 1. Two ordinary values fall through to
                // display text.
                int r = ObjCat_SortRank((LockSys_ObjCat)A).CompareTo(ObjCat_SortRank((LockSys_ObjCat)B));

                if (r != 0)
                {
                    return r;
                }
                return MyFldValues.GetDispText(A).CompareTo(MyFldValues.GetDispText(B));
            }));
        }
        /// <summary>
        /// Every unlisted value shares rank 1, so their mutual order comes only from display text.
        /// </summary>
        static int ObjCat_SortRank(LockSys_ObjCat Value)
        {
            switch (Value)
            {
                case LockSys_ObjCat.ObjCat_PleaseSelect: return 0;
                case LockSys_ObjCat.ObjCat_NotDefined: return 2;
                default: return 1;
            }
        }

        /// <summary>
        /// Runs Init right after construction, so all cell fields are ready when the instance is
        /// returned.
        /// </summary>
        public static MyGridInfo_StuGeneral New(GridColID_StuGeneral ColID, GridRowID_StuGeneral RowID)
        {
            var r = new MyGridInfo_StuGeneral();

            r.Init(ColID, RowID);

            return r;
        }
        /// <summary>
        /// With None for both IDs no column case matches, so only the constructor defaults and the
        /// trailing flag additions of Init apply.
        /// </summary>
        public static MyGridInfo_StuGeneral New()
        {
            return New(GridColID_StuGeneral.None, GridRowID_StuGeneral.None);
        }
        /// <summary>
        /// Two-level switch, column first and row second. Cases either set the deferred Text and
        /// Img objects, resolved at the end, or write m_Cell_Text and m_Cell_Img directly. Text may
        /// hold a StrID or a string, because both end up in MyCult.GetStr_Obj.
        /// </summary>
        public void Init(GridColID_StuGeneral ColID, GridRowID_StuGeneral RowID)
        {
            m_ColID = ColID;
            m_RowID = RowID;

            // ********************************************** Text **********************************************
            object Text = null;
            // Both stay null unless a case sets them; null means the cell keeps what m_Cell_Text
            // or m_Cell_Img already holds, which is how directly written texts survive.
            object Img = null;


            switch (ColID)
            {
                case GridColID_StuGeneral.Desc:
                    {
                        // Label column, flagged CalculateWidth with a starting width of 100.
                        m_Col_Flag = GridColumnFlag.CalculateWidth;
                        m_Col_Width = 100;

                        switch (RowID)
                        {
                            case GridRowID_StuGeneral.Title: Text = StrID.Desc; break;
                            case GridRowID_StuGeneral.System: Text = StrID.System; break;
                            case GridRowID_StuGeneral.PlanningType: Text = StrID.PlanningType; break;
                            case GridRowID_StuGeneral.Location: Text = StrID.Location; break;
                            case GridRowID_StuGeneral.Object_Category: Text = StrID.ObjectCategorie; break;
                            // The Key and Cyl header rows get a bold label only when FeatureInfo
                            // reports HasKey or HasCyl; otherwise Text stays null and the cell
                            // keeps its empty text.
                            case GridRowID_StuGeneral.LockSys_Feature_Key:
                                if (m_Data.FeatureInfo.HasKey)
                                {
                                    Text = MyCult.GetStr(StrID.FixPreset);
                                    m_CellInfo_Flag |= CellInfoFlag.Bold;
                                }
                                break;
                            case GridRowID_StuGeneral.LockSys_Feature_Cyl:
                                if (m_Data.FeatureInfo.HasCyl)
                                {
                                    Text = MyCult.GetStr(StrID.FixPreset);
                                    m_CellInfo_Flag |= CellInfoFlag.Bold;
                                }
                                break;
                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item0:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item1:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item2:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item3:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item4:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item0:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item1:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item2:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item3:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item4:

                                // Item rows show a bullet followed by the feature variable's
                                // description; a row whose list is missing keeps its empty text.
                                var FeatList = AccessFeatures(m_RowID);

                                if (FeatList != null)
                                {
                                    Text = MyCult.GetStr_Format("{0} {1}", '•', FeatList.Var.Desc);
                                }
                                break;
                            case GridRowID_StuGeneral.System_Brand:
                                // Sub-rows share the bullet prefix pattern so they read as
                                // children of the row above.
                                Text = MyCult.GetStr_Format("{0} {1}", '•', StrID.LockSys_Brand);
                                break;
                            case GridRowID_StuGeneral.Protection: Text = StrID.Protection; break;
                            case GridRowID_StuGeneral.Struct_Criteria: Text = MyCult.GetStr_Format("{0} {1}", '•', StrID.Stu_Criteria); break;
                        }
                        break;
                    }
                case GridColID_StuGeneral.Value:
                    {
                        // Value column, 450 wide. Each editable row picks a combo box when m_Data
                        // permits editing, and text plus image otherwise.
                        m_Col_Flag = GridColumnFlag.Ident | GridColumnFlag.DynCtrl;
                        m_Col_Width = 450;

                        switch (RowID)
                        {
                            case GridRowID_StuGeneral.Title: Text = StrID.Value; break;
                            case GridRowID_StuGeneral.System:
                                {
                                    if (m_Data.CanEdit_LockSys_BaseFld)
                                    {
                                        m_Cell_Flag = GridCellFlag.HasComboBox;
                                    }
                                    else
                                    {
                                        m_Cell_Flag = GridCellFlag.HasText | GridCellFlag.HasImage;
                                    }
                                    m_Cell_Text = MyStu.Text_System(Sys, null);
                                    // One image is used for SysClass.Symelor and another for every
                                    // other class; Init converts the ImgID into an Image at its
                                    // end.
                                    Img = MySysInfo.GetClass(Sys) == SysClass.Symelor ? ImgID.IC_SymelorBlack_18 : ImgID.IC_Zeiss_18;
                                    // Error when the stored location does not support the system,
                                    // or MyStu rejects the system with the current planning type.
                                    // The same two tests flag entries in the System combo list.
                                    m_Cell_OnError = (!Loc.IsCompatible(Sys)) || !MyStu.IsCombinationPossible(Sys, PlanningType);
                                    break;
                                }
                            case GridRowID_StuGeneral.PlanningType:
                                if (m_Data.CanEdit_LockSys_BaseFld)
                                {
                                    m_Cell_Flag = GridCellFlag.HasComboBox;
                                }
                                else
                                {
                                    m_Cell_Flag = GridCellFlag.HasText | GridCellFlag.HasImage;
                                }
                                m_Cell_Text = MyFldValues.GetDispText(PlanningType);
                                // Error follows either the system flag or the license flag in
                                // m_Data; the Info column explains the same flags.
                                m_Cell_OnError = m_Data.OnError_Base_Stu_Sys || m_Data.OnError_Base_Stu_License;
                                break;
                            case GridRowID_StuGeneral.Location:
                                {
                                    if (m_Data.CanEdit_LockSys_BaseFld)
                                    {
                                        m_Cell_Flag = GridCellFlag.HasComboBox;
                                    }
                                    else
                                    {
                                        m_Cell_Flag = GridCellFlag.HasText | GridCellFlag.HasImage;
                                    }
                                    m_Cell_Text = Loc.Text;
                                    // Location writes text and image straight from the MyLocation
                                    // object rather than through the deferred Text and Img.
                                    m_Cell_Img = Loc.p_Img;
                                    m_Cell_OnError = (!Loc.IsCompatible(Sys));
                                    break;
                                }
                            case GridRowID_StuGeneral.Object_Category:
                                {
                                    // NotSelPossible is true while PleaseSelect is still stored.
                                    // An editable cell shows a combo box marked as an error until
                                    // a real choice is made. A read-only cell shows the NotDefined
                                    // text instead, and the stored value is left unchanged.
                                    var NotSelPossible = ObjCat == LockSys_ObjCat.ObjCat_PleaseSelect;
                                    var ObjCatText = ObjCat;

                                    if (m_Data.CanEdit_LockSys_Object_Category)
                                    {
                                        m_Cell_Flag = GridCellFlag.HasComboBox;
                                        m_Cell_OnError = NotSelPossible;
                                    }
                                    else
                                    {
                                        m_Cell_Flag = GridCellFlag.HasText | GridCellFlag.HasImage;

                                        if (NotSelPossible)
                                        {
                                            ObjCatText = LockSys_ObjCat.ObjCat_NotDefined;
                                        }
                                    }
                                    m_Cell_Text = MyFldValues.GetDispText(ObjCatText);
                                    break;
                                }
                            case GridRowID_StuGeneral.LockSys_Feature_Key:
                                if (m_Data.FeatureInfo.HasKey)
                                {
                                    Text = MyCult.GetStr(StrID.Key_p);
                                    m_CellInfo_Flag |= CellInfoFlag.Bold;
                                }
                                break;
                            case GridRowID_StuGeneral.LockSys_Feature_Cyl:
                                if (m_Data.FeatureInfo.HasCyl)
                                {
                                    Text = MyCult.GetStr(StrID.Cyl_p);
                                    m_CellInfo_Flag |= CellInfoFlag.Bold;
                                }
                                break;
                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item0:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item1:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item2:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item3:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item4:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item0:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item1:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item2:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item3:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item4:

                                bool canEdit;
                                // canEdit decides combo box or text. AccessFeatures may already
                                // have replaced a read-only default before FeatureSel's image and
                                // text are read here.
                                var FeatList = AccessFeatures(m_RowID, out canEdit);

                                if (FeatList != null)
                                {
                                    if (canEdit)
                                    {
                                        m_Cell_Flag = GridCellFlag.HasComboBox;
                                    }
                                    else
                                    {
                                        m_Cell_Flag = GridCellFlag.HasText | GridCellFlag.HasImage;
                                    }
                                    Img = FeatList.FeatureSel.Img;
                                    Text = FeatList.FeatureSel.Text;
                                    // Feature value cells share the system error flag rather than
                                    // having a check of their own.
                                    m_Cell_OnError = m_Data.OnError_Base_Stu_Sys;
                                }
                                break;
                            case GridRowID_StuGeneral.Protection:
                                {
                                    Text = m_Data.Msg_Protected;
                                    // Highlighting of the protection message follows
                                    // Msg_Protected_Marked from m_Data.
                                    m_Cell_BackMarked = m_Data.Msg_Protected_Marked;
                                    break;
                                }
                            case GridRowID_StuGeneral.System_Brand:
                                {
                                    // Only systems whose class is not SysClass.Symelor get an
                                    // editable text box; otherwise m_Cell_Flag keeps the
                                    // constructor's None and the cell just carries the built brand
                                    // message.
                                    if (MySysInfo.GetClass(Sys) != SysClass.Symelor)
                                        m_Cell_Flag = GridCellFlag.HasTextBox;
                                    Text = m_Data.BuildMsg_System_Brand();
                                    break;
                                }
                            case GridRowID_StuGeneral.Struct_Criteria:
                                {
                                    Text = m_Data.BuildMsg_Criteria();
                                    break;
                                }
                        }
                        break;
                    }
                case GridColID_StuGeneral.Info:
                    {
                        // Info column, 400 wide. A row gets text only when an error or note
                        // applies, and otherwise keeps empty text.
                        m_Col_Flag = GridColumnFlag.IdentDynCtrl | GridColumnFlag.CalculateWidth;
                        m_Col_Width = 400;

                        switch (m_RowID)
                        {
                            case GridRowID_StuGeneral.Location:
                                // The location message appears only when base fields are editable
                                // and the location error flag is set; it reads as the system's
                                // display text, a colon, then the not-supported text.
                                if (m_Data.CanEdit_LockSys_BaseFld && m_Data.OnError_Base_Loc)
                                {
                                    Text = MyCult.GetStr_Format("{0}: {1}", MyFldValues.GetDispText(Sys), StrID.NotSupported_Loc);
                                    m_Cell_OnError = true;
                                }
                                break;
                            case GridRowID_StuGeneral.PlanningType:
                                if (m_Data.CanEdit_LockSys_BaseFld)
                                {
                                    // The system flag is checked first, so when both flags are set
                                    // only the system message shows; the license message needs the
                                    // system flag clear.
                                    if (m_Data.OnError_Base_Stu_Sys)
                                    {
                                        Text = MyCult.GetStr_Format("{0}: {1}", MyFldValues.GetDispText(Sys), StrID.NotSupported_KeyLink);
                                        m_Cell_OnError = true;
                                    }
                                    else if (m_Data.OnError_Base_Stu_License)
                                    {
                                        Text = StrID.InfoCtrl_NoStuLicense;
                                        m_Cell_OnError = true;
                                    }
                                }
                                break;
                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item0:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item1:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item2:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item3:

                            case GridRowID_StuGeneral.LockSys_Feature_Key_Item4:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item0:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item1:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item2:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item3:

                            case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item4:

                                var FeatList = AccessFeatures(m_RowID);

                                if (FeatList != null)
                                {
                                    // A non-default selection gets a note telling whether it is a
                                    // spec feature or an article feature; default selections leave
                                    // the cell empty.
                                    if (!(FeatList.FeatureSel.IsDefault))
                                    {
                                        Text = MyCult.GetStr((FeatList.FeatureSel.IsSpecFeature) ? StrID.InfoCtrl_SystemFeature : StrID.InfoCtrl_ArticleFeature);
                                    }
                                }
                                break;
                        }
                        break;
                    }
            }
            // Deferred resolution: a non-null Text overwrites m_Cell_Text, and a non-null Img
            // overwrites m_Cell_Img.
            if (Text != null)
            {
                m_Cell_Text = MyCult.GetStr_Obj(Text);
            }
            if (Img != null)
            {
                m_Cell_Img = MyImageResource.GetImageObj(Img);
            }

            // Added for every cell, including one made by New() with no matching column.
            m_CellInfo_Flag |= CellInfoFlag.Row_Height_Normal | CellInfoFlag.Cell_Padding_Normal;
            m_Grid_Flag |= GridFlag.Padding_Normal;
        }
        // ********************************************** ComboBox **********************************************
        public static void ComboBox_Action(GridAction Action, MyGridActionArg Arg)
        {
            // selItem: cb.SelectedItemValueAs<T>() oder cb.SelectedItemValueAsObj
            // selIndex: cb.SelectedIndex
            // selDelegateItem: cb.SelectedDelItemValueAs<T>() oder cb.SelectedDelItemValueAsObj
            // selDelegateItemdex: cb.SelectedDelegateAsIndex()

            switch (Action)
            {
                case GridAction.DynCtrl_Init:
                case GridAction.DynCtrl_Chg:
                    {
                        // Both init and change build a fresh instance from the cell's column and
                        // row IDs, so nothing carries over in the instance between the two calls;
                        // continuity lives only in m_Data. The casts require a MyComboBox and the
                        // StuGeneral row and column types.
                        var cb = (MyComboBox)(Arg.p_DynCtrl.m_Ctrl);
                        var Row = (MyGridRow_StuGeneral)(Arg.p_Cell.p_Row);
                        var gi = New(((MyGridCol_StuGeneral)(Arg.p_Cell.p_Col)).m_ID, Row.m_ID);

                        switch (Action)
                        {
                            case GridAction.DynCtrl_Init: gi._ComboBox_Fill(cb); break;
                            case GridAction.DynCtrl_Chg:
                                {
                                    // The base-field notification fires only when _ComboBox_Chg
                                    // reports a real change, and never for Object_Category, where
                                    // the change only updates ObjCat.
                                    if (gi._ComboBox_Chg(cb))
                                    {
                                        if (Row.m_ID != GridRowID_StuGeneral.Object_Category)
                                        {
                                            m_Data.OnChanged_BaseFld();
                                        }
                                    }
                                }
                                break;
                        }
                        break;
                    }
            }
        }
        /// <summary>
        /// Builds the items for the row. Problem entries are flagged with OnError1 rather than left
        /// out, and the list goes to AddListAndSelect with a predicate that matches the stored
        /// value. Rows not handled here add no items.
        /// </summary>
        void _ComboBox_Fill(MyComboBox cb)
        {
            MyList<MyComboBoxItem> Items = new MyList<MyComboBoxItem>();

            switch (m_RowID)
            {
                case GridRowID_StuGeneral.Location:
                    // The loop variable Loc hides the property inside the loop, so IsCompatible is
                    // called on each listed location. The selection lambda after the loop reads
                    // the property and matches the stored location.
                    foreach (MyLocation Loc in MyLocation.List)
                    {
                        var Item = new MyComboBoxItem(Loc, Loc.Text, Loc.p_Img);

                        if (!Loc.IsCompatible(Sys))
                        {
                            Item.SetFlag(ComboBoxItemFlag.OnError1);
                        }
                        Items.Add(Item);
                    }
                    cb.AddListAndSelect(Items, x => ((MyLocation)(x.p_Value)) == Loc);
                    break;
                case GridRowID_StuGeneral.System:
                    // The list comes from MySysInfo.GetList with Location_Mask and the stored Sys,
                    // then is sorted by m_Comparer_Sys. Inside the loop Sys is the loop variable;
                    // the selection lambda uses the property.
                    MyList<SystemType> SysList = MySysInfo.GetList(SysInfoFlag.Location_Mask, Sys);

                    SysList.SortExt(m_Comparer_Sys);

                    foreach (SystemType Sys in SysList)
                    {
                        var Item = new MyComboBoxItem(Sys, MyFldValues.GetDispText(Sys), MyImageResource.GetImage(MySysInfo.GetClass(Sys) == SysClass.Symelor ? ImgID.IC_SymelorBlack_18 : ImgID.IC_Zeiss_18));

                        if (!Loc.IsCompatible(Sys) || !MyStu.IsCombinationPossible(Sys, PlanningType))
                        {
                            Item.SetFlag(ComboBoxItemFlag.OnError1);
                        }
                        Items.Add(Item);
                    }
                    cb.AddListAndSelect(Items, x => ((SystemType)(x.p_Value)) == Sys);
                    break;
                case GridRowID_StuGeneral.PlanningType:
                    // Three fixed planning types are offered. An entry is flagged when MyStu
                    // rejects it with the stored Sys, or when it is KeyLink and the license lacks
                    // HasRight_KeyLink. For example, KeyLink with a fitting system but no such
                    // right is still flagged.
                    foreach (StuPlanningType stuType in new MyList<StuPlanningType>(new[] { StuPlanningType.Conventional, StuPlanningType.Conventional_E, StuPlanningType.KeyLink }))
                    {
                        var Item = new MyComboBoxItem(stuType, MyFldValues.GetDispText(stuType));
                        bool OnError;

                        if (MyStu.IsCombinationPossible(Sys, stuType))
                        {
                            if (stuType == StuPlanningType.KeyLink && !MyLicLoader.Stat.HasRight_KeyLink)
                            {
                                OnError = true;
                            }
                            else
                            {
                                OnError = false;
                            }
                        }
                        else
                        {
                            OnError = true;
                        }
                        if (OnError)
                        {
                            Item.SetFlag(ComboBoxItemFlag.OnError1);
                        }
                        Items.Add(Item);
                    }
                    cb.AddListAndSelect(Items, x => PlanningType == ((StuPlanningType)(x.p_Value)));
                    break;
                case GridRowID_StuGeneral.Object_Category:
                    // m_Comparer_ObjCat sorts PleaseSelect first, but it is offered only while it
                    // is still the stored value and is flagged when shown. Once a real category is
                    // stored, PleaseSelect cannot be chosen again.
                    MyList<object> ObjCats = MyFldValues.GetList(FldValueListType.LockSys_ObjCat);

                    ObjCats.SortExt(m_Comparer_ObjCat);

                    foreach (LockSys_ObjCat ObjCatValue in ObjCats)
                    {
                        if (ObjCatValue != LockSys_ObjCat.ObjCat_PleaseSelect || ObjCat == LockSys_ObjCat.ObjCat_PleaseSelect)
                        {
                            var Item = new MyComboBoxItem(ObjCatValue, MyFldValues.GetDispText(ObjCatValue));

                            if (ObjCatValue == LockSys_ObjCat.ObjCat_PleaseSelect)
                            {
                                Item.SetFlag(ComboBoxItemFlag.OnError1);
                            }
                            Items.Add(Item);
                        }
                    }
                    cb.AddListAndSelect(Items, x => ((LockSys_ObjCat)(x.p_Value)) == ObjCat);
                    break;
                case GridRowID_StuGeneral.LockSys_Feature_Key_Item0:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item1:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item2:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item3:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item4:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item0:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item1:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item2:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item3:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item4:

                    bool canEdit;
                    var FeatList = AccessFeatures(m_RowID, out canEdit);

                    if (FeatList != null)
                    {
                        MyFeature FeatSel;
                        MyList<MyFeature> LM;

                        // Keep and Reset are offered only when an existing record (Mode_New false)
                        // is being changed, the row is editable and m_Data.HasAnyKeyOrCyl. A
                        // stored plain Feature_Default maps to the Keep object itself, so the
                        // selection predicate can find it in the list. Any other selection stays
                        // as stored.
                        if (m_Data.Mode_New == false && canEdit == true && m_Data.HasAnyKeyOrCyl)
                        {// on change only: offer default_keep & default_reset instead of the plain default
                            MyFeature Feat_Default_Keep = new MyFeature(FeatList.Var, string.Empty, MyOpt.Feature_Default_Keep);
                            MyFeature Feat_Default_Reset = new MyFeature(FeatList.Var, string.Empty, MyOpt.Feature_Default_Reset);

                            LM = new MyList<MyFeature>(new[] { Feat_Default_Keep, Feat_Default_Reset });

                            if (FeatList.FeatureSel.m_opt == MyOpt.Feature_Default)
                            {
                                FeatSel = Feat_Default_Keep;
                            }
                            else
                            {
                                FeatSel = FeatList.FeatureSel;
                            }
                        }
                        else
                        {
                            // Otherwise the list starts with one fresh plain default, and the
                            // stored selection is the one to select.
                            LM = new MyList<MyFeature>(new MyFeature(FeatList.Var, string.Empty, MyOpt.Feature_Default));
                            FeatSel = FeatList.FeatureSel;
                        }

                        // On a protected record spec features are filtered out, so only article
                        // features follow the default entries.
                        if (m_Data.IsProtected)
                        {
                            LM.AddRange(from x in FeatList.ListFeature where !(x.IsSpecFeature) select x); //only pure article Features allowed
                        }
                        else
                        {
                            LM.AddRange(FeatList.ListFeature);
                        }
                        foreach (MyFeature Feat in LM)
                        {
                            var Item = new MyComboBoxItem(Feat, Feat.Text, Feat.Img);

                            Items.Add(Item);
                        }
                        cb.AddListAndSelect(Items, x => ((MyFeature)(x.p_Value)) == FeatSel);
                        break;

                    }

                    break;
            }
        }
        /// <summary>
        /// Reads the selected value as the row's type and writes it through the property into
        /// m_Data only when it differs. It returns true only then, and false for unchanged values
        /// and unhandled rows.
        /// </summary>
        bool _ComboBox_Chg(MyComboBox cb)
        {
            switch (m_RowID)
            {
                case GridRowID_StuGeneral.Location:
                    {
                        var gl = cb.SelectedItemValueAs<MyLocation>();

                        if (Loc != gl)
                        {
                            Loc = gl;
                            return true;
                        }
                        break;
                    }
                case GridRowID_StuGeneral.System:
                    {
                        var ST = cb.SelectedItemValueAs<SystemType>();

                        if (Sys != ST)
                        {
                            Sys = ST;
                            return true;
                        }
                        break;
                    }
                case GridRowID_StuGeneral.PlanningType:
                    {
                        var U = cb.SelectedItemValueAs<StuPlanningType>();

                        if (PlanningType != U)
                        {
                            PlanningType = U;
                            return true;
                        }
                        break;
                    }
                case GridRowID_StuGeneral.Object_Category:
                    {
                        var F = cb.SelectedItemValueAs<LockSys_ObjCat>();

                        if (ObjCat != F)
                        {
                            ObjCat = F;
                            return true;
                        }
                        break;
                    }
                case GridRowID_StuGeneral.LockSys_Feature_Key_Item0:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item1:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item2:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item3:

                case GridRowID_StuGeneral.LockSys_Feature_Key_Item4:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item0:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item1:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item2:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item3:

                case GridRowID_StuGeneral.LockSys_Feature_Cyl_Item4:

                    // Feature rows store the chosen MyFeature in the list's FeatureSel. Choosing
                    // Keep or Reset stores those option objects as the selection.
                    var FeatList = AccessFeatures(m_RowID);

                    if (FeatList != null)
                    {
                        var F = cb.SelectedItemValueAs<MyFeature>();

                        if (FeatList.FeatureSel != F)
                        {
                            FeatList.FeatureSel = F;
                            return true;
                        }
                    }

                    break;
            }
            return false;
        }
        // ********************************************** TextBox **********************************************
        static public void TextBox_Action(GridAction Action, MyGridActionArg Arg)
        {
            if (Action == GridAction.DynCtrl_Init || Action == GridAction.DynCtrl_Destroy)
            {
                // Only init and destroy are handled: init loads the starting text, and destroy
                // commits the edit, so the value is written when the control is torn down. A null
                // control shows the debug message box and nothing is done.
                var Ctrl = (MyDynCtrl_TextBox)(Arg.p_DynCtrl);
                var Row = (MyGridRow_StuGeneral)(Arg.p_Cell.p_Row);
                var Col = (MyGridCol_StuGeneral)(Arg.p_Cell.p_Col);

                if (Ctrl == null)
                {
                    MyEnvironment.ShowDebugMsgBox();
                    return;
                }
                var gi = New(Col.m_ID, Row.m_ID);

                switch (Action)
                {
                    case GridAction.DynCtrl_Init: gi._TextBox_Fill(Ctrl); break;
                    case GridAction.DynCtrl_Destroy:
                        {
                            gi._TextBox_Chg(Ctrl);
                            break;
                        }
                }
            }
        }
        void _TextBox_Fill(MyDynCtrl_TextBox dtb)
        {
            switch (m_RowID)
            {
                case GridRowID_StuGeneral.System_Brand:
                    // Only System_Brand has a text box. Its starting text is the stored Brand,
                    // which _TextBox_Chg later compares against.
                    dtb.m_Text_Initial = Brand;
                    break;
            }
        }
        bool _TextBox_Chg(MyDynCtrl_TextBox dtb)
        {
            if (dtb.m_Cancled)
            {
                return false;//verwerfen
            }

            // The text is trimmed before comparison. Example: initial "AB" and entered " AB " trim
            // to equal values, so the method returns false and Brand is untouched; entered "AC"
            // sets Brand to "AC" and returns true.
            var FinalText = dtb.m_Text.Trim();

            if (dtb.m_Text_Initial != FinalText)
            {
                switch (m_RowID)
                {
                    case GridRowID_StuGeneral.System_Brand:
                        Brand = FinalText;
                        break;
                }
                // True for any row whose text changed, although only System_Brand writes a value.
                return true;
            }
            return false;
        }


    }
}
