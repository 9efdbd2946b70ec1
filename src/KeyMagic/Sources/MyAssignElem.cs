/*
 * Joins the display parts of one assignment into one string: GetAssignText appends each element's
 * m_disp in list order, separating them with spaces only when m_objfix reports group characters.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
using System.Linq;
using System.Text;

namespace KeyMagic.Sources
{
    public class MyAssignTxtElem
    {
        public MyStuElem m_elem;
        public bool m_is_suiting_elem;
        public string m_disp;
        public string m_pattern;
    }

    public class MyAssignElem
    {
        public MyGridRow_Stu m_row2;
        public IMyRecMain_KeyOrCyl m_rec_key_or_cyl;
        public MyList<MyAssignTxtElem> m_list_txt_elem;
        public MyStuObjFix m_objfix;

        public string GetAssignText()
        {
            var sb = new StringBuilder();
            foreach (var elem in m_list_txt_elem)
            {
                // Checking sb.Length keeps out a leading space, so pieces "A","B" give "A B", and
                // an empty first piece adds no space.
                if (this.m_objfix.HasGrpChar && sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(elem.m_disp);
            }
            return sb.ToString();
        }
    }
}
