/*
 * Type converter that displays enum values as localized text: a value whose name matches a member
 * of TStrID is shown through MyCult.GetStr_Obj, and any other value is shown by its plain name.
 * ConvertFrom reverses this by comparing the text of every enum value with the input.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyEnumConverter<TEnum, TStrID> : EnumConverter where TEnum : struct, Enum where TStrID : struct, Enum
    {
        public MyEnumConverter() : base(typeof(TEnum))
        {
        }

        /// <summary>
        /// Only enum-to-string conversion is localized; any other target type goes to
        /// EnumConverter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is TEnum Enum)
            {
                return _GetText(Enum);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Linear search over all values; if two values produce the same text, the first one
        /// returned by GetEnumValues wins. Text that matches no value falls through to
        /// EnumConverter's own parsing.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string s)
            {
                foreach (TEnum Enum in MyTools.GetEnumValues<TEnum>())
                {
                    if (_GetText(Enum) == s) { return Enum; }
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Looks up the TStrID member whose name equals the enum value's name; for example, a value
        /// named X uses StrID member X if it exists, otherwise the string "X".
        /// </summary>
        private static string _GetText(TEnum Enum)
        {
            return Enum.ToString().TryConvert2Enum(out TStrID ID) ? MyCult.GetStr_Obj(ID) : Enum.ToString();
        }
    }
}
