/*
 * Holds one validation outcome: a result code, a label, a message, the control it belongs to and
 * the checked value. p_IsOK is true only when the result is ValidateResult.OK.
 */
using System.Windows.Forms;

namespace KeyMagic.Sources.DataBase
{
    public class MyValidateItem
    {
        public ValidateResult m_Res;
        public string m_Text;
        public string m_Msg;
        public Control m_Ctrl;
        public object m_Value;

        public MyValidateItem(ValidateResult Res, string Text, string Msg, Control Ctrl, object Value)
        {
            m_Res = Res;
            m_Text = Text;
            m_Msg = Msg;
            m_Ctrl = Ctrl;
            m_Value = Value;
        }

        public bool p_IsOK { get { return m_Res == ValidateResult.OK; } }
    }
}
