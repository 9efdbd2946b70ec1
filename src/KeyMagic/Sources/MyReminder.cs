/*
 * Tracks, for each table, the IDs of records whose reminder date has arrived. AddHash registers a
 * set for a table, and OnDbEvent then keeps it current from insert, update and delete events by
 * comparing the record's reminder field with the current time. HasReminder reports whether any set
 * holds at least one ID. A table's set must be registered before events for that table arrive, and
 * Clear removes all registrations.
 */
using System;
using System.Linq;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public static class MyReminder
    {
        /// <summary>
        /// テーブルごとに、期限超過になったIDを格納する
        /// </summary>
        public static MyDictionary<TblID_Main, MyHashSet<int>> m_ReminderDict = new();

        public static void AddHash(TblID_Main TblID, MyHashSet<int> Hash)
        {
            m_ReminderDict.Add(TblID, Hash);
        }

        /// <summary>
        /// 期限超過レコードが１件以上存在するか
        /// </summary>
        public static bool HasReminder()
        {
            return m_ReminderDict.Values.Any(h => h.Count > 0);
        }

        public static void OnDbEvent(DbEventID ID, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            MyTblMain Tbl = (MyTblMain)Rec.p_Tbl;

            // リマインダーフィールドが未定義（リマインダー機能が未実装）のテーブルは抜ける。
            if (Tbl.p_Fld_Reminder == null) return;

            // A record whose date is earlier than or equal to now is treated as overdue, so a date
            // set to yesterday adds its ID.
            switch (ID)
            {
                case DbEventID.RecInsert:
                    if (Rec.GetValue<DateTime>(Tbl.p_Fld_Reminder) <= DateTime.Now)
                    {
                        m_ReminderDict[Tbl.p_TblID].TryAdd(Rec.p_ID);
                    }

                    break;

                // Updates can move the date either way, so a record whose date is changed from
                // yesterday to next week has its ID removed again.
                case DbEventID.RecUpdate:
                    if (Rec.GetValue<DateTime>(Tbl.p_Fld_Reminder) <= DateTime.Now)
                    {
                        m_ReminderDict[Tbl.p_TblID].TryAdd(Rec.p_ID);
                    }
                    else
                    {
                        m_ReminderDict[Tbl.p_TblID].TryRem(Rec.p_ID);
                    }

                    break;

                case DbEventID.RecDelete:
                    m_ReminderDict[Tbl.p_TblID].TryRem(Rec.p_ID);
                    break;
            }
        }

        /// <summary>
        /// Each set is emptied before the table entries are removed, so AddHash has to run again
        /// before any further events.
        /// </summary>
        public static void Clear()
        {
            if (m_ReminderDict != null)
            {
                foreach (var Hash in m_ReminderDict.Values)
                {
                    Hash.Clear();
                }

                m_ReminderDict.Clear();
            }
        }
    }
}
