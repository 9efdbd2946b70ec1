/*
 * Holds one privilege record as a settings item; the public setter can replace the record.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyProgSett_PrivilegeItem
    {
        public MyProgSett_PrivilegeItem(MyRecAppData_Privilege Rec)
        {
            p_Rec = Rec;
        }

        public MyRecAppData_Privilege p_Rec { get; set; }
    }
}
