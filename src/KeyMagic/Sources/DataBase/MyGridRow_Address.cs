/*
 * Shows one address as a grid row. Every column gets the address description and logo, and rows
 * sort through MyRecAppData_Address.Compare.
 */
using CommonClasses;
using CommonControls;
using System.Collections.Generic;

namespace KeyMagic.Sources.DataBase
{
    public class MyGridRow_Address : MyGridRowBase
    {
        public IMyAddress m_Address;

        public MyGridRow_Address(IMyAddress Address)
        {
            m_Address = Address;
        }

        public static IComparer<MyGridRow_Address> NewComparer()
        {
            return new MyComparer_WithDelegate<MyGridRow_Address>((A, B) => MyRecAppData_Address.Compare(A.m_Address, B.m_Address));
        }

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            // The column argument o is not consulted, so all columns display the same cell.
            return new MyCellInfo(m_Address.AddrDesc, m_Address.AddrLogo);
        }

        public override string ToString() { return m_Address.AddrDesc; }
    }
}
