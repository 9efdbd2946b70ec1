/*
 * Describes one container member: its ID, type class, .NET type and default value, with the index
 * starting at -1. The four-argument constructor fills in the type and the default when they are
 * not given, and the shorter one forwards to it with no explicit type.
 */
using System;
using System.Drawing;

namespace KeyMagic.Sources
{
    public class MyContItem
    {
        #region Fields

        public ContID m_ContID;
        public ContTypeClass m_TypeClass;
        public Type m_Type;
        public object m_DefaultValue;
        public int m_Index;

        #endregion

        #region Constructor

        public MyContItem(ContID ContID, ContTypeClass TypeClass = ContTypeClass.String, object defValue = null)
            : this(ContID, TypeClass, null, defValue)
        {
        }

        public MyContItem(ContID ContID, ContTypeClass TypeClass, Type Type, object defValue)
        {
            m_ContID = ContID;
            m_TypeClass = TypeClass;
            // Taken from the argument, else from the runtime type of the given default; for new
            // MyContItem(id, ContTypeClass.Int32) both are null, so m_Type stays null while the
            // default becomes a boxed 0.
            m_Type = Type ?? defValue?.GetType();
            m_DefaultValue = defValue ?? _GetDefaultValue(TypeClass);
            m_Index = -1;
        }

        #endregion

        #region Private

        private static object _GetDefaultValue(ContTypeClass TypeClass)
        {
            switch (TypeClass)
            {
                case ContTypeClass.String: return string.Empty;
                case ContTypeClass.Int32: return 0;
                case ContTypeClass.Int64: return 0L;
                case ContTypeClass.Float: return 0f;
                case ContTypeClass.Guid: return Guid.Empty;
                case ContTypeClass.Bool: return false;
                case ContTypeClass.Rectangle: return Rectangle.Empty;
                case ContTypeClass.DateTime: return DateTime.MinValue;
                default: return null;
            }
        }

        #endregion
    }
}
