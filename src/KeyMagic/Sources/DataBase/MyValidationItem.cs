/*
 * Carries one validation outcome for MyValidation: the control to focus, the label used in the
 * message, the result code, the message and the checked or converted value. p_IsOK tests for
 * ValidationRes.OK.
 */
using CommonControls;
using System.Windows.Forms;

namespace KeyMagic.Sources.DataBase
{
    public class MyValidationItem
    {
        public Control m_Ctrl;
        public string m_Text;
        public ValidationRes m_Res;
        public string m_Msg;
        public object m_Value;

        public MyValidationItem(Control Ctrl, string Text, ValidationRes Res, string Msg, object Value)
        {
            m_Ctrl = Ctrl;
            m_Text = Text;
            m_Res = Res;
            m_Msg = Msg;
            m_Value = Value;
        }

        public bool p_IsOK { get { return m_Res == ValidationRes.OK; } }
    }
}
