/*
 * Holds one template record as a settings item; the public setter can replace the record.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    public class MyProgSett_TemplateItem
    {
        public MyProgSett_TemplateItem(MyRecAppData_Template Rec)
        {
            p_Rec = Rec;
        }

        public MyRecAppData_Template p_Rec { get; set; }
    }
}
