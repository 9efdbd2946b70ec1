/*
 * Stores the values of one element under StuElemType keys: one string for Elem_Pos and five long
 * values, each reached through the matching SetValue and GetValue overload. A type the chosen
 * overload does not handle throws, so Elem_Pos passed to a long overload, or a long-valued type
 * passed to a string overload, fails at once.
 */
using System;

namespace KeyMagic.Sources
{
    public class MyStuObj
    {
        string m_Pos;
        long m_HG;
        long m_YNC_or_Pos;
        long m_G;
        long m_YNK_or_ES;
        long m_YNK_Index;

        /// <summary>
        /// Set once from the constructor argument and exposed as a public field.
        /// </summary>
        public MyStuObjFix m_Fix;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Fix"></param>
        public MyStuObj(MyStuObjFix Fix)
        {
            m_Fix = Fix;
            m_Pos = string.Empty;
            // Every number starts at 0 and the position string starts empty, so a getter called
            // before any setter returns these defaults.
            m_YNC_or_Pos = m_HG = m_YNK_or_ES = m_YNK_Index = m_G = 0;
        }
        public void SetValue(StuElemType Type, long n)
        {
            switch(Type)
            {
                case StuElemType.Elem_HG:
                    m_HG = n;
                    break;

                case StuElemType.Elem_G:
                    m_G = n;
                    break;

                case StuElemType.Elem_YNK_or_ES:
                    m_YNK_or_ES = n;
                    break;

                case StuElemType.Elem_YNC_or_Pos:
                    m_YNC_or_Pos = n;
                    break;

                case StuElemType.Elem_YNK_Index:
                    m_YNK_Index = n;
                    break;

                default:
                    throw new Exception();
            }
        }
        public void SetValue(StuElemType Type, string s)
        {
            if (Type == StuElemType.Elem_Pos)
            {
                m_Pos = s;
            }
            else
            {
                throw new Exception();
            }
        }
        public long GetValue_Long(StuElemType Type)
        {
            switch (Type)
            {
                case StuElemType.Elem_HG:
                    return m_HG;

                case StuElemType.Elem_G:
                    return m_G;

                case StuElemType.Elem_YNK_or_ES:
                    return m_YNK_or_ES;

                case StuElemType.Elem_YNC_or_Pos:
                    return m_YNC_or_Pos;

                case StuElemType.Elem_YNK_Index:
                    return m_YNK_Index;

                default: 
                    throw new Exception();
            }
        }
        public string GetValue_Str(StuElemType Type)
        {
            if (Type == StuElemType.Elem_Pos)
            {
                return m_Pos;
            }
            throw new Exception();
        }
    }
}
