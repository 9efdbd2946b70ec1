/*
 * A sort control that adds nothing of its own beyond its base class MyCtrl_ProjSettSort.
 */
using KeyMagic.UserControls.MyProjSettSort;

namespace KeyMagic.UserControls
{
    public class MyCtrl_Sort : MyCtrl_ProjSettSort
    {
        public MyCtrl_Sort(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }
    }
}
