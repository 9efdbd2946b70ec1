/*
 * Holds one row of a keyword export. The row stores the parent record kind (m_Rid), a set of flag
 * bits, one or two database records, optional key and cylinder records, and the errors and hints
 * collected for the row. Callers pick one of three constructors, depending on which records the
 * row carries, then call Add_Error while checking it; Has_Error, Has_Hint and TryGet_ErrOrHint
 * read the results back. The suiting display properties and GetSysClass choose which stored record
 * to read by switching on m_Rid. The import/export layer gets cell info from m_Rec1 and the row's
 * error set through the interface members.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace KeyMagic.Sources
{
    //************************************ MyKwdExp_Rec ****************************************
    public class MyKwdExp_Rec : IMyImpExpRowObject<FldID_Main>, IMyImpExpRowObject_Rec
    {
        /// <summary>
        /// m_Rid decides which of m_Rec1, m_Rec2, m_Rec_Key or m_Rec_Cyl the Exos_* properties and
        /// GetSysClass read.
        /// </summary>
        public KwdRid m_Rid; // Die ID vom Parent! MyRecMain_Key -> MyRecMain_Key.Rid
        private KwdExpRecFlag m_Flags;
        /// <summary>
        /// Created lazily by Add_Error, so it stays null for a row that never got an error or hint.
        /// </summary>
        public MyHashSet<MyExpErr_KWD> m_Hash_Error; // Set of Errors . Für die ganzen Zeile
        /// <summary>
        /// Also created lazily, and only errors whose m_Fld is non-null are filed here, keyed by
        /// that field.
        /// </summary>
        public MyDictionary<MyFldMain, MyHashSet<MyExpErr_KWD>> m_Dict_Fld2Err; // alle Hints eines Feldes : für das einzelne Feld

        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB m_Rec1;
        /// <summary>
        /// Only the second and third constructors set this; after the first constructor it is null.
        /// </summary>
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB m_Rec2;
        public MyRecMain_Key m_Rec_Key;
        public MyRecMain_Cyl m_Rec_Cyl;

        /// <summary>
        /// These counters rise only when Add_Error puts an entry into m_Hash_Error that was not
        /// there before, so a repeated error is counted once.
        /// </summary>
        public int m_Cnt_Error;
        public int m_Cnt_Hint;

        public MyRecMain_LockSys m_Faked_Mech_LockSys;
        public MyRecMain_LockSys m_Faked_Elec_LockSys;

	    /// <summary>
	    /// Single-record row: m_Rec2, m_Rec_Key and m_Rec_Cyl stay null, so the MechFunc branches
	    /// of the Exos_* properties get a null record here.
	    /// </summary>
	    public MyKwdExp_Rec(KwdRid Rid, KwdExpRecFlag Flags, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec1)
        {
            m_Rid = Rid;
            m_Flags = Flags;
            m_Rec1 = Rec1;
        }

        public MyKwdExp_Rec(KwdRid Rid, KwdExpRecFlag Flags, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec1, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec2)
        {
            m_Rid = Rid;
            m_Flags = Flags;
            m_Rec1 = Rec1;
            m_Rec2 = Rec2;
        }

        /// <summary>
        /// Suiting row: the key suiting record goes into m_Rec1 and the cylinder suiting record
        /// into m_Rec2, while the key and cylinder records are kept for the MechFunc branches.
        /// </summary>
        public MyKwdExp_Rec(KwdRid Rid, KwdExpRecFlag Flags, MyRecMain_Suiting Rec_KeySuiting, MyRecMain_Suiting Rec_CylSuiting, MyRecMain_Key Rec_Key, MyRecMain_Cyl Rec_Cyl)
        {
            m_Rid = Rid;
            m_Flags = Flags;
            m_Rec1 = Rec_KeySuiting;
            m_Rec2 = Rec_CylSuiting;
            m_Rec_Key = Rec_Key;
            m_Rec_Cyl = Rec_Cyl;
        }

        /// <summary>
        /// Returns the field's export text with every space removed, e.g. "A 1 2" becomes "A12"; on
        /// a null field or record it shows a debug message box and returns null.
        /// </summary>
        string _Exos_Suiting_VirtDisp(MyFldMain Fld, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            if (Fld == null || Rec == null)
            {
                MyEnvironment.ShowDebugMsgBox();
                return null;
            }

            return Rec.GetText_Export(Fld).Replace(" ", string.Empty);
        }

        /// <summary>
        /// Key rows read m_Rec1, KeySuiting rows read m_Rec2, and MechFunc rows read m_Rec_Key; any
        /// other m_Rid shows the debug box and returns null.
        /// </summary>
        public string Exos_KeySuiting_VirtDisp
        {
            get
            {
                switch (m_Rid)
                {
                    case KwdRid.Key:
                        return _Exos_Suiting_VirtDisp(MyRecMain_Key.Fld_Suiting_VirtDisp, m_Rec1);

                    case KwdRid.KeySuiting:
                        return _Exos_Suiting_VirtDisp(MyRecMain_Key.Fld_Suiting_VirtDisp, m_Rec2);

                    case KwdRid.MechFunc: // in diesem Fall ist der Parent der MechFunc ein Key
                        return _Exos_Suiting_VirtDisp(MyRecMain_Key.Fld_Suiting_VirtDisp, m_Rec_Key);
                }

                MyEnvironment.ShowDebugMsgBox();
                return null;

            }
        }

        /// <summary>
        /// Follows the same dispatch as the key variant, using cylinder side A; a MechFunc row
        /// built without m_Rec_Cyl reaches the helper's null branch.
        /// </summary>
        public string Exos_CylSuiting_VirtDispA
        {
            get
            {
                switch (m_Rid)
                {
                    case KwdRid.Cyl:
                        return _Exos_Suiting_VirtDisp(MyRecMain_Cyl.Fld_SuitingA_VirtDisp, m_Rec1);

                    case KwdRid.CylSuiting:
                        return _Exos_Suiting_VirtDisp(MyRecMain_Cyl.Fld_SuitingA_VirtDisp, m_Rec2);

                    case KwdRid.MechFunc: // in diesem Fall ist der Parent der MechFunc ein Zyl
                        return _Exos_Suiting_VirtDisp(MyRecMain_Cyl.Fld_SuitingA_VirtDisp, m_Rec_Cyl);
                }

                MyEnvironment.ShowDebugMsgBox();
                return null;
            }
        }

        /// <summary>
        /// Same as the A variant, but reads the side B display field.
        /// </summary>
        public string Exos_CylSuiting_VirtDispB
        {
            get
            {
                switch (m_Rid)
                {
                    case KwdRid.Cyl:
                        return _Exos_Suiting_VirtDisp(MyRecMain_Cyl.Fld_SuitingB_VirtDisp, m_Rec1);

                    case KwdRid.CylSuiting:
                        return _Exos_Suiting_VirtDisp(MyRecMain_Cyl.Fld_SuitingB_VirtDisp, m_Rec2);

                    case KwdRid.MechFunc: // in diesem Fall ist der Parent der MechFunc ein Zyl
                        return _Exos_Suiting_VirtDisp(MyRecMain_Cyl.Fld_SuitingB_VirtDisp, m_Rec_Cyl);
                }

                MyEnvironment.ShowDebugMsgBox();
                return null;
            }
        }

        //********************************************************************************************
        // interface Implementation IMyImpExpRecObj
        //********************************************************************************************
        public MyCellInfo GetCellInfo(FldID_Main FldID)
        {
            // Always resolved against m_Rec1, even when the row also holds m_Rec2.
            return m_Rec1.GetCellInfo(MyFldMain.Get(FldID));
        }

        //********************************************************************************************
        // interface Implementation IMyImpExpRecObj
        //********************************************************************************************
        public IEnumerable<IMyImpExpErrItem> GetErrors()
        {
            // Returns null when Add_Error was never called.
            return m_Hash_Error; // HashSet ist IEnumerable !
        }

        public bool Export
        {
            get
            {
                return IsFlagSet(KwdExpRecFlag.Export);
            }
        }

        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec
        {
            get
            {
                return m_Rec1;
            }
        }

        public void Add_Error(MyExpErr_KWD Err)
        {
            // Row Error
            if(m_Hash_Error == null)
                m_Hash_Error = new MyHashSet<MyExpErr_KWD>();

            // TryAdd rejects a duplicate, which keeps m_Cnt_Error and m_Cnt_Hint in step with the
            // distinct entries.
            if(m_Hash_Error.TryAdd(Err))
            {
                if(Err.IsError())
                    m_Cnt_Error++;
                else
                    m_Cnt_Hint++;
            }
            
            // Field Error
            if(Err.m_Fld != null)
            {
                if(m_Dict_Fld2Err == null)
                    m_Dict_Fld2Err = new MyDictionary<MyFldMain, MyHashSet<MyExpErr_KWD>>();

                MyHashSet<MyExpErr_KWD> Hash;
                // A field gets its own set the first time an error names it.
                if(!m_Dict_Fld2Err.TryGetValue(Err.m_Fld, out Hash))
                {
                    Hash = new MyHashSet<MyExpErr_KWD>();
                    m_Dict_Fld2Err.Add(Err.m_Fld, Hash);
                }

                // Runs even when the row set already held Err; the set ignores the duplicate.
                Hash.TryAdd(Err);
            }
        }

        public bool TryGet_ErrOrHint(MyFldMain Fld, out MyHashSet<MyExpErr_KWD> Hash)
        {
            // Set first so the out value is defined when the dictionary was never created; the
            // result is then false.
            Hash= null;

            return m_Dict_Fld2Err != null && m_Dict_Fld2Err.TryGetValue(Fld, out Hash);
        }

        public bool Has_Error
        {
            get
            {
                return m_Cnt_Error > 0;
            }
        }

        public bool Has_Hint
        {
            get
            {
                return m_Cnt_Hint > 0;
            }
        }

        public bool Has_ErrorOrHint
        {
            get
            {
                return Has_Error || Has_Hint;
            }
        }

        public bool IsFlagSet(KwdExpRecFlag Flag)
        {
            // IsFlagSet needs every bit of Flag, IsAnyFlagSet needs one; with m_Flags = A and Flag
            // = A|B the first returns false and the second true, and Flag = 0 makes IsFlagSet
            // true.
            return (m_Flags & Flag) == Flag;
        }

        public bool IsAnyFlagSet(KwdExpRecFlag Flag)
        {
            return (m_Flags & Flag) != 0;
        }

        public void SetFlag(KwdExpRecFlag Flag, bool Set)
        {
            // Setting ORs the bits in; clearing masks with the complement, so other bits are left
            // as they were.
            if (Set)
                m_Flags |= Flag;
            else
                m_Flags = m_Flags & ~Flag;
        }

        /// <summary>
        /// LockSys rows use m_Rec1 directly. Key, cylinder, suiting and MechFunc rows follow
        /// m_Rec1's foreign key to the LockSys table. Journal rows use m_Rec1 only when it is a key
        /// or cylinder journal; every other case leaves Rec null and yields SysClass.Unknown.
        /// </summary>
        public SysClass GetSysClass(KwdRid Rid)
        {
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec = null;

            switch (Rid)
            {
                case KwdRid.LockSys                                                                                                                                                            :
                    Rec = m_Rec1;
                    break;

                case KwdRid.Cyl             :  
                case KwdRid.Key             :
                case KwdRid.KeySuiting      :
                case KwdRid.CylSuiting      :
                case KwdRid.Suiting         :
                // Needs a non-null m_Rec1.
                case KwdRid.MechFunc        : Rec = m_Rec1.GetForeignRec(MyTblMain.p_LockSys); 
                    break;

                case KwdRid.Journal         :
                    //Cylinder und Key sind zurzeit die einzigen Jour die auf eine LockSys verweisen.

                    TblID_Main TblID = m_Rec1.p_Tbl.p_TblID;

                    switch (TblID)
                    {
                        case TblID_Main.JourKey     : Rec = m_Rec1;
                            break;

                        case TblID_Main.JourCyl     : Rec = m_Rec1;
                            break;
                    }
                    break;
            }

            // LockSys ist mit FK sichergestellt 
            if (Rec != null)
            {
                // Dispatches on the resolved record's table, because journal records expose the
                // lock system class through their own property rather than being LockSys records.
                TblID_Main TblID = Rec.p_Tbl.p_TblID;

                switch (TblID)
                {
                    case TblID_Main.LockSys     : return ((MyRecMain_LockSys)Rec).p_SysClass;

                    case TblID_Main.JourKey     : return ((MyRecMain_JourKey)Rec).p_LockSys_SysClass;

                    case TblID_Main.JourCyl     : return ((MyRecMain_JourCyl)Rec).p_LockSys_SysClass;
                }
            }
            return SysClass.Unknown;
        }

        /// <summary>
        /// The cast throws InvalidCastException when m_Rec1 is not a T; a null m_Rec1 comes back as
        /// null.
        /// </summary>
        public T GetRec1<T>() where T : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
        {
            return (T)m_Rec1;
        }

        public T GetRec2<T>() where T : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
        {
            return (T)m_Rec2;
        }
    }
}
