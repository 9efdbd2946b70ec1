/*
 * Computes a 16-bit CRC over the ASCII bytes of a string, using a 256-entry lookup table built
 * once per instance from the polynomial that the Crc16Mode value carries. The table is built in
 * the constructor and then only read by ComputeChecksum.
 */
using System;
using System.Text;

namespace KeyMagic.Sources
{
    public class MyCrc16
    {
        /// <summary>
        /// Entry i holds the CRC remainder for the single byte value i, so ComputeChecksum can
        /// process a whole byte per lookup.
        /// </summary>
        private readonly UInt16[] m_Table = new UInt16[256];

        public MyCrc16(Crc16Mode Mode)
        {
            UInt16 Polynomial = (UInt16)Mode;
            for (int i = 0; i < m_Table.Length; i++)
            {
                UInt16 Value = 0;
                UInt16 Temp = (UInt16)i;
                for (int j = 0; j < 8; j++)
                {
                    // Bits are processed least-significant first (shift right, XOR the polynomial
                    // when the low bit differs), so both the table and the checksum follow the
                    // reflected bit order.
                    if (((Value ^ Temp) & 0x0001) != 0) { Value = (UInt16)((Value >> 1) ^ Polynomial); }
                    else { Value >>= 1; }
                    Temp >>= 1;
                }
                m_Table[i] = Value;
            }
        }

        /// <summary>
        /// A null string is treated as empty and yields 0; with an initial value of 0, an empty
        /// string also returns 0.
        /// </summary>
        public UInt16 ComputeChecksum(string s)
        {
            UInt16 Crc = 0;
            // Encoding.ASCII replaces characters above 127 with '?', so such characters give the
            // same checksum as a literal '?'.
            foreach (byte b in Encoding.ASCII.GetBytes(s ?? string.Empty))
            {
                // The low byte of the running CRC XORed with the input byte selects the table
                // entry, which is combined with the CRC shifted right by 8.
                Crc = (UInt16)((Crc >> 8) ^ m_Table[(byte)(Crc ^ b)]);
            }
            return Crc;
        }
    }
}
