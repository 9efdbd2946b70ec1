/*
 * A grid column that has only a header text and the CalculateWidth flag.
 */
using CommonControls;

namespace KeyMagic.Sources.Dialogs
{
    public class MyGridCol_MsgBox : MyGridColumnBase
    {
        public MyGridCol_MsgBox(string Text)
        : base(null, Text, null, GridColumnFlag.CalculateWidth)
        {
        }
    }
}
