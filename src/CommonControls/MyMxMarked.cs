/*
 * Keeps one set of marked records, with an anchor index, per MxDataType, and updates it from
 * clicks with the usual Ctrl, Shift and plain click rules. OnMarked receives the clicked index in
 * the caller's record list. It creates the entry for a data type the first time that type is
 * clicked, then toggles, extends or replaces the marks. IsMarked reads the same per-type sets, so
 * marks made under one data type never show under another.
 */
using CommonClasses;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CommonControls
{
    /// <summary>
    /// The marked records for one data type, plus the index that Shift ranges start from.
    /// </summary>
    internal class MyMyMarkedItem
    {
        /// <summary>
        /// A value of -1 means there is no anchor, so a Shift click behaves like a plain click.
        /// </summary>
        public int LastHitIndex;
        private MyHashSet<IMyMatrixRec> hash;
        public MyMyMarkedItem()
        {
            this.LastHitIndex = -1;
            this.hash = new MyHashSet<IMyMatrixRec>();
        }
        public bool Contains(IMyMatrixRec rec)
        {
            return this.hash.Contains(rec);
        }
        public void TryRem(IMyMatrixRec rec)
        {
            this.hash.TryRem(rec);
        }
        public void TryAdd(IMyMatrixRec rec)
        {
            this.hash.TryAdd(rec);
        }
        public void Clear()
        {
            this.hash.Clear();
        }
    }

    internal class MyMxMarked
    {
        private MyDictionary<MxDataType, MyMyMarkedItem> dictMarked;
        public MyMxMarked()
        {
            this.dictMarked = new MyDictionary<MxDataType, MyMyMarkedItem>();
        }
        /// <summary>
        /// Out-of-range indices are ignored before any entry is created.
        /// </summary>
        public void OnMarked(MxDataType dataType, int lastHitIndex, MyList<IMyMatrixRec> listRec, bool controlKeyPressed, bool shiftKeyPressed)
        {
            if (lastHitIndex < 0 || lastHitIndex >= listRec.Count)
            {
                return;
            }

            IMyMatrixRec rec = listRec[lastHitIndex];

            MyMyMarkedItem oMarked;
            if (!this.dictMarked.TryGetValue(dataType, out oMarked))
            {
                oMarked = new MyMyMarkedItem();
                this.dictMarked.Add(dataType, oMarked);
            }

            //
            // Control Key
            //
            if (controlKeyPressed)
            {
                // Ctrl toggles only the clicked record. Removing a record also drops the anchor,
                // and adding one makes it the new anchor.
                if (oMarked.Contains(rec))
                {
                    oMarked.LastHitIndex = -1;
                    oMarked.TryRem(rec);
                }
                else
                {
                    oMarked.LastHitIndex = lastHitIndex;
                    oMarked.TryAdd(rec);
                }
                return;
            }

            //
            // Shift Key
            //
            if (shiftKeyPressed)
            {
                // Shift adds the inclusive range between the anchor and the click without clearing
                // the earlier marks. For example, anchor 2 and click 5 add the records at 2, 3, 4
                // and 5, and the anchor moves to 5.
                if (oMarked.LastHitIndex >= 0 && oMarked.LastHitIndex < listRec.Count)
                {
                    int startIndex, endIndex;

                    if (oMarked.LastHitIndex < lastHitIndex)
                    {
                        startIndex = oMarked.LastHitIndex;
                        endIndex = lastHitIndex;
                    }
                    else
                    {
                        startIndex = lastHitIndex;
                        endIndex = oMarked.LastHitIndex;
                    }

                    for (int i = startIndex; i <= endIndex; i++)
                    {
                        oMarked.TryAdd(listRec[i]);
                    }
                    oMarked.LastHitIndex = lastHitIndex;
                    return;
                }
            }

            //
            // Normal
            //
            oMarked.Clear();
            // With the clear just above, this replaces all marks with this one record. Shift with
            // no usable anchor also ends up here.
            oMarked.TryAdd(rec);
            oMarked.LastHitIndex = lastHitIndex;
        }

        /// <summary>
        /// A null record, or a data type that was never clicked, counts as unmarked.
        /// </summary>
        public bool IsMarked(MxDataType dataType, IMyMatrixRec rec)
        {
            if (rec == null)
            {
                return false;
            }

            MyMyMarkedItem oMarked;
            if (!this.dictMarked.TryGetValue(dataType, out oMarked))
            {
                return false;
            }

            return oMarked.Contains(rec);
        }
    }
}
