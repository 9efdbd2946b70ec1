/*
 * Defines data types for article variables and their options: a variable with its option list and
 * bit flags, two tuple keys pairing variable and option by index or by number, a three-offset key
 * with value equality, and a matrix that reads rows from a byte blob and stores each distinct row
 * once.
 */
using CommonClasses;
using CommonControls;
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace KeyMagic.Sources.Article
{
    /// <summary>
    /// Holds one variable with its default option, its options and its flags; New_Unknown gives a
    /// variable built by MyVar.New_Unknown with no options and no flags.
    /// </summary>
    public class MyVarOpt
    {
        public MyVar m_Var;
        public MyOpt m_DefOpt;
        public MyList<MyOpt> m_List_Opt;
        public VarFlag m_VarFlag;

        public MyVarOpt()
        {
            m_Var = null;
            m_DefOpt = null;
            m_VarFlag = VarFlag.None;
            m_List_Opt = new MyList<MyOpt>();
        }

        public static MyVarOpt New_Unknown(string VarNo)
        {
            return new MyVarOpt()
            {
                m_Var = MyVar.New_Unknown(VarNo)
            };
        }

        public bool HasDynamicRule
        {
            get
            {
                return (m_VarFlag & VarFlag.HasDynamicRule) == VarFlag.HasDynamicRule;
            }
        }

        /// <summary>
        /// Reads through m_Var, so it throws NullReferenceException while m_Var is null.
        /// </summary>
        public string VarNo
        {
            get { return m_Var.m_VarNo; }
        }

        /// <summary>
        /// IsFloat 통계 참고할 것... DB의 xlsx file
        /// </summary>
        public bool IsFloat
        {
            get
            {
                return (m_VarFlag & VarFlag.IsFloat) == VarFlag.IsFloat;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return (m_VarFlag & VarFlag.IsReadOnly) == VarFlag.IsReadOnly;
            }
        }


        /// <summary>
        /// SaveToDb and UseForOrder both hold only for variables that are neither read-only nor
        /// driven by a dynamic rule.
        /// </summary>
        public bool SaveToDb
        {
            get
            {
                return !IsReadOnly && !HasDynamicRule;
            }
        }

        public bool UseForOrder
        {
            get
            {
                return !IsReadOnly && !HasDynamicRule;
            }
        }

        public bool IsLangDep
        {
            get
            {
                // True when any bit of the language mask is set, unlike the other flag checks,
                // which need the whole flag value.
                return (m_VarFlag & VarFlag.IsLangDepMask) != 0;
            }
        }


        public bool IsLength
        {
            get { return (m_VarFlag & VarFlag.IsLength) == VarFlag.IsLength; }
        }

        public bool IsColor
        {
            get { return (m_VarFlag & VarFlag.IsColor) == VarFlag.IsColor; }
        }
    }

    //변수와 옵션의 인덱스 조합
    //MyTable_Opt와 MyTable_MxRow 인덱스를 이용함
    public class MyVO_ID : Tuple<int, int>
    {
        /// <summary>
        /// Deriving from Tuple gives value-based Equals and GetHashCode, so equal index pairs match
        /// as dictionary keys.
        /// </summary>
        public int VarID { get { return Item1; } }
        public int OptID { get { return Item2; } }
        public MyVO_ID(int VarID, int OptID)
            : base(VarID, OptID)
        {
        }
    }

    //변수와 옵션의 고유번호 조합
    public class MyVO_NO : Tuple<string, string>
    {
        public string VarNo { get { return Item1; } }
        public string OptNo { get { return Item2; } }
        public MyVO_NO(string VarNo, string OptNo)
            : base(VarNo, OptNo)
        {
        }
    }

    public class MyVOMX_Off
    {
        public int m_VarOff;
        public int m_OptOff;
        public int m_MxOff;
        public MyVOMX_Off(int VarOff, int OptOff, int MxOff)
        {
            m_VarOff = VarOff;
            m_OptOff = OptOff;
            m_MxOff = MxOff;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", m_VarOff, m_OptOff, m_MxOff);
        }

        public override bool Equals(object obj)
        {
            MyVOMX_Off vomx_Off = obj as MyVOMX_Off;
            if (vomx_Off == null)
                return false;

            return m_VarOff == vomx_Off.m_VarOff && m_OptOff == vomx_Off.m_OptOff && m_MxOff == vomx_Off.m_MxOff;
        }

        public override int GetHashCode()
        {
            // Equal objects always get equal hashes; different triples such as (1, 2, 0) and (2,
            // 1, 0) can share a hash, and Equals still tells them apart.
            return m_VarOff ^ m_OptOff ^ m_MxOff;
        }
    }

    public class MyArtMatrix
    {
        /// <summary>
        /// Holds distinct rows only; m_Mapper_Off gives, for each row position in the blob, the
        /// index of its row here.
        /// </summary>
        public MyList<byte[]> m_List_Rows;
        public MyList<int> m_Mapper_Off;

        public MyArtMatrix()
        {
            m_List_Rows = new MyList<byte[]>();
            m_Mapper_Off = new MyList<int>();
        }

        /// <summary>
        /// Expects a 4-byte row count (BitConverter, machine byte order) followed by that many rows
        /// of equal length. Returns false without changes if the blob is under 4 bytes or the body
        /// does not divide evenly, e.g. count 3 with 13 body bytes; a count of 0 makes the integer
        /// division throw. The lists are appended to, not cleared.
        /// </summary>
        public bool Init(byte[] Matrix)
        {
            if (Matrix.Length < 4)
                return false;
            int rowCount = BitConverter.ToInt32(Matrix, 0);
            int bodyLength = Matrix.Length - 4;
            int rowLength = bodyLength / rowCount;
            if (rowLength * rowCount != bodyLength)
                return false;
            for (int i = 0; i < rowCount; ++i)
            {
                int offset = 4 + i * rowLength;
                byte[] newRow = new byte[rowLength];
                Array.Copy(Matrix, offset, newRow, 0, rowLength);
                // Each new row is compared with every distinct row kept so far: rows A, B, A give
                // m_List_Rows [A, B] and m_Mapper_Off [0, 1, 0].
                int mapper_Offset = m_List_Rows.Count;
                for (int k = 0; k < m_List_Rows.Count; ++k)
                {
                    if (newRow.SequenceEqual(m_List_Rows[k]))
                    {
                        mapper_Offset = k;
                        break;
                    }
                }
                m_Mapper_Off.Add(mapper_Offset);
                if (mapper_Offset == m_List_Rows.Count)
                {
                    m_List_Rows.Add(newRow);
                }
            }
            return true;
        }
    }
}
