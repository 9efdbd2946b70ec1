/*
 * Holds one user record as a settings item; the public setter can replace the record.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyProgSett_UserItem
    {
        public MyProgSett_UserItem(MyRecAppData_User Rec)
        {
            p_Rec = Rec;
        }

        public MyRecAppData_User p_Rec { get; set; }
    }
}
