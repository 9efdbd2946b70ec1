/*
 * Carries one cylinder's build, order and suiting IDs, its status and its quantities as public
 * fields, copied unchanged from the constructor arguments.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    public class MyCalcFld_Cyl
    {
        public int m_Build_ID;
        public int m_Order_ID;
        public int m_SuitingA_ID;
        public int m_SuitingB_ID;
        public Status m_Stat;
        public int m_Quantity;
        public int m_KeyQuantityA;
        public int m_KeyQuantityB;

        /// <summary>
        /// The A and B suiting IDs and key quantities are stored side by side; nothing here checks
        /// or combines them.
        /// </summary>
        public MyCalcFld_Cyl(int Build_ID, int Order_ID, int SuitingA_ID, int SuitingB_ID, Status Stat, int Quantity, int KeyQuantityA, int KeyQuantityB)
        {
            this.m_Build_ID = Build_ID;
            this.m_Order_ID = Order_ID;
            this.m_SuitingA_ID = SuitingA_ID;
            this.m_SuitingB_ID = SuitingB_ID;
            this.m_Stat = Stat;
            this.m_Quantity = Quantity;
            this.m_KeyQuantityA = KeyQuantityA;
            this.m_KeyQuantityB = KeyQuantityB;
        }
    }
}
