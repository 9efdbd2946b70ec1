/*
 * Turns a form control's current state into a typed value.
 */
using CommonControls;
using KeyMagic.Sources.Dialogs;
using System.Windows.Forms;

namespace KeyMagic.Sources.DataBase
{
    public static class MyValidate
    {
        public static object ReadValueFromCtrl(Control Ctrl, ValidateFlag flag)
        {
            // Date pickers, check boxes, numeric fields and combo boxes whose selected item is a
            // MyComboBoxItem return typed values. Anything else, including a combo box without
            // such an item, returns its text, trimmed only when the Trim flag is set.
            switch (Ctrl)
            {
                case null:
                    return null;
                case DateTimePicker Dtp:
                    return Dtp.Value;
                case CheckBox Chk:
                    return Chk.Checked;
                case NumericUpDown Num:
                    // The cast drops the fraction, so 2.9 becomes 2.
                    return (int)Num.Value;
                case ComboBox Cbo when Cbo.SelectedItem is MyComboBoxItem Item:
                    return Item.p_Value;
            }
            string s = Ctrl.Text;
            if ((flag & ValidateFlag.Trim) == ValidateFlag.Trim)
                s = s.Trim();
            return s;
        }
    }
}
