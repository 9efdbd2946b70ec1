/*
 * A grid row holding one text line as its data. It shows that line, trimmed at both ends, for any
 * cell it is asked for.
 */
using CommonControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyGridRow_MsgBox : MyGridRowBase
    {
        public MyGridRow_MsgBox(string Line)
        : base(Line)
        {
        }

        public string p_Line { get { return (string)p_Data; } }

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            return new MyCellInfo(p_Line.Trim());
        }
    }
}
