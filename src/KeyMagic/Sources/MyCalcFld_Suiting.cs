/*
 * Keeps running per-status quantity totals for a suiting, fed through Increment and Decrement and
 * read back by field ID through GetValue. Increment adds the quantity to the overall total Sum1
 * and the item count to Sum6, then to one of Sum2, Sum3 or Sum4 according to the key or cylinder
 * status group. Sum5 is derived as whatever part of Sum1 the other three do not cover. Decrement
 * reuses Increment with negated values, so adding and then removing the same status and quantity
 * cancels out. GetValue finds an instance by record ID in a dictionary that the caller owns.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;
namespace KeyMagic.Sources
{
    public class MyCalcFld_Suiting
    {
        private int m_Sum1;
        private int m_Sum2;
        private int m_Sum3;
        private int m_Sum4;
        private int m_Sum6;

        public int Sum1
        {
            get
            {
                return this.m_Sum1;
            }
        }

        public int Sum2
        {
            get
            {
                return this.m_Sum2;
            }
        }

        public int Sum3
        {
            get
            {
                return this.m_Sum3;
            }
        }

        public int Sum4
        {
            get
            {
                return this.m_Sum4;
            }
        }

        public int Sum5
        {
            get
            {
                // Part of the total not counted in any status group, e.g. Sum1 10, Sum2 4, Sum3 3,
                // Sum4 1 gives 2; statuses that fail the planned check in Increment, or are
                // unknown, end up here.
                return this.m_Sum1 - this.m_Sum2 - this.m_Sum3 - this.m_Sum4;
            }
        }

        public int Sum6
        {
            get
            {
                return this.m_Sum6;
            }
        }

        /// <summary>
        /// Starts the totals with one item: the count passed to Increment is fixed at 1, so Sum6
        /// starts at 1 whatever KeyOrCylCnt holds.
        /// </summary>
        public MyCalcFld_Suiting(Status Stat, int Quantity, int KeyOrCylCnt)
        {
            this.Increment(Stat, Quantity, 1);
        }

        public static int GetValue(MyDictionary<int, MyCalcFld_Suiting> dict, MyDbMaster<TblID_Main, FldID_Main>.MyRecB rec, FldID_Main fldID)
        {
            MyCalcFld_Suiting calcFldSuiting;
            if (dict.TryGetValue(rec.p_ID, out calcFldSuiting))
            {
                // Key and cylinder field IDs read the same totals; SubCont_Struct and any other
                // field ID fall through to the debug message box and return 0.
                switch (fldID)
                {
                    case FldID_Main.KeySuiting_Sum1:
                    case FldID_Main.CylSuiting_Sum1:
                        return calcFldSuiting.Sum1;
                    case FldID_Main.KeySuiting_Sum2:
                    case FldID_Main.CylSuiting_Sum2:
                        return calcFldSuiting.Sum2;
                    case FldID_Main.KeySuiting_Sum3:
                    case FldID_Main.CylSuiting_Sum3:
                        return calcFldSuiting.Sum3;
                    case FldID_Main.KeySuiting_Sum4:
                    case FldID_Main.CylSuiting_Sum4:
                        return calcFldSuiting.Sum4;
                    case FldID_Main.KeySuiting_Sum5:
                    case FldID_Main.CylSuiting_Sum5:
                        return calcFldSuiting.Sum5;
                    case FldID_Main.KeySuiting_Sum6:
                    case FldID_Main.CylSuiting_Sum6:
                        return calcFldSuiting.Sum6;
                    case FldID_Main.KeySuiting_SubCont_Struct:
                    case FldID_Main.CylSuiting_SubCont_Struct:
                        break;
                }
                MyEnvironment.ShowDebugMsgBox();
            }
            // A record ID that is missing from the dictionary yields 0 without a message.
            return 0;
        }

        public void Increment(Status Stat, int Quantity, int KeyOrCylCnt)
        {
            this.m_Sum1 += Quantity;
            this.m_Sum6 += KeyOrCylCnt;
            if (MyFldValues.IsKeyStatus(Stat))
            {
                if (MyFldValues.IsKeyStatus_IssuedOrReserved(Stat))
                    this.m_Sum2 += Quantity;
                else if (MyFldValues.IsKeyStatus_Depot(Stat))
                {
                    this.m_Sum3 += Quantity;
                }
                else
                {
                    if (!MyFldValues.IsKeyStatus_Planed(Stat))
                        return;
                    this.m_Sum4 += Quantity;
                }
            }
            else if (MyFldValues.IsCylStatus(Stat))
            {
                if (MyFldValues.IsCylStatus_MountedOrReserved(Stat))
                    this.m_Sum2 += Quantity;
                else if (MyFldValues.IsCylStatus_Depot(Stat))
                {
                    this.m_Sum3 += Quantity;
                }
                else
                {
                    if (!MyFldValues.IsCylStatus_Planed(Stat))
                        return;
                    this.m_Sum4 += Quantity;
                }
            }
            else
                MyEnvironment.ShowDebugMsgBox("Status unknown");
        }

        public void Decrement(Status Stat, int Quantity)
        {
            // Negating both values undoes a matching Increment, and Sum6 always drops by exactly
            // one.
            this.Increment(Stat, -Quantity, -1);
        }
    }
}
