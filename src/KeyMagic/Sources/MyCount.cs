/*
 * Keeps a running record count for each main-menu table, seeded at zero by the static constructor
 * and then adjusted as database insert and delete events arrive through OnDbEvent. All journal
 * tables share one counter under the common journal table rather than keeping their own. Add
 * applies a bulk amount to one table. The getters read single counts or the combined total of the
 * person, key and cylinder tables. Clear resets every counter to zero but keeps the table entries,
 * so later events still find their keys.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public static class MyCount
    {
        /// <summary>
        /// テーブルごとにレコードの件数を格納する
        /// </summary>
        private static MyDictionary<MyTblMain, int> m_CountDict;

        /// <summary>
        /// Every main-menu table gets an entry here, so the indexer calls in the other methods can
        /// assume the key exists for those tables.
        /// </summary>
        static MyCount()
        {
            m_CountDict = new();
            foreach (MyTblMain Tbl in MyTblMain.p_TblList_MainMenu)
            {
                m_CountDict.Add(Tbl, 0);
            }
        }

        /// <summary>
        /// Adds a bulk amount to the table's current count instead of replacing it, so calling it
        /// twice with 5 leaves a count of 10.
        /// </summary>
        public static void Add(MyTblMain_Module Tbl, int Count)
        {
            m_CountDict[Tbl] += Count;
        }

        public static void OnDbEvent(DbEventID ID, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            // Tables that are not the module type make the cast yield null, and those events are
            // ignored.
            MyTblMain_Module Tbl = Rec.p_Tbl as MyTblMain_Module;

            if (Tbl == null) return;
            if (!Tbl.p_IsMainMenu && !Tbl.p_IsJour) return;

            // Only inserts and deletes change a count; updates leave the number of records
            // unchanged, so they fall through.
            switch (ID)
            {
                case DbEventID.RecInsert:
                    // Each journal table is tallied under the single common journal entry, so
                    // inserts into two different journal tables both raise that one counter by 1.
                    if (Tbl.p_IsJour)
                        m_CountDict[MyTblMain.p_JourCommon]++;
                    else
                        m_CountDict[Tbl]++;
                    break;

                case DbEventID.RecDelete:
                    if (Tbl.p_IsJour)
                        m_CountDict[MyTblMain.p_JourCommon]--;
                    else
                        m_CountDict[Tbl]--;
                    break;
            }
        }

        public static string GetDispText(MyTblMain Tbl)
        {
            return m_CountDict[Tbl].ToString();
        }

        public static int GetLimitCount_Pers()
        {
            return m_CountDict[MyTblMain.p_Pers];
        }

        public static int GetLimitCount_Key()
        {
            return m_CountDict[MyTblMain.p_Key];
        }

        public static int GetLimitCount_Cyl()
        {
            return m_CountDict[MyTblMain.p_Cyl];
        }

        /// <summary>
        /// The total covers only the person, key and cylinder tables, for example 3 + 10 + 2 = 15.
        /// </summary>
        public static int GetLimitCount()
        {
            return m_CountDict[MyTblMain.p_Pers]
                + m_CountDict[MyTblMain.p_Key]
                + m_CountDict[MyTblMain.p_Cyl]
                ;
        }

        /// <summary>
        /// Counters are set to zero instead of removing entries, so the keys the constructor added
        /// stay in place.
        /// </summary>
        public static void Clear()
        {
            if (m_CountDict != null)
            {
                foreach (MyTblMain Tbl in MyTblMain.p_TblList_MainMenu)
                {
                    m_CountDict[Tbl] = 0;
                }
            }
        }
    }
}
