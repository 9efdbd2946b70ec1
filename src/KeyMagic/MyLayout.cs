/*
 * Describes one view built from a LayoutID plus optional arguments: the title source, the icon,
 * which tree and toolbar strip to show, and which user-control type fills each grid slot
 * (UserCtrlID). The constructor fills all of this statically, first per ID and then with shared
 * defaults. Layouts flagged QryUserCtrlTypeDynamic need a later InitDynamic call, which replaces
 * the slot map based on dialog data or the currently selected database records. Table-based
 * layouts get their chain of module tables by splitting the LayoutID name at underscores;
 * p_BaseTbl, p_PrevTbl and p_Tbl expose positions in that chain. Callers then read slots through
 * GetUserCtrlType and overview entries through GetOverviewInfos.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using KeyMagic.Sources.Journal;
using KeyMagic.Sources.Printing;
using KeyMagic.Types;
using KeyMagic.UserControls;
using KeyMagic.UserControls.MyTwoGridCtrl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MyRecB = KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>.MyRecB;

namespace KeyMagic
{
    /// <summary>
    /// Instances come from the New overloads or the constructors. p_Param carries the caller's
    /// arguments, and both the constructor and InitDynamic search it by runtime type rather than by
    /// position.
    /// </summary>
    public class MyLayout
    {
        /// <summary>
        /// Set once by the constructor. CompareTo orders by it first, and InitDynamic and the
        /// static Has* helpers switch on it.
        /// </summary>
        public LayoutID p_ID
        {
            get;
            set;
        }

        /// <summary>
        /// Cases that never assign it leave TreeID.Unknown. The shared tail of the constructor then
        /// replaces it with the enum parsed from the part of the LayoutID name before the first
        /// underscore.
        /// </summary>
        public TreeID p_TreeID
        {
            get;
            set;
        }

        /// <summary>
        /// Cases that never assign it leave StripID.Unknown. The tail then derives it from
        /// p_TreeID, after any tree fallback has run.
        /// </summary>
        public StripID p_StripID
        {
            get;
            set;
        }

        /// <summary>
        /// The four-element initializer never survives: the constructor assigns the Args array,
        /// which is null for New(ID) and an empty array when no arguments are given. AddSubLay
        /// replaces it again, and FindParam searches it.
        /// </summary>
        public object[] p_Param = new object[4];
        /// <summary>
        /// Module tables parsed from the LayoutID name by ExtractTbls, in name order. It stays null
        /// for layouts that are not table-based, which makes p_BaseTbl, p_PrevTbl and p_Tbl return
        /// null.
        /// </summary>
        private MyList<MyTblMain_Module> m_TblList;
        /// <summary>
        /// When non-null, GetOverviewInfos lists exactly these tables. The screen-matrix and
        /// structure cases point it at the same list instance as m_TblList, so the last table is
        /// listed too.
        /// </summary>
        private MyList<MyTblMain_Module> m_TblList_Overview;
        /// <summary>
        /// Maps each grid slot to the control type to create there. Dictionary.Add throws on a
        /// repeated key, so each constructor case adds a slot at most once, and the shared defaults
        /// check ContainsKey first.
        /// </summary>
        private Dictionary<UserCtrlID, Type> m_SubLayDict = new Dictionary<UserCtrlID, Type>();
        /// <summary>
        /// Starts as the caller's flags. Some constructor cases OR in QryUserCtrlTypeDynamic or
        /// ArticleInOverview; no code here removes a bit.
        /// </summary>
        private LayoutFlag m_Flag;
        /// <summary>
        /// Holds either a StrID or an already finished string, and p_Text converts it on every
        /// read. It stays null for cases that never assign it, such as OpenProj_General, Replace or
        /// the export steps.
        /// </summary>
        private object m_TextObj;

        /// <summary>
        /// Cases that never assign an icon keep this value, for example Sort, Wait, SaveLocation or
        /// Update_General.
        /// </summary>
        private ImgID m_ImgID = ImgID.Warning1_16x16;
        private System.Drawing.Image m_Img;

        /// <summary>
        /// Passes a null array explicitly, so p_Param becomes null rather than empty. FindParam
        /// copes with that and returns default.
        /// </summary>
        public static MyLayout New(LayoutID ID)
        {
            return new MyLayout(ID, LayoutFlag.None, (object[])null);
        }

        /// <summary>
        /// Calls the three-argument constructor with no trailing values, so Args arrives as an
        /// empty array, not null.
        /// </summary>
        public static MyLayout New(LayoutID ID, LayoutFlag Flag)
        {
            return new MyLayout(ID, Flag);
        }

        public static MyLayout New(LayoutID ID, LayoutFlag Flag, params object[] Args)
        {
            return new MyLayout(ID, Flag, Args);
        }

        /// <summary>
        /// No-flag variant. C# overload resolution picks it whenever the second argument is not a
        /// LayoutFlag.
        /// </summary>
        public static MyLayout New(LayoutID ID, params object[] Args)
        {
            return new MyLayout(ID, LayoutFlag.None, Args);
        }

        /// <summary>
        /// Builds one default layout per ID, in the order of LayIDs. Each uses the (ID, params)
        /// constructor with no flags and an empty argument array. No IDs gives an empty list.
        /// </summary>
        public static IEnumerable<MyLayout> New(params LayoutID[] LayIDs)
        {
            MyList<MyLayout> pList = new MyList<MyLayout>();
            foreach (LayoutID LayID in LayIDs)
            {
                pList.Add(new MyLayout(LayID));
            }
            return pList;
        }

        /// <summary>
        /// Works in two passes: a per-ID switch sets what differs, and a second switch fills the
        /// remaining slot, tree and strip defaults. The ID name is converted to a string once,
        /// because both ExtractTbls and the tree fallback parse it.
        /// </summary>
        public MyLayout(LayoutID ID, LayoutFlag Flag, params object[] Args)
        {
            p_ID = ID;
            p_Param = Args;
            p_TreeID = TreeID.Unknown;
            p_StripID = StripID.Unknown;
            m_TblList = null;
            m_TblList_Overview = null;
            m_Flag = Flag;
            string IDStr = ID.ToString();

            // Each case sets only what it needs. Anything it leaves unset is either filled by the
            // second switch below or keeps its field default, such as a null title or the warning
            // icon.
            switch (ID)
            {
                // Empty title and transparent icon. Only the tree slot is set here, and tree and
                // strip are both set to UseFormID.
                case LayoutID.HeavyLoad:
                case LayoutID.Dummy:
                    {
                        m_TextObj = string.Empty;
                        m_ImgID = ImgID.Transparent_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Unlike HeavyLoad, Row1_Col1 stays empty, so GetUserCtrlType returns null for it.
                // Row1_Col2 is set explicitly to the image control.
                case LayoutID.HeavyLoad_NoTree:
                    {
                        m_TextObj = string.Empty;
                        m_ImgID = ImgID.Transparent_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Image));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // p_TreeID stays Unknown here, so the tail parses "Start" from the name. If that
                // yields TreeID.Start, the strip then becomes StripID.Start.
                case LayoutID.Start_Lru:
                    {
                        m_TextObj = StrID.Project_p;
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_LruFiles));
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_LatestInfos));
                        break;
                    }
                // The four info cases differ only in their title StrID. All of them share
                // MyCtrl_ProgInfos in Row1_Col2 and take tree and strip from UseFormID.
                case LayoutID.Infos_Prog:
                    {
                        m_TextObj = StrID.Info_p;
                        m_ImgID = ImgID.Infos_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgInfos));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Infos_License:
                    {
                        m_TextObj = StrID.License;
                        m_ImgID = ImgID.Infos_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgInfos));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Infos_Article:
                    {
                        m_TextObj = StrID.Article;
                        m_ImgID = ImgID.Infos_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgInfos));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Infos_Project:
                    {
                        m_TextObj = StrID.Project;
                        m_ImgID = ImgID.Infos_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgInfos));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Leaves tree and strip unset. The tail reads the prefix "Proj", and TreeID.Proj
                // maps to the ProjectAndModule strip.
                case LayoutID.Proj_Modules:
                    {
                        m_TextObj = StrID.MainMenu;
                        m_ImgID = ImgID.Home_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ModulesMenu));
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_LatestInfos));
                        break;
                    }
                // Single-module screens. For a name without underscores such as Key, ExtractTbls
                // yields one table, so p_BaseTbl and p_Tbl are that module and p_PrevTbl is null.
                // Title, icon and image come from that table.
                case LayoutID.LockSys:
                case LayoutID.Key:
                case LayoutID.Cyl:
                case LayoutID.Person:
                case LayoutID.Build:
                case LayoutID.JourKey:
                case LayoutID.JourCyl:
                case LayoutID.JourOrd:
                case LayoutID.Order:
                    {
                        m_TblList = ExtractTbls(IDStr);
                        m_TextObj = p_Tbl.p_TextPlural;
                        m_ImgID = p_Tbl.p_ImgID;
                        m_Img = p_Tbl.p_Img;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ModuleMask));
                        // Only Key and Cyl add the overview control and an article entry for
                        // GetOverviewInfos. The other module screens receive the image control in
                        // Row2_Col1 from the tail.
                        switch (ID)
                        {
                            case LayoutID.Key:
                            case LayoutID.Cyl:
                                {
                                    m_Flag |= LayoutFlag.ArticleInOverview;
                                    m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Overview));
                                    break;
                                }
                        }
                        // The journal layouts use TreeID.Journal instead of a tree parsed from
                        // their prefix. The tail then maps Journal to the ProjectAndModule strip.
                        switch (ID)
                        {
                            case LayoutID.JourKey:
                            case LayoutID.JourCyl:
                            case LayoutID.JourOrd:
                                {
                                    p_TreeID = TreeID.Journal;
                                    break;
                                }
                        }

                        break;
                    }
                // Module lists reached under a lock system. QryUserCtrlTypeDynamic makes
                // InitDynamic rebuild the slots once the selected lock system is known. The module
                // mask added here stays only if InitDynamic leaves the map untouched.
                case LayoutID.LockSys_Key:
                case LayoutID.LockSys_Cyl:
                case LayoutID.LockSys_Order:
                case LayoutID.LockSys_KeySuiting:
                case LayoutID.LockSys_CylSuiting:
                    {
                        // For LockSys_Key this yields [LockSys, Key]. p_BaseTbl is then LockSys,
                        // and p_Tbl, whose text and icon are used here, is Key.
                        m_TblList = ExtractTbls(IDStr);
                        m_Flag |= LayoutFlag.QryUserCtrlTypeDynamic;

                        m_TextObj = p_Tbl.p_TextPlural;
                        m_ImgID = p_Tbl.p_ImgID;
                        m_Img = p_Tbl.p_Img;
                        switch (ID)
                        {
                            case LayoutID.LockSys_Key:
                            case LayoutID.LockSys_Cyl:
                                {
                                    m_Flag |= LayoutFlag.ArticleInOverview;
                                    break;
                                }
                        }

                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Overview));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ModuleMask));

                        break;
                    }
                // Relation views such as Key_Person or LockSys_Key_Person. p_PrevTbl is the table
                // whose current record owns the relation, and p_Tbl is the related table.
                // InitDynamic later picks a two-grid control, a single-grid control or an info
                // message for Row1_Col2.
                case LayoutID.LockSys_Assignment:
                case LayoutID.LockSys_Key_Assignment:
                case LayoutID.LockSys_Cyl_Assignment:
                case LayoutID.LockSys_Order_Assignment:
                case LayoutID.LockSys_Key_KeySuiting:
                case LayoutID.LockSys_Key_Cyl_SideA:
                case LayoutID.LockSys_Key_Cyl_SideB:
                case LayoutID.LockSys_Key_Person:
                case LayoutID.LockSys_Key_Build:
                case LayoutID.LockSys_Key_JourKey:
                case LayoutID.LockSys_Key_Order:
                case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                case LayoutID.LockSys_Cyl_Key_SideA:
                case LayoutID.LockSys_Cyl_Key_SideB:
                case LayoutID.LockSys_Cyl_Person:
                case LayoutID.LockSys_Cyl_Order:
                case LayoutID.LockSys_Cyl_Build:
                case LayoutID.LockSys_Cyl_JourCyl:
                case LayoutID.LockSys_Order_Key:
                case LayoutID.LockSys_Order_Cyl:
                case LayoutID.LockSys_Order_JourOrd:
                case LayoutID.LockSys_KeySuiting_CylSuiting:
                case LayoutID.LockSys_KeySuiting_Key:
                case LayoutID.LockSys_CylSuiting_KeySuiting:
                case LayoutID.LockSys_CylSuiting_Cyl_SideA:
                case LayoutID.LockSys_CylSuiting_Cyl_SideB:
                case LayoutID.Key_Cyl_SideA:
                case LayoutID.Key_Cyl_SideB:
                case LayoutID.Key_KeySuiting:
                case LayoutID.Key_Person:
                case LayoutID.Key_Build:
                case LayoutID.Key_JourKey:
                case LayoutID.Key_Order:
                case LayoutID.Cyl_CylSuiting_SideA:
                case LayoutID.Cyl_CylSuiting_SideB:
                case LayoutID.Cyl_Key_SideA:
                case LayoutID.Cyl_Key_SideB:
                case LayoutID.Cyl_Person:
                case LayoutID.Cyl_Build:
                case LayoutID.Cyl_JourCyl:
                case LayoutID.Cyl_Order:
                case LayoutID.Person_Key:
                case LayoutID.Person_Cyl:
                case LayoutID.Person_Build:
                case LayoutID.Person_JourKey:
                case LayoutID.Build_Key:
                case LayoutID.Build_Person:
                case LayoutID.Build_Cyl:
                case LayoutID.Order_Key:
                case LayoutID.Order_Cyl:
                case LayoutID.Order_JourOrd:
                    {
                        m_TblList = ExtractTbls(IDStr);
                        m_Flag |= LayoutFlag.QryUserCtrlTypeDynamic;

                        // Side-specific relations get a title of the form "<item>: <side>" through
                        // MyCult.GetStr_Format, finished at construction time. Relations without a
                        // case here fall back to the related table's plural text.
                        switch (ID)
                        {
                            case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                            case LayoutID.Cyl_CylSuiting_SideA:
                                {
                                    m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Suiting, StrID.SideA_or_AequalB);
                                    break;
                                }
                            case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                            case LayoutID.Cyl_CylSuiting_SideB:
                                {
                                    m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Suiting, StrID.SideB);
                                    break;
                                }
                            case LayoutID.LockSys_Key_Cyl_SideA:
                            case LayoutID.LockSys_CylSuiting_Cyl_SideA:
                            case LayoutID.Key_Cyl_SideA:
                                {
                                    m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Cyl, StrID.SideA_or_AequalB);
                                    break;
                                }
                            case LayoutID.LockSys_Key_Cyl_SideB:
                            case LayoutID.LockSys_CylSuiting_Cyl_SideB:
                            case LayoutID.Key_Cyl_SideB:
                                {
                                    m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Cyl, StrID.SideB);
                                    break;
                                }
                            case LayoutID.LockSys_Cyl_Key_SideA:
                            case LayoutID.Cyl_Key_SideA:
                                {
                                    m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Key, StrID.SideA_or_AequalB);
                                    break;
                                }
                            case LayoutID.LockSys_Cyl_Key_SideB:
                            case LayoutID.Cyl_Key_SideB:
                                {
                                    m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Key, StrID.SideB);
                                    break;
                                }
                            // Key-suiting relations use only the suiting text, with no side part.
                            case LayoutID.LockSys_Key_KeySuiting:
                            case LayoutID.Key_KeySuiting:
                                {
                                    m_TextObj = MyCult.GetStr(StrID.Suiting);
                                    break;
                                }
                            // Stored as a StrID, so p_Text looks it up only when it is read.
                            case LayoutID.LockSys_Assignment:
                                {
                                    m_TextObj = StrID.LockSysAssignment;
                                    break;
                                }
                            default:
                                {
                                    m_TextObj = p_Tbl.p_TextPlural;
                                    break;
                                }
                        }

                        // The assignment layout uses a fixed assignment icon. Every other relation
                        // takes its icon and image from p_Tbl.
                        if (ID == LayoutID.LockSys_Assignment)
                        {
                            m_ImgID = ImgID.LockSysAssignment_16x16;
                            m_Img = MyImageResource.GetImage(ImgID.LockSysAssignment_16x16);
                        }
                        else
                        {
                            m_ImgID = p_Tbl.p_ImgID;
                            m_Img = p_Tbl.p_Img;
                        }

                        // Row1_Col2 starts as the two-grid control. InitDynamic may replace it
                        // with a single grid or an info message.
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Overview));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_TwoGrid));
                        break;
                    }
                // Both table lists refer to the same instance, so GetOverviewInfos lists every
                // extracted table rather than all but the last.
                case LayoutID.LockSys_ScreenMatrix:
                case LayoutID.Key_ScreenMatrix:
                case LayoutID.Cyl_ScreenMatrix:
                    {
                        m_TblList = m_TblList_Overview = ExtractTbls(IDStr);
                        m_Flag |= LayoutFlag.QryUserCtrlTypeDynamic;
                        m_TextObj = StrID.KeyPlan;
                        m_ImgID = ImgID.Matrix;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Overview));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Matrix));
                        break;
                    }
                // No Row1_Col2 is set here, so the tail fills it with MyCtrl_Image. InitDynamic
                // later chooses between the structure info control and an info message.
                case LayoutID.LockSys_StructInfo:
                case LayoutID.Key_StructInfo:
                case LayoutID.Cyl_StructInfo:
                    {
                        m_TblList = m_TblList_Overview = ExtractTbls(IDStr);
                        m_Flag |= LayoutFlag.QryUserCtrlTypeDynamic;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Overview));
                        m_TextObj = StrID.Struct;
                        m_ImgID = ImgID.Struct_16x16;
                        break;
                    }
                // Title and icon describe the selected structure node. That description needs a
                // MyCtrlData_Struct among the arguments.
                case LayoutID.LockSys_StructItem:
                case LayoutID.LockSys_StructOverview:
                case LayoutID.LockSys_StructOverviewMixed:
                case LayoutID.LockSys_StructMatrix:
                case LayoutID.Key_StructItem:
                case LayoutID.Key_StructOverview:
                case LayoutID.Key_StructOverviewMixed:
                case LayoutID.Key_StructMatrix:
                case LayoutID.Cyl_StructItem:
                case LayoutID.Cyl_StructOverview:
                case LayoutID.Cyl_StructOverviewMixed:
                case LayoutID.Cyl_StructMatrix:
                    {
                        m_TblList = m_TblList_Overview = ExtractTbls(IDStr);
                        m_Flag |= LayoutFlag.QryUserCtrlTypeDynamic;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        MyCtrlData_Struct pCtrData = MyTools.FindParam<MyCtrlData_Struct>(p_Param);
                        // Without that data only the tree slot is set and the title stays null.
                        // The tail then adds the image control to Row2_Col1 and Row1_Col2.
                        if (pCtrData == null)
                        {
                            break;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Overview));
                        // Node_Short requests the short node text. The tuple's Item1 becomes the
                        // title and Item2 the icon.
                        Tuple<string, ImgID> NodeInfo = pCtrData.m_stu_yn.GetTreeNode_Info(StructTreeNodeInfoMode.Node_Short, pCtrData.m_item_id, pCtrData.m_hg, pCtrData.m_g);
                        m_TextObj = NodeInfo.Item1;
                        m_ImgID = NodeInfo.Item2;
                        break;
                    }
                // Parent node for fixed addresses. It sets only the tree slot, so Row1_Col2 gets
                // the image control from the tail.
                case LayoutID.Sett_Prog_Address_Fix_Parent:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Addr_Fix_p);
                        m_ImgID = ImgID.Address_16x16;
                        m_Img = KeyMagic.Properties.Resources.Address_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Sett_Prog_Address_Other_Parent:
                    {
                        // InProgSett selects the other-addresses title inside program settings and
                        // the generic addresses title elsewhere. Missing data falls back to the
                        // other-addresses title.
                        MyDlgData_ProgSettAddress pData = FindParam<MyDlgData_ProgSettAddress>();
                        if (pData != null)
                        {
                            m_TextObj = MyCult.GetStr(pData.InProgSett ? StrID.Addr_Other_p : StrID.Address_p);
                        }
                        else
                        {
                            m_TextObj = MyCult.GetStr(StrID.Addr_Other_p);
                        }
                        m_ImgID = ImgID.Address_16x16;
                        m_Img = KeyMagic.Properties.Resources.Address_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Sett_Prog_Address_Fix:
                case LayoutID.Sett_Prog_Address_Other:
                    {
                        // With MyCtrlSetAddrData present, the title is the address description and
                        // the icon the address icon. Without it the title stays null and the icon
                        // keeps its default.
                        MyCtrlSetAddrData pAddrData = FindParam<MyCtrlSetAddrData>();
                        if (pAddrData != null)
                        {
                            m_TextObj = pAddrData.Address.AddrDesc;
                            m_ImgID = ImgID.Address_16x16;
                            m_Img = KeyMagic.Properties.Resources.Address_16x16;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyCtrl_SettAddr));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Login and the license screens have no tree slot, and their content sits in
                // Row1_Col2. p_TreeID stays Unknown, so the tail parses a tree from the ID name.
                case LayoutID.Login:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Registration);
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Login));
                        break;
                    }
                case LayoutID.License:
                    {
                        m_TextObj = MyCult.GetStr(StrID.License);
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_License));
                        break;
                    }
                case LayoutID.LicenseData:
                    {
                        m_TextObj = MyCult.GetStr(StrID.License);
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_LicenseData));
                        break;
                    }
                // Parent nodes for privileges and users only fill the tree slot. Their Row1_Col2
                // becomes the image control in the tail.
                case LayoutID.SettProg_Privilege_System_Parent:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Priv_Fix_p);
                        m_ImgID = ImgID.Privilege_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_Privilege_Custom_Parent:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Priv_Other_p);
                        m_ImgID = ImgID.Privilege_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // System and custom privilege items share MyCtrl_ProgSettPrivileges. When a
                // MyProgSett_PrivilegeItem was passed, its record's name becomes the title.
                case LayoutID.SettProg_Privilege_System:
                    {
                        MyProgSett_PrivilegeItem Item = FindParam<MyProgSett_PrivilegeItem>();
                        if (Item != null)
                        {
                            m_TextObj = Item.p_Rec.p_Name;
                            m_ImgID = ImgID.Privilege_16x16;
                        }

                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgSettPrivileges));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_Privilege_Custom:
                    {
                        MyProgSett_PrivilegeItem Item = FindParam<MyProgSett_PrivilegeItem>();
                        if (Item != null)
                        {
                            m_TextObj = Item.p_Rec.p_Name;
                            m_ImgID = ImgID.Privilege_16x16;
                        }

                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgSettPrivileges));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_User_System_Parent:
                    {
                        m_TextObj = MyCult.GetStr(StrID.User_Fix_p);
                        m_ImgID = ImgID.User_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_User_Custom_Parent:
                    {
                        m_TextObj = MyCult.GetStr(StrID.User_Other_p);
                        m_ImgID = ImgID.User_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // System and custom user items share MyCtrl_User. The name of the passed
                // MyProgSett_UserItem record becomes the title when present; otherwise the title
                // stays null.
                case LayoutID.SettProg_User_System:
                    {
                        MyProgSett_UserItem Item = FindParam<MyProgSett_UserItem>();
                        if (Item != null)
                        {
                            m_TextObj = Item.p_Rec.p_Name;
                            m_ImgID = ImgID.User_16x16;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_User));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_User_Custom:
                    {
                        MyProgSett_UserItem Item = FindParam<MyProgSett_UserItem>();
                        if (Item != null)
                        {
                            m_TextObj = Item.p_Rec.p_Name;
                            m_ImgID = ImgID.User_16x16;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_User));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Status-change screens share one title and icon, and the control is chosen per
                // module. The inner switch covers all three IDs of the outer case.
                case LayoutID.State_Key:
                case LayoutID.State_Cyl:
                case LayoutID.State_Ord:
                    {
                        m_TextObj = MyCult.GetStr(StrID.StatChg);
                        m_ImgID = ImgID.StatusChange_16x16;
                        switch (ID)
                        {
                            case LayoutID.State_Key:
                                {
                                    m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_State_Key));
                                    break;
                                }
                            case LayoutID.State_Cyl:
                                {
                                    m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_State_Cyl));
                                    break;
                                }
                            case LayoutID.State_Ord:
                                {
                                    m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_State_Ord));
                                    break;
                                }
                            default:
                                {
                                    throw new Exception();
                                }
                        }
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Sets only the icon and the control; m_TextObj stays null.
                case LayoutID.OpenProj_General:
                    {
                        m_ImgID = ImgID.New_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_OpenProj));
                        break;
                    }
                // Copy, split and transfer screens. InitDynamic also handles the split and
                // transfer IDs, but only when the caller passed QryUserCtrlTypeDynamic, because
                // these cases do not add it.
                case LayoutID.Copy_General:
                    {
                        m_TextObj = StrID.Copy;
                        m_ImgID = ImgID.Cpy_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProgSettingsGeneral.MyCtrl_Copy));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Copy_Split_Key:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Split_Key);
                        m_ImgID = ImgID.Cpy_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProgSettingsGeneral.MyCtrl_Split));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Copy_Split_Cyl:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Split_Cyl);
                        m_ImgID = ImgID.Cpy_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProgSettingsGeneral.MyCtrl_Split));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Copy_Transfer_Key:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Transfer_Key);
                        m_ImgID = ImgID.Cpy_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProgSettingsGeneral.MyCtrl_Transfer_Key));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Copy_Transfer_Build:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Transfer_Build);
                        m_ImgID = ImgID.Cpy_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProgSettingsGeneral.MyCtrl_Transfer_Door));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // No tree slot; the delete control fills Row1_Col2.
                case LayoutID.Delete_General:
                    {
                        m_TextObj = StrID.Delete;
                        m_ImgID = ImgID.Del_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Delete));
                        break;
                    }
                // The two filter screens differ in title and in the Row1_Col2 control.
                case LayoutID.Filter_KeyLinkElem:
                    {
                        m_TextObj = StrID.Elements;
                        m_ImgID = ImgID.Filter_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProgSettingsGeneral.MyCtrl_FilterElem));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Filter_KeyLinkHG:
                    {
                        m_TextObj = StrID.Stu_HG_p;
                        m_ImgID = ImgID.Filter_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_FilterHG));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Search screen without a tree slot.
                case LayoutID.Find:
                    {
                        m_TextObj = StrID.FindExt;
                        m_ImgID = ImgID.FindDlg_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Find));
                        break;
                    }
                // Empty title and the default warning icon, because no icon is assigned.
                case LayoutID.Update_General:
                    {
                        m_TextObj = string.Empty;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Update));
                        break;
                    }
                // Sets tree and strip to UseFormID without filling Row1_Col1, so GetUserCtrlType
                // returns null for that slot.
                case LayoutID.Epos:
                    {
                        m_TextObj = StrID.Epos;
                        m_ImgID = ImgID.Epos_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Epos));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.NewByProject:
                    {
                        m_TextObj = string.Empty;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_NewByProject));
                        break;
                    }
                case LayoutID.OrderUndo_General:
                    {
                        m_TextObj = string.Empty;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Order_Undo));
                        break;
                    }
                // Sets the tree but not the strip. The tail finds p_StripID Unknown, and since
                // TreeID.UseFormID is not in its list, the strip falls to StripID.NoStrip.
                case LayoutID.LockSys_StuChg_General:
                    {
                        m_TextObj = StrID.BaseData;
                        m_ImgID = ImgID.LockSysLeft_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_LockSysNewOrChg_General));
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // If the caller passed QryUserCtrlTypeDynamic, InitDynamic may replace the control
                // with an info message. That happens when the structure is not a MyStu_YN or when
                // base data has errors.
                case LayoutID.LockSys_StuChg_YN_Dimension:
                    {
                        m_TextObj = StrID.Dimension;
                        m_ImgID = ImgID.Struct_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_StructChg_YN_Dimension));
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.LockSys_StuChg_YN_Desc:
                    {
                        m_TextObj = StrID.Desc;
                        m_ImgID = ImgID.Struct_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_StructChg_YN_Desc));
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Row1_Col1 holds the replace-all control instead of a tree, and no title is set.
                case LayoutID.Replace:
                    {
                        m_ImgID = ImgID.Replace_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_ReplaceAll));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ReplaceGrid));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Article list. It keeps the warning icon because no icon is assigned.
                case LayoutID.Article_General:
                    {
                        m_TextObj = StrID.Article_p;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Article));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The three message-box layouts differ only in their Row1_Col2 control. All have
                // an empty title and the mapped program-logo icon.
                case LayoutID.MsgBox_Text:
                    {
                        m_TextObj = string.Empty;
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_MsgBox_Text));
                        break;
                    }
                case LayoutID.MsgBoxTiny_Text:
                    {
                        m_TextObj = string.Empty;
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_MsgBoxTiny_Text));
                        break;
                    }
                case LayoutID.MsgBox_Grid:
                    {
                        m_TextObj = string.Empty;
                        m_ImgID = MyImageResource.MapImgID(ImgID.Virtual_ProgLogo_16x16);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_MsgBox_Grid));
                        break;
                    }
                // Export steps set only the icon, the control, tree and strip; the title stays
                // null.
                case LayoutID.Export_SelectType:
                    {
                        m_ImgID = ImgID.Export_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Export_SelectType));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Export_Info:
                    {
                        m_ImgID = ImgID.Export_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ExpInfo));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Export_KwdOption:
                    {
                        m_ImgID = ImgID.Export_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Export_KWD_Option));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // The arguments are expected to carry a MyImpExpErr_Info, whose m_ImgID is read
                // directly and becomes the icon. The title is the fixed overview text.
                case LayoutID.ImpExp_ShowErr_General:
                    {
                        MyImpExpErr_Info InfoItem = FindParam<MyImpExpErr_Info>();
                        m_TextObj = StrID.Overview;
                        m_ImgID = InfoItem.m_ImgID;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ImpExp_ShowErr_General));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // The arguments are expected to carry a MyImpExpErr_GridInfo, which supplies both
                // the title text and the icon.
                case LayoutID.ImpExp_ShowErr_Rec:
                    {
                        MyImpExpErr_GridInfo InfoItem = FindParam<MyImpExpErr_GridInfo>();
                        m_TextObj = InfoItem.m_Text;
                        m_ImgID = InfoItem.m_ImgID;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ImpExp_ShowErr_Rec));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Import steps mirror the export steps: icon and control only, with no title.
                case LayoutID.Import_Info:
                    {
                        m_ImgID = ImgID.Import_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ImpInfo));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Import_Option_Excel_Module:
                    {
                        m_ImgID = ImgID.Import_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Import_Excel_Module));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Import_KWD_Option:
                    {
                        m_ImgID = ImgID.Import_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Import_KWD_Option));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Unlike Infos_Prog, the title is resolved at construction through MyCult.GetStr
                // instead of being stored as a StrID.
                case LayoutID.Infos:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Info_p);
                        m_ImgID = ImgID.Infos_16x16;
                        m_Img = KeyMagic.Properties.Resources.Infos_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Infos));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Template parent nodes fill only the tree slot.
                case LayoutID.SettProg_Template_System_Parent:
                    {
                        m_TextObj = StrID.Proj_Fix_p;
                        m_ImgID = ImgID.Template_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_Template_Custom_Parent:
                    {
                        m_TextObj = StrID.Proj_Other_p;
                        m_ImgID = ImgID.Template_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Template items share MyProgSettProj. The name of the passed
                // MyProgSett_TemplateItem record becomes the title when present.
                case LayoutID.SettProg_Template_System:
                    {
                        MyProgSett_TemplateItem Item = FindParam<MyProgSett_TemplateItem>();
                        if (Item != null)
                        {
                            m_TextObj = Item.p_Rec.p_Name;
                            m_ImgID = ImgID.Template_16x16;
                        }

                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyProgSettProj));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_Template_Custom:
                    {
                        MyProgSett_TemplateItem Item = FindParam<MyProgSett_TemplateItem>();
                        if (Item != null)
                        {
                            m_TextObj = Item.p_Rec.p_Name;
                            m_ImgID = ImgID.Template_16x16;
                        }

                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyProgSettProj));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Template settings for all users and for single users set only the tree slot.
                // Their content area falls back to the image control.
                case LayoutID.SettProg_Template_AllUser:
                    {
                        m_TextObj = MyCult.GetStr(StrID.ProjSett_AllUser);
                        m_ImgID = ImgID.Settings_16x16;
                        m_Img = KeyMagic.Properties.Resources.Settings_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.SettProg_Template_User:
                    {
                        m_TextObj = MyCult.GetStr(StrID.User_p);
                        m_ImgID = ImgID.Settings_16x16;
                        m_Img = KeyMagic.Properties.Resources.Settings_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Reminder root with the general reminder control.
                case LayoutID.Reminder:
                    {
                        m_TextObj = StrID.Reminders;
                        m_ImgID = ImgID.Reminder_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ReminderGeneral));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Reminder sub-nodes take title and icon from the module table they list. All
                // three share MyCtrl_ReminderRec.
                case LayoutID.Reminder_Pers:
                    {
                        m_TextObj = MyTblMain.p_Pers.p_TextPlural;
                        m_ImgID = MyTblMain.p_Pers.p_ImgID;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ReminderRec));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Reminder_Keys:
                    {
                        m_TextObj = MyTblMain.p_Key.p_TextPlural;
                        m_ImgID = MyTblMain.p_Key.p_ImgID;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ReminderRec));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Reminder_Cyls:
                    {
                        m_TextObj = MyTblMain.p_Cyl.p_TextPlural;
                        m_ImgID = MyTblMain.p_Cyl.p_ImgID;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ReminderRec));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Address editor for orders, without a tree slot.
                case LayoutID.Order_Address:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Address);
                        m_ImgID = ImgID.Address_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyCtrl_SettAddr));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Description parent node; it sets only the tree slot.
                case LayoutID.Sett_DescParent:
                    {
                        m_TextObj = StrID.Desc_p;
                        m_ImgID = ImgID.FldDesc;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The arguments are expected to carry a MyCtrData_Infos, whose p_HasAccessRight is
                // read directly. Without the right, Row1_Col2 shows MyCtrl_Infos; with it, the
                // slot stays free and the tail puts the image control there.
                case LayoutID.Sett_FldDesc:
                    {
                        MyCtrData_Infos pCtrDataInfos = FindParam<MyCtrData_Infos>();
                        m_TextObj = StrID.Field_p;
                        m_ImgID = ImgID.FldDesc;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        if (!pCtrDataInfos.p_HasAccessRight)
                        {
                            m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Infos));
                        }
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The passed MyCult supplies display name and icon. The field-description editor
                // fills Row1_Col2.
                case LayoutID.Sett_FldDesc_Cult:
                    {
                        MyCult pCult = FindParam<MyCult>();
                        if (pCult != null)
                        {
                            m_TextObj = pCult.p_DisplayName;
                            m_ImgID = pCult.p_ImgID;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettFldDesc.MyCtrl_FldDesc));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Same access pattern as Sett_FldDesc, but titled with the status text.
                case LayoutID.Sett_StatusDesc:
                    {
                        MyCtrData_Infos pCtrDataInfos = FindParam<MyCtrData_Infos>();
                        m_TextObj = StrID.Status;
                        m_ImgID = ImgID.FldDesc;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        if (!pCtrDataInfos.p_HasAccessRight)
                        {
                            m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Infos));
                        }
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Sett_StatusDesc_Cult:
                    {
                        MyCult pCult = FindParam<MyCult>();
                        if (pCult != null)
                        {
                            m_TextObj = pCult.p_DisplayName;
                            m_ImgID = pCult.p_ImgID;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_StatusDesc));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Extra settings for all users, shown in MyCtrl_ProjSett_Options.
                case LayoutID.Sett_AllUser_Options:
                    {
                        m_TextObj = StrID.MoreSettings;
                        m_ImgID = ImgID.Settings_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProjSett_Options));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The title is the user's name from GetName(true), or empty when no
                // MyProjSettUserData was passed. A logged-in user gets the active-user icon, any
                // other user the plain one.
                case LayoutID.Sett_User:
                    {
                        string Title = string.Empty;
                        MyProjSettUserData pData = FindParam<MyProjSettUserData>();
                        if (pData != null)
                        {
                            Title += pData.p_RecUser.GetName(true);
                            if (pData.p_RecUser.p_IsLoggedIn)
                            {
                                m_ImgID = ImgID.UserActive_16x16;
                            }
                            else
                            {
                                m_ImgID = ImgID.User_16x16;
                            }
                        }

                        m_TextObj = Title;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Program options without a tree slot.
                case LayoutID.SettProg_Options:
                    {
                        m_ImgID = ImgID.Settings_16x16;
                        m_TextObj = StrID.Setting_p;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProgSett_Options));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Module parent node; it sets only the tree slot.
                case LayoutID.Sett_Mod_Parent:
                    {
                        m_TextObj = StrID.Module_p;
                        m_ImgID = ImgID.Modules_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // A passed MyTblMain_Module supplies title and icon. Without one the title stays
                // null.
                case LayoutID.Sett_Mod:
                    {
                        MyTblMain_Module pTbl = FindParam<MyTblMain_Module>();
                        if (pTbl != null)
                        {
                            m_TextObj = pTbl.p_TextPlural;
                            m_ImgID = pTbl.p_ImgID;
                        }
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }

                // Project privileges editor with a resolved title.
                case LayoutID.SettProj_Privileges:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Privilege_p);
                        m_ImgID = ImgID.Privilege_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_ProjSettPrivileges));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Key-assignment editor with a resolved title.
                case LayoutID.SettProj_AssignementOfKeys:
                    {
                        m_TextObj = MyCult.GetStr(StrID.KeyMapping);
                        m_ImgID = ImgID.AssignementOfKeys_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_AssignementOfKeys));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Title composed from the sort text and the current text. The active sort and
                // favorite sorts share one control.
                case LayoutID.Sett_SortActive:
                    {
                        m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Sort, StrID.Current);
                        m_ImgID = ImgID.Sort_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettSort.MyCtrl_ProjSettSort));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The arguments are expected to carry a MyDlgData_SettSort, whose name is read
                // directly as the title.
                case LayoutID.Sett_SortFavorite:
                    {
                        MyDlgData_SettSort pData = FindParam<MyDlgData_SettSort>();
                        m_TextObj = pData.p_Name;
                        m_ImgID = ImgID.Sort_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettSort.MyCtrl_ProjSettSort));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Consolidation mirrors the sort layouts: an active entry with a composed title,
                // and favorites titled by name.
                case LayoutID.Sett_ConsolidateActive:
                    {
                        m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Consolidate, StrID.Current);
                        m_ImgID = ImgID.Sum_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Consolidate));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The arguments are expected to carry a MyDlgData_Cons, whose p_Name becomes the
                // title.
                case LayoutID.Sett_ConsolidateFavorite:
                    {
                        MyTblMain_Module CurrTbl = FindParam<MyTblMain_Module>();
                        MyDlgData_Cons pData = FindParam<MyDlgData_Cons>();
                        m_TextObj = pData.p_Name;
                        m_ImgID = ImgID.Sum_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Consolidate));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The grid, matrix, main-mask, connection and key-link settings all use
                // MyCtrl_ProjSettList. They differ only in title and icon.
                case LayoutID.Sett_Grid:
                    {
                        m_TextObj = MyCult.GetStr(StrID.List);
                        m_ImgID = ImgID.List;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettList.MyCtrl_ProjSettList));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Sett_Matrix:
                    {
                        m_TextObj = MyCult.GetStr(StrID.KeyPlan);
                        m_ImgID = ImgID.KeyPlanList_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettList.MyCtrl_ProjSettList));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Sett_Main:
                    {
                        m_TextObj = MyCult.GetStr(StrID.MainMask);
                        m_ImgID = ImgID.Main;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettList.MyCtrl_ProjSettList));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                case LayoutID.Sett_Main_Con:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Show_Con);
                        m_ImgID = ImgID.ShortList_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettList.MyCtrl_ProjSettList));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // ConFldLayID2ListType maps the layout ID to a list type, and the passed module
                // maps that to the connected table. The title then reads "<connection text>:
                // <table text>". If either lookup returns null, title and icon stay unset.
                case LayoutID.Sett_Main_ConFld1:
                case LayoutID.Sett_Main_ConFld2:
                case LayoutID.Sett_Main_ConFld3:
                    {
                        MyTblMain_Module pTbl = FindParam<MyTblMain_Module>();
                        if (pTbl != null)
                        {
                            MyTblMain pConTbl = pTbl.ListType2ConTbl(MyTblMain_Module.ConFldLayID2ListType(p_ID));
                            if (pConTbl != null)
                            {
                                m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Con, pConTbl.p_Text);
                                m_ImgID = pConTbl.p_ImgID;
                            }
                        }

                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettList.MyCtrl_ProjSettList));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Composed title from the main-mask text and the key-link text.
                case LayoutID.Sett_KeyLink:
                    {
                        m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.MainMask, StrID.Stu_KeyLink);
                        m_ImgID = ImgID.Main;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(KeyMagic.UserControls.MyProjSettList.MyCtrl_ProjSettList));
                        p_TreeID = TreeID.UseFormID;
                        p_StripID = StripID.UseFormID;
                        break;
                    }
                // Same access pattern as Sett_FldDesc. The arguments are expected to carry a
                // MyCtrData_Infos.
                case LayoutID.Docu_ClassParent:
                    {
                        MyCtrData_Infos pCtrDataInfos = FindParam<MyCtrData_Infos>();
                        m_TextObj = MyCult.GetStr(StrID.PrintDocu_p);
                        m_ImgID = ImgID.Docu_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        if (!pCtrDataInfos.p_HasAccessRight)
                        {
                            m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Infos));
                        }
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The DocuClassType found in the arguments drives both title and icon through
                // MyCont_Docu.
                case LayoutID.Docu_Class:
                    {
                        DocuClassType DocuClass = FindParam<DocuClassType>();
                        m_TextObj = MyCont_Docu.Class2Text(DocuClass);
                        m_ImgID = MyCont_Docu.Class2ImgID(DocuClass);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Document-type parent, titled with the plural form of the type text.
                case LayoutID.Docu_Parent:
                    {
                        DocuType pDocuType = FindParam<DocuType>();
                        m_TextObj = MyCont_Docu.Type2Text(pDocuType, GetStrFlag.Plural);
                        m_ImgID = MyCont_Docu.Type2ImgID(pDocuType);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Document editor with three columns: tree, print settings and a preview.
                // Row1_Col3 is filled only by the Docu and PrintDocu cases. The arguments are
                // expected to carry a MyPrintDoc.
                case LayoutID.Docu:
                    {
                        MyPrintDoc pPrintDoc = FindParam<MyPrintDoc>();
                        m_TextObj = pPrintDoc.p_Docu.p_Name;
                        m_ImgID = MyCont_Docu.Class2ImgID(pPrintDoc.p_Docu.p_Class);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Parent));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // List-document sections pair the tree and preview with a section-specific
                // settings control.
                case LayoutID.Docu_List_Tbl:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Tbl_Main);
                        m_ImgID = ImgID.Middle_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_MainTbl));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_List_SubTbl:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Tbl_Sub);
                        m_ImgID = ImgID.Middle_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_SelTbl));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_List_Header:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaHeader);
                        m_ImgID = ImgID.Header_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_List_Footer:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaFooter);
                        m_ImgID = ImgID.Footer_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The first-page header is set up the same way for letter, order and structure
                // documents.
                case LayoutID.Docu_Letter_Header_First:
                case LayoutID.Docu_Order_Header_First:
                case LayoutID.Docu_Struct_Header_First:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaHeader_FirstPage);
                        m_ImgID = ImgID.Header_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_Letter_Header_Other:
                case LayoutID.Docu_Order_Header_Other:
                case LayoutID.Docu_Struct_Header_Other:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaHeader_OtherPage);
                        m_ImgID = ImgID.Header_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_Letter_Footer_First:
                case LayoutID.Docu_Order_Footer_First:
                case LayoutID.Docu_Struct_Footer_First:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaFooter_FirstPage);
                        m_ImgID = ImgID.Footer_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_Letter_Footer_Other:
                case LayoutID.Docu_Order_Footer_Other:
                case LayoutID.Docu_Struct_Footer_Other:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaFooter_OtherPage);
                        m_ImgID = ImgID.Footer_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Letter and order tables use the selected-table settings control.
                case LayoutID.Docu_Letter_Tbl:
                case LayoutID.Docu_Order_Tbl:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Table_p);
                        m_ImgID = ImgID.Middle_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_SelTbl));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The end text reuses the layout settings control with the footer icon.
                case LayoutID.Docu_Letter_EndText:
                case LayoutID.Docu_Order_EndText:
                    {
                        m_TextObj = MyCult.GetStr(StrID.EndText);
                        m_ImgID = ImgID.Footer_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The matrix header matches the list header.
                case LayoutID.Docu_Matrix_Header:
                    {
                        m_TextObj = MyCult.GetStr(StrID.AreaHeader);
                        m_ImgID = ImgID.Header_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_Layout));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // The key and cylinder tables of a matrix document share
                // MyCtrl_PrintSett_MatrixTbl. Only their composed titles differ.
                case LayoutID.Docu_Matrix_KeyTbl:
                    {
                        m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Table, StrID.Key_p);
                        m_ImgID = ImgID.Middle_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_MatrixTbl));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                case LayoutID.Docu_Matrix_CylTbl:
                    {
                        m_TextObj = MyCult.GetStr_Format("{0}: {1}", StrID.Table, StrID.Cyl_p);
                        m_ImgID = ImgID.Middle_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_MatrixTbl));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Matrix options with their own settings control and the preview.
                case LayoutID.Docu_Matrix_Options:
                    {
                        m_TextObj = MyCult.GetStr(StrID.Option_p);
                        m_ImgID = ImgID.Options_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PrintSett_MatrixOpt));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Print screens. The title is the document name, the icon comes from its class,
                // and Row1_Col2 holds the print control next to the preview.
                case LayoutID.PrintDocu_List:
                case LayoutID.PrintDocu_Matrix:
                case LayoutID.PrintDocu_Letter:
                case LayoutID.PrintDocu_Order:
                    {
                        MyPrintDoc pPrintDoc = FindParam<MyPrintDoc>();
                        m_TextObj = pPrintDoc.p_Docu.p_Name;
                        m_ImgID = MyCont_Docu.Class2ImgID(pPrintDoc.p_Docu.p_Class);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Print));
                        m_SubLayDict.Add(UserCtrlID.Row1_Col3, typeof(MyCtrl_Print_Preview));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Print parent nodes, titled with the plural text of the document's type.
                case LayoutID.PrintDocu_List_Parent:
                case LayoutID.PrintDocu_Matrix_Parent:
                case LayoutID.PrintDocu_Letter_Parent:
                case LayoutID.PrintDocu_Order_Parent:
                    {
                        MyPrintDoc pPrintDoc = FindParam<MyPrintDoc>();
                        m_TextObj = MyCont_Docu.Type2Text(pPrintDoc.p_Docu.p_Type, GetStrFlag.Plural);
                        m_ImgID = MyCont_Docu.Type2ImgID(pPrintDoc.p_Docu.p_Type);
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
                        p_StripID = StripID.UseFormID;
                        p_TreeID = TreeID.UseFormID;
                        break;
                    }
                // Placeholder layout with its own control and icon.
                case LayoutID.PlaceHolder:
                    {
                        m_TextObj = StrID.Placeholder;
                        m_ImgID = ImgID.PlaceHolder_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_PlaceHolder));
                        break;
                    }
                // Suiting and person selection reuse MySelectRec; lock-system and address
                // selection have their own controls.
                case LayoutID.Select_KeySuiting:
                    {
                        m_TextObj = StrID.KeySuiting_p;
                        m_ImgID = ImgID.KeySuiting_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MySelectRec));
                        break;
                    }
                case LayoutID.Select_CylSuiting:
                    {
                        m_TextObj = StrID.CylSuiting_p;
                        m_ImgID = ImgID.CylSuiting_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MySelectRec));
                        break;
                    }
                case LayoutID.Select_LockSys:
                    {
                        m_TextObj = StrID.LockSys_p;
                        m_ImgID = ImgID.LockSysLeft_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_SelectLockSys));
                        break;
                    }
                case LayoutID.Select_Person:
                    {
                        m_TextObj = StrID.Pers_p;
                        m_ImgID = ImgID.Person_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MySelectRec));
                        break;
                    }
                case LayoutID.Select_Address:
                    {
                        m_TextObj = StrID.Address_p;
                        m_ImgID = ImgID.Address_16x16;
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_SelectAddress));
                        break;
                    }
                // These set only Row1_Col2. The title stays null and the icon keeps
                // Warning1_16x16.
                case LayoutID.UserDefSort:
                    {
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_UserDefSort));
                        break;
                    }
                case LayoutID.Sort:
                    {
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Sort));
                        break;
                    }
                case LayoutID.SaveLocation:
                    {
                        m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_SaveLocation));
                        break;
                    }
                // Only Row1_Col1 is set. The tail adds the image control to Row1_Col2 and
                // Row2_Col1.
                case LayoutID.Wait:
                    {
                        m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Wait));
                        break;
                    }
                // Adds nothing here, and the second switch skips Unknown too. An Unknown layout
                // therefore has an empty slot map and Unknown tree and strip.
                case LayoutID.Unknown:
                    {
                        break;
                    }
                // An ID with no case shows a debug message box. It still receives the shared
                // defaults below.
                default:
                    {
                        CommonClasses.MyEnvironment.ShowDebugMsgBox();
                        break;
                    }
            }

            // Shared defaults for every ID except Unknown: empty Row2_Col1 and Row1_Col2 slots get
            // MyCtrl_Image, and an unset tree or strip is derived.
            switch (ID)
            {
                case LayoutID.Unknown:
                    {
                        break;
                    }
                default:
                    {
                        // Filled only when the case left the slot empty, so explicit choices such
                        // as the overview control are kept.
                        if (!m_SubLayDict.ContainsKey(UserCtrlID.Row2_Col1))
                        {
                            m_SubLayDict.Add(UserCtrlID.Row2_Col1, typeof(MyCtrl_Image));
                        }
                        if (!m_SubLayDict.ContainsKey(UserCtrlID.Row1_Col2))
                        {
                            m_SubLayDict.Add(UserCtrlID.Row1_Col2, typeof(MyCtrl_Image));
                        }

                        // The part of the ID name before the first underscore is parsed as a
                        // TreeID. For Key_Person that part is "Key". For Login, which has no
                        // underscore, the whole name is parsed.
                        if (p_TreeID == TreeID.Unknown)
                        {
                            int PosAdd = IDStr.IndexOf("_");
                            string FirstName;
                            if (PosAdd < 0) FirstName = IDStr;
                            else FirstName = IDStr.Substring(0, PosAdd);
                            p_TreeID = MyTools.Convert2Enum<TreeID>(FirstName);
                        }
                        // Uses the tree, including one just derived above. Start gives the Start
                        // strip, project, module and journal trees give ProjectAndModule, and any
                        // other tree, UseFormID included, gives NoStrip.
                        if (p_StripID == StripID.Unknown)
                        {
                            switch (p_TreeID)
                            {
                                case TreeID.Start:
                                    {
                                        p_StripID = StripID.Start;
                                        break;
                                    }
                                case TreeID.Proj:
                                case TreeID.LockSys:
                                case TreeID.Key:
                                case TreeID.Cyl:
                                case TreeID.Person:
                                case TreeID.Build:
                                case TreeID.Order:
                                case TreeID.Journal:
                                    {
                                        p_StripID = StripID.ProjectAndModule;
                                        break;
                                    }
                                default:
                                    {
                                        p_StripID = StripID.NoStrip;
                                        break;
                                    }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// No-flag constructor that forwards its arguments unchanged.
        /// </summary>
        public MyLayout(LayoutID ID, params object[] Args) : this(ID, LayoutFlag.None, Args)
        {
        }

        /// <summary>
        /// Orders by LayoutID first. For equal IDs it compares the argument arrays through
        /// MyTypes.Comparer, so two layouts of the same ID are ordered by their parameters.
        /// </summary>
        public int CompareTo(MyLayout Lay)
        {
            int FirstCmp = this.p_ID.CompareTo(Lay.p_ID);
            if (FirstCmp == 0)
            {
                return MyTypes.Comparer(this.p_Param, Lay.p_Param);
            }
            else
            {
                return FirstCmp;
            }
        }

        /// <summary>
        /// Splits the ID name at underscores and maps each part to a TblID_Main, stopping at the
        /// first part that is not a table name. Example: "LockSys_Key_Person" gives LockSys,
        /// leaving Rest "Key_Person"; then Key, leaving "Person"; then Person, with no underscore,
        /// so the loop ends. The result is [LockSys, Key, Person].
        /// </summary>
        private MyList<MyTblMain_Module> ExtractTbls(string ID)
        {
            MyList<MyTblMain_Module> pList = new MyList<MyTblMain_Module>();
            Int32 PosAdd;
            string Rest = ID;
            do
            {
                PosAdd = Rest.IndexOf("_");
                string FirstName;
                if (PosAdd < 0) FirstName = Rest;
                else FirstName = Rest.Substring(0, PosAdd);
                TblID_Main ID_Tbl;
                // A failed conversion ends the loop, so later parts are never read even if they
                // would parse.
                if (!MyTools.TryConvert2Enum<TblID_Main>(FirstName, out ID_Tbl)) break;
                pList.Add(MyTblMain_Module.Get(ID_Tbl));

                // PosAdd is -1 once the last part has been handled, which ends the loop. A 0,
                // meaning the rest starts with an underscore, also ends it.
                if (PosAdd > 0)
                {
                    Rest = Rest.Substring(PosAdd + 1);
                }
            } while (PosAdd > 0);

            return pList;
        }

        /// <summary>
        /// Replaces the whole slot map with the tree in Row1_Col1, t1 in Row1_Col2 and the overview
        /// in Row2_Col1, and replaces p_Param with Args. Callers that still need earlier arguments
        /// must pass them again. Constructor entries such as Row1_Col3 or the image defaults are
        /// dropped; tree and strip IDs are untouched.
        /// </summary>
        public void AddSubLay(Type t1, params object[] Args)
        {
            p_Param = Args;
            m_SubLayDict.Clear();
            m_SubLayDict.Add(UserCtrlID.Row1_Col1, typeof(MyCtrl_Tree));
            MyCtrlData_Struct CtrData = MyTools.FindParam<MyCtrlData_Struct>(p_Param);
            Type t2;
            t2 = typeof(MyCtrl_Overview);
            m_SubLayDict.Add(UserCtrlID.Row1_Col2, t1);
            m_SubLayDict.Add(UserCtrlID.Row2_Col1, t2);
        }

        /// <summary>
        /// For QryUserCtrlTypeDynamic layouts, resolves the content control from dialog data or the
        /// current database selection. Each path calls AddSubLay with the real control or with
        /// MyCtrl_Infos carrying a message. It can also clear a module's current record, so it must
        /// run before controls are built from GetUserCtrlType.
        /// </summary>
        public void InitDynamic()
        {
            if (!IsFlagSet(LayoutFlag.QryUserCtrlTypeDynamic)) return;

            switch (p_ID)
            {
                // These IDs arrive here only if the caller set the flag. A false Show value in
                // MyDlgData_Copy swaps in an info message; when it is true, the constructor's slot
                // map stays as it was.
                case LayoutID.Copy_Transfer_Key:
                case LayoutID.Copy_Transfer_Build:
                case LayoutID.Copy_Split_Key:
                case LayoutID.Copy_Split_Cyl:
                    {
                        MyDlgData_Copy pData = MyTools.FindParam<MyDlgData_Copy>(p_Param);
                        if (pData == null)
                        {
                            MyEnvironment.ShowDebugMsgBox("should not happen");
                            return;
                        }
                        switch (p_ID)
                        {
                            case LayoutID.Copy_Transfer_Key:
                                {
                                    if (!pData.p_ShowTransferKeyCtrl)
                                    {
                                        // pData is passed along so it stays in p_Param after
                                        // AddSubLay replaces the arguments.
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoKeyQuantity), pData);
                                    }
                                    break;
                                }
                            case LayoutID.Copy_Transfer_Build:
                                {
                                    if (!pData.p_ShowTransferBuildCtrl)
                                    {
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoDoorNo), pData);
                                    }
                                    break;
                                }
                            case LayoutID.Copy_Split_Key:
                                {
                                    if (!pData.p_ShowSplitKeyCtrl)
                                    {
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoKeyQuantity), pData);
                                    }
                                    break;
                                }
                            case LayoutID.Copy_Split_Cyl:
                                {
                                    if (!pData.p_ShowSplitCylCtrl)
                                    {
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoCylQuantity), pData);
                                    }
                                    break;
                                }
                        }
                        return;
                    }

                // Structure-change steps. A structure that is not a MyStu_YN gives the
                // no-structure message, and base-data errors take precedence over the description
                // check. The description step additionally needs Has_HG or Has_G to be true.
                case LayoutID.LockSys_StuChg_YN_Dimension:
                case LayoutID.LockSys_StuChg_YN_Desc:
                    {
                        MyDlgData_LockSysNewOrChg pData = MyTools.FindParam<MyDlgData_LockSysNewOrChg>(p_Param);
                        if (pData == null)
                        {
                            MyEnvironment.ShowDebugMsgBox("should not happen");
                            return;
                        }
                        MyStu_YN Stu_YN = pData.Stu as MyStu_YN;
                        if (Stu_YN == null)
                        {
                            AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoStuYN), pData);
                        }
                        else if (pData.OnError_BaseFld)
                        {
                            AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(MyCult.GetStr_Format("{0}: {1}", StrID.Please_Adjust, StrID.BaseData)), pData);
                        }
                        else
                        {
                            // The dimension step has no further check, so it keeps the
                            // constructor's control when the structure is valid.
                            if (p_ID == LayoutID.LockSys_StuChg_YN_Desc)
                            {
                                if (!Stu_YN.Has_HG && !Stu_YN.Has_G)
                                {
                                    AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.No_HG_or_G), pData);
                                }
                            }
                        }

                        return;
                    }
            }

            // Every remaining layout needs a current record in its first table. If none is
            // selected, the content becomes the no-selection message and p_Param holds only that
            // message data.
            MyRecB pBaseRec = p_BaseTbl.LoadRec_Current();
            if (pBaseRec == null)
            {
                AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoSel));
                return;
            }

            // Lock-system-based layouts first find the lock-system record behind the base record.
            // They then test the relation's preconditions in order, returning at the first failure
            // with an info control.
            switch (p_ID)
            {
                case LayoutID.LockSys_Assignment:
                case LayoutID.LockSys_Key_Assignment:
                case LayoutID.LockSys_Cyl_Assignment:
                case LayoutID.LockSys_Order_Assignment:
                case LayoutID.LockSys_Key:
                case LayoutID.LockSys_Key_KeySuiting:
                case LayoutID.LockSys_Key_Cyl_SideA:
                case LayoutID.LockSys_Key_Cyl_SideB:
                case LayoutID.LockSys_Key_Person:
                case LayoutID.LockSys_Key_Build:
                case LayoutID.LockSys_Key_JourKey:
                case LayoutID.LockSys_Key_Order:
                case LayoutID.LockSys_Cyl:
                case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                case LayoutID.LockSys_Cyl_Key_SideA:
                case LayoutID.LockSys_Cyl_Key_SideB:
                case LayoutID.LockSys_Cyl_Person:
                case LayoutID.LockSys_Cyl_Build:
                case LayoutID.LockSys_Cyl_JourCyl:
                case LayoutID.LockSys_Cyl_Order:
                case LayoutID.LockSys_Order:
                case LayoutID.LockSys_Order_Key:
                case LayoutID.LockSys_Order_Cyl:
                case LayoutID.LockSys_Order_JourOrd:
                case LayoutID.LockSys_KeySuiting:
                case LayoutID.LockSys_CylSuiting:
                case LayoutID.LockSys_KeySuiting_CylSuiting:
                case LayoutID.LockSys_KeySuiting_Key:
                case LayoutID.LockSys_CylSuiting_KeySuiting:
                case LayoutID.LockSys_CylSuiting_Cyl_SideA:
                case LayoutID.LockSys_CylSuiting_Cyl_SideB:
                case LayoutID.LockSys_ScreenMatrix:
                case LayoutID.LockSys_StructInfo:
                case LayoutID.LockSys_StructItem:
                case LayoutID.LockSys_StructOverview:
                case LayoutID.LockSys_StructOverviewMixed:
                case LayoutID.LockSys_StructMatrix:
                case LayoutID.Key_Cyl_SideA:
                case LayoutID.Key_Cyl_SideB:
                case LayoutID.Key_KeySuiting:
                case LayoutID.Key_Person:
                case LayoutID.Key_Build:
                case LayoutID.Key_JourKey:
                case LayoutID.Key_Order:
                case LayoutID.Key_ScreenMatrix:
                case LayoutID.Key_StructInfo:
                case LayoutID.Key_StructItem:
                case LayoutID.Key_StructOverview:
                case LayoutID.Key_StructOverviewMixed:
                case LayoutID.Key_StructMatrix:
                case LayoutID.Cyl_CylSuiting_SideA:
                case LayoutID.Cyl_CylSuiting_SideB:
                case LayoutID.Cyl_Key_SideA:
                case LayoutID.Cyl_Key_SideB:
                case LayoutID.Cyl_Person:
                case LayoutID.Cyl_Build:
                case LayoutID.Cyl_JourCyl:
                case LayoutID.Cyl_Order:
                case LayoutID.Cyl_ScreenMatrix:
                case LayoutID.Cyl_StructInfo:
                case LayoutID.Cyl_StructItem:
                case LayoutID.Cyl_StructOverview:
                case LayoutID.Cyl_StructOverviewMixed:
                case LayoutID.Cyl_StructMatrix:
                    {
                        MyRecMain_LockSys pRecLockSys;
                        // How the lock system is found depends on the base table. A LockSys base
                        // uses its current record, or the top lock-system record from
                        // DbM_Cluster.M if the cast fails. A Key or Cyl base uses the lock system
                        // that record refers to.
                        switch (p_BaseTbl.p_TblID)
                        {
                            case TblID_Main.LockSys:
                                {
                                    pRecLockSys = pBaseRec as MyRecMain_LockSys;
                                    if (pRecLockSys == null)
                                    {
                                        pRecLockSys = DbM_Cluster.M.LoadRec_Top<MyRecMain_LockSys>();
                                    }
                                    if (pRecLockSys != null)
                                    {
                                        // With a lock system known, the shown module's current
                                        // record is cleared when it belongs to another lock
                                        // system. Example: lock system 5 is current and the
                                        // current key has p_LockSysID 7, so p_Key.p_CurrRecID
                                        // becomes 0 and no key of another lock system stays
                                        // current.
                                        switch (p_ID)
                                        {
                                            case LayoutID.LockSys_Key:
                                            case LayoutID.LockSys_Key_KeySuiting:
                                            case LayoutID.LockSys_Key_Cyl_SideA:
                                            case LayoutID.LockSys_Key_Cyl_SideB:
                                            case LayoutID.LockSys_Key_Person:
                                            case LayoutID.LockSys_Key_Build:
                                            case LayoutID.LockSys_Key_JourKey:
                                            case LayoutID.LockSys_Key_Order:
                                                {
                                                    MyRecMain_Key pRec = MyTblMain.p_Key.LoadRec_Current() as MyRecMain_Key;
                                                    if (pRec != null && pRec.p_LockSysID != pRecLockSys.p_ID)
                                                    {
                                                        MyTblMain.p_Key.p_CurrRecID = 0;
                                                    }
                                                    break;
                                                }
                                            case LayoutID.LockSys_Cyl:
                                            case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                                            case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                                            case LayoutID.LockSys_Cyl_Key_SideA:
                                            case LayoutID.LockSys_Cyl_Key_SideB:
                                            case LayoutID.LockSys_Cyl_Person:
                                            case LayoutID.LockSys_Cyl_Order:
                                            case LayoutID.LockSys_Cyl_Build:
                                            case LayoutID.LockSys_Cyl_JourCyl:
                                                {
                                                    MyRecMain_Cyl pRec = MyTblMain.p_Cyl.LoadRec_Current() as MyRecMain_Cyl;
                                                    if (pRec != null && pRec.p_LockSysID != pRecLockSys.p_ID)
                                                    {
                                                        MyTblMain.p_Cyl.p_CurrRecID = 0;
                                                    }
                                                    break;
                                                }
                                            case LayoutID.LockSys_Order:
                                            case LayoutID.LockSys_Order_Key:
                                            case LayoutID.LockSys_Order_Cyl:
                                            case LayoutID.LockSys_Order_JourOrd:
                                                {
                                                    MyRecMain_Order pRec = MyTblMain.p_Order.LoadRec_Current() as MyRecMain_Order;
                                                    if (pRec != null && pRec.p_LockSysID != pRecLockSys.p_ID)
                                                    {
                                                        MyTblMain.p_Order.p_CurrRecID = 0;
                                                    }
                                                    break;
                                                }
                                            case LayoutID.LockSys_KeySuiting:
                                            case LayoutID.LockSys_KeySuiting_CylSuiting:
                                            case LayoutID.LockSys_KeySuiting_Key:
                                                {
                                                    MyRecMain_Suiting pRec = MyTblMain.p_KeySuiting.LoadRec_Current() as MyRecMain_Suiting;
                                                    if (pRec != null && pRec.p_LockSysID != pRecLockSys.p_ID)
                                                    {
                                                        MyTblMain.p_KeySuiting.p_CurrRecID = 0;
                                                    }
                                                    break;
                                                }
                                            case LayoutID.LockSys_CylSuiting:
                                            case LayoutID.LockSys_CylSuiting_KeySuiting:
                                            case LayoutID.LockSys_CylSuiting_Cyl_SideA:
                                            case LayoutID.LockSys_CylSuiting_Cyl_SideB:
                                                {
                                                    MyRecMain_Suiting pRec = MyTblMain.p_CylSuiting.LoadRec_Current() as MyRecMain_Suiting;
                                                    if (pRec != null && pRec.p_LockSysID != pRecLockSys.p_ID)
                                                    {
                                                        MyTblMain.p_CylSuiting.p_CurrRecID = 0;
                                                    }
                                                    break;
                                                }
                                        }
                                    }

                                    break;
                                }
                            case TblID_Main.Key:
                            case TblID_Main.Cyl:
                                {
                                    // Key and Cyl records are cast to IMyRecMain_KeyOrCyl. A null
                                    // result is handled by the mandatory check further down.
                                    pRecLockSys = ((IMyRecMain_KeyOrCyl)pBaseRec).GetForeignRec_LockSys();
                                    break;
                                }
                            default:
                                {
                                    pRecLockSys = null;
                                    MyEnvironment.ShowDebugMsgBox();
                                    break;
                                }
                        }

                        bool IsLockSysMandatory;
                        // Decided by the last table: relations to persons, buildings, journals or
                        // orders work without a lock system. LockSys_Key_Build has p_Tbl Build, so
                        // a key without a lock system still passes; LockSys_Key has p_Tbl Key and
                        // needs one.
                        switch (p_Tbl.p_TblID)
                        {
                            case TblID_Main.Person:
                            case TblID_Main.Build:
                            case TblID_Main.JourKey:
                            case TblID_Main.JourCyl:
                            case TblID_Main.Order:
                                {
                                    IsLockSysMandatory = false;
                                    break;
                                }
                            default:
                                {
                                    IsLockSysMandatory = true;
                                    break;
                                }
                        }

                        if (IsLockSysMandatory && pRecLockSys == null)
                        {
                            AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.NoLockSysCon));
                            return;
                        }

                        // Relations listed for a key or cylinder record. That record comes from
                        // p_PrevTbl and must exist, and if a lock system is required it must
                        // belong to it. The || short-circuits, so pRecLockSys is read only when
                        // mandatory, where it was already checked for null.
                        switch (p_ID)
                        {
                            case LayoutID.LockSys_Key_KeySuiting:
                            case LayoutID.LockSys_Key_Cyl_SideA:
                            case LayoutID.LockSys_Key_Cyl_SideB:
                            case LayoutID.LockSys_Key_Person:
                            case LayoutID.LockSys_Key_Build:
                            case LayoutID.LockSys_Key_JourKey:
                            case LayoutID.LockSys_Key_Order:
                            case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                            case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                            case LayoutID.LockSys_Cyl_Key_SideA:
                            case LayoutID.LockSys_Cyl_Key_SideB:
                            case LayoutID.LockSys_Cyl_Person:
                            case LayoutID.LockSys_Cyl_Order:
                            case LayoutID.LockSys_Cyl_Build:
                            case LayoutID.LockSys_Cyl_JourCyl:
                            case LayoutID.Key_Cyl_SideA:
                            case LayoutID.Key_Cyl_SideB:
                            case LayoutID.Key_KeySuiting:
                            case LayoutID.Key_Person:
                            case LayoutID.Key_Build:
                            case LayoutID.Key_JourKey:
                            case LayoutID.Key_Order:
                            case LayoutID.Cyl_CylSuiting_SideA:
                            case LayoutID.Cyl_CylSuiting_SideB:
                            case LayoutID.Cyl_Key_SideA:
                            case LayoutID.Cyl_Key_SideB:
                            case LayoutID.Cyl_Person:
                            case LayoutID.Cyl_Build:
                            case LayoutID.Cyl_JourCyl:
                            case LayoutID.Cyl_Order:
                                {
                                    IMyRecMain_KeyOrCyl pRec = p_PrevTbl.LoadRec_Current() as IMyRecMain_KeyOrCyl;
                                    if (pRec == null || (IsLockSysMandatory && pRec.p_LockSysID != pRecLockSys.p_ID))
                                    {
                                        // invalid data
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoSel));
                                        return;
                                    }

                                    // These relations depend on the record's mechanical type and
                                    // side, so they need extra checks before any grid is shown.
                                    switch (p_ID)
                                    {
                                        case LayoutID.LockSys_Key_KeySuiting:
                                        case LayoutID.LockSys_Key_Cyl_SideA:
                                        case LayoutID.LockSys_Key_Cyl_SideB:
                                        case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                                        case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                                        case LayoutID.LockSys_Cyl_Key_SideA:
                                        case LayoutID.LockSys_Cyl_Key_SideB:
                                        case LayoutID.Key_Cyl_SideA:
                                        case LayoutID.Key_Cyl_SideB:
                                        case LayoutID.Key_KeySuiting:
                                        case LayoutID.Cyl_CylSuiting_SideA:
                                        case LayoutID.Cyl_CylSuiting_SideB:
                                        case LayoutID.Cyl_Key_SideA:
                                        case LayoutID.Cyl_Key_SideB:
                                            {
                                                MyKeyOrCylTypeInfo TypeInfo = pRec.GetTypeInfo();

                                                StrID StrID;
                                                RecFlag RecFlag;
                                                // Chooses the message and the side. Key relations
                                                // check side A with the key-type message; cylinder
                                                // relations use the cylinder message, with side A or
                                                // B taken from the ID.
                                                switch (p_ID)
                                                {
                                                    case LayoutID.LockSys_Key_KeySuiting:
                                                    case LayoutID.LockSys_Key_Cyl_SideA:
                                                    case LayoutID.LockSys_Key_Cyl_SideB:
                                                    case LayoutID.Key_Cyl_SideA:
                                                    case LayoutID.Key_Cyl_SideB:
                                                    case LayoutID.Key_KeySuiting:
                                                        {
                                                            StrID = StrID.InfoCtrl_NoKeyType_Mech;
                                                            RecFlag = RecFlag.SideA;
                                                            break;
                                                        }
                                                    case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                                                    case LayoutID.LockSys_Cyl_Key_SideA:
                                                    case LayoutID.Cyl_CylSuiting_SideA:
                                                    case LayoutID.Cyl_Key_SideA:
                                                        {
                                                            StrID = StrID.InfoCtrl_NoCylType_Mech;
                                                            RecFlag = RecFlag.SideA;
                                                            break;
                                                        }
                                                    case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                                                    case LayoutID.LockSys_Cyl_Key_SideB:
                                                    case LayoutID.Cyl_CylSuiting_SideB:
                                                    case LayoutID.Cyl_Key_SideB:
                                                        {
                                                            StrID = StrID.InfoCtrl_NoCylType_Mech;
                                                            RecFlag = RecFlag.SideB;
                                                            break;
                                                        }
                                                    default:
                                                        {
                                                            MyEnvironment.ShowDebugMsgBox();
                                                            throw new Exception();
                                                        }
                                                }

                                                // Checks run in order: mechanics, then side-B
                                                // support, then a suiting on that side when p_Tbl is
                                                // a key or cylinder table. Only a record passing all
                                                // three gets the two-grid control.
                                                if (!TypeInfo.m_HasMech)
                                                {
                                                    // no mech
                                                    AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID));
                                                    return;
                                                }
                                                else
                                                {
                                                    // RecFlag here is exactly SideA or SideB, so the
                                                    // mask test limits the side-B check to side-B
                                                    // layouts.
                                                    if ((RecFlag & RecFlag.SideB) == RecFlag.SideB && !TypeInfo.m_HasSideB)
                                                    {
                                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoCylType_SideB));
                                                        return;
                                                    }

                                                    // A suiting ID of 0 from GetSuitingID counts as no
                                                    // suiting on that side.
                                                    if (p_Tbl.p_IsKeyOrCyl && pRec.GetSuitingID(RecFlag) == 0)
                                                    {
                                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.No_Suiting));
                                                        return;
                                                    }

                                                    AddSubLay(typeof(MyCtrl_TwoGrid));
                                                    return;
                                                }
                                            }
                                        // These relations need no type check and get the two-grid
                                        // control directly.
                                        case LayoutID.LockSys_Key_Person:
                                        case LayoutID.LockSys_Key_Order:
                                        case LayoutID.LockSys_Cyl_Order:
                                        case LayoutID.LockSys_Cyl_Build:
                                        case LayoutID.Key_Person:
                                        case LayoutID.Key_Order:
                                        case LayoutID.Cyl_Build:
                                        case LayoutID.Cyl_Order:
                                            {
                                                AddSubLay(typeof(MyCtrl_TwoGrid));
                                                return;
                                            }
                                        // These relations are shown in a single grid.
                                        case LayoutID.LockSys_Key_Build:
                                        case LayoutID.LockSys_Key_JourKey:
                                        case LayoutID.LockSys_Cyl_Person:
                                        case LayoutID.LockSys_Cyl_JourCyl:
                                        case LayoutID.Key_Build:
                                        case LayoutID.Key_JourKey:
                                        case LayoutID.Cyl_Person:
                                        case LayoutID.Cyl_JourCyl:
                                            {
                                                AddSubLay(typeof(MyCtrl_SingleGrid));
                                                return;
                                            }
                                        default:
                                            {
                                                MyEnvironment.ShowDebugMsgBox();
                                                break;
                                            }
                                    }

                                    break;
                                }
                            // NumlockType and FreeDimension plans get the structure info control;
                            // any other planning type shows the no-structure message. The
                            // MyRecMain_LockSys found in the current arguments, possibly null, is
                            // passed on as the new argument.
                            case LayoutID.LockSys_StructInfo:
                            case LayoutID.Key_StructInfo:
                            case LayoutID.Cyl_StructInfo:
                                {
                                    MyRecMain_LockSys pParamLockSys = MyTools.FindParam<MyRecMain_LockSys>(p_Param);
                                    switch (pRecLockSys.p_Stu.PlanningType)
                                    {
                                        case StuPlanningType.NumlockType:
                                        case StuPlanningType.FreeDimension:
                                            {
                                                AddSubLay(typeof(MyCtrl_StructInfo), pParamLockSys);
                                                break;
                                            }
                                        default:
                                            {
                                                AddSubLay(typeof(MyCtrl_Infos), pParamLockSys, new MyCtrData_Infos(StrID.InfoCtrl_NoStuYN));
                                                break;
                                            }
                                    }
                                    break;
                                }
                            case LayoutID.LockSys_StructItem:
                            case LayoutID.LockSys_StructMatrix:
                            case LayoutID.Key_StructItem:
                            case LayoutID.Key_StructMatrix:
                            case LayoutID.Cyl_StructItem:
                            case LayoutID.Cyl_StructMatrix:
                                {
                                    // The lock system's cache entry decides between matrix and
                                    // structure view, using p_ShowMatrix_Key for key data and
                                    // p_ShowMatrix_Cyl otherwise. The arguments are expected to
                                    // carry a MyCtrlData_Struct.
                                    MyCtrlData_Struct CtrlData = MyTools.FindParam<MyCtrlData_Struct>(p_Param);

                                    if (MyLockSys_Cache.TryGet(CtrlData.m_recLocksys, out MyLockSys_CacheItem LockSysCacheItem))
                                    {
                                        MyCont_LockSysState State = LockSysCacheItem.m_locksysState;

                                        MyRecB pRec = null;
                                        MxDataType pRecType = MxDataType.Undefined;

                                        bool Test;
                                        if (CtrlData.IsKey) Test = State.p_ShowMatrix_Key;
                                        else Test = State.p_ShowMatrix_Cyl;
                                        if (Test)
                                        {
                                            if (CtrlData.IsKey)
                                            {
                                                // Searches the cached keys of this lock system for
                                                // the ID last picked in the structure overview. The
                                                // record is shown itself when the state shows keys,
                                                // or as its side-A suiting otherwise. With no match,
                                                // pRec stays null and the type Undefined.
                                                MyRecMain_Key pRecKey = LockSysCacheItem.GetList(TblID_Main.Key).Cast<MyRecMain_Key>().FirstOrDefault((x) => { return (x.p_ID == CtrlData.m_structitem_state.m_last_rec_id_key); });
                                                if (pRecKey != null)
                                                {
                                                    if (State.p_Matrix_ShowKeys)
                                                    {
                                                        pRecType = MxDataType.Key;
                                                        pRec = pRecKey;
                                                    }
                                                    else
                                                    {
                                                        MyRecMain_Suiting pRecSuiting = pRecKey.GetForeignRec_Suiting(RecFlag.SideA);
                                                        if (pRecSuiting != null)
                                                        {
                                                            pRecType = MxDataType.KeySuiting;
                                                            pRec = pRecSuiting;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Same lookup for cylinders, using the cylinder ID
                                                // and p_Matrix_ShowCyls.
                                                MyRecMain_Cyl pRecCyl = LockSysCacheItem.GetList(TblID_Main.Cyl).Cast<MyRecMain_Cyl>().FirstOrDefault((x) => { return (x.p_ID == CtrlData.m_structitem_state.m_last_rec_id_cyl); });
                                                if (pRecCyl != null)
                                                {
                                                    if (State.p_Matrix_ShowCyls)
                                                    {
                                                        pRecType = MxDataType.Cyl;
                                                        pRec = pRecCyl;
                                                    }
                                                    else
                                                    {
                                                        MyRecMain_Suiting pRecSuiting = pRecCyl.GetForeignRec_Suiting(RecFlag.SideA);
                                                        if (pRecSuiting != null)
                                                        {
                                                            pRecType = MxDataType.CylSuiting;
                                                            pRec = pRecSuiting;
                                                        }
                                                    }
                                                }
                                            }

                                            // Struct_Filtered loads the matrix for the structure
                                            // selection described by CtrlData. CtrlData and the
                                            // matrix data together become the control's arguments.
                                            MyMxLoadInfo LoadInfo = new MyMxLoadInfo(MxLoadDataType.Struct_Filtered, CtrlData.m_recLocksys, CtrlData);

                                            object[] NewArgs = new object[]
                                            {
                                                CtrlData,
                                                new MyMatrixCtrlData(pRec, pRecType, LoadInfo)
                                            };
                                            AddSubLay(typeof(MyCtrl_Matrix), NewArgs);
                                        }
                                        else
                                        {
                                            //  show structure
                                            AddSubLay(typeof(MyCtrl_Struct), CtrlData);
                                        }
                                    }
                                    else
                                    {
                                        // On a cache miss the debug message is shown and the slot
                                        // map from the constructor stays in place.
                                        MyEnvironment.ShowDebugMsgBox();
                                    }
                                    break;
                                }
                            case LayoutID.LockSys_StructOverview:
                            case LayoutID.LockSys_StructOverviewMixed:
                            case LayoutID.Key_StructOverview:
                            case LayoutID.Key_StructOverviewMixed:
                            case LayoutID.Cyl_StructOverview:
                            case LayoutID.Cyl_StructOverviewMixed:
                                {
                                    // Stores the current overview record's ID as the last key or
                                    // cylinder in m_structitem_state. The StructItem and
                                    // StructMatrix branch reads these same fields to pick the
                                    // record to focus. Records of the other kind are ignored.
                                    MyCtrlData_Struct pCtrData = MyTools.FindParam<MyCtrlData_Struct>(p_Param);
                                    if (pCtrData == null)
                                    {
                                        MyEnvironment.ShowDebugMsgBox();
                                        return;
                                    }

                                    {
                                        if (pCtrData.IsKey)
                                        {
                                            if (pBaseRec is MyRecMain_Key pOverviewRec)
                                            {
                                                pCtrData.m_structitem_state.m_last_rec_id_key = pOverviewRec.p_ID;
                                            }
                                        }
                                        else if (pCtrData.IsCyl)
                                        {
                                            if (pBaseRec is MyRecMain_Cyl pOverviewRec)
                                            {
                                                pCtrData.m_structitem_state.m_last_rec_id_cyl = pOverviewRec.p_ID;
                                            }
                                        }
                                    }

                                    Type RetVal;
                                    // Mixed overviews get MyCtrl_StructOverviewMixed and plain
                                    // ones MyCtrl_StructOverviewKeyOrCyl. Either way the structure
                                    // data is the only argument.
                                    switch (p_ID)
                                    {
                                        case LayoutID.LockSys_StructOverviewMixed:
                                        case LayoutID.Key_StructOverviewMixed:
                                        case LayoutID.Cyl_StructOverviewMixed:
                                            {
                                                RetVal = typeof(MyCtrl_StructOverviewMixed);
                                                break;
                                            }
                                        case LayoutID.LockSys_StructOverview:
                                        case LayoutID.Key_StructOverview:
                                        case LayoutID.Cyl_StructOverview:
                                            {
                                                RetVal = typeof(MyCtrl_StructOverviewKeyOrCyl);
                                                break;
                                            }
                                        default:
                                            {
                                                RetVal = null;
                                                MyEnvironment.ShowDebugMsgBox();
                                                break;
                                            }
                                    }
                                    if (RetVal != null)
                                    {
                                        object[] NewArgs = new object[] { pCtrData };
                                        AddSubLay(RetVal, NewArgs);
                                    }
                                    break;
                                }

                            case LayoutID.LockSys_ScreenMatrix:
                            case LayoutID.Key_ScreenMatrix:
                            case LayoutID.Cyl_ScreenMatrix:
                                {
                                    // The key and cylinder matrices fix the value type; the
                                    // lock-system matrix leaves it Undefined. Data is loaded for
                                    // the single lock system found above, with the base record as
                                    // the focus.
                                    MxDataType ValueType;
                                    switch (p_ID)
                                    {
                                        case LayoutID.Key_ScreenMatrix:
                                            {
                                                ValueType = MxDataType.Key;
                                                break;
                                            }
                                        case LayoutID.Cyl_ScreenMatrix:
                                            {
                                                ValueType = MxDataType.Cyl;
                                                break;
                                            }
                                        default:
                                            {
                                                ValueType = MxDataType.Undefined;
                                                break;
                                            }
                                    }
                                    AddSubLay(typeof(MyCtrl_Matrix), new MyMatrixCtrlData(pBaseRec, ValueType, new MyMxLoadInfo(MxLoadDataType.LockSys, new MyList<MyGridRowBase>(pRecLockSys))));
                                    break;
                                }
                            // Plain module lists under a lock system get the module mask once the
                            // lock-system check has passed.
                            case LayoutID.LockSys_Key:
                            case LayoutID.LockSys_Cyl:
                            case LayoutID.LockSys_Order:
                            case LayoutID.LockSys_KeySuiting:
                            case LayoutID.LockSys_CylSuiting:
                                {
                                    AddSubLay(typeof(MyCtrl_ModuleMask));
                                    break;
                                }

                            // An order relation needs a current order from p_PrevTbl in the same
                            // lock system. Orders to keys or cylinders then use two grids, and the
                            // order journal a single grid.
                            case LayoutID.LockSys_Order_Key:
                            case LayoutID.LockSys_Order_Cyl:
                            case LayoutID.LockSys_Order_JourOrd:
                                {
                                    MyRecMain_Order pRec1 = p_PrevTbl.LoadRec_Current() as MyRecMain_Order;
                                    if (pRec1 == null || pRec1.p_LockSysID != pRecLockSys.p_ID)
                                    {
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoSel));
                                        return;
                                    }

                                    switch (p_ID)
                                    {
                                        case LayoutID.LockSys_Order_Key:
                                        case LayoutID.LockSys_Order_Cyl:
                                            {
                                                AddSubLay(typeof(MyCtrl_TwoGrid));
                                                return;
                                            }
                                        case LayoutID.LockSys_Order_JourOrd:
                                            {
                                                AddSubLay(typeof(MyCtrl_SingleGrid));
                                                return;
                                            }
                                        default:
                                            {
                                                MyEnvironment.ShowDebugMsgBox();
                                                break;
                                            }
                                    }

                                    break;
                                }

                            // The assignment entry point shows only an explanatory info control.
                            case LayoutID.LockSys_Assignment:
                                {
                                    AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_LockSysAssignment));
                                    break;
                                }
                            // Suiting relations need only a current record in p_PrevTbl, with no
                            // type or lock-system match.
                            case LayoutID.LockSys_KeySuiting_CylSuiting:
                            case LayoutID.LockSys_KeySuiting_Key:
                            case LayoutID.LockSys_CylSuiting_KeySuiting:
                            case LayoutID.LockSys_CylSuiting_Cyl_SideA:
                            case LayoutID.LockSys_CylSuiting_Cyl_SideB:
                                {
                                    if (p_PrevTbl.LoadRec_Current() == null)
                                    {
                                        AddSubLay(typeof(MyCtrl_Infos), new MyCtrData_Infos(StrID.InfoCtrl_NoSel));
                                    }
                                    else
                                    {
                                        AddSubLay(typeof(MyCtrl_TwoGrid));
                                    }
                                    break;
                                }
                            // These assignment views always use the two-grid control once a lock
                            // system is found.
                            case LayoutID.LockSys_Key_Assignment:
                            case LayoutID.LockSys_Cyl_Assignment:
                            case LayoutID.LockSys_Order_Assignment:
                                {
                                    AddSubLay(typeof(MyCtrl_TwoGrid));
                                    break;
                                }
                            default:
                                {
                                    throw new Exception();
                                }
                        }

                        break;
                    }
                // Person, building and order relations outside a lock system skip every
                // lock-system check and go straight to their grid.
                case LayoutID.Person_Key:
                case LayoutID.Build_Cyl:
                case LayoutID.Order_Key:
                case LayoutID.Order_Cyl:
                    {
                        AddSubLay(typeof(MyCtrl_TwoGrid));
                        return;
                    }
                case LayoutID.Person_Cyl:
                case LayoutID.Person_Build:
                case LayoutID.Person_JourKey:
                case LayoutID.Build_Key:
                case LayoutID.Build_Person:
                case LayoutID.Order_JourOrd:
                    {
                        AddSubLay(typeof(MyCtrl_SingleGrid));
                        return;
                    }
                // Any other flagged ID shows a debug message and keeps its constructor slots.
                default:
                    {
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the control type for a slot, or null when nothing was assigned. Examples are
        /// Row1_Col3 outside the Docu and PrintDocu layouts, or any slot of an Unknown layout.
        /// </summary>
        public Type GetUserCtrlType(UserCtrlID ID)
        {
            if (m_SubLayDict.TryGetValue(ID, out Type CtrlType))
            {
                return CtrlType;
            }

            return null;
        }

        /// <summary>
        /// First table of the name chain, for example LockSys for LockSys_Key_Person. Null when no
        /// tables were extracted.
        /// </summary>
        public MyTblMain_Module p_BaseTbl
        {
            get
            {
                if (m_TblList != null && m_TblList.Count > 0)
                {
                    return m_TblList[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Second-to-last table, whose current record owns the relation: Key for both Key_Person
        /// and LockSys_Key_Person. It needs at least two tables and returns null otherwise.
        /// </summary>
        public MyTblMain_Module p_PrevTbl
        {
            get
            {
                if (m_TblList != null && m_TblList.Count >= 2)
                {
                    return m_TblList[m_TblList.Count - 2];
                }

                return null;
            }
        }

        /// <summary>
        /// Last table, whose records the relation lists. For a one-table name it equals p_BaseTbl.
        /// </summary>
        public MyTblMain_Module p_Tbl
        {
            get
            {
                if (m_TblList != null && m_TblList.Count >= 1)
                {
                    return m_TblList[m_TblList.Count - 1];
                }

                return null;
            }
        }

        /// <summary>
        /// Lists tables for the overview control plus an optional article entry. Without an
        /// explicit overview list, every table but the last is listed: [LockSys, Key, Person]
        /// yields LockSys and Key, and a single table yields nothing. The switch has only a default
        /// branch, so every ID takes this path.
        /// </summary>
        public MyList<MyOverviewInfo> GetOverviewInfos()
        {
            MyList<MyOverviewInfo> retVal = new MyList<MyOverviewInfo>();
            switch (p_ID)
            {
                default:
                    {
                        if (m_TblList != null)
                        {
                            if (m_TblList_Overview == null)
                            {
                                for (int i = 0; i < m_TblList.Count - 1; i++)
                                {
                                    retVal.Add(new MyOverviewInfo(OverviewType.Table, m_TblList[i]));
                                }
                            }
                            else
                            {
                                foreach (MyTblMain_Module pTbl in m_TblList_Overview)
                                {
                                    retVal.Add(new MyOverviewInfo(OverviewType.Table, pTbl));
                                }
                            }
                        }

                        // The Key and Cyl screens, directly or under a lock system, append an
                        // article entry for p_Tbl after the tables.
                        if (IsFlagSet(LayoutFlag.ArticleInOverview))
                        {
                            retVal.Add(new MyOverviewInfo(OverviewType.Article, p_Tbl));
                        }

                        break;
                    }
            }

            return retVal;
        }

        /// <summary>
        /// True only when every bit of Flag is set in m_Flag, so a combined mask requires all of
        /// its flags.
        /// </summary>
        public bool IsFlagSet(LayoutFlag Flag)
        {
            return ((m_Flag & Flag) == Flag);
        }

        /// <summary>
        /// Resolved through MyCult.GetStr_Obj on every read. A StrID stored by the constructor is
        /// looked up only here, while cases that called GetStr or GetStr_Format stored finished
        /// text.
        /// </summary>
        public string p_Text
        {
            get { return MyCult.GetStr_Obj(m_TextObj); }
        }

        /// <summary>
        /// The icon ID chosen by the constructor, or the Warning1_16x16 default.
        /// </summary>
        public ImgID p_ImgID
        {
            get { return m_ImgID; }
        }

        /// <summary>
        /// Loaded from m_ImgID through MyImageResource on each read.
        /// </summary>
        public System.Drawing.Image p_Img
        {
            get { return MyImageResource.GetImage(m_ImgID); }
        }

        /// <summary>
        /// Returns the first argument in p_Param whose runtime type matches T; earlier arguments
        /// win and null entries are skipped. A null p_Param or no match yields default(T). Example:
        /// with arguments (pData, infos) and T = MyCtrData_Infos, infos is returned.
        /// </summary>
        public T FindParam<T>()
        {
            if (p_Param != null)
            {
                // For an interface T, any argument whose type implements that interface matches.
                if (typeof(T).IsInterface)
                {
                    foreach (object get_Param in p_Param)
                    {
                        if (get_Param != null)
                        {
                            Type[] ifaces = get_Param.GetType().GetInterfaces();
                            if (ifaces.Contains(typeof(T)))
                            {
                                return (T)get_Param;
                            }
                        }
                    }
                }
                else
                {
                    foreach (object get_Param in p_Param)
                    {
                        if (get_Param != null)
                        {
                            // Matches the exact type or a subclass, so a derived object satisfies
                            // a base-type request but never the reverse.
                            if (get_Param.GetType() == typeof(T) || get_Param.GetType().IsSubclassOf(typeof(T)))
                            {
                                return (T)get_Param;
                            }
                        }
                    }
                }
            }

            return default;
        }

        /// <summary>
        /// Static lookup by ID, usable without an instance. It returns true for the listed key,
        /// cylinder and suiting relations, including both sides of cylinder suiting.
        /// </summary>
        public static bool HasSingleSelectionGrid(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.LockSys_Key_KeySuiting:
                case LayoutID.LockSys_Key_Person:
                case LayoutID.LockSys_Key_Order:
                case LayoutID.LockSys_Cyl_CylSuiting_SideA:
                case LayoutID.LockSys_Cyl_CylSuiting_SideB:
                case LayoutID.LockSys_Cyl_Order:
                case LayoutID.LockSys_Cyl_Build:
                case LayoutID.Key_KeySuiting:
                case LayoutID.Key_Person:
                case LayoutID.Key_Order:
                case LayoutID.Cyl_CylSuiting_SideA:
                case LayoutID.Cyl_CylSuiting_SideB:
                case LayoutID.Cyl_Build:
                case LayoutID.Cyl_Order:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Returns true for every ID; the argument is not read.
        /// </summary>
        public static bool HasAddRemBtn(LayoutID LayID)
        {
            return true;
        }

        /// <summary>
        /// Only the plain Key and Cyl module screens get the status-change button.
        /// </summary>
        public static bool HasStatusChgBtn(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.Key:
                case LayoutID.Cyl:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        /// <summary>
        /// Consolidation is offered on the Key and Cyl screens and for keys or cylinders listed
        /// under an order within a lock system.
        /// </summary>
        public static bool HasConsolidate(LayoutID LayID)
        {
            switch (LayID)
            {
                case LayoutID.LockSys_Order_Key:
                case LayoutID.LockSys_Order_Cyl:
                case LayoutID.Key:
                case LayoutID.Cyl:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
    }
}
