/*
 * Classifies values into TypeID categories and orders mixed-type values for sorting. Init must run
 * once before lookups, because it fills the static table that GetTypeID(Type) consults after name
 * checks for generic list types. Objects implementing IMyTypes report their own TypeID instead.
 * Compare orders by TypeID first and by value only within one category, and Comparer applies
 * Compare element by element to arrays.
 */
using System;

namespace KeyMagic.Types
{
    public class MyTypes
    {
        /// <summary>
        /// Keyed by exact runtime type, so a subclass of a listed type is not found.
        /// </summary>
        static System.Collections.Generic.Dictionary<Type, TypeID> m_Type2TypeIdDict = new System.Collections.Generic.Dictionary<Type, TypeID>();

        /// <summary>
        /// A second call throws ArgumentException, because Dictionary.Add rejects the duplicate
        /// keys.
        /// </summary>
        public static void Init()
        {
            _CreateTypeDict();
        }

        private static void _CreateTypeDict()
        {
            m_Type2TypeIdDict.Add(typeof(int), TypeID.Int32);
            m_Type2TypeIdDict.Add(typeof(double), TypeID.Double);
            m_Type2TypeIdDict.Add(typeof(string), TypeID.String);
            m_Type2TypeIdDict.Add(typeof(Guid), TypeID.Guid);
            m_Type2TypeIdDict.Add(typeof(bool), TypeID.Bool);
            m_Type2TypeIdDict.Add(typeof(DateTime), TypeID.DateTime);
            m_Type2TypeIdDict.Add(typeof(System.Drawing.Bitmap), TypeID.Bitmap);
            m_Type2TypeIdDict.Add(typeof(System.Drawing.Font), TypeID.Font);
            m_Type2TypeIdDict.Add(typeof(System.Drawing.Rectangle), TypeID.Rectangle);
            m_Type2TypeIdDict.Add(typeof(System.Windows.Forms.TextBox), TypeID.TextBox);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyTextBox), TypeID.MyTextBox);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyComboBox), TypeID.MyComboBox);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyComboBoxWithButton), TypeID.MyComboBoxWithButton);
            m_Type2TypeIdDict.Add(typeof(System.Windows.Forms.TabPage), TypeID.TabPage);
            m_Type2TypeIdDict.Add(typeof(System.Windows.Forms.Label), TypeID.Label);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyTableLayoutPanel), TypeID.MyTableLayoutPanel);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyLabel), TypeID.MyLabel);
            m_Type2TypeIdDict.Add(typeof(System.Windows.Forms.RadioButton), TypeID.RadioButton);
            m_Type2TypeIdDict.Add(typeof(System.Windows.Forms.CheckBox), TypeID.CheckBox);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyPictureBox), TypeID.MyPictureBox);
            m_Type2TypeIdDict.Add(typeof(DBNull), TypeID.DbNull);
            m_Type2TypeIdDict.Add(typeof(LayoutID), TypeID.LayoutID);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.StrID), TypeID.StrID);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.SuitingType), TypeID.SuitingType);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MxDataType), TypeID.MxDataType);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.CultID), TypeID.CultureID);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.DataBase.SortFunction), TypeID.SortType);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.DataBase.SortDirection), TypeID.SortDirection);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.PlaceHolder), TypeID.PlaceHolder);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.Status), TypeID.Status);
            m_Type2TypeIdDict.Add(typeof(CommonClasses.SystemType), TypeID.SystemType);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.ProtectType), TypeID.ProtectType);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Sources.MyCult), TypeID.MyCulture);
            m_Type2TypeIdDict.Add(typeof(MyLayout), TypeID.MyLayout);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Print.MyPrintDocList), TypeID.MyPrintDocList);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Print.MyPrintDocLetter), TypeID.MyPrintDocLetter);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Print.MyPrintDocOrder), TypeID.MyPrintDocOrder);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Print.MyPrintDocMatrix), TypeID.MyPrintDocMatrix);
            m_Type2TypeIdDict.Add(typeof(KeyMagic.Print.MyTblRec), TypeID.MyTblRec);
            m_Type2TypeIdDict.Add(typeof(CommonControls.MyOverview), TypeID.MyOverview);
        }

        public static TypeID GetTypeID(Type t)
        {
            if (t == null)
            {
                return TypeID.Undefined;
            }

            // Matches by short name only. Every one-argument generic List, from any namespace,
            // counts as IList, so List<int> and List<string> alike; the same holds for the two
            // checks below. A class deriving from List<int> has its own name and does not match.
            if (t.Name == "List`1")
            {
                return TypeID.IList;
            }

            if (t.Name == "Collection`1")
            {
                return TypeID.ICollection;
            }

            if (t.Name == "MyList`1")
            {
                return TypeID.IMyList;
            }

            if (m_Type2TypeIdDict.TryGetValue(t, out TypeID V))
            {
                return V;
            }
            else
            {
                return TypeID.Undefined;
            }
        }

        public static TypeID GetTypeID(object o)
        {
            if (o == null)
            {
                // Null values get Null, which is distinct from the Undefined returned for a null
                // Type.
                return TypeID.Null;
            }

            // Objects implementing IMyTypes skip the type table and report p_TypeID.
            IMyTypes M = o as IMyTypes;
            if (M == null)
            {
                return GetTypeID(o.GetType());
            }
            return M.p_TypeID;
        }

        static public int Compare(object V1, object V2)
        {
            TypeID T1 = GetTypeID(V1);
            TypeID T2 = GetTypeID(V2);

            // Values from different categories are ordered by the numeric value of their TypeID,
            // whatever their contents.
            if (T1 != T2)
                return _CompareInt((int)T1, (int)T2);
            if (T1 == TypeID.Null)
                return 0;

            // GetInterface by full name returns IComparable when V1 implements the non-generic
            // interface, which is also true of DateTime, Guid and enums. The type's own CompareTo
            // then decides.
            if (V1.GetType().GetInterface(typeof(IComparable).FullName) == typeof(IComparable))
                return ((IComparable)V1).CompareTo(V2); // covers int, double, string and bool

            // Only values without non-generic IComparable get here; any type not listed compares
            // as equal.
            switch (T1)
            {
                case TypeID.Guid:
                    Guid G1 = (Guid)V1;
                    Guid G2 = (Guid)V2;
                    return G1.CompareTo(G2);
                case TypeID.MyLayout:
                    MyLayout L1 = (MyLayout)V1;
                    MyLayout L2 = (MyLayout)V2;
                    return L1.p_ID.CompareTo(L2.p_ID);
                case TypeID.MyCulture:
                    KeyMagic.Sources.MyCult C1 = (KeyMagic.Sources.MyCult)V1;
                    KeyMagic.Sources.MyCult C2 = (KeyMagic.Sources.MyCult)V2;
                    // Cultures are ordered by their p_ID converted to int.
                    if (C1.p_ID != C2.p_ID) { return _CompareInt((int)C1.p_ID, (int)C2.p_ID); }
                    return 0;
                case TypeID.MyPrintDocList:
                case TypeID.MyPrintDocOrder:
                case TypeID.MyPrintDocLetter:
                case TypeID.MyPrintDocMatrix:
                    var P1 = V1 as KeyMagic.Print.MyPrintDoc;
                    var P2 = V2 as KeyMagic.Print.MyPrintDoc;
                    return P1.CompareTo(P2);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns Int32.CompareTo's sign, so 3 against 5 gives a negative value.
        /// </summary>
        static int _CompareInt(int n1, int n2)
        {
            return n1.CompareTo(n2);
        }

        static public int Comparer(object[] V1, object[] V2)
        {
            // Two null arrays are equal, and a null array sorts before any non-null one, even an
            // empty array.
            if (V1 == null && V2 == null)
            {
                return 0;
            }
            if (V1 == null && V2 != null)
            {
                return -1;
            }
            if (V1 != null && V2 == null)
            {
                return 1;
            }

            // Runs to the longer length and treats missing positions as null. So {1, "a"} against
            // {1} compares "a" with null at index 1, and the order of the String and Null TypeIDs
            // decides. Arrays equal to the end give 0.
            for (int N = 0; N < Math.Max(V1.Length, V2.Length); N++)
            {
                int n = Compare(N < V1.Length ? V1[N] : null, N < V2.Length ? V2[N] : null);
                if (n != 0)
                {
                    return n;
                }
            }
            return 0;
        }
    }
}
