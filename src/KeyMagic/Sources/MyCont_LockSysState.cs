/*
 * Holds the saved view state of a lock-system screen: recent article and type, splitter distances,
 * matrix display flags, and two dictionaries of per-HG overview entries and per-object-type filter
 * entries. Every p_ property reads and writes its value through GetValue/SetValue under a ContID,
 * and those IDs are listed in the static m_Member_Dict. Splitter values left at 0 are later filled
 * in from a control's size by RefreshSplitterDistance. The HG overview dictionary is rebuilt
 * against a MyStu_YN by CheckRefreshOverviewHG before it is read, toggled or reordered.
 * DispFiltered combines the filter entries with that HG selection to decide whether an element is
 * shown.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Each getter casts the stored object to its property type, so the value stored under each
    /// ContID has to have the type that the getter casts to.
    /// </summary>
    public class MyCont_LockSysState : MyContainer<MyCont_LockSysState>
    {
        /// <summary>
        /// Used as the 100-percent divisor in RefreshSplitterDistance, as the height of newly
        /// created HG overview entries, and as the fallback height in GetHeightOverviewHG.
        /// </summary>
        private const int InitHeight = 100;

        /// <summary>
        /// Returns the static table, so all instances share one member registration.
        /// </summary>
        public override MyDictionary<int, MyContItem> p_Member_Dict { get { return m_Member_Dict; } }

        /// <summary>
        /// Kept in an ordinary auto-property rather than through GetValue/SetValue, and no ContID
        /// is registered for it. It starts true, so the first CheckRefreshOverviewHG call rebuilds
        /// the HG dictionary even when that dictionary already looks consistent.
        /// </summary>
        public bool ForceRefreshOverviewHG { get; set; } = true;

        // Key + Cylinders (StuHG)
        // --------------------------------
        public string p_RecentArticle_Key { get { return (string)GetValue(ContID.LockSysState_Key_RecentArticle); } set { SetValue(ContID.LockSysState_Key_RecentArticle, value); } }
        public KeyType p_RecentType_Key { get { return (KeyType)GetValue(ContID.LockSysState_Key_RecentType); } set { SetValue(ContID.LockSysState_Key_RecentType, value); } }
        public bool p_SynchSuiting { get { return (bool)GetValue(ContID.LockSysState_SynchSuiting); } set { SetValue(ContID.LockSysState_SynchSuiting, value); } }
        public bool p_ShowMatrix_Key { get { return (bool)GetValue(ContID.LockSysState_Key_ShowMatrix); } set { SetValue(ContID.LockSysState_Key_ShowMatrix, value); } }
        /// <summary>
        /// A splitter value of 0 means "not yet sized"; RefreshSplitterDistance replaces it from
        /// the hosting control's dimensions.
        /// </summary>
        public int p_HorSplitt1_Key { get { return (int)GetValue(ContID.LockSysState_Key_HorSplitt1); } set { SetValue(ContID.LockSysState_Key_HorSplitt1, value); } }
        public int p_VerSplitt1_Key { get { return (int)GetValue(ContID.LockSysState_Key_VerSplitt1); } set { SetValue(ContID.LockSysState_Key_VerSplitt1, value); } }
        public int p_VerSplitt2_Key { get { return (int)GetValue(ContID.LockSysState_Key_VerSplitt2); } set { SetValue(ContID.LockSysState_Key_VerSplitt2, value); } }

        // Cylinders (StuYN)
        // --------------------------------
        public string p_RecentArticle_Cyl { get { return (string)GetValue(ContID.LockSysState_Cyl_RecentArticle); } set { SetValue(ContID.LockSysState_Cyl_RecentArticle, value); } }
        public CylType p_RecentType_Cyl { get { return (CylType)GetValue(ContID.LockSysState_Cyl_RecentType); } set { SetValue(ContID.LockSysState_Cyl_RecentType, value); } }
        public bool p_ShowMatrix_Cyl { get { return (bool)GetValue(ContID.LockSysState_Cyl_ShowMatrix); } set { SetValue(ContID.LockSysState_Cyl_ShowMatrix, value); } }
        public int p_HorSplitt1_Cyl { get { return (int)GetValue(ContID.LockSysState_Cyl_HorSplitt1); } set { SetValue(ContID.LockSysState_Cyl_HorSplitt1, value); } }
        public int p_VerSplitt1_Cyl { get { return (int)GetValue(ContID.LockSysState_Cyl_VerSplitt1); } set { SetValue(ContID.LockSysState_Cyl_VerSplitt1, value); } }
        public int p_VerSplitt2_Cyl { get { return (int)GetValue(ContID.LockSysState_Cyl_VerSplitt2); } set { SetValue(ContID.LockSysState_Cyl_VerSplitt2, value); } }

        // Overview KeyHG
        // --------------
        public int p_HorSplitt1_KeyOverview { get { return (int)GetValue(ContID.LockSysState_KeyOverview_HorSplitt1); } set { SetValue(ContID.LockSysState_KeyOverview_HorSplitt1, value); } }
        public int p_HorSplitt2_KeyOverview { get { return (int)GetValue(ContID.LockSysState_KeyOverview_HorSplitt2); } set { SetValue(ContID.LockSysState_KeyOverview_HorSplitt2, value); } }
        public int p_VerSplitt1_KeyOverview { get { return (int)GetValue(ContID.LockSysState_KeyOverview_VerSplitt1); } set { SetValue(ContID.LockSysState_KeyOverview_VerSplitt1, value); } }
        public int p_VerSplitt2_KeyOverview { get { return (int)GetValue(ContID.LockSysState_KeyOverview_VerSplitt2); } set { SetValue(ContID.LockSysState_KeyOverview_VerSplitt2, value); } }

        // Overview CylHG
        // --------------
        public int p_HorSplitt1_CylOverview { get { return (int)GetValue(ContID.LockSysState_CylOverview_HorSplitt1); } set { SetValue(ContID.LockSysState_CylOverview_HorSplitt1, value); } }
        public int p_HorSplitt2_CylOverview { get { return (int)GetValue(ContID.LockSysState_CylOverview_HorSplitt2); } set { SetValue(ContID.LockSysState_CylOverview_HorSplitt2, value); } }
        public int p_VerSplitt1_CylOverview { get { return (int)GetValue(ContID.LockSysState_CylOverview_VerSplitt1); } set { SetValue(ContID.LockSysState_CylOverview_VerSplitt1, value); } }
        public int p_VerSplitt2_CylOverview { get { return (int)GetValue(ContID.LockSysState_CylOverview_VerSplitt2); } set { SetValue(ContID.LockSysState_CylOverview_VerSplitt2, value); } }

        // Overview Key/CylHG
        // --------------
        public int p_HorSplitt1_MixedOverview { get { return (int)GetValue(ContID.LockSysState_MixedOverview_HorSplitt1); } set { SetValue(ContID.LockSysState_MixedOverview_HorSplitt1, value); } }
        public int p_HorSplitt2_MixedOverview { get { return (int)GetValue(ContID.LockSysState_MixedOverview_HorSplitt2); } set { SetValue(ContID.LockSysState_MixedOverview_HorSplitt2, value); } }
        /// <summary>
        /// The mixed overview is the only group with three horizontal splitters;
        /// RefreshSplitterDistance sets the first to half the height and the other two to a
        /// quarter.
        /// </summary>
        public int p_HorSplitt3_MixedOverview { get { return (int)GetValue(ContID.LockSysState_MixedOverview_HorSplitt3); } set { SetValue(ContID.LockSysState_MixedOverview_HorSplitt3, value); } }
        public int p_VerSplitt1_MixedOverview { get { return (int)GetValue(ContID.LockSysState_MixedOverview_VerSplitt1); } set { SetValue(ContID.LockSysState_MixedOverview_VerSplitt1, value); } }
        public int p_VerSplitt2_MixedOverview { get { return (int)GetValue(ContID.LockSysState_MixedOverview_VerSplitt2); } set { SetValue(ContID.LockSysState_MixedOverview_VerSplitt2, value); } }

        public bool p_ShowSideA { get { return (bool)GetValue(ContID.LockSysState_ShowSideA); } set { SetValue(ContID.LockSysState_ShowSideA, value); } }
        /// <summary>
        /// Keys are HG numbers from 1 to Cnt_HG, plus -1 for the common entry (see IsValidHG).
        /// GetListOrderOverviewHG hands out this dictionary's p_List, and ChangeOrderOverviewHG
        /// rebuilds the dictionary by adding entries in the caller's order.
        /// </summary>
        public MySortedDictionary<int, MyOverviewHG> p_Dict_OverviewHG { get { return (MySortedDictionary<int, MyOverviewHG>)GetValue(ContID.LockSysState_DictOverviewHG); } set { SetValue(ContID.LockSysState_DictOverviewHG, value); } }
        /// <summary>
        /// Entries are created on demand with Selected true by IsSelectedFilterElem and
        /// ToggleSelectedFilterElem, so a missing entry counts as selected.
        /// </summary>
        public MyDictionary<StuObjType, MyFilterElem> p_Dict_FilterElem { get { return (MyDictionary<StuObjType, MyFilterElem>)GetValue(ContID.LockSysState_DictFilterElem); } set { SetValue(ContID.LockSysState_DictFilterElem, value); } }
        public int p_OverviewHG_Col1 { get { return (int)GetValue(ContID.LockSysState_OverviewHG_Col1); } set { SetValue(ContID.LockSysState_OverviewHG_Col1, value); } }
        public int p_OverviewHG_VerSplit { get { return (int)GetValue(ContID.LockSysState_OverviewHG_VerSplit); } set { SetValue(ContID.LockSysState_OverviewHG_VerSplit, value); } }

        public int p_Matrix_HorOverviewSplit { get { return (int)GetValue(ContID.LockSysState_Matrix_HorOverviewSplit); } set { SetValue(ContID.LockSysState_Matrix_HorOverviewSplit, value); } }
        public int p_Matrix_HorSplitA { get { return (int)GetValue(ContID.LockSysState_Matrix_HorSplitA); } set { SetValue(ContID.LockSysState_Matrix_HorSplitA, value); } }
        public int p_Matrix_VerSplitA { get { return (int)GetValue(ContID.LockSysState_Matrix_VerSplitA); } set { SetValue(ContID.LockSysState_Matrix_VerSplitA, value); } }
        public int p_Matrix_HorSplitB { get { return (int)GetValue(ContID.LockSysState_Matrix_HorSplitB); } set { SetValue(ContID.LockSysState_Matrix_HorSplitB, value); } }
        public int p_Matrix_VerSplitB { get { return (int)GetValue(ContID.LockSysState_Matrix_VerSplitB); } set { SetValue(ContID.LockSysState_Matrix_VerSplitB, value); } }
        /// <summary>
        /// Reads false whenever RotateZM is on, whatever value is stored. The setter still stores,
        /// so turning rotation off brings back the last stored value.
        /// </summary>
        public bool p_Matrix_ShowKeys { get { return !p_Matrix_RotateZM && (bool)GetValue(ContID.LockSysState_Matrix_ShowKeys); } set { SetValue(ContID.LockSysState_Matrix_ShowKeys, value); } }
        public bool p_Matrix_ShowCyls { get { return (bool)GetValue(ContID.LockSysState_Matrix_ShowCyls); } set { SetValue(ContID.LockSysState_Matrix_ShowCyls, value); } }
        public bool p_Matrix_ShowHorNumbers { get { return (bool)GetValue(ContID.LockSysState_Matrix_ShowHorNumbers); } set { SetValue(ContID.LockSysState_Matrix_ShowHorNumbers, value); } }
        public bool p_Matrix_ShowVerNumbers { get { return (bool)GetValue(ContID.LockSysState_Matrix_ShowVerNumbers); } set { SetValue(ContID.LockSysState_Matrix_ShowVerNumbers, value); } }
        public bool p_Matrix_KeysInLine { get { return (bool)GetValue(ContID.LockSysState_Matrix_KeysInLine); } set { SetValue(ContID.LockSysState_Matrix_KeysInLine, value); } }
        /// <summary>
        /// Like p_Matrix_ShowKeys, forced to false while RotateZM is on, without changing the
        /// stored value.
        /// </summary>
        public bool p_Matrix_ShowE { get { return !p_Matrix_RotateZM && (bool)GetValue(ContID.LockSysState_Matrix_ShowE); } set { SetValue(ContID.LockSysState_Matrix_ShowE, value); } }
        public bool p_Matrix_RotateZM { get { return (bool)GetValue(ContID.LockSysState_Matrix_RotateZM); } set { SetValue(ContID.LockSysState_Matrix_RotateZM, value); } }
        public bool p_Matrix_Protected { get { return (bool)GetValue(ContID.LockSysState_Matrix_Protected); } set { SetValue(ContID.LockSysState_Matrix_Protected, value); } }

        /// <summary>
        /// When rotated, exactly one axis carries the CylSuitingRot split: the column axis if keys
        /// are not in line, and the row axis if they are.
        /// </summary>
        public bool p_ShowSplitColForRot { get { return p_Matrix_RotateZM && !p_Matrix_KeysInLine; } }
        public bool p_ShowSplitRowForRot { get { return p_Matrix_RotateZM && p_Matrix_KeysInLine; } }
        /// <summary>
        /// Picks the data type for one matrix axis. Hor selects the horizontal or vertical axis,
        /// and Rot only enables the two CylSuitingRot shortcuts; the key type itself follows
        /// p_Matrix_RotateZM, not Rot. Example: RotateZM off, ShowKeys on, ShowE off, KeysInLine
        /// on, Hor true gives KeyWithoutTrueE.
        /// </summary>
        public MxDataType GetHorOrVerDataType(bool Hor, bool Rot)
        {
            // The rotated split type is returned only when the caller asks for the rotated variant
            // and only on the axis chosen by p_ShowSplitRowForRot or p_ShowSplitColForRot; the
            // other axis falls through to the normal choice.
            if (Rot && Hor && p_ShowSplitRowForRot)
                return MxDataType.CylSuitingRot;
            if (Rot && !Hor && p_ShowSplitColForRot)
                return MxDataType.CylSuitingRot;
                
            MxDataType KeyType;
            // With RotateZM on, the ShowKeys and ShowE getters both read false, so the key axis
            // always gets KeySuitingRot. Otherwise the two flags choose one of four key types.
            if (p_Matrix_RotateZM)
                KeyType = MxDataType.KeySuitingRot;
            else
                if (p_Matrix_ShowKeys)
                    KeyType = p_Matrix_ShowE ? MxDataType.Key : MxDataType.KeyWithoutTrueE;
                else
                    KeyType = p_Matrix_ShowE ? MxDataType.KeySuiting : MxDataType.KeySuitingWithoutTrueE;
            // The cylinder axis has no E or rotation variant here; only ShowCyls matters.
            MxDataType CylType = p_Matrix_ShowCyls ? MxDataType.Cyl : MxDataType.CylSuiting;

            // KeysInLine puts the key type on the horizontal axis and the cylinder type on the
            // vertical one; false swaps them.
            if (Hor)
                return p_Matrix_KeysInLine ? KeyType : CylType;
            else
                return p_Matrix_KeysInLine ? CylType : KeyType;
        }
        public MxDataType GetHorDataType(bool RotMZ)
        {
            return GetHorOrVerDataType(true, RotMZ);
        }
        public MxDataType GetVerDataType(bool RotMZ)
        {
            return GetHorOrVerDataType(false, RotMZ);
        }
        /// <summary>
        /// The A properties pass Rot false and the B properties pass Rot true, so only B can yield
        /// CylSuitingRot.
        /// </summary>
        public MxDataType p_HorDataTypeA { get { return GetHorOrVerDataType(true, false); } }
        public MxDataType p_VerDataTypeA { get { return GetHorOrVerDataType(false, false); } }
        public MxDataType p_HorDataTypeB { get { return GetHorOrVerDataType(true, true); } }
        public MxDataType p_VerDataTypeB { get { return GetHorOrVerDataType(false, true); } }

        /// <summary>
        /// Looks only at the A horizontal type, so KeySuitingRot does not count. With RotateZM on
        /// and KeysInLine on, the horizontal A type is KeySuitingRot and this returns false.
        /// </summary>
        public bool p_IsKeyOrKeySuitingHor
        {
            get
            {
                var dt = p_HorDataTypeA;
                return dt == MxDataType.Key
                    || dt == MxDataType.KeyWithoutTrueE
                    || dt == MxDataType.KeySuiting
                    || dt == MxDataType.KeySuitingWithoutTrueE;
            }
        }
        /// <summary>
        /// CylSuitingRot cannot reach this check because the A type is computed with Rot false.
        /// </summary>
        public bool p_IsCylOrCylSuitingHor
        {
            get
            {
                var dt = p_HorDataTypeA;
                return dt == MxDataType.Cyl || dt == MxDataType.CylSuiting;
            }
        }

        // -------------------------------------------
        // MM Container
        // -------------------------------------------

        public static MyDictionary<int, MyContItem> m_Member_Dict = RegisterMember(
            new MyContItem(ContID.LockSysState_Key_RecentArticle, ContTypeClass.String),
            new MyContItem(ContID.LockSysState_Key_RecentType, ContTypeClass.Int_Enum, typeof(KeyType), KeyType.Undefined),
            new MyContItem(ContID.LockSysState_Key_ShowMatrix, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Key_HorSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Key_VerSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Key_VerSplitt2, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Cyl_RecentArticle, ContTypeClass.String),
            new MyContItem(ContID.LockSysState_Cyl_RecentType, ContTypeClass.Int_Enum, typeof(CylType), CylType.Undefined),
            new MyContItem(ContID.LockSysState_Cyl_ShowMatrix, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Cyl_HorSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Cyl_VerSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Cyl_VerSplitt2, ContTypeClass.Int32),


            new MyContItem(ContID.LockSysState_KeyOverview_HorSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_KeyOverview_HorSplitt2, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_KeyOverview_VerSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_KeyOverview_VerSplitt2, ContTypeClass.Int32),

            new MyContItem(ContID.LockSysState_CylOverview_HorSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_CylOverview_HorSplitt2, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_CylOverview_VerSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_CylOverview_VerSplitt2, ContTypeClass.Int32),

            new MyContItem(ContID.LockSysState_MixedOverview_HorSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_MixedOverview_HorSplitt2, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_MixedOverview_HorSplitt3, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_MixedOverview_VerSplitt1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_MixedOverview_VerSplitt2, ContTypeClass.Int32),

            new MyContItem(ContID.LockSysState_ShowSideA, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_DictOverviewHG, ContTypeClass.Dict_KeyLink_OverviewHG),
            new MyContItem(ContID.LockSysState_DictFilterElem, ContTypeClass.Dict_KeyLink_FilterElem),
            new MyContItem(ContID.LockSysState_OverviewHG_Col1, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_OverviewHG_VerSplit, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Matrix_HorOverviewSplit, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Matrix_HorSplitA, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Matrix_VerSplitA, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Matrix_HorSplitB, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Matrix_VerSplitB, ContTypeClass.Int32),
            new MyContItem(ContID.LockSysState_Matrix_ShowKeys, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_ShowCyls, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_ShowHorNumbers, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_ShowVerNumbers, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_KeysInLine, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_ShowE, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_RotateZM, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_Matrix_Protected, ContTypeClass.Bool),
            new MyContItem(ContID.LockSysState_SynchSuiting, ContTypeClass.Bool)

            );
        /// <summary>
        /// Splitter groups start at 0 so RefreshSplitterDistance can size them later. The two
        /// dictionaries start empty and are filled lazily.
        /// </summary>
        public MyCont_LockSysState()
        {
            p_SynchSuiting = true;

            p_RecentArticle_Key = string.Empty;
            // m_Member_Dict registers this ID with KeyType.Undefined; the constructor sets Mech
            // instead.
            p_RecentType_Key = KeyType.Mech;
            p_ShowMatrix_Key = false;
            p_VerSplitt1_Key = p_VerSplitt2_Key = p_HorSplitt1_Key = 0;

            p_RecentArticle_Cyl = string.Empty;
            // The cylinder type is likewise moved from the registered CylType.Undefined to Mech_A.
            p_RecentType_Cyl = CylType.Mech_A;
            p_ShowMatrix_Cyl = false;
            p_VerSplitt1_Cyl = p_VerSplitt2_Cyl = p_HorSplitt1_Cyl = 0;

            p_HorSplitt2_KeyOverview = p_VerSplitt1_KeyOverview = p_VerSplitt2_KeyOverview = p_HorSplitt1_KeyOverview = 0;
            p_HorSplitt2_CylOverview = p_VerSplitt1_CylOverview = p_VerSplitt2_CylOverview = p_HorSplitt1_CylOverview = 0;
            p_HorSplitt2_MixedOverview = p_HorSplitt3_MixedOverview = p_VerSplitt1_MixedOverview = p_VerSplitt2_MixedOverview = p_HorSplitt1_MixedOverview = 0;

            p_ShowSideA = true;

            // Stays empty until the first CheckRefreshOverviewHG call, which the initial
            // ForceRefreshOverviewHG = true guarantees will rebuild it.
            p_Dict_OverviewHG = new MySortedDictionary<int, MyOverviewHG>();
            // These are fixed starting sizes; unlike the zero-initialised splitters,
            // RefreshSplitterDistance never recomputes them.
            p_OverviewHG_Col1 = 150;
            p_OverviewHG_VerSplit = 300;

            p_Dict_FilterElem = new MyDictionary<StuObjType, MyFilterElem>();

            p_Matrix_HorOverviewSplit = 200;
            p_Matrix_HorSplitA = 200;
            p_Matrix_VerSplitA = 400;
            p_Matrix_HorSplitB = 300;
            p_Matrix_VerSplitB = 600;
            // A chained assignment passes the same literal to every setter, so the
            // RotateZM-dependent getters play no part in these defaults.
            p_Matrix_KeysInLine = p_Matrix_ShowCyls = p_Matrix_ShowKeys = p_Matrix_ShowE = true;
            p_Matrix_RotateZM = p_Matrix_Protected = false;
            p_Matrix_ShowVerNumbers = p_Matrix_ShowHorNumbers = false;
        }

        /// <summary>
        /// Detects a difference by flattening both containers to text with the same ToFlatTree
        /// argument and comparing the strings. It returns true on any textual difference, and a
        /// null state throws when ToFlatTree is called on it.
        /// </summary>
        public bool HasChanged(MyCont_LockSysState state)
        {
            StringBuilder builder1 = new StringBuilder();
            StringBuilder builder2 = new StringBuilder();
            ToFlatTree(builder1, 462);
            state.ToFlatTree(builder2, 462);

            return builder1.ToString().CompareTo(builder2.ToString()) != 0;
        }

        /// <summary>
        /// Fills only splitter groups that are still entirely 0, so distances the user has already
        /// set are kept. IsOverview chooses overview or detail layout. IsOverviewMixed takes
        /// priority over isKey inside the overview branch, and isKey picks the key or cylinder
        /// group otherwise. All results use integer division and truncate.
        /// </summary>
        public void RefreshSplitterDistance(bool isKey, bool IsOverview, bool IsOverviewMixed, UserControl ctrl)
        {
            if (IsOverview)
            {
                if (IsOverviewMixed)
                {
                    // Recomputes only when all three values are 0; if even one is non-zero, none
                    // of them is reset. Example: height 600 gives HorSplitt1 300 and the other two
                    // 150.
                    if (p_HorSplitt1_MixedOverview == 0 && p_HorSplitt2_MixedOverview == 0 && p_HorSplitt3_MixedOverview == 0)
                    {
                        int h = ctrl.Height * 25 / InitHeight;
                        p_HorSplitt1_MixedOverview = ctrl.Height / 2;
                        p_HorSplitt2_MixedOverview = h;
                        p_HorSplitt3_MixedOverview = h;
                    }

                    // Example: width 800 gives w = 800 * 25 / 100 = 200, so VerSplitt1 is 400 and
                    // VerSplitt2 is 200.
                    if (p_VerSplitt1_MixedOverview == 0 && p_VerSplitt2_MixedOverview == 0)
                    {
                        int w = ctrl.Width * 25 / InitHeight;
                        p_VerSplitt1_MixedOverview = 2 * w;
                        p_VerSplitt2_MixedOverview = w;
                    }
                }
                else
                    if (isKey)
                {
                    // Same quarter-height rule as the mixed overview, but with two horizontal
                    // splitters instead of three.
                    if (p_HorSplitt1_KeyOverview == 0 && p_HorSplitt2_KeyOverview == 0)
                    {
                        int h = ctrl.Height * 25 / InitHeight;
                        p_HorSplitt1_KeyOverview = h;
                        p_HorSplitt2_KeyOverview = h;
                    }

                    if (p_VerSplitt1_KeyOverview == 0 && p_VerSplitt2_KeyOverview == 0)
                    {
                        int w = ctrl.Width * 25 / InitHeight;
                        p_VerSplitt1_KeyOverview = 2 * w;
                        p_VerSplitt2_KeyOverview = w;
                    }
                }
                else
                {
                    if (p_HorSplitt1_CylOverview == 0 && p_HorSplitt2_CylOverview == 0)
                    {
                        int h = ctrl.Height * 25 / InitHeight;
                        p_HorSplitt1_CylOverview = h;
                        p_HorSplitt2_CylOverview = h;
                    }

                    if (p_VerSplitt1_CylOverview == 0 && p_VerSplitt2_CylOverview == 0)
                    {
                        int w = ctrl.Width * 25 / InitHeight;
                        p_VerSplitt1_CylOverview = 2 * w;
                        p_VerSplitt2_CylOverview = w;
                    }
                }
            }
            else
                if (isKey)
            {
                // The horizontal splitter is checked on its own, apart from the vertical pair.
                // Example: height 600 gives 600 * 60 / 100 = 360.
                if (p_HorSplitt1_Key == 0)
                {
                    p_HorSplitt1_Key = ctrl.Height * 60 / InitHeight;
                }

                // Both vertical splitters get a third of the width; width 800 gives 266 each.
                if (p_VerSplitt1_Key == 0 && p_VerSplitt2_Key == 0)
                {
                    int w3 = ctrl.Width / 3;
                    p_VerSplitt1_Key = w3;
                    p_VerSplitt2_Key = w3;
                }
            }
            else
            {
                if (p_HorSplitt1_Cyl == 0)
                {
                    p_HorSplitt1_Cyl = ctrl.Height * 60 / InitHeight;
                }

                if (p_VerSplitt1_Cyl == 0 && p_VerSplitt2_Cyl == 0)
                {
                    int w = ctrl.Width / 3;
                    p_VerSplitt1_Cyl = w;
                    p_VerSplitt2_Cyl = w;
                }
            }
        }

        /// <summary>
        /// Builds the list of HGs that are valid now: 1 to Cnt_HG when Has_HG is set, then -1 if
        /// the common entry is valid. A rebuild is needed when the stored keys differ from that
        /// list. Example: Cnt_HG 3 with the common entry valid gives {1,2,3,-1}; stored keys
        /// {1,2,-1,5} have the same count but lack 3, so this returns true.
        /// </summary>
        private bool IsRefreshRequiredOverviewHG(MyStu_YN stuYN, out MyList<int> listValidHG)
        {
            listValidHG = new MyList<int>();
            if (stuYN.Has_HG)
                listValidHG.AddRange(Enumerable.Range(1, (int)stuYN.Cnt_HG).Where(x => IsValidHG(stuYN, x)));
            int hgCommon = -1;
            if (IsValidHG(stuYN, hgCommon))
                listValidHG.Add(hgCommon);
            // The force flag or a count mismatch decides the result before any per-key lookup.
            if (ForceRefreshOverviewHG || p_Dict_OverviewHG.p_Count != listValidHG.Count)
                return true;

            // With equal counts, one valid HG missing from the dictionary is enough to require a
            // rebuild.
            foreach (var hg in listValidHG)
                if (!p_Dict_OverviewHG.ContainesKey(hg))
                    return true;
            return false;
        }
        /// <summary>
        /// -1 is the common entry. Without HG it is always valid; with HG it depends on
        /// IsValid_Elem for the Key_Stu_Free info returning OK. Any other value is valid only
        /// within 1 to Cnt_HG, so 0 and other negatives are rejected.
        /// </summary>
        private bool IsValidHG(MyStu_YN stuYN, int hg)
        {
            if (hg == -1)
                return stuYN.Has_HG ? stuYN.IsValid_Elem(stuYN.m_Dict_Info[TblID_Main.Key][StuObjType.Key_Stu_Free], StuElemType.Elem_HG, -1) == StuValidCode.OK : true;
            return hg >= 1 && hg <= stuYN.Cnt_HG;
        }
        /// <summary>
        /// Rebuilds the HG dictionary only when IsRefreshRequiredOverviewHG says so. Entries that
        /// are still valid keep their Selected and Height. Entries that are no longer valid are
        /// dropped, and newly valid HGs get an unselected entry of InitHeight.
        /// </summary>
        private void CheckRefreshOverviewHG(MyStu_YN stuYN)
        {
            MyList<int> listValidHG;
            if (!IsRefreshRequiredOverviewHG(stuYN, out listValidHG))
                return;

            // Liste ist ungültig neuen Status berechnen
            bool hatTrueSelect = false;
            MySortedDictionary<int, MyOverviewHG> dict = new MySortedDictionary<int, MyOverviewHG>();

            // Bereits vorhandene Werte wiederverwenden
            foreach (var hgInfo in p_Dict_OverviewHG.p_List.Where(x => IsValidHG(stuYN, x.HG)))
            {
                // Keys copied from the old dictionary are unique, so this Add cannot meet a
                // duplicate.
                dict.Add(hgInfo.HG, hgInfo);
                if (hgInfo.Selected)
                    hatTrueSelect = true;
            }

            // Neue Werte hinfügen
            foreach (var hg in listValidHG)
            {
                MyOverviewHG item;
                if (!dict.TryGetValue(hg, out item))
                {
                    dict.Add(hg, new MyOverviewHG(hg, false, InitHeight));
                }
            }

            // A selection is restored only during a rebuild; when no valid HG exists, the
            // dictionary stays empty and nothing is selected.
            if (!hatTrueSelect)
            {
                // Es muss ein Wert auf selected stehen
                if (dict.p_Count > 0)
                    dict.p_List[0].Selected = true;
            }

            // Konvertieren in das Zielobjekt
            p_Dict_OverviewHG = dict;
            // Clearing the flag means later calls rebuild only when the set of valid HGs changes.
            ForceRefreshOverviewHG = false;
        }
        /// <summary>
        /// Syncs with stuYN first, so the returned list matches the current valid HGs.
        /// </summary>
        public MyList<MyOverviewHG> GetListOrderOverviewHG(MyStu_YN stuYN)
        {
            CheckRefreshOverviewHG(stuYN);
            return p_Dict_OverviewHG.p_List;
        }

        /// <summary>
        /// After syncing, an hg with no entry raises the debug message box and counts as not
        /// selected.
        /// </summary>
        public bool IsSelectedOverviewHG(MyStu_YN stuYN, int hg)
        {
            CheckRefreshOverviewHG(stuYN);
            MyOverviewHG item;
            if (p_Dict_OverviewHG.TryGetValue(hg, out item))
                return item.Selected;
            MyEnvironment.ShowDebugMsgBox();
            return false;
        }
        /// <summary>
        /// Reading a missing filter entry inserts one with Selected true, so this query also
        /// changes p_Dict_FilterElem.
        /// </summary>
        public bool IsSelectedFilterElem(StuObjType objType)
        {
            MyFilterElem item;
            if (!p_Dict_FilterElem.TryGetValue(objType, out item))
            {
                item = new MyFilterElem(objType, true);
                p_Dict_FilterElem.Add(objType, item);
            }
            return item.Selected;
        }
        /// <summary>
        /// Decides whether an element of objType is displayed. Outside Grid3 the object type's
        /// filter entry must be selected first; then each type has its own HG or G rule. Example:
        /// Key_Stu_Free with Has_HG set and g 0 is shown whatever the HG selection; with g 2 it
        /// depends on hg being selected.
        /// </summary>
        public bool DispFiltered(MyStu_YN stuYN, DispFilter filterType, StuObjType objType, int hg, int g)
        {
            if (filterType != DispFilter.Grid3)
                // Easyfilt zeigt alle Elemente an.
                if (!IsSelectedFilterElem(objType))
                    return false;
            switch (objType)
            {
                case StuObjType.Key_Stu_GHS:
                case StuObjType.Key_Stu_YN:
                case StuObjType.Cyl_Stu_YN:
                case StuObjType.Cyl_Stu_ES_GHS:
                {
                    return true;
                }

                case StuObjType.Key_Stu_YN_HG:
                case StuObjType.Cyl_Stu_YN_HG:
                case StuObjType.Cyl_Stu_ES_HG:
                {
                    // Because of the short-circuit, without HG the result is false and no HG sync
                    // happens.
                    return stuYN.Has_HG && IsSelectedOverviewHG(stuYN, hg);
                }

                case StuObjType.Cyl_Stu_ES_G:
                {
                    if (!stuYN.Has_G)
                        return false;

                    // Requires G. With HG present it also requires the hg to be selected; without
                    // HG it is shown.
                    return !stuYN.Has_HG || IsSelectedOverviewHG(stuYN, hg);
                }

                case StuObjType.Key_Stu_Free:
                {
                    if (!stuYN.Has_HG)
                        return true;

                    // G0-Element sind für alle Hinterschneidungsvarianten aktiv
                    if (g == 0)
                        return true;

                    // Bei HG-Anschließungsdaten ist der Schlüssel nur bei der
                    // ausgewählten HG aktiv.
                    return IsSelectedOverviewHG(stuYN, hg);
                }

                // Object types not listed above are never displayed.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Syncs first so that hg refers to the current set of entries. Deselecting the only
        /// selected entry leaves none selected, because the first entry is reselected only when the
        /// dictionary is next rebuilt.
        /// </summary>
        public void ToggleSelectedOverviewHG(MyStu_YN stuYN, int hg)
        {
            CheckRefreshOverviewHG(stuYN);

            MyOverviewHG item;
            if (p_Dict_OverviewHG.TryGetValue(hg, out item))
                item.Selected = !item.Selected;
            else
                MyEnvironment.ShowDebugMsgBox();
        }

        /// <summary>
        /// A missing entry is created as selected and then toggled, so the first toggle of a new
        /// type turns it off.
        /// </summary>
        public void ToggleSelectedFilterElem(StuObjType objType)
        {
            MyFilterElem item;
            if (!p_Dict_FilterElem.TryGetValue(objType, out item))
            {
                item = new MyFilterElem(objType, true);
                p_Dict_FilterElem.Add(objType, item);
            }

            item.Selected = !item.Selected;
        }

        /// <summary>
        /// Reads without syncing with a MyStu_YN. An unknown hg raises the debug message box and
        /// yields InitHeight (100).
        /// </summary>
        public int GetHeightOverviewHG(int hg)
        {
            MyOverviewHG item;
            if (p_Dict_OverviewHG.TryGetValue(hg, out item))
                return item.Height;
            MyEnvironment.ShowDebugMsgBox();
            return InitHeight;
        }
        /// <summary>
        /// An unknown hg raises the debug message box and stores nothing; this method does not sync
        /// either.
        /// </summary>
        public void SetHeightOverviewHG(int hg, int height)
        {
            MyOverviewHG item;
            if (p_Dict_OverviewHG.TryGetValue(hg, out item))
                item.Height = height;
            else
                MyEnvironment.ShowDebugMsgBox();
        }
        /// <summary>
        /// Rebuilds the dictionary in the caller's order, reusing existing entries so that Selected
        /// and Height survive, and adding default entries for HGs not seen before. HGs left out of
        /// the list are dropped. The following sync then adds back valid HGs that are missing, in
        /// which case it also removes invalid ones.
        /// </summary>
        public void ChangeOrderOverviewHG(MyStu_YN stuYN, MyList<int> listOrderHG_Chg)
        {
            MySortedDictionary<int, MyOverviewHG> dict = new MySortedDictionary<int, MyOverviewHG>();
            foreach (var hg in listOrderHG_Chg)
            {
                MyOverviewHG item;
                if (p_Dict_OverviewHG.TryGetValue(hg, out item))
                    dict.Add(hg, item);
                else
                    dict.Add(hg, new MyOverviewHG(hg, false, InitHeight));
            }
            p_Dict_OverviewHG = dict;

            // ForceRefreshOverviewHG is not set here, so the sync rebuilds only if the reordered
            // keys no longer match the valid HG set.
            CheckRefreshOverviewHG(stuYN);
        }
    }

}
