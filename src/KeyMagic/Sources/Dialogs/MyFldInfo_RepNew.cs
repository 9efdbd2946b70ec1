/*
 * Pairs a main-table field with a flag. Format keeps only the F_Mask bits of the flag, and
 * IsPleaseSelect tests that format. ToString gives the field's display text, as list controls show
 * it.
 */
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources.Dialogs
{
    public class MyFldInfo_RepNew
    {
        public MyFldMain m_Fld;
        public FldInfo_RepFlagNew m_Flag;

        public MyFldInfo_RepNew(MyFldMain Fld, FldInfo_RepFlagNew Flag)
        {
            m_Fld = Fld;
            m_Flag = Flag;
        }

        public FldInfo_RepFlagNew Format
        {
            get { return m_Flag & FldInfo_RepFlagNew.F_Mask; }
        }

        public bool IsPleaseSelect
        {
            get { return Format == FldInfo_RepFlagNew.F_PleaseSelect; }
        }

        public override string ToString()
        {
            return m_Fld.p_Text_AorB;
        }
    }
}
