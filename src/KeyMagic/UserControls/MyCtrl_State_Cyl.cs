/*
 * Reuses MyCtrl_State_Key unchanged; only its control name, taken from the type name, differs.
 */
namespace KeyMagic.UserControls
{
    public class MyCtrl_State_Cyl : MyCtrl_State_Key
    {
        public MyCtrl_State_Cyl(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }
    }
}
