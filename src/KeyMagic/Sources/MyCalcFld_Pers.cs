/*
 * Holds a quantity, a deposit amount and a ConCnt_Key count as public fields set by the
 * constructor.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    public class MyCalcFld_Pers
    {
        public int m_Quantity;
        /// <summary>
        /// Deposit is the only non-integer field, kept as float.
        /// </summary>
        public float m_Deposit;
        public int m_ConCnt_Key;

        public MyCalcFld_Pers(int Quantity, float Deposit, int ConCnt_Key)
        {
            this.m_Quantity = Quantity;
            this.m_Deposit = Deposit;
            this.m_ConCnt_Key = ConCnt_Key;
        }
    }
}
