/*
 * Holds a build's quantity, key quantity and ConCnt_Cyl count as public fields, which the
 * constructor sets once from its arguments.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    public class MyCalcFld_Build
    {
        public int m_Quantity;
        public int m_KeyQuantity;
        public int m_ConCnt_Cyl;

        public MyCalcFld_Build(int Quantity, int KeyQuantity, int ConCnt_Cyl)
        {
            this.m_Quantity = Quantity;
            this.m_KeyQuantity = KeyQuantity;
            this.m_ConCnt_Cyl = ConCnt_Cyl;
        }
    }
}
