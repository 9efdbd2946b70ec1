/*
 * Holds four StuElemType values that classify one element: its type, pattern, length and
 * has-value. All four are set in the constructor and remain publicly writable.
 */
namespace KeyMagic.Sources
{
    public class MyStuElem
    {
        public StuElemType m_Type;
        public StuElemType m_Pattern;
        public StuElemType m_Len;
        public StuElemType m_Has;

        public MyStuElem(StuElemType Type, StuElemType Pattern, StuElemType Len, StuElemType Has)
        {
            m_Type = Type;
            m_Pattern = Pattern;
            m_Len = Len;
            m_Has = Has;
        }

        /// <summary>
        /// True only for the three fixed patterns Pattern_Zero, Pattern_Dash and Pattern_X; any
        /// other pattern value gives false.
        /// </summary>
        public bool p_Pattern_Fix
        {
            get { return m_Pattern == StuElemType.Pattern_Zero || m_Pattern == StuElemType.Pattern_Dash || m_Pattern == StuElemType.Pattern_X; }
        }
    }
}
