/*
 * Collects validation outcomes and reports the failed ones, and offers static helpers that turn
 * raw input into typed values and wrap the outcome in a MyValidationItem. Callers build items with
 * Validate_ByValue_Int, Validate_ByValue_String or a field's ConvertAndCheckValue and pass them to
 * AddItem. OnErrShowDlg then shows one warning that lists every failure and focuses the first
 * failing control. TryParse is the shared conversion step behind the validators.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Dialogs;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyValidation : IDisposable
    {
        private MyList<MyValidationItem> m_List = new MyList<MyValidationItem>();

        public void AddItem(MyValidationItem Item)
        {
            // Null items are skipped, so a caller can pass a helper's result straight in.
            if (Item != null)
                m_List.Add(Item);
        }

        /// <summary>
        /// An empty list counts as having no error.
        /// </summary>
        public bool HasErr { get { return m_List.Any(x => x.m_Res != ValidationRes.OK); } }

        /// <summary>
        /// Returns true without a dialog when nothing failed. Otherwise it writes one line per
        /// failing item in the order they were added, shows the warning, focuses the first failing
        /// control and returns false.
        /// </summary>
        public bool OnErrShowDlg()
        {
            if (!HasErr)
                return true;

            StringBuilder sb = new StringBuilder();
            foreach (MyValidationItem Item in m_List.Where(x => x.m_Res != ValidationRes.OK))
            {
                // An empty or whitespace message falls back to the generic error text. A non-empty
                // label is put in front as "Label: message".
                string Msg = string.IsNullOrWhiteSpace(Item.m_Msg) ? MyCult.GetStr(StrID.Err_Value) : Item.m_Msg;
                sb.AppendLine(string.IsNullOrWhiteSpace(Item.m_Text) ? Msg : string.Format("{0}: {1}", Item.m_Text, Msg));
            }
            MyDlg_MsgBox.ShowDlg_Warning(Program.MainForm, MyCult.GetStr(StrID.Error), sb.ToString(), MessageBoxOpt.BtnInfo_OK);

            // First cannot throw here, because HasErr already proved that a failing item exists.
            // Focus is tried only when the control can take it.
            MyValidationItem First = m_List.First(x => x.m_Res != ValidationRes.OK);
            if (First.m_Ctrl != null && First.m_Ctrl.CanFocus)
                First.m_Ctrl.Focus();
            return false;
        }

        public void Dispose()
        {
            m_List.Clear();
        }

        #region Static

        /// <summary>
        /// An input that already has type T is returned as it is, and null fails. Strings are
        /// parsed according to the target type, and a few boxed numeric types are converted. Every
        /// other combination returns false with Value set to default(T).
        /// </summary>
        public static bool TryParse<T>(object ValueIn, out T Value)
        {
            Value = default(T);
            if (ValueIn is T t)
            {
                Value = t;
                return true;
            }
            if (ValueIn == null)
                return false;

            Type Type = typeof(T);
            string s = ValueIn as string;
            object o = null;

            if (s != null)
            {
                if (Type == typeof(DateTime))
                {
                    // An empty or whitespace string counts as a successful DateTime of
                    // DateTime.MaxValue, not as a failure.
                    if (string.IsNullOrWhiteSpace(s))
                        o = DateTime.MaxValue;
                    else if (DateTime.TryParse(s, out DateTime dt))
                        o = dt;
                }
                else if (Type == typeof(int))
                {
                    if (int.TryParse(s.Trim(), out int i))
                        o = i;
                }
                else if (Type == typeof(float))
                {
                    // NumberStyles.Float with the current culture accepts that culture's decimal
                    // separator and exponents but not thousands separators. For example, under
                    // de-DE "1,5" parses to 1.5.
                    if (float.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out float f))
                        o = f;
                }
                else if (Type == typeof(Guid))
                {
                    if (Guid.TryParse(s.Trim(), out Guid g))
                        o = g;
                }
                else if (Type.IsEnum)
                {
                    // IsDefined with a string matches member names exactly, so a numeric string
                    // such as "3" is rejected even if 3 is a defined value.
                    if (Enum.IsDefined(Type, s.Trim()))
                        o = Enum.Parse(Type, s.Trim());
                }
            }
            else if (Type.IsEnum && ValueIn is int e && Enum.IsDefined(Type, e))
                o = Enum.ToObject(Type, e);
            else if (Type == typeof(int) && (ValueIn is long || ValueIn is short || ValueIn is decimal))
                o = Convert.ToInt32(ValueIn);
            else if (Type == typeof(float) && (ValueIn is double || ValueIn is decimal || ValueIn is int))
                o = Convert.ToSingle(ValueIn);

            // o stays null when no branch produced a value, for example a string that failed to
            // parse or an input type that is not handled.
            if (o == null)
                return false;
            Value = (T)o;
            return true;
        }

        /// <summary>
        /// A format failure keeps the raw input as the value. The range check is inclusive: with
        /// Min 1 and Max 10, "12" gives Err_Range_Int with "[1..10]" in the message and the value
        /// 12. Items carry no control or label.
        /// </summary>
        public static MyValidationItem Validate_ByValue_Int(object Value, int Min, int Max)
        {
            if (!TryParse<int>(Value, out int i))
                return new MyValidationItem(null, string.Empty, ValidationRes.Err_Format_Int, MyCult.GetStr(StrID.Err_Value), Value);
            if (i < Min || i > Max)
                return new MyValidationItem(null, string.Empty, ValidationRes.Err_Range_Int, MyCult.GetStr_Format("{0} [{1}..{2}]", StrID.Err_Range, Min, Max), i);
            return new MyValidationItem(null, string.Empty, ValidationRes.OK, string.Empty, i);
        }

        /// <summary>
        /// TryParse&lt;string&gt; succeeds only when Value is already a string, so any other type
        /// gives a format error. Length is measured after trimming: "  ab  " with MinLen 3 fails at
        /// length 2. On success the value is the trimmed string.
        /// </summary>
        public static MyValidationItem Validate_ByValue_String(object Value, int MinLen, int MaxLen)
        {
            if (!TryParse<string>(Value, out string s) || s == null)
                return new MyValidationItem(null, string.Empty, ValidationRes.Err_Format_String, MyCult.GetStr(StrID.Err_Value), Value);
            s = s.Trim();
            if (s.Length < MinLen || s.Length > MaxLen)
                return new MyValidationItem(null, string.Empty, ValidationRes.Err_StringLen, MyCult.GetStr_Format("{0} [{1}..{2}]", StrID.TxtLen_Invalid, MinLen, MaxLen), s);
            return new MyValidationItem(null, string.Empty, ValidationRes.OK, string.Empty, s);
        }

        /// <summary>
        /// VItem is returned even on failure so the caller can pass it to AddItem. The method
        /// returns true only when the check is OK and the converted value is of type T.
        /// </summary>
        public static bool Validate_Fld_ByValue<T>(object ValueIn, MyFldMain Fld, out T ValueOut, out MyValidationItem VItem)
        {
            VItem = Fld.ConvertAndCheckValue(ValueIn);
            if (VItem.m_Res == ValidationRes.OK && VItem.m_Value is T t)
            {
                ValueOut = t;
                return true;
            }
            ValueOut = default(T);
            return false;
        }

        #endregion
    }
}
