/*
 * Orders a grid list that mixes key suitings and cylinder suitings. Rows from different lock
 * systems are ordered by comparing their lock-system records. Within one lock system, two key
 * suitings or two cylinder suitings use their own table's grid comparer, and a key suiting sorts
 * before a row that is not one.
 */
using CommonClasses;
using CommonControls;
using System.Collections.Generic;

namespace KeyMagic.Sources.DataBase
{
    public class NewComparer_ForMixedSuiting : MyComparer<MyGridRowBase>
    {
        public NewComparer_ForMixedSuiting() 
        {
            m_Comparer_LockSys = MyTblMain.p_LockSys.NewComparer_GridRow();
            m_Comparer_KeySuiting = MyTblMain.p_KeySuiting.NewComparer_GridRow();
            m_Comparer_CylSuiting = MyTblMain.p_CylSuiting.NewComparer_GridRow();
        }
        private IComparer<MyGridRowBase> m_Comparer_LockSys;
        private IComparer<MyGridRowBase> m_Comparer_KeySuiting;
        private IComparer<MyGridRowBase> m_Comparer_CylSuiting;

        /// <summary>
        /// Both rows must be MyRecMain_Suiting or the casts throw. For example, a key suiting and a
        /// cylinder suiting in the same lock system return -1, and the reverse order returns 1.
        /// </summary>
        public override int Compare(MyGridRowBase A, MyGridRowBase B)
        {
            MyRecMain_Suiting a = (MyRecMain_Suiting)A;
            MyRecMain_Suiting b = (MyRecMain_Suiting)B;

            if (a.p_LockSysID != b.p_LockSysID)
            {
                return m_Comparer_LockSys.Compare(a.GetForeignRec_LockSys(), b.GetForeignRec_LockSys());
            }
            else if (a.p_IsKeySuiting && b.p_IsKeySuiting)
            {
                return m_Comparer_KeySuiting.Compare(a, b);
            }
            else if (a.p_IsCylSuiting && b.p_IsCylSuiting)
            {
                return m_Comparer_CylSuiting.Compare(a, b);
            }
            else if (a.p_IsKeySuiting && !b.p_IsKeySuiting)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }
    }
}
