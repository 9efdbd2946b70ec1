/*
 * Keeps a running integer total seeded by the constructor's quantity; Decrement adds the negated
 * quantity to the same sum.
 */
namespace KeyMagic.Sources
{
    public class MyCalcFld_Epos
    {
        public int m_Sum1;

        public MyCalcFld_Epos(int Quantity)
        {
            this.Increment(Quantity);
        }

        public void Increment(int Quantity)
        {
            m_Sum1 += Quantity;
        }

        public void Decrement(int Quantity)
        {
            this.Increment(-Quantity);
        }
    }
}
