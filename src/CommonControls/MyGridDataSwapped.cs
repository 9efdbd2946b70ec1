/*
 * Bundles a swap mode, a grid data set, a current index and an arbitrary parameter; New builds one
 * with all four fields set in a single call.
 */
namespace CommonControls
{
    public class MyGridDataSwapped
    {
        public GridSwapMode m_Mode;
        public MyGridData m_GridData;
        public int m_Current;
        public object m_Param;

        public static MyGridDataSwapped New(GridSwapMode Mode, MyGridData GridData, int Current, object Param)
        {
            return new MyGridDataSwapped
            {
                m_Mode = Mode,
                m_GridData = GridData,
                m_Current = Current,
                m_Param = Param
            };
        }
    }
}
