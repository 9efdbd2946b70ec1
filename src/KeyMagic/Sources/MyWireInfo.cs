/*
 * Remembers which item, key row and cylinder column are currently hit, and repaints the parent
 * control only when one of them changes. A value of -1 means no key or cylinder offset.
 */
using System.Windows.Forms;

namespace KeyMagic.Sources
{
    public class MyWireInfo
    {
        public MyHG_Item m_item;
        public int m_keySuitingOff = -1;
        public int m_cylSuitingOff = -1;

        public void SetHit(Control Parent, MyHitInfo KeyHit, MyHitInfo CylHit)
        {
            // A key hit takes precedence over a cylinder hit when choosing the item.
            MyHG_Item item = KeyHit != null ? KeyHit.m_item : CylHit?.m_item;
            int keyOff = KeyHit != null ? KeyHit.m_row : -1;
            int cylOff = CylHit != null ? CylHit.m_col : -1;

            if (item == m_item && keyOff == m_keySuitingOff && cylOff == m_cylSuitingOff)
                return;
            m_item = item;
            m_keySuitingOff = keyOff;
            m_cylSuitingOff = cylOff;
            Parent.Invalidate();
        }

        public bool IsKeySuitingOffInWire(MyHG_Item Item, int KeySuitingOff)
        {
            return Item == m_item && KeySuitingOff >= 0 && KeySuitingOff == m_keySuitingOff;
        }

        /// <summary>
        /// Unlike the key check, this does not compare the item.
        /// </summary>
        public bool IsCylSuitingOffInWire(int CylSuitingOff)
        {
            return CylSuitingOff >= 0 && CylSuitingOff == m_cylSuitingOff;
        }
    }
}
