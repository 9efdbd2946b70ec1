/*
 * Declares a control that only passes its init data to MyCtrl_State_Key.
 */
namespace KeyMagic.UserControls
{
    public class MyCtrl_State_Ord : MyCtrl_State_Key
    {
        public MyCtrl_State_Ord(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }
    }
}
