/*
 * Builds a read-only two-column grid of labelled values. Each row holds a description, a value and
 * display flags. The column works out its header text from the field ID stored in p_Data. The row
 * casts the same p_Data to FldID_Main to choose which text and font flags to return for that cell.
 * Both classes must therefore be given the same two NoTbl_ProgInfos field IDs.
 */
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyGridRow_ProgInfos : MyGridRowBase
    {
        public bool p_ValueMarked { get; set; } = false;
        public bool p_ValueError { get; set; } = false;
        public bool p_ValueBold { get; set; } = false;
        public bool p_DescBold { get; set; } = false;
        public string p_Description { get; set; }
        /// <summary>
        /// The value is set only through a constructor and is read only when GetCellInfo builds the
        /// value cell.
        /// </summary>
        private string m_Value { get; set; }

        /// <summary>
        /// Every other constructor chains here. StrID overloads resolve their description text
        /// through MyCult.GetStr once, at construction.
        /// </summary>
        public MyGridRow_ProgInfos(string Description, string Value, bool ValueMarked, bool ValueBold, bool ValueError, bool DescBold)
            : base(null)
        {
            p_Description = Description;
            m_Value = Value;
            p_ValueMarked = ValueMarked;
            p_ValueError = ValueError;
            p_ValueBold = ValueBold;
            p_DescBold = DescBold;
        }

        public MyGridRow_ProgInfos(string Description, string Value, bool ValueMarked) : this(Description, Value, ValueMarked, false, false, false)
        {
        }
        public MyGridRow_ProgInfos(StrID id, string Value, bool ValueMarked) : this(MyCult.GetStr(id), Value, ValueMarked, false, false, false)
        {
        }
        public MyGridRow_ProgInfos(string Description, string Value) : this(Description, Value, false, false, false, false)
        {
        }
        public MyGridRow_ProgInfos(StrID id, string Value) : this(MyCult.GetStr(id), Value, false, false, false, false)
        {
        }
        /// <summary>
        /// One-argument and parameterless rows act as headings: the value is empty and the
        /// description is bold.
        /// </summary>
        public MyGridRow_ProgInfos(string Description) : this(Description, string.Empty, false, false, false, true)
        {
        }
        public MyGridRow_ProgInfos(StrID id) : this(MyCult.GetStr(id), string.Empty, false, false, false, true)
        {
        }
        public MyGridRow_ProgInfos()
            : this(string.Empty, string.Empty, false, false, false, true)
        {
        }



        /// <summary>
        /// If o is not a column, or the column's field ID matches neither case, the cell shows "?".
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            if (o is MyGridColumnBase col)
            {
                CellInfoFlag FontFlag = CellInfoFlag.None;
                switch ((FldID_Main)col.p_Data)
                {
                    case FldID_Main.NoTbl_ProgInfos_Description:
                        if (p_DescBold)
                        {
                            FontFlag |= CellInfoFlag.Bold;
                        }
                        return new MyCellInfo(p_Description, FontFlag);
                    case FldID_Main.NoTbl_ProgInfos_Value:
                        // The marked and error state is applied to the column each time a value
                        // cell is requested.
                        SetCellBackMarked(col, p_ValueMarked);
                        SetCellError(col, p_ValueError);
                        // Value cells get these flags whatever the row's settings; Bold is added
                        // only when p_ValueBold is set.
                        FontFlag |= CellInfoFlag.Error | CellInfoFlag.ReadOnly;
                        if (p_ValueBold)
                        {
                            FontFlag |= CellInfoFlag.Bold;
                        }
                        return new MyCellInfo(m_Value, FontFlag);
                }
            }
            return new MyCellInfo("?");
        }
    }


    public class MyGridCol_ProgInfos : MyGridColumnBase
    {
        /// <summary>
        /// CalculateWidth is passed to the base on every column.
        /// </summary>
        public MyGridCol_ProgInfos(FldID_Main FldID) : base(FldID, GridColumnFlag.CalculateWidth)
        {
        }

        public override string p_Text
        {
            get
            {
                switch ((FldID_Main)p_Data)
                {
                    case FldID_Main.NoTbl_ProgInfos_Description:
                        return MyCult.GetStr(StrID.Specification);
                    case FldID_Main.NoTbl_ProgInfos_Value:
                        return MyCult.GetStr(StrID.Value);
                }
                // Any other field ID gives an empty header.
                return string.Empty;
            }
        }
    }
}
