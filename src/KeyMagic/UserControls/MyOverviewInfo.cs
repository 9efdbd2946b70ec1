/*
 * Pairs an overview type with its module table. Both are set in the constructor and can be changed
 * only inside the class.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyOverviewInfo
    {
        public MyOverviewInfo(OverviewType Type, MyTblMain_Module Tbl)
        {
            p_Type = Type;
            p_Tbl = Tbl;
        }

        public OverviewType p_Type { get; private set; }
        public MyTblMain_Module p_Tbl { get; private set; }
    }
}
