/*
 * Turns one column's find-dialog input into a MyGridColFindItem filter for the grid. The
 * constructor only stores the dialog data and column, so the caller must assign TextBox or
 * ComboBox (matching the field's p_FindCtrlType) before calling Init. Init reads that control,
 * picks an operator by testing the text against the markers in DlgData.DictOperator in a fixed
 * order, builds the matching find item and returns its operator. For the duplicate operator it
 * scans every grid row once and keeps the matching record IDs in HashDuplicate, which the filter
 * predicate reads later.
 */
using System;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;
namespace KeyMagic.UserControls
{
    public class MyFindItem
    {
        public MyGridCol_Main Col;
        public MyLabel Label;
        public MyTextBox TextBox;
        public MyComboBox ComboBox;
        public System.Windows.Forms.Control Ctrl;

        private MyDlgData_Find DlgData;
        /// <summary>
        /// IDs of records whose cell text in Col occurs on more than one row; filled only when the
        /// duplicate operator is chosen, otherwise null.
        /// </summary>
        private MyHashSet<int> HashDuplicate;
        public MyGridColFindItem colFindItem;

        public MyFindItem(MyDlgData_Find dlgData, MyGridCol_Main col)
        {
            DlgData = dlgData;
            Col = col;
            HashDuplicate = null;
            TextBox = null;
            ComboBox = null;
            Ctrl = null;
        }
        /// <summary>
        /// The result comes from colFindItem, so any control type not handled below leaves whatever
        /// item was built before.
        /// </summary>
        public FindOperator Init(bool isCaseSensitive, bool findEverywhere)
        {
            // Cleared on every call so that duplicate IDs exist only while the duplicate operator
            // is the active choice.
            HashDuplicate = null;
            switch (Col.p_Fld.p_FindCtrlType)
            {
                case FindCtrlType.TextBox:
                    var str = TextBox.p_TextBox.Text;
                    // Order of tests matters: GreaterThanOrEqual and LessOrEqual are tested before
                    // GreaterThan and Less, so if their markers share a leading character the
                    // longer one is matched first. Empty text means no filter on this column.
                    if (string.IsNullOrEmpty(str))
                        colFindItem = MyGridColFindItem.NewNone(Col, isCaseSensitive, findEverywhere);
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.Empty].Item1))
                        colFindItem = MyGridColFindItem.NewEmpty(Col, isCaseSensitive, findEverywhere);
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.GreaterThanOrEqual].Item1))
                        colFindItem = MyGridColFindItem.NewGreaterThanOrEqual(Col, isCaseSensitive, findEverywhere,
                            str.ReplaceFirst(DlgData.DictOperator[FindOperator.GreaterThanOrEqual].Item1, string.Empty));
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.LessOrEqual].Item1))
                        colFindItem = MyGridColFindItem.NewLessOrEqual(Col, isCaseSensitive, findEverywhere,
                            str.ReplaceFirst(DlgData.DictOperator[FindOperator.LessOrEqual].Item1, string.Empty));
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.GreaterThan].Item1))
                        colFindItem = MyGridColFindItem.NewGreaterThan(Col, isCaseSensitive, findEverywhere,
                            str.ReplaceFirst(DlgData.DictOperator[FindOperator.GreaterThan].Item1, string.Empty));
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.Less].Item1))
                        colFindItem = MyGridColFindItem.NewLess(Col, isCaseSensitive, findEverywhere,
                            str.ReplaceFirst(DlgData.DictOperator[FindOperator.Less].Item1, string.Empty));
                    else if (str.Contains(DlgData.DictOperator[FindOperator.Range].Item1))
                    {
                        // Empty parts are dropped, so text with the range marker only at one end
                        // yields a single part and falls back to a partial match; two non-empty
                        // parts give a range.
                        var arr = str.Split(new[] { DlgData.DictOperator[FindOperator.Range].Item1 }, StringSplitOptions.RemoveEmptyEntries);
                        if (arr.Length == 2)
                            colFindItem = MyGridColFindItem.NewRange(Col, isCaseSensitive, findEverywhere,
                                arr[0], arr[1]);
                        else
                            colFindItem = MyGridColFindItem.NewEqualPartial(Col, isCaseSensitive, findEverywhere, str);
                    }
                    else if (str.Contains(DlgData.DictOperator[FindOperator.WildCardMultiple].Item1)
                        || str.Contains(DlgData.DictOperator[FindOperator.WildCardSingle].Item1))
                        colFindItem = MyGridColFindItem.NewWildCard(Col, isCaseSensitive, findEverywhere, str);
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.EqualExact].Item1))
                        colFindItem = MyGridColFindItem.NewEqualExact(Col, isCaseSensitive, findEverywhere,
                            str.ReplaceFirst(DlgData.DictOperator[FindOperator.EqualExact].Item1, string.Empty));
                    else if (str.StartsWith(DlgData.DictOperator[FindOperator.Duplicate].Item1))
                    {
                        //-------- Find All duplicate Items -----------
                        var dict = new MyDictionary<Tuple<string, string>, MyList<MyRecB>>();
                        // Every row is grouped by its cell text, so this costs one pass over all
                        // rows each time Init runs with the duplicate marker.
                        foreach (MyRecB rec in DlgData.Grid.p_Data.p_Rows)
                        {
                            var info = rec.GetCellInfo(Col);
                            // The second text joins the key only for dual cells. Keys compare with
                            // default string equality, so isCaseSensitive plays no part in
                            // grouping.
                            var tuple = Tuple.Create(info.m_Text1, info.p_Dual ? info.m_Text2 : string.Empty);
                            // Rows whose cell is blank are skipped, so empty cells never count as
                            // duplicates of each other.
                            if (string.IsNullOrEmpty(tuple.Item1) && string.IsNullOrEmpty(tuple.Item2)) continue;

                            if (!dict.TryGetValue(tuple, out MyList<MyRecB> list))
                            {
                                list = new MyList<MyRecB>();
                                dict.Add(tuple, list);
                            }
                            list.Add(rec);
                        }
                        HashDuplicate = new MyHashSet<int>();
                        // Only groups with two or more rows count; for example three rows sharing
                        // ("A", "") add all three IDs, while a lone ("B", "") adds none.
                        foreach (var list in dict.Values.Where(x => x.Count > 1))
                            HashDuplicate.AddRange(list.Select(x => x.p_ID));

                        // The predicate reads the HashDuplicate field when it runs, not a copy
                        // taken here.
                        colFindItem = MyGridColFindItem.NewDuplicate(Col, isCaseSensitive, findEverywhere,
                            row => row is MyRecB rec && HashDuplicate.Contains(rec.p_ID));
                    }
                    else
                        colFindItem = MyGridColFindItem.NewEqualPartial(Col, isCaseSensitive, findEverywhere, str);
                    break;
                case FindCtrlType.ComboBox_Status:
                    var objSel = ComboBox.SelectedItemValueAs<object>();
                    // No selection means no filter on this column.
                    if (objSel == null)
                        colFindItem = MyGridColFindItem.NewNone(Col, isCaseSensitive, findEverywhere);
                    else
                        colFindItem = MyGridColFindItem.NewExactValue(Col, row =>
                        {
                            if (!(row is MyRecB rec)) return false;
                            var v = rec.GetValue<object>((MyFldB)Col.p_Fld);
                            // The reference test covers identical objects; Equals covers boxed
                            // values, e.g. two separately boxed equal integers are different
                            // references but still match.
                            return objSel == v || objSel.Equals(v);
                        });
                    break;
            }
            return colFindItem.findOperator;
        }
    }
}
