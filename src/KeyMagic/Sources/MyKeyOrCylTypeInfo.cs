/*
 * Builds, once, a table mapping KeyType and CylType values to cached records that say whether the
 * type has a mechanical part, an electronic part and a separate side B. The values are those
 * MyTools.GetEnumValues yields when given Undefined and PleaseSelect for each enum. The static
 * constructor fills the table before any static member runs, and the public static methods only
 * read it. A failed lookup shows a debug message and returns null.
 */
using CommonClasses;

namespace KeyMagic.Sources
{
    public class MyKeyOrCylTypeInfo
    {
        /// <summary>
        /// Boxed values of both enums serve as keys in this one table.
        /// </summary>
        private static MyDictionary<object, MyKeyOrCylTypeInfo> m_dict;
        public bool m_HasMech, m_HasElec, m_HasSideB;
        public object m_Type;
        static MyKeyOrCylTypeInfo()
        {
            m_dict = new MyDictionary<object, MyKeyOrCylTypeInfo>();
            foreach (var t in MyTools.GetEnumValues<KeyType>(new KeyType[] { KeyType.Undefined, KeyType.PleaseSelect }))
                m_dict.Add(t, new MyKeyOrCylTypeInfo(t));

            foreach (var t in MyTools.GetEnumValues<CylType>(new CylType[] { CylType.Undefined, CylType.PleaseSelect }))
                m_dict.Add(t, new MyKeyOrCylTypeInfo(t));
        }
        private MyKeyOrCylTypeInfo(KeyType type)
        {
            // Key types never set side B; only cylinder types can.
            m_Type = type; m_HasSideB = false;
            switch (type)
            {
                case KeyType.Mech:
                    m_HasMech = true; m_HasElec = false; break;
                case KeyType.Elec:
                    m_HasMech = false; m_HasElec = true; break;
                case KeyType.MechElec_Suiting_Yes:
                    m_HasMech = true; m_HasElec = true; break;
                // Counted as electronic only, so m_HasMech stays false here.
                case KeyType.MechElec_Suiting_No:
                    m_HasMech = false; m_HasElec = true; break;
                default:
                    m_HasMech = false; m_HasElec = false; break;
            }
        }
        private MyKeyOrCylTypeInfo(CylType type)
        {
            m_Type = type;
            switch (type)
            {
                // A plain _A type and its _A_EQUAL_B variant get the same flags, since side B
                // counts only for the NOT_EQUAL_B variants.
                case CylType.Mech_A:
                case CylType.Mech_A_EQUAL_B:
                    m_HasMech = true; m_HasElec = false; m_HasSideB = false; break;
                case CylType.Mech_A_NOT_EQUAL_B:
                    m_HasMech = true; m_HasElec = false; m_HasSideB = true; break;
                case CylType.Elec_A:
                case CylType.Elec_A_EQUAL_B:
                    m_HasMech = false; m_HasElec = true; m_HasSideB = false; break;
                case CylType.Elec_A_NOT_EQUAL_B:
                    m_HasMech = false; m_HasElec = true; m_HasSideB = true; break;
                case CylType.MechElec_A:
                case CylType.MechElec_A_EQUAL_B:
                    m_HasMech = true; m_HasElec = true; m_HasSideB = false; break;
                case CylType.MechElec_A_NOT_EQUAL_B:
                    m_HasMech = true; m_HasElec = true; m_HasSideB = true; break;
                default:
                    m_HasMech = false; m_HasElec = false; m_HasSideB = false; break;
            }
        }
        /// <summary>
        /// True only for values added by the static constructor.
        /// </summary>
        public static bool IsKeyType(KeyType keyType) { return m_dict.ContainsKey(keyType); }
        public static bool IsCylType(CylType cylType) { return m_dict.ContainsKey(cylType); }
        /// <summary>
        /// The type must be in the table (see IsCylType): otherwise GetCylType returns null and
        /// reading m_HasSideB throws.
        /// </summary>
        public static bool CylType_HasSideB(CylType type) { return GetCylType(type).m_HasSideB; }

        /// <summary>
        /// Dispatches on the runtime type, so a boxed CylType.Elec_A goes to GetCylType. Null or
        /// any other type shows the debug message and returns null.
        /// </summary>
        public static MyKeyOrCylTypeInfo Get_ByObj(object obj)
        {
            if (obj != null)
            {
                var type = obj.GetType();
                if (type == typeof(KeyType)) return GetKeyType((KeyType)obj);
                if (type == typeof(CylType)) return GetCylType((CylType)obj);
            }
            MyEnvironment.ShowDebugMsgBox();
            return null;
        }
        public static MyKeyOrCylTypeInfo GetKeyType(KeyType type)
        {
            MyKeyOrCylTypeInfo value;
            if (m_dict.TryGetValue(type, out value)) return value;
            MyEnvironment.ShowDebugMsgBox();
            return null;
        }
        public static MyKeyOrCylTypeInfo GetCylType(CylType type)
        {
            MyKeyOrCylTypeInfo value;
            if (m_dict.TryGetValue(type, out value)) return value;
            MyEnvironment.ShowDebugMsgBox();
            return null;
        }
    }
}
