/*
 * Field-description control for status rows: it reads and writes the p_Text of a
 * MyGridRow_DescStatus row and falls back to a default status text when the entered text is blank.
 */
using CommonControls;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;
using KeyMagic.UserControls.MyProjSettFldDesc;

namespace KeyMagic.UserControls
{
    public class MyCtrl_StatusDesc : MyCtrl_FldDesc
    {
        public MyCtrl_StatusDesc(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        protected override string GetText(MyGridRowBase Row)
        {
            // The cast throws InvalidCastException if a row of any other type is passed.
            return ((MyGridRow_DescStatus)Row).p_Text;
        }

        protected override void SetText(MyGridRowBase Row, string Text)
        {
            MyGridRow_DescStatus RowStatus = (MyGridRow_DescStatus)Row;
            // Empty or whitespace-only input stores the default text for the row's p_Status and
            // p_Cult, so clearing the field restores the default rather than storing blank text.
            RowStatus.p_Text = string.IsNullOrWhiteSpace(Text) ? MyFldValues.GetDefaultStatusText(RowStatus.p_Status, RowStatus.p_Cult) : Text;
        }
    }
}
