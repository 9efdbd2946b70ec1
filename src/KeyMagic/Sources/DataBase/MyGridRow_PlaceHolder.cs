/*
 * Shows a placeholder as a grid row with two columns: the first holds the text of the
 * placeholder's class, the second its display text followed by three spaces and its string form.
 * Any other column, or a column object that is not a MyFldMain, gives an empty cell.
 */
using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridRow_PlaceHolder : MyGridRowBase
    {
        public PlaceHolder p_PlaceHolder { get; private set; }

        public MyGridRow_PlaceHolder(PlaceHolder PlaceHolder)
            : base(PlaceHolder)
        {
            p_PlaceHolder = PlaceHolder;
        }

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Col = MyCellInfo.Extract<MyFldMain>(o);
            if (Col == null)
                return MyCellInfo.Empty;

            switch (Col.p_FldID)
            {
                case FldID_Main.NoTbl_PlaceHolder_Col1:
                    return new MyCellInfo(MyPlaceHolderInfo.GetClassText(MyPlaceHolderInfo.GetClass(p_PlaceHolder)));
                case FldID_Main.NoTbl_PlaceHolder_Col2:
                    return new MyCellInfo(MyPlaceHolderInfo.GetText(p_PlaceHolder, null, false) + "   " + MyPlaceHolderInfo.PlaceHolder2Str(p_PlaceHolder));
                default:
                    return MyCellInfo.Empty;
            }
        }
    }
}
