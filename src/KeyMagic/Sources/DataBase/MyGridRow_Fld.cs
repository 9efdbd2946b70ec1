/*
 * Builds and renders grid rows that each wrap a field item of a table. NewGridRow_List splits the
 * table's fields into two row lists: one for items already in a given list, one for the remaining
 * fields. NewComparer orders those rows, and GetCellInfo turns a row into cell text or an image
 * for each display column. Each row keeps the field resolved from its item, the list type and an
 * optional temporary culture used for captions. The sort columns read the sort function and
 * direction from the item, but only when it is a sort-field object.
 */
using System.Collections;
using System.Collections.Generic;
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridRow_Fld : MyGridRowBase
    {
        public MyFldMain p_Fld { get; private set; }
        public MyListType p_ListType { get; private set; }
        public MyTempCulture p_TempCult { get; private set; }

        /// <summary>
        /// Resolves the field from the item once, so the comparer and the cell lookups use p_Fld
        /// instead of resolving it again; the item itself is passed to the base.
        /// </summary>
        public MyGridRow_Fld(object Item, MyListType ListType, MyTempCulture TempCult)
            : base(Item)
        {
            p_Fld = MyCont_Module.GetFldMain(Item);
            p_ListType = ListType;
            p_TempCult = TempCult;
        }

        /// <summary>
        /// Rows2 gets one row per item of List, in list order. Rows1 gets a row for each field of
        /// the table for this list type that no item in List refers to, built around a fresh item
        /// from NewFldItem. Example: table fields A, B, C and List holding items for A and C give
        /// Rows2 = A, C and Rows1 = B. Duplicate items in List still give duplicate rows in Rows2;
        /// the hash only affects Rows1.
        /// </summary>
        public static void NewGridRow_List(IList List, MyListType Type, MyTblMain_Module Tbl, MyTempCulture TempCult, out MyList<MyGridRowBase> Rows1, out MyList<MyGridRowBase> Rows2)
        {
            Rows1 = new MyList<MyGridRowBase>();
            Rows2 = new MyList<MyGridRowBase>();

            // Fields already present in List, so the second pass can exclude them; TryAdd
            // tolerates the same field appearing twice.
            MyHashSet<MyFldMain> Hash_Active = new MyHashSet<MyFldMain>();
            foreach (object Item in List)
            {
                Rows2.Add(new MyGridRow_Fld(Item, Type, TempCult));
                Hash_Active.TryAdd(MyCont_Module.GetFldMain(Item));
            }

            foreach (MyFldMain Fld in Tbl.GetListAll<MyFldMain>(Type))
            {
                if (!Hash_Active.Contains(Fld))
                    Rows1.Add(new MyGridRow_Fld(Fld.NewFldItem(Type), Type, TempCult));
            }
        }

        /// <summary>
        /// Rows whose field belongs to Tbl come first, then rows are grouped by table ID, then
        /// ordered by caption, ignoring case in the current culture. Example: with Tbl having ID 5,
        /// a row from table 5 gets key 0 and a row from table 2 gets key 1, so the table 5 row
        /// sorts first even though 2 &lt; 5. Both rows must be MyGridRow_Fld or the casts throw.
        /// </summary>
        public static IComparer<MyGridRowBase> NewComparer(MyTblMain_Module Tbl)
        {
            return new MyComparer_WithDelegate<MyGridRowBase>(delegate (MyGridRowBase A, MyGridRowBase B)
            {
                MyGridRow_Fld RowA = (MyGridRow_Fld)A;
                MyGridRow_Fld RowB = (MyGridRow_Fld)B;
                int comp = (RowA.p_Fld.p_TblID == Tbl.p_TblID ? 0 : 1).CompareTo(RowB.p_Fld.p_TblID == Tbl.p_TblID ? 0 : 1);
                if (comp == 0)
                    comp = RowA.p_Fld.p_TblID.CompareTo(RowB.p_Fld.p_TblID);
                if (comp == 0)
                    comp = string.Compare(RowA.p_Fld.GetText_Temp(RowA.p_Cult), RowB.p_Fld.GetText_Temp(RowB.p_Cult), System.StringComparison.CurrentCultureIgnoreCase);
                return comp;
            });
        }

        private MyCult p_Cult
        {
            // Null when no temporary culture was supplied; the caption and table text calls then
            // receive a null culture.
            get { return p_TempCult == null ? null : p_TempCult.p_Cult; }
        }

        /// <summary>
        /// Chooses the content by the column's field ID; the active and not-active variants of the
        /// field and table columns show the same text. A column object that is not a MyFldMain, or
        /// an unlisted ID, yields an empty cell.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Col = MyCellInfo.Extract<MyFldMain>(o);
            if (Col == null)
                return MyCellInfo.Empty;

            // Null unless the row data is a sort-field object, in which case the sort function and
            // direction columns show empty cells.
            MyDbMaster<TblID_Main, FldID_Main>.MySortFldB SortFld = p_Data as MyDbMaster<TblID_Main, FldID_Main>.MySortFldB;

            switch (Col.p_FldID)
            {
                case FldID_Main.NoTbl_Fld:
                case FldID_Main.NoTbl_Fld_Active:
                case FldID_Main.NoTbl_Fld_NotActive:
                    return new MyCellInfo(p_Fld.GetText_Temp(p_Cult));

                case FldID_Main.NoTbl_Tbl:
                case FldID_Main.NoTbl_Tbl_Active:
                case FldID_Main.NoTbl_Tbl_NotActive:
                    return new MyCellInfo(p_Fld.p_Tbl.GetText(p_Cult, GetStrFlag.NoDbgInfo), p_Fld.p_Tbl.p_Img);

                case FldID_Main.NoTbl_SortFunction:
                    if (SortFld == null) return MyCellInfo.Empty;
                    // Both numeric functions share the Number caption; every function not listed
                    // shows Text.
                    switch (SortFld.m_Function)
                    {
                        case SortFunction.Number:
                        case SortFunction.DecimalNumber: return new MyCellInfo(MyCult.GetStr(StrID.Number));
                        case SortFunction.Date: return new MyCellInfo(MyCult.GetStr(StrID.Date));
                        default: return new MyCellInfo(MyCult.GetStr(StrID.Text));
                    }

                case FldID_Main.NoTbl_SortDirection:
                    if (SortFld == null) return MyCellInfo.Empty;
                    // Direction is shown only as an up or down image, with empty text.
                    return new MyCellInfo(string.Empty, SortFld.m_Direction == SortDirection.Ascending ? Properties.Resources.Sort_up : Properties.Resources.Sort_down);

                case FldID_Main.NoTbl_Consolidate:
                    // Shows Sum for sum fields and Equal for all others.
                    return new MyCellInfo(MyCult.GetStr(p_Fld.p_IsConsolidateSumFld ? StrID.Sum : StrID.Equal));

                case FldID_Main.NoTbl_Fld_FixMain:
                    // The three fix columns show Yes when the flag is set and a blank cell
                    // otherwise.
                    return new MyCellInfo(p_Fld.p_IsFixInMainMask ? MyCult.GetStr(StrID.Yes) : string.Empty);

                case FldID_Main.NoTbl_Fld_FixCon:
                    return new MyCellInfo(p_Fld.p_IsFixInConMask ? MyCult.GetStr(StrID.Yes) : string.Empty);

                case FldID_Main.NoTbl_Fld_FixKeyLink:
                    return new MyCellInfo(p_Fld.p_IsFixInKeyLinkMask ? MyCult.GetStr(StrID.Yes) : string.Empty);

                default:
                    return MyCellInfo.Empty;
            }
        }
    }
}
