/*
 * Bundles a person, order, suiting and epos identifier with a status, a quantity and a deposit
 * into one object; the constructor only copies each argument into its matching public field.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCalcFld_Key
    {
        public int m_Person_ID;
        public int m_Order_ID;
        public int m_Suiting_ID;
        public int m_Epos_ID;
        public Status m_Stat;
        public int m_Quantity;
        public float m_Deposit;

        public MyCalcFld_Key(int Person_ID, int Order_ID, int Suiting_ID, int Epos_ID, Status Stat, int Quantity, float Deposit)
        {
            this.m_Person_ID = Person_ID;
            this.m_Order_ID = Order_ID;
            this.m_Suiting_ID = Suiting_ID;
            this.m_Epos_ID = Epos_ID;
            this.m_Stat = Stat;
            this.m_Quantity = Quantity;
            this.m_Deposit = Deposit;
        }
    }
}
