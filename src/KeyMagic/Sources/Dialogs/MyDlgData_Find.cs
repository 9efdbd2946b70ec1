/*
 * Holds the state of a find over a grid. It keeps one find item for each main column whose field
 * defines a find control, a table of operator tokens with caption ids, and the case and
 * match-anywhere options. DoFind lets each item build its column criterion with the current
 * options, and MyGridFind applies the resulting criteria to all grid rows. ApplyResult then
 * selects either the first match or all matches and records the chosen mode.
 */
using System;
using System.Linq;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyDlgData_Find : IDisposable
    {
        #region public Properties
        public MyTblMain_Module Tbl { get; private set; }
        public MyGrid Grid { get; private set; }
        public MyDictionary<FindOperator, Tuple<string, StrID>> DictOperator { get; private set; }
        public MyList<MyFindItem> Items { get; private set; }
        public bool IsCaseSensitive { get; set; }
        public bool FindEverywhere { get; set; }
        public DlgResult_Find Result { get; set; }
        public int CntFound { get; private set; }
        #endregion

        #region public Constructors
        public MyDlgData_Find(MyTblMain_Module Tbl, MyGrid Grid)
        {
            this.Tbl = Tbl;
            this.Grid = Grid;
            IsCaseSensitive = false;
            FindEverywhere = true;
            Result = DlgResult_Find.Cancel;
            // Maps each operator to the token typed in a find field and its caption, for example
            // Range to ".." and WildCardMultiple to "*".
            DictOperator = new MyDictionary<FindOperator, Tuple<string, StrID>>
            {
                { FindOperator.Empty,               Tuple.Create("\"\"", StrID.EmptyField) },
                { FindOperator.Duplicate,           Tuple.Create("!", StrID.DuplicateValues) },
                { FindOperator.EqualExact,          Tuple.Create("=", StrID.ExactlyEqual) },
                { FindOperator.GreaterThan,         Tuple.Create(">", StrID.GreaterThan) },
                { FindOperator.GreaterThanOrEqual,  Tuple.Create(">=", StrID.GreaterThanOrEqual) },
                { FindOperator.Less,                Tuple.Create("<", StrID.LessThan) },
                { FindOperator.LessOrEqual,         Tuple.Create("<=", StrID.LessOrEqual) },
                { FindOperator.Range,               Tuple.Create("..", StrID.RangeFromTo) },
                { FindOperator.WildCardSingle,      Tuple.Create("?", StrID.SingleChar) },
                { FindOperator.WildCardMultiple,    Tuple.Create("*", StrID.MultipleChar) },
            };
            Items = new MyList<MyFindItem>();
            // Grid must not be null here, because its columns are read straight away.
            foreach (MyGridCol_Main col in Grid.p_Data.p_Columns.OfType<MyGridCol_Main>())
            {
                if (col.p_Fld.p_FindCtrlType != FindCtrlType.Undefined)
                {
                    Items.Add(new MyFindItem(this, col));
                }
            }
        }
        #endregion

        #region public Methods
        public MyList<MyGridRowBase> DoFind()
        {
            MyList<MyGridColFindItem> list = new MyList<MyGridColFindItem>();

            foreach (MyFindItem item in Items)
            {
                // Init runs on every find, so option changes made after construction take effect.
                // Items that return FindOperator.None add no criterion.
                if (item.Init(IsCaseSensitive, FindEverywhere) != FindOperator.None)
                {
                    list.Add(item.colFindItem);
                }
            }
            // With no criteria the find returns no rows, not all rows.
            if (list.Count == 0)
            {
                CntFound = 0;
                return new MyList<MyGridRowBase>();
            }
            MyList<MyGridRowBase> rows = new MyGridFind(list).Find(Grid.p_Data.p_Rows);
            CntFound = rows.Count;
            return rows;
        }

        /// <summary>
        /// Result is set even when no rows were found. An empty list leaves the selection unchanged
        /// and skips the refresh. Modes other than SelectRec and SelectList only refresh.
        /// </summary>
        public void ApplyResult(MyList<MyGridRowBase> Rows, DlgResult_Find Mode)
        {
            Result = Mode;
            if (Rows.Count == 0)
            {
                return;
            }
            switch (Mode)
            {
                case DlgResult_Find.SelectRec:
                    Grid.SelectByRows(new MyList<MyGridRowBase> { Rows[0] });
                    break;
                case DlgResult_Find.SelectList:
                    Grid.SelectByRows(Rows);
                    break;
            }
            Grid.Refresh();
        }

        public void Dispose()
        {
            Items.Clear();
        }
        #endregion
    }
}
