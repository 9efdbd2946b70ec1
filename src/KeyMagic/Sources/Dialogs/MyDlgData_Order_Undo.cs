/*
 * Reverts an order and the records it touched to an unprotected state, with the order set back to
 * projected. OrderUndo loads the order's keys and cylinders and requires them all to share one
 * lock system. It then finds the affected suitings according to that lock system's planning type.
 * After that it writes each key, each cylinder, each qualifying suiting, the lock system and
 * finally the order, with each database call wrapped in form.ThreadSave. After every load or write
 * it checks the worker's cancellation flag, and a pending cancel returns at once, leaving the
 * writes already made in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KeyMagic.Sources.DataBase;
using KeyMagic.Threading;
using CommonClasses;
using CommonControls;
using CL = CommonClasses;
using CC = CommonControls;

namespace KeyMagic.Sources.Dialogs
{
    /// <summary>
    /// Holds the order to undo; the constructor only stores it and Dispose is empty, so OrderUndo
    /// does all the work.
    /// </summary>
    public class MyDlgData_Order_Undo : IDisposable
    {
        private MyRecMain_Order m_Order;

        public MyDlgData_Order_Undo(MyRecMain_Order Order) : base()
        {
            m_Order = Order;
        }

        public void OrderUndo(MyForm form, MyForm_Worker Worker)
        {
            MyList<MyGridRowBase> List_Key = null;
            form.ThreadSave(() => { List_Key = DbM_Cluster.M.LoadList_Key_ByOrder(m_Order, true, Worker); });
            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
            {
                return;
            }

            MyList<MyGridRowBase> List_Cyl = null;
            form.ThreadSave(() => { List_Cyl = DbM_Cluster.M.LoadList_Cyl_ByOrder(m_Order, true, Worker); });
            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
            {
                return;
            }

            // Collects the distinct lock system IDs of all loaded keys and cylinders; TryAdd
            // ignores duplicates, so ten keys in lock system 7 still give a set of one.
            var LockSysHash = new MyHashSet<int>();
            List_Key.ForEach(r => LockSysHash.TryAdd((r as MyRecMain_Key).p_LockSysID));
            List_Cyl.ForEach(r => LockSysHash.TryAdd((r as MyRecMain_Cyl).p_LockSysID));
            // Check if all Keys and Cyls have the same LockSysID!
            if (LockSysHash.Count != 1)
            {
                // With no keys or cylinders the set is empty, and with members from two lock
                // systems it has two entries; both cases return before anything is changed.
                return;
            }
            MyRecMain_LockSys LockSys = null;
            form.ThreadSave(() => { LockSys = DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_LockSys>(LockSysHash.First(), Worker); });
            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
            {
                return;
            }

            var List_KeySuiting_Affected = new MyList<MyGridRowBase>();
            var List_CylSuiting_Affected = new MyList<MyGridRowBase>();
            form.ThreadSave(() =>
            {
                // The planning type picks how affected suitings are found, and for the suiting
                // types only the second pair of result sets becomes the affected lists. An unknown
                // type shows the debug box and leaves both lists empty, so only keys, cylinders,
                // the lock system and the order are updated afterwards.
                switch (LockSys.p_PlanningType)
                {
                    case StuPlanningType.Transponder:
                    case StuPlanningType.Mechanical:
                        MyRecMain_Suiting.LoadList_AffectedFor_Struct(LockSys.p_ID, List_Key, List_Cyl, List_KeySuiting_Affected, List_CylSuiting_Affected, Worker);
                        break;

                    case StuPlanningType.SuitingExact:
                    case StuPlanningType.SuitingAdaptive:
                        var List_KeyStu_Result1 = new MyHashSet<MyGridRowBase>();
                        var List_KeyStu_Result2 = new MyHashSet<MyGridRowBase>();
                        var List_CylStu_Result1 = new MyHashSet<MyGridRowBase>();
                        var List_CylStu_Result2 = new MyHashSet<MyGridRowBase>();
                        MyRecMain_Suiting.LoadList_Affected_ByKeyCyl(List_Key, List_Cyl, List_KeyStu_Result1, List_CylStu_Result1, List_KeyStu_Result2, List_CylStu_Result2, Worker);
                        List_KeySuiting_Affected.AddRange(List_KeyStu_Result2);
                        List_CylSuiting_Affected.AddRange(List_CylStu_Result2);
                        break;

                    default:
                        MyEnvironment.ShowDebugMsgBox();
                        break;
                }
            });
            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
            {
                return;
            }

            foreach (MyRecMain_Key Key in List_Key)
            {
                // Protection is always cleared, but issued or reserved keys keep their status; any
                // other key falls back to projected.
                Key.p_ProtectType = ProtectType.NotProtected;
                if (!MyFldValues.IsKeyStatus_IssuedOrReserved(Key.p_Status))
                {
                    Key.p_Status = Status.Key_Projected;
                }
                form.ThreadSave(() => { Key.UpdateRec(); });
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
                {
                    return;
                }
            }

            foreach (MyRecMain_Cyl Cyl in List_Cyl)
            {
                // Cylinders follow the same rule: mounted or reserved ones keep their status, and
                // all others become projected.
                Cyl.p_ProtectType = ProtectType.NotProtected;
                if (!MyFldValues.IsCylStatus_MountedOrReserved(Cyl.p_Status))
                {
                    Cyl.p_Status = Status.Cyl_Projected;
                }
                form.ThreadSave(() => { Cyl.UpdateRec(); });
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
                {
                    return;
                }
            }

            // These loops run after the key and cylinder writes, so the protected-key check
            // already sees the keys just unprotected; a suiting still reported with a protected
            // key stays protected.
            foreach (MyRecMain_Suiting KeySuiting in List_KeySuiting_Affected)
            {
                if (!DbM_Cluster.M.HasRec_Key_Protected_BySuiting(KeySuiting.p_ID, Worker))
                {
                    KeySuiting.p_ProtectType = ProtectType.NotProtected;
                    form.ThreadSave(() => { KeySuiting.UpdateRec(); });
                }
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
                {
                    return;
                }
            }

            foreach (MyRecMain_Suiting CylSuiting in List_CylSuiting_Affected)
            {
                if (!DbM_Cluster.M.HasRec_Cyl_Protected_BySuiting(CylSuiting.p_ID, Worker))
                {
                    CylSuiting.p_ProtectType = ProtectType.NotProtected;
                    form.ThreadSave(() => { CylSuiting.UpdateRec(); });
                }
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
                {
                    return;
                }
            }

            // The lock system is unprotected only when no protected key, cylinder or suiting
            // remains for it, which is why this step comes after all member updates.
            form.ThreadSave(() =>
            {
                if (!DbM_Cluster.M.HasRec_Key_Protected_ByLockSys(LockSys.p_ID, Worker) &&
                    !DbM_Cluster.M.HasRec_Cyl_Protected_ByLockSys(LockSys.p_ID, Worker) &&
                    !DbM_Cluster.M.HasRec_Suiting_Protected_ByLockSys(LockSys.p_ID, Worker))
                {
                    LockSys.p_ProtectType = ProtectType.NotProtected;
                    LockSys.UpdateRec();
                }
            });
            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker))
            {
                return;
            }

            // The order is reset last, so a cancel at any earlier point leaves it protected and in
            // its old status.
            m_Order.p_ProtectType = ProtectType.NotProtected;
            m_Order.p_Status = Status.Ord_Projected;
            form.ThreadSave(() => { m_Order.UpdateRec(); });
        }

        public void Dispose()
        {
        }
    }
}
