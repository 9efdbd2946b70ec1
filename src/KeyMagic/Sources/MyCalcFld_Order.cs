/*
 * Holds an order's key count and cylinder count as public fields.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    public class MyCalcFld_Order
    {
        public int m_CylQuantity;
        public int m_KeyQuantity;

        /// <summary>
        /// The key count comes first here, the reverse of the field order.
        /// </summary>
        public MyCalcFld_Order(int KeyQuantity, int CylQuantity)
        {
            this.m_KeyQuantity = KeyQuantity;
            this.m_CylQuantity = CylQuantity;
        }
    }
}
