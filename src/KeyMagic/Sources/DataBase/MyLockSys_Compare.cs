/*
 * Snapshots a lock system's ID and full Stu string so two states can be compared later; a null
 * lock system snapshots as ID 0 and empty text, so two null snapshots compare equal.
 */
namespace KeyMagic.Sources.DataBase
{
    public class MyLockSys_Compare
    {
        public int m_ID;
        public string m_Stu;

        public MyLockSys_Compare(MyRecMain_LockSys LockSys)
        {
            if (LockSys == null)
            {
                m_ID = 0;
                m_Stu = string.Empty;
            }
            else
            {
                m_ID = LockSys.p_ID;
                m_Stu = LockSys.p_Stu.ToString_DB(StuSaveMode.Full);
            }
        }

        public bool IsEqual(MyLockSys_Compare Other)
        {
            return Other != null && m_ID == Other.m_ID && m_Stu == Other.m_Stu;
        }
    }
}
