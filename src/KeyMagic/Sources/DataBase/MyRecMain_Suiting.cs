/*
 * Holds one Suiting row of the main table and the rules that keep it consistent with its lock
 * system. The record never stores its display text: the virtual display field is parsed into a
 * structure kept in the record's container, and the Stu object of the owning lock system turns
 * that structure back into display text and cell info. Each Suiting has a key-side and a cyl-side
 * MxID drawn from per-lock-system counters in the Matrix table; InsertRecPre and UpdateRecPre fill
 * them before the generic save runs, and DeleteStep_Pre clears matrix crosses first. Static
 * helpers attach a key or cyl record to a matching Suiting (reusing, looking up or inserting one),
 * change a Suiting's type by splitting or shrinking it, and collect the keys, cyls and Suitings
 * affected by a selection by testing matrix crosses per lock system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonClasses;
using CommonControls;
using VistaDB.DDA;
using System.Windows.Forms;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// One record class serves both key Suitings and cyl Suitings; which side a record belongs to
    /// comes from the flag bits of p_SuitingType, not from the table ID. As a matrix record its
    /// MxRecType is Suiting, and both cyl-side flags are fixed to false.
    /// </summary>
    public class MyRecMain_Suiting : MyDbMaster<TblID_Main, FldID_Main>.MyRecB, IMyMatrixRec_Suiting, IMyRecMain_Protect, IMyRecMain_KeyOrCylOrSuiting
    {
        // ************************************************************
        // Special Fields
        // ************************************************************

        public static MyFldMain Fld_Suiting_Unique_VirtDisp;
        /// <summary>
        /// Field descriptors shared by all instances, set once in the static constructor. GetValue
        /// reads the key or the cyl variant of the display field, depending on the record's side,
        /// when the generic virtual display field is requested.
        /// </summary>
        public static MyFldMain Fld_Suiting_Guid;
        public static MyFldMain Fld_KeySuiting_Desc;
        public static MyFldMain Fld_KeySuiting_Unique_VirtDisp;
        public static MyFldMain Fld_CylSuiting_Unique_VirtDisp;

        // ************************************************************
        // Base class members
        // ************************************************************
        public override TblID_Main p_TblID
        {
            // Both key and cyl Suitings report the same table ID, so code that needs the side must
            // test p_IsKeySuiting or p_IsCylSuiting instead.
            get { return TblID_Main.Suiting; }
        }

        // ************************************************************
        // Constructor, Property: Functions
        // ************************************************************
        static MyRecMain_Suiting()
        {
            // The static constructor runs before any instance or static member is used, so
            // GetValue, GetCellInfo and the property getters can rely on these descriptors being
            // set.
            Fld_Suiting_Guid = MyFldMain.Get(FldID_Main.Suiting_GUID);
            Fld_KeySuiting_Desc = MyFldMain.Get(FldID_Main.KeySuiting_Desc);

            Fld_Suiting_Unique_VirtDisp = MyFldMain.Get (FldID_Main.Suiting_Unique_VirtDisp);
            Fld_KeySuiting_Unique_VirtDisp = MyFldMain.Get (FldID_Main.KeySuiting_Unique_VirtDisp);
            Fld_CylSuiting_Unique_VirtDisp = MyFldMain.Get (FldID_Main.CylSuiting_Unique_VirtDisp);
        }
        /// <summary>
        /// Rows read from the database arrive as raw SQL values; the base class maps them to
        /// fields, and Value_ConvertFromDb is consulted for the container column.
        /// </summary>
        public MyRecMain_Suiting(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        { }


        // ************************************************************
        // Virtual Value handling
        // ************************************************************
        #region Virtual Value handling

        // ####################################################
        // Init / Convert
        // ####################################################
        public override object Value_Init(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            // Defaults for a new record. The MxIDs start at -1, the marker InsertRecPre and
            // UpdateRecPre look for before drawing a fresh number from the Matrix counters.
            switch (Fld.p_FldID)
            {
            case FldID_Main.Suiting_MxID_K:
            case FldID_Main.Suiting_MxID_C:
                return -1;
            
            case FldID_Main.Suiting_Container:
                // A new record gets an empty container instead of the base default, so p_Struct
                // can be read and assigned on a record that was never loaded.
                return new MyCont_Suiting(null); // we manage our own container

            default:
                return base.Value_Init(Fld);
            }
        }

        public override object Value_ConvertFromDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            // The stored container value is wrapped in MyCont_Suiting on load, so p_Container
            // always has the same type whether the record is new or read. All other columns use
            // the base conversion.
            if (Fld.p_FldID == FldID_Main.Suiting_Container)
            {
                return new MyCont_Suiting(Value);
            }
            else
            {
                return base.Value_ConvertFromDb(Fld, Value);
            }
        }

        #endregion Virtual Value handling

        // ####################################################
        // Get / Set Value
        // ####################################################
        #region Get / Set Value


        public override void SetValue<T>(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, T Value)
        {
            // Writing the virtual display does not store text. The text is parsed against the Cyl
            // or Key table, chosen by p_IsCylSuiting, and the resulting structure replaces the
            // container's structure. So p_SuitingType must be set before p_Unique_Disp, or the
            // text is parsed for the wrong side.
            if (Fld.p_QryFld.p_FldID == FldID_Main.Suiting_Unique_VirtDisp)
            {
                // A Value that is not a string becomes null through the as-cast and is passed on
                // as such.
                p_Container.p_Struct = MyStu.new_Obj_Disp2DB_Suiting (this, p_IsCylSuiting ? TblID_Main.Cyl : TblID_Main.Key, (object)Value as string);
            }
            else
            {
                base.SetValue(Fld, Value);
            }
        }

        public override T GetValue<T>(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            // The query field's ID is tested rather than the field's own ID, so a field that is
            // mapped onto the virtual display field is also caught here.
            FldID_Main FldID = Fld.p_QryFld.p_FldID;
            if (FldID == FldID_Main.Suiting_Unique_VirtDisp)
            {
                // The display is built from the side-specific display field. The result is cast
                // through object, so T must be string or a type a string converts to by reference;
                // any other T throws InvalidCastException.
                return (T)(object)GetText_Disp (p_IsCylSuiting ? Fld_CylSuiting_Unique_VirtDisp : Fld_KeySuiting_Unique_VirtDisp);
            }
            else
            {
                return base.GetValue<T>(Fld);
            }
        }

        #endregion Get / Set Value


        // ####################################################
        // Get Cell Info
        // ####################################################
        #region Get Cell Info

        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            // Extract returns null when o is not a field descriptor; such requests go straight to
            // the base class.
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);
            if (Fld != null)
            {
                switch (Fld.p_QryFld.p_FldID)
                {
                    case FldID_Main.Suiting_Unique_VirtDisp:
                        // The virtual display cell is produced from the Stu structure, not from
                        // stored data; its parameter carries the valid code and object type read
                        // by IsValid_VirtDesc and p_ObjType.
                        return GetCellInfo_Stu(RecFlag.Suiting);
                    
                    case FldID_Main.Suiting_Sum1:
                    case FldID_Main.Suiting_Sum2:
                    case FldID_Main.Suiting_Sum3:
                    case FldID_Main.Suiting_Sum4:
                    case FldID_Main.Suiting_Sum5:
                    case FldID_Main.Suiting_Sum6:
                        // The sum columns are computed by MyCalcFld for this record on each
                        // request instead of being read from a stored value.
                        return new MyCellInfo(MyCalcFld.GetDispText(Fld, this));
                }
            }

            return base.GetCellInfo(o, p);
        }

        /// <summary>
        /// Builds the cell info from the lock system's Stu using three record values: lock system
        /// ID, Suiting type and structure. When the record has no lock system, p_Stu yields a fresh
        /// MyStu.New() and the result comes from that.
        /// </summary>
        public MyCellInfo GetCellInfo_Stu(RecFlag Flag)
        {
            return p_Stu.GetCellInfo_Suiting_ByValues(p_LockSysID, p_SuitingType, p_Struct);
        }

        #endregion Get Cell Info

        // ####################################################
        // global
        // ####################################################
        #region global

        public static bool CanChangeCross(MyRecMain_Suiting CylSuiting, MyRecMain_Suiting KeySuiting)
        {
            // A Suiting cannot be crossed with itself: the same record ID on both sides gives
            // false before any type is checked.
            if (CylSuiting.p_ID == KeySuiting.p_ID) return false;

            // The cyl side is tested first, then the key side; a match in either switch returns
            // false, and only when neither Suiting has one of the six listed object types is the
            // change allowed. Each p_ObjType read rebuilds the cell info.
            switch (CylSuiting.p_ObjType)
            {
                case StuObjType.Cyl_Stu_MinusMinusMinusMinusMinus:
                case StuObjType.Cyl_Stu_PlusPlusX:
                case StuObjType.Cyl_Stu_MinusMinusX:
                    return false; // do not manipulate this special system
            }
            switch (KeySuiting.p_ObjType)
            {
                case StuObjType.Key_Stu_CC__:
                case StuObjType.Key_Stu_X:
                case StuObjType.Key_Stu_XX:
                    return false; // do not manipulate this special system
            }

            return true;
        }

        #endregion global

        // ************************************************************
        // IMyMatrixRec_Suiting
        // ************************************************************
        #region IMyMatrixRec_Suiting

        public MxRecType p_MxRecType
        {
            // Fixed value; there is no field behind it.
            get { return MxRecType.Suiting; }
        }

        /// <summary>
        /// Always false, and the setter discards its value, so assignments made through the matrix
        /// interface have no effect on a Suiting.
        /// </summary>
        public bool IsMxCylSideA 
        {
            get { return false; }
            set { }
        }

        public bool IsMxCylSideB
        {
            get { return false; }
            set { }
        }
        #endregion IMyMatrixRec_Suiting

        // ####################################################
        // Field Access
        // ####################################################
        #region Field Access

        public int p_LockSysID
        {
            // Each accessor below forwards to GetValue or SetValue with a FldID, so the overrides
            // above also apply to them. p_Unique_Disp is the one that takes the virtual path.
            get { return GetValue<int>(FldID_Main.Suiting_FK_LockSys_ID); }
            set { SetValue(FldID_Main.Suiting_FK_LockSys_ID, value); }
        }

        public int p_MxID_K
        {
            // -1 means no key-side MxID. It is filled by Suiting_EnsureMxID only when the type is
            // a key type; UpdateRecPre resets it to -1 for non-key types.
            get { return GetValue<int>(FldID_Main.Suiting_MxID_K); }
            set { SetValue(FldID_Main.Suiting_MxID_K, value); }
        }

        public int p_MxID_C
        {
            get { return GetValue<int>(FldID_Main.Suiting_MxID_C); }
            set { SetValue(FldID_Main.Suiting_MxID_C, value); }
        }

        /// <summary>
        /// Sort keys are checked with MyUserSort.IsValid in InsertRecPre; an invalid one is
        /// replaced there by a key placed last for the lock system.
        /// </summary>
        public string p_Sort_K
        {
            get { return GetValue<string>(FldID_Main.Suiting_SortKey_K); }
            set { SetValue(FldID_Main.Suiting_SortKey_K, value); }
        }

        public string p_Sort_C
        {
            get { return GetValue<string>(FldID_Main.Suiting_SortKey_C); }
            set { SetValue(FldID_Main.Suiting_SortKey_C, value); }
        }

        public SuitingType p_SuitingType
        {
            // A flags value. p_IsKeySuiting, p_IsCylSuiting, p_IsE and p_IsCylSuiting_Rot are all
            // derived from it through MyFldValues, so changing it changes all four.
            get { return GetValue<SuitingType>(FldID_Main.Suiting_Type); }
            set { SetValue(FldID_Main.Suiting_Type, value); }
        }

        public bool p_IsKeySuiting
        {
            get { return MyFldValues.IsKeySuitingType(p_SuitingType); }
        }

        public bool p_IsCylSuiting
        {
            get { return MyFldValues.IsCylSuitingType(p_SuitingType); }
        }

        public bool p_IsE
        {
            get { return MyFldValues.IsSuitingTypeE(p_SuitingType); }
        }

        public bool p_IsCylSuiting_Rot
        {
            // Both conditions are needed. A cyl type carrying the Cyl_ABCD bit gives true; a
            // non-cyl type carrying the same bit gives false because p_IsCylSuiting already fails.
            get { return p_IsCylSuiting && (p_SuitingType & (SuitingType.Cyl_ABCD | SuitingType.Cyl_ABCDE)) != 0; }
        }

        public string p_Unique_Disp
        {
            // Goes through the overridden GetValue and SetValue, so reading returns text built
            // from the structure and writing parses text into a new structure.
            get { return GetValue<string>(FldID_Main.Suiting_Unique_VirtDisp); }
            set { SetValue(FldID_Main.Suiting_Unique_VirtDisp, value); }
        }

        public MyCont_Suiting p_Container
        {
            // The container holds the structure; Value_Init and Value_ConvertFromDb ensure it is a
            // MyCont_Suiting for both new and loaded records.
            get { return GetValue<MyCont_Suiting>(FldID_Main.Suiting_Container); }
            set { SetValue(FldID_Main.Suiting_Container, value); }
        }

        public MyStu p_Stu
        {
            get 
            {
                // Without a lock system record, each read returns a new MyStu.New(), so nothing
                // stored on that object survives to the next read.
                MyRecMain_LockSys rec = GetForeignRec_LockSys();
                if (rec == null) return MyStu.New();
                return rec.p_Stu;
            }
        }

        public MyCont_Struct p_Struct
        {
            // Reads and writes the container's structure directly; unlike p_Unique_Disp, no
            // parsing is involved.
            get { return p_Container.p_Struct; }
            set { p_Container.p_Struct = value; }
        }

        public MyStuCellInfoParam p_Unique_CellInfoParam
        {
            // The virtual display field leads GetCellInfo to GetCellInfo_Stu, so this is the Stu
            // parameter for the current structure, recomputed on every read.
            get { return GetCellInfo(Fld_Suiting_Unique_VirtDisp).ParamAs<MyStuCellInfoParam>();  }
        }

        public bool IsValid_VirtDesc
        {
            // True only when the Stu reports StuValidCode.OK for the current structure; any other
            // code gives false.
            get { return GetCellInfo(Fld_Suiting_Unique_VirtDisp).ParamAs<MyStuCellInfoParam>().m_ValidCode == StuValidCode.OK; }
        }

        public StuObjType p_ObjType
        {
            // Rebuilt from the Stu on every read, not cached. Loops that read it for many Suitings
            // pay for a full cell info build each time.
            get { return GetCellInfo_Stu(RecFlag.Suiting).ParamAs<MyStuCellInfoParam>().m_ObjType; }
        }

        public DateTime p_ImportDate
        {
            get { return GetValue<DateTime>(FldID_Main.Suiting_ImportDate); }
            set { SetValue(FldID_Main.Suiting_ImportDate, value); }
        }

        public string p_Desc
        {
            get { return GetValue<string>(FldID_Main.Suiting_Desc); }
            set { SetValue(FldID_Main.Suiting_Desc, value); }
        }

        public ProtectType p_ProtectType
        {
            get { return GetValue<ProtectType>(FldID_Main.Suiting_ProtectType); }
            set { SetValue(FldID_Main.Suiting_ProtectType, value); }
        }
        
        /// <summary>
        /// Returns whether a write happened. For example, Protected set on a record already
        /// Protected returns false and leaves the field untouched, so callers can count real
        /// changes.
        /// </summary>
        public bool SetProtectType (ProtectType pt)
        {
            if (p_ProtectType != pt)
            {
                p_ProtectType = pt;
                return true;
            }
            return false;
        }

        #endregion Field Access

        // ####################################################
        // Foreign Relation
        // ####################################################
        #region Foreign Relation
        public static SuitingType EnsureSuitingType(MyTblMain_Module SuitingTbl, bool TakeLastUsedSuitingType)
        {
            // Picks the module's current type A when TakeLastUsedSuitingType is set and that type
            // fits the table's side, otherwise the normal type of that side. For example, a
            // CylSuiting table whose module last used a key type gives CylNormal.
            switch (SuitingTbl.p_TblID)
            {
                case TblID_Main.CylSuiting:
                    if (TakeLastUsedSuitingType && MyFldValues.IsCylSuitingType(SuitingTbl.p_Module.p_CurrSuitingTypeA))
                        return SuitingTbl.p_Module.p_CurrSuitingTypeA;
                    else 
                        return SuitingType.CylNormal;

                case TblID_Main.KeySuiting:
                    if (TakeLastUsedSuitingType && MyFldValues.IsKeySuitingType(SuitingTbl.p_Module.p_CurrSuitingTypeA))
                        return SuitingTbl.p_Module.p_CurrSuitingTypeA;
                    else 
                        return SuitingType.KeyNormal;
            }
            // Any table other than the key or cyl Suiting tables has no default type and ends
            // here.
            throw new Exception();
        }
        #endregion Foreign Relation

        // ####################################################
        // Sort / Import / Typical / Dynamic
        // ####################################################
        #region Sort / Import / Typical / Dynamic

        // ************************************************************
        // Copy
        // ************************************************************
        public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB Cpy(CpyMode mode, MyDbMaster<TblID_Main, FldID_Main>.MyDbB db)
        {
            // The copy comes from the base class. For New_UniqueValues both MxIDs are reset, so
            // InsertRecPre draws fresh numbers unless the caller sets them again, as _SplitE does
            // before inserting with MxID_Recycle.
            MyRecMain_Suiting NewRec = (MyRecMain_Suiting)base.Cpy(mode, db);

            if (mode == CpyMode.New_UniqueValues)
            {
                NewRec.p_MxID_K = -1; // handle inside
                NewRec.p_MxID_C = -1; // handle inside
            }

            return NewRec;
        }

        #endregion Sort / Import / Typical / Dynamic

        // ####################################################
        // Foreign Relation
        // ####################################################
        #region Foreign Relation
        public MyRecMain_LockSys GetForeignRec_LockSys()
        {
            return GetForeignRec(MyTblMain.p_LockSys) as MyRecMain_LockSys;
        }
        #endregion Foreign Relation

        // ####################################################
        // Utilities
        // ####################################################
        #region Utilities

        private void Suiting_EnsureMxID(MyDbMaster<TblID_Main, FldID_Main>.MyDbB db)
        {
            // A side needs a number only when the type belongs to that side and its MxID is still
            // -1. A key type with p_MxID_K of 4 needs nothing on the key side.
            bool DoKSuiting = p_IsKeySuiting && p_MxID_K == -1;
            bool DoCSuiting = p_IsCylSuiting && p_MxID_C == -1;

            // Callers test the same condition before calling, so reaching this branch only shows a
            // debug message and changes nothing.
            if (!(DoKSuiting || DoCSuiting))
            {
                MyEnvironment.ShowDebugMsgBox ("Nothing to do (handle this outside)");
                return;
            }

            // Reads both next-number counters from the Matrix row of this lock system in one
            // query: Values[0] is the key counter and Values[1] the cyl counter, following the
            // order of the SELECT list.
            object[] Values = db.ExecuteReader_Value (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.SqlFormat("SELECT {0},{1} FROM {2} WHERE {3} = @0",
                                                                    FldID_Main.Matrix_NextMxID_K,
                                                                    FldID_Main.Matrix_NextMxID_C,
                                                                    TblID_Main.Matrix,
                                                                    FldID_Main.Matrix_FK_LockSys_ID),
                                                      new MyVistaParam("@0", p_LockSysID)
                                                     );
            // The counter value itself becomes the MxID. For example, with counters 7 and 3, a
            // key-only Suiting gets p_MxID_K 7 and the cyl counter stays 3.
            if (DoKSuiting) p_MxID_K = (int)Values[0];
            if (DoCSuiting) p_MxID_C = (int)Values[1];

            // Only consumed counters are advanced: both in one UPDATE when both sides were filled,
            // otherwise just the one used. In the example above the row becomes 8 and 3.
            if (DoKSuiting && DoCSuiting)
            {
                db.ExecuteNonQuery (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.SqlFormat("UPDATE {0} SET {1} = {1} + 1, {2} = {2} + 1 WHERE {3} = @0",
                                                  TblID_Main.Matrix,
                                                  FldID_Main.Matrix_NextMxID_K,
                                                  FldID_Main.Matrix_NextMxID_C,
                                                  FldID_Main.Matrix_FK_LockSys_ID),
                                     new MyVistaParam("@0", p_LockSysID)
                                    );
            }
            else
            {
                db.ExecuteNonQuery (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.SqlFormat("UPDATE {0} SET {1} = {1} + 1 WHERE {2} = @0",
                                                  TblID_Main.Matrix,
                                                  DoKSuiting ? FldID_Main.Matrix_NextMxID_K : FldID_Main.Matrix_NextMxID_C,
                                                  FldID_Main.Matrix_FK_LockSys_ID),
                                     new MyVistaParam("@0", p_LockSysID)
                                    );
            }
        }

        public override void InsertRecPre(InsFlag flag)
        {
            // Three insert modes. MxID_Recycle keeps the MxIDs of the record's own sides and
            // clears the others; MxID_AllreadySet keeps both as given; any other flag forces both
            // to -1 so fresh numbers are drawn below.
            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsInsFlagSet(flag, InsFlag.MxID_Recycle)) 
            {
                if (!p_IsKeySuiting) p_MxID_K = -1;
                if (!p_IsCylSuiting) p_MxID_C = -1;
            }
            else if (!MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsInsFlagSet(flag, InsFlag.MxID_AllreadySet))
            {
                if (MyEnvironment.p_IsWorkstation_Intern)
                {
                    // On internal workstations a preset MxID without either flag only raises a
                    // message; both values are reset anyway.
                    if ((p_MxID_K != -1)||(p_MxID_C != -1))
                        MyEnvironment.ShowDebugMsgBox("MxID should be -1");
                }

                p_MxID_K = -1;
                p_MxID_C = -1;
            }

            // The condition matches the one inside Suiting_EnsureMxID, so the helper runs only
            // when it has work and its nothing-to-do message is not triggered.
            if ((p_IsKeySuiting && p_MxID_K == -1) || (p_IsCylSuiting && p_MxID_C == -1)) // hande this here because the next generic function handles all tables
                Suiting_EnsureMxID(m_Db);

            // These checks show messages on internal workstations only; they never stop the
            // insert.
            if (MyEnvironment.p_IsWorkstation_Intern)
            {
                if (!MyFldValues.IsSuitingType (p_SuitingType))
                    MyEnvironment.ShowDebugMsgBox ();
                if (p_IsKeySuiting && p_MxID_K == -1)
                    MyEnvironment.ShowDebugMsgBox("MxID_K should be != -1");
                if (p_IsCylSuiting && p_MxID_C == -1)
                    MyEnvironment.ShowDebugMsgBox("MxID_C should be != -1");
            }
            // An invalid sort key is replaced before the record is written. The key sort comes
            // from the KeySuiting table and the cyl sort from the CylSuiting table, each placed
            // last within the lock system.
            if  (!MyUserSort.IsValid(p_Sort_K))
            {
                MyEnvironment.ShowDebugMsgBox("User defined sort key not valid");
                p_Sort_K = MyTblMain.p_KeySuiting.EnsureSortKey_Last(p_LockSysID);
            }
            if (!MyUserSort.IsValid(p_Sort_C))
            {
                MyEnvironment.ShowDebugMsgBox("User defined sort key not valid");
                p_Sort_C = MyTblMain.p_CylSuiting.EnsureSortKey_Last(p_LockSysID);
            }
        }

        /// <summary>
        /// Unlike InsertRecPre there are no modes: existing MxIDs are kept for the record's sides.
        /// After a type change from key to cyl, for example, p_MxID_K becomes -1 and a new p_MxID_C
        /// is drawn if it was -1.
        /// </summary>
        public override void UpdateRecPre(UpdFlag flag)
        {
            if (MyEnvironment.p_IsWorkstation_Intern)
            {
                if ((p_MxID_K == -1) && (p_MxID_C == -1))
                {
                    MyEnvironment.ShowDebugMsgBox("at least one MxID should be != -1");
                }
            }

            // Clearing the side the type no longer has must come first, so the following draw only
            // fills sides that now belong to the type.
            if (!p_IsKeySuiting) p_MxID_K = -1;
            if (!p_IsCylSuiting) p_MxID_C = -1;

            if ((p_IsKeySuiting && p_MxID_K == -1) || (p_IsCylSuiting && p_MxID_C == -1)) // hande this here because the next generic function handles all tables
                Suiting_EnsureMxID(m_Db);

            if (MyEnvironment.p_IsWorkstation_Intern)
            {
                if (p_IsKeySuiting && p_MxID_K == -1)
                    MyEnvironment.ShowDebugMsgBox("MxID_K should be != -1");
                if (p_IsCylSuiting && p_MxID_C == -1)
                    MyEnvironment.ShowDebugMsgBox("MxID_C should be != -1");
            }
        }

        public override DeleteState CanDelete()
        {
            // A protected Suiting is refused before the base rules are asked; all other protect
            // types defer to the base class.
            if (p_ProtectType == ProtectType.Protected) return DeleteState.Protect;

            return base.CanDelete();
        }

        public override void DeleteStep_Pre()
        {
            // Crosses in which this Suiting takes part, on the cyl row and the key row, are
            // cleared before the base delete runs. m_Db is cast through object to DbM_Common, so
            // any other database type throws InvalidCastException; a lock system without a matrix
            // skips this step.
            MyLockSysMatrix matrix = ((DbM_Common)(object)m_Db).Matrix_Load (p_LockSysID);
            if (matrix != null)
                matrix.ClearCrossesBySuiting_CylAndKeyRow (this);
            base.DeleteStep_Pre();
        }

        /// <summary>
        /// returns true only of all Fy_Suitings have no values.
        /// ( only the Desc (for debug) and Type will remains)
        /// </summary>
        /// <returns></returns>
        public bool AreAllFieldsEmpty()
        {
            // Each field of the table is classified by its mapped ID. A field in the first group
            // with non-empty display text returns false at once; fields in the second group are
            // ignored. A field in neither group only raises a message on internal workstations and
            // counts as empty, so a new table field must be added to one of the groups.
            foreach (MyFldMain Fld in p_Tbl.p_FldList)
            {
                switch (Fld.p_MappedFld.p_FldID)
                {
                    case FldID_Main.Suiting_Desc:
                    case FldID_Main.Suiting_Number:
                    case FldID_Main.Suiting_SpecDesc:
                    case FldID_Main.Suiting_Style:
                    case FldID_Main.Suiting_Code1:
                    case FldID_Main.Suiting_Code2:
                    case FldID_Main.Suiting_Code3:
                    case FldID_Main.Suiting_Code4:
                    case FldID_Main.Suiting_Code5:
                    case FldID_Main.Suiting_Code_Note :
                    case FldID_Main.Suiting_Note:
                    case FldID_Main.Suiting_UserDef1:
                    case FldID_Main.Suiting_UserDef2:
                    case FldID_Main.Suiting_UserDef3:
                    case FldID_Main.Suiting_UserDef4:
                    case FldID_Main.Suiting_UserDef5:
                        if (GetText_Disp (Fld).Length > 0) return false;
                        break;
                    
                    case FldID_Main.Suiting_ID:
                    case FldID_Main.Suiting_Timestamp:
                    case FldID_Main.Suiting_GUID:
                    case FldID_Main.Suiting_FK_LockSys_ID:
                    case FldID_Main.Suiting_MxID_K:
                    case FldID_Main.Suiting_MxID_C:
                    case FldID_Main.Suiting_Type:
                    case FldID_Main.Suiting_Container:
                    case FldID_Main.Suiting_SortKey_K:
                    case FldID_Main.Suiting_SortKey_C:
                    case FldID_Main.Suiting_Unique_VirtDisp:
                    case FldID_Main.Suiting_ImportDate:
                    case FldID_Main.Suiting_ProtectType:
                    case FldID_Main.Suiting_LastUser:
                    case FldID_Main.Suiting_LastUpdate:
                    case FldID_Main.Suiting_Con:
                    case FldID_Main.Suiting_Sum1:
                    case FldID_Main.Suiting_Sum2:
                    case FldID_Main.Suiting_Sum3:
                    case FldID_Main.Suiting_Sum4:
                    case FldID_Main.Suiting_Sum5:
                    case FldID_Main.Suiting_SubCont_Struct:
                    case FldID_Main.Suiting_Sum6:
                        break;
                    default:
                        if (MyEnvironment.p_IsWorkstation_Intern)
                        {
                            MessageBox.Show("Field not handled: " + Fld);
                        }
                        break;
                }
            }

            return true;
        }

        public bool HasAnyKeyConnected()
        {
            // Counts connected keys through MyCalcFld by this record's ID; any count above zero
            // means connected.
            return 0 < MyCalcFld.GetConCnt_Suiting_Key(p_ID);
        }

        public bool HasAnyCylConnected()
        {
            // The cyl-side counterpart of HasAnyKeyConnected, using the cyl connection count.
            return 0 < MyCalcFld.GetConCnt_Suiting_Cyl(p_ID);
        }

        public bool CanAutoDeleteSuiting()
        {
            // Checks run from cheapest to most specific, and the first failure returns false:
            // connected keys or cyls, non-empty user fields, YN flags still set for the object
            // type, then the matrix's own veto.
            if ((MyCalcFld.GetConCnt_Suiting_Key(p_ID) > 0) || (MyCalcFld.GetConCnt_Suiting_Cyl(p_ID) > 0))
                return false;
            if (!AreAllFieldsEmpty())
                return false;
            // The YN checks apply only when the lock system's Stu is a MyStu_YN; for any other Stu
            // they are skipped.
            MyStu_YN Stu_YN = p_Stu as MyStu_YN;
            if (Stu_YN != null)
            {
                switch (p_ObjType)
                {
                    case StuObjType.Cyl_Stu_YN:
                        if (Stu_YN.Has_YNC)
                            return false;
                        break;
                    case StuObjType.Cyl_Stu_YN_HG:
                        if (Stu_YN.Has_YNC_HG)
                            return false;
                        break;
                }
            }

            if (!MyLockSysMatrix.CanAutoDelete (this))
                return false;

            return true;
        }

        // ####################################################
        // Static utility functions
        // ####################################################
        private static MyRecMain_Suiting _Connect_Suiting(RecFlag SideX, 
                                                          IMyRecMain_KeyOrCyl KeyOrCyl, 
                                                          MyRecMain_Suiting OldSuiting, 
                                                          bool TakeLastUsedSuitingType, 
                                                          string Disp, 
                                                          MyStuObj Obj)
        {
            // The Suiting table follows the side of the given record: keys use the key Suiting
            // table and cyls the cyl Suiting table.
            MyTblMain_Module SuitingTbl = KeyOrCyl.p_IsKey ? MyTblMain.p_KeySuiting : MyTblMain.p_CylSuiting;
            MyRecMain_Suiting NewSuiting = null;
            MyRecMain_LockSys LockSys = KeyOrCyl.GetForeignRec_LockSys();
            MyCont_Struct NewStruct_Suiting;
            MyCont_Struct NewStruct_KeyCyl;
            // Without a lock system no text can be parsed, so both structures are empty and the
            // side is cleared below.
            if (LockSys == null)
            {
                NewStruct_Suiting = MyCont_Struct.New(StuObjType.Empty, Array.Empty<Tuple<ContID, object>>());
                NewStruct_KeyCyl = MyCont_Struct.New(StuObjType.Empty, Array.Empty<Tuple<ContID, object>>());
            }
            else
            {
                // Two input paths produce the same pair of outputs: one structure for the Suiting
                // and one kept on the key or cyl. With no Obj, Disp is parsed against the record's
                // table; otherwise the structures come from Obj.
                if (Obj == null)
                {
                    MyStu.new_Obj_Disp2DB(LockSys, KeyOrCyl.p_Tbl.p_TblID, Disp, out NewStruct_Suiting, out NewStruct_KeyCyl);
                }
                else
                {
                    MyCont_Struct.FromStuObj(Obj, out NewStruct_Suiting, out NewStruct_KeyCyl);
                }
            }
            // An empty Suiting structure detaches the side: its Suiting ID becomes 0, its
            // structure is emptied, and the method returns null.
            if (NewStruct_Suiting.p_ObjType == StuObjType.Empty)
            {
                // Text was empty
                KeyOrCyl.SetSuitingID(SideX, 0);
                KeyOrCyl.SetStruct(SideX, MyCont_Struct.New(StuObjType.Empty, Array.Empty<Tuple<ContID, object>>()));
            }
            else
            {
                KeyOrCyl.SetStruct(SideX, NewStruct_KeyCyl);
                // Reusing the old Suiting requires the same lock system and an equal structure;
                // then no lookup or insert happens and the side's ID is not rewritten. In the
                // overloads that read OldSuiting from the side itself, that ID already points to
                // it.
                if ((OldSuiting != null) && (OldSuiting.p_LockSysID == KeyOrCyl.p_LockSysID) && (OldSuiting.p_Struct.Equals(NewStruct_Suiting)))
                {
                    NewSuiting = OldSuiting; // all identical, no action required
                }
                else
                {
                    // Before inserting, the first existing Suiting in this lock system with the
                    // same structure is taken, so equal structures share one record.
                    NewSuiting = MyUniqueSuiting.TryGetSuiting_First(SuitingTbl, LockSys, NewStruct_Suiting);
                    if (NewSuiting == null)
                    { // Not Found                            
                        // A new Suiting gets the record's lock system, a side-appropriate type,
                        // the parsed structure and sort keys placed last in both tables; for keys
                        // the description is the key's p_User. InsertRec then runs InsertRecPre,
                        // which draws the MxIDs.
                        NewSuiting = DbM_Cluster.M.NewRec<MyRecMain_Suiting>();
                        NewSuiting.p_LockSysID = KeyOrCyl.p_LockSysID;
                        NewSuiting.p_SuitingType = MyRecMain_Suiting.EnsureSuitingType(SuitingTbl, TakeLastUsedSuitingType);
                        NewSuiting.p_Struct = NewStruct_Suiting;
                        NewSuiting.p_Sort_K = MyTblMain.p_KeySuiting.EnsureSortKey_Last(NewSuiting.p_LockSysID);
                        NewSuiting.p_Sort_C = MyTblMain.p_CylSuiting.EnsureSortKey_Last(NewSuiting.p_LockSysID);
                        if (KeyOrCyl.p_IsKey)
                            NewSuiting.p_Desc = ((MyRecMain_Key)KeyOrCyl).p_User;
                        NewSuiting.InsertRec();
                    }
                    // The side is linked to the found or inserted Suiting by its ID.
                    KeyOrCyl.SetSuitingID(SideX, NewSuiting.p_ID);
                }
            }

            return NewSuiting;
        }

        public static MyRecMain_Suiting Connect_Suiting(RecFlag SideX, 
                                                        IMyRecMain_KeyOrCyl KeyOrCyl, 
                                                        MyRecMain_Suiting OldSuiting, 
                                                        bool TakeLastUsedSuitingType, 
                                                        string Disp)
        {
            // The caller supplies the previous Suiting, which may be null, to compare against.
            return _Connect_Suiting(SideX, KeyOrCyl, OldSuiting, TakeLastUsedSuitingType, Disp, null);
        }

        public static MyRecMain_Suiting Connect_Suiting(RecFlag SideX, 
                                                        IMyRecMain_KeyOrCyl KeyOrCyl, 
                                                        bool TakeLastUsedSuitingType, 
                                                        string Disp)
        {
            // The previous Suiting is read from the side itself, so an unchanged structure keeps
            // the existing link.
            MyRecMain_Suiting OldSuiting = KeyOrCyl.GetForeignRec_Suiting(SideX);
            return _Connect_Suiting(SideX, KeyOrCyl, OldSuiting, TakeLastUsedSuitingType, Disp, null);
        }

        public static MyRecMain_Suiting Connect_Suiting(RecFlag SideX,
                                                        IMyRecMain_KeyOrCyl KeyOrCyl,
                                                        bool TakeLastUsedSuitingType,
                                                        MyStuObj Obj)
        {
            MyRecMain_Suiting OldSuiting = KeyOrCyl.GetForeignRec_Suiting(SideX);
            // With an Obj, Disp is null and Obj supplies the structures; with no Obj, an empty
            // Disp is passed so the text-parsing path in _Connect_Suiting is taken.
            return _Connect_Suiting (SideX, KeyOrCyl, OldSuiting, TakeLastUsedSuitingType, Obj == null ? string.Empty : null, Obj);
        }

        public static SuitingTypeChgMode QueryChangeTypeMode(IEnumerable<MyRecMain_Suiting> Suitings, SuitingType NewType)
        {
            // For a new type that is not an E type, the check below asks how Suitings with p_IsE
            // should be split or shrunk; for any E type the result is None at once.
            if ((NewType & SuitingType.E) != SuitingType.E) // nothing to do for E, the caller is responsible for checking the E type only
            {
                MyTblMain OtherTbl;

                // The key bits are tested first, so a type carrying both key and cyl bits counts
                // as key. One with neither throws.
                if ((NewType & SuitingType.Key) == SuitingType.Key)
                {
                    OtherTbl = MyTblMain.p_Cyl;
                }
                else if ((NewType & SuitingType.Cyl) == SuitingType.Cyl)
                {
                    OtherTbl = MyTblMain.p_Key;
                }
                else throw new Exception ();

                // bHasCrosses is computed only while still false, and the loop stops at the first
                // Suiting found connected, so once bConnected is true it stays true.
                bool bConnected = false;
                bool bHasCrosses = false;

                foreach (MyRecMain_Suiting Suiting in Suitings)
                {
                    if (Suiting.p_IsE)
                    {
                        // The opposite table of the new type decides what is checked. For example,
                        // NewType Key gives OtherTbl Cyl, so cyl connections and cyl crosses of
                        // each E Suiting are tested.
                        switch (OtherTbl.p_TblID)
                        {
                            case TblID_Main.Cyl: 
                                bConnected = Suiting.HasAnyCylConnected();
                                if (!bHasCrosses)
                                    bHasCrosses = MyLockSysMatrix.HasCylCrosses(Suiting);
                                break;

                            case TblID_Main.Key: 
                                bConnected = Suiting.HasAnyKeyConnected();
                                if (!bHasCrosses)
                                    bHasCrosses = MyLockSysMatrix.HasKeyCrosses(Suiting);
                                break;

                            default:
                                throw new Exception ();
                        }
                    }
                    if (bConnected) break;
                }

                if (bConnected || bHasCrosses)
                {
                    // With connections the warning has three paragraphs; with crosses only, the
                    // middle paragraph is left out.
                    string Msg = bConnected
                        ? MyCult.GetStr_Format("{0}" + Environment.NewLine + Environment.NewLine + "{1}" + Environment.NewLine + Environment.NewLine + "{2}",
                                                StrID.SuitingMsg_IsE1,
                                                StrID.SuitingMsg_IsE2,
                                                StrID.SuitingMsg_IsE3)
                        : MyCult.GetStr_Format("{0}" + Environment.NewLine + Environment.NewLine + "{1}",
                                                StrID.SuitingMsg_IsE1,
                                                StrID.SuitingMsg_IsE3);
                    // Yes maps to SplitE, No to ShrinkE, and any other answer, such as closing the
                    // dialog, to Cancel.
                    switch (MyDlg_MsgBox.ShowDlg_Warning (
                                Program.MainForm,
                                MyCult.GetStr (StrID.ChgSuitingType),
                                Msg,
                                MessageBoxOpt.BtnInfo_YES_no_cancel))
                    {
                        case DialogResult.Yes:
                            return SuitingTypeChgMode.SplitE;

                        case DialogResult.No:
                            return SuitingTypeChgMode.ShrinkE;

                        default:
                            return SuitingTypeChgMode.Cancel;
                    }
                }
            }

            // Reached when NewType is an E type or no Suiting in the list was connected or
            // crossed; the caller then changes the type without a split or shrink.
            return SuitingTypeChgMode.None;
        }

        public void ChangeType (SuitingTypeChgMode Mode, SuitingType NewType)
        {
             // Only SplitE and ShrinkE do work; None and Cancel fall through. The method does not
             // set p_SuitingType; it only reshapes links and crosses.
             switch (Mode)
             {
                 case SuitingTypeChgMode.SplitE: _SplitE (NewType); break;
                 case SuitingTypeChgMode.ShrinkE: _ShrinkE (NewType); break;
             }
        }

        private void _SplitE (SuitingType NewType)
        {
            // Only Suitings with p_IsE are split; for others the call does nothing.
            if (!p_IsE) return;

            MyTblMain EmptyTbl;
            SuitingType EmptyType;

            // Determine Empty Suiting to create
            if (MyFldValues.IsKeySuitingType (NewType))
            {
                EmptyTbl = MyTblMain.p_Cyl;
                EmptyType = SuitingType.CylNormal;
            }
            else
            {
                EmptyTbl = MyTblMain.p_Key;
                EmptyType = SuitingType.KeyNormal;
            }

            // Create new empty recert
            MyRecMain_Suiting Empty = (MyRecMain_Suiting)Cpy(CpyMode.New_UniqueValues);
            Empty.p_SuitingType = EmptyType;
            Empty.p_MxID_K = p_MxID_K;
            Empty.p_MxID_C = p_MxID_C;
            Empty.InsertRec(InsFlag.MxID_Recycle);

            // Every record of the opposite table that points at this Suiting is moved to the new
            // one.
            DbM_Cluster.M.KeyOrCyl_SwapAll_BySuiting (this, Empty.p_ID, EmptyTbl);

            // Update Crosses
            MyLockSysMatrix Matrix = DbM_Cluster.M.Matrix_Load (p_LockSysID);
            // Cross_Set takes the cyl Suiting first and the key Suiting second, so the argument
            // order swaps with the side. The cross joins the two halves so the former combined
            // access is kept; the matrix is then saved.
            if (MyFldValues.IsKeySuitingType (NewType))
            {
                Matrix.Cross_Set (Empty, this, true);
            }
            else
            {
                Matrix.Cross_Set (this, Empty, true);
            }
            DbM_Cluster.M.Matrix_Save (Matrix, p_LockSysID);
        }

        private void _ShrinkE (SuitingType NewType)
        {
            // Only Suitings with p_IsE are shrunk; for others the call does nothing.
            if (!p_IsE) return;

            MyTblMain EmptyTbl;

            if (MyFldValues.IsKeySuitingType(NewType))
            {
                EmptyTbl = MyTblMain.p_Cyl;
            }
            else
            {
                EmptyTbl = MyTblMain.p_Key;
            }

            // Change connections
            DbM_Cluster.M.KeyOrCyl_RemoveAll_BySuiting (this, EmptyTbl);

            MyLockSysMatrix Matrix = DbM_Cluster.M.Matrix_Load(p_LockSysID);
            // Crosses are cleared on the row of the side that is dropped: the cyl row for a new
            // key type, the key row otherwise. The matrix is then saved.
            if (MyFldValues.IsKeySuitingType (NewType))
            {
                Matrix.ClearCrossesBySuiting_CylRow(this);  
            }
            else
            {
                Matrix.ClearCrossesBySuiting_KeyRow(this);  
            }
            DbM_Cluster.M.Matrix_Save (Matrix, p_LockSysID);
        }

        private static void _PopulateDict(MyDictionary<int, MyList<IMyRecMain_KeyOrCyl>> Dict, MyList<MyGridRowBase> List)
        {
            // Groups the rows by lock system ID, skipping rows with ID 0. Each row must implement
            // IMyRecMain_KeyOrCyl, or the cast throws.
            List.ForEach(x =>
            {
                IMyRecMain_KeyOrCyl KeyCyl = (IMyRecMain_KeyOrCyl)x;
                if (KeyCyl.p_LockSysID == 0)
                    return;

                if (Dict.ContainsKey(KeyCyl.p_LockSysID))
                {
                    Dict[KeyCyl.p_LockSysID].Add(KeyCyl);
                }
                else
                {
                    Dict.Add(KeyCyl.p_LockSysID, new MyList<IMyRecMain_KeyOrCyl>(KeyCyl));
                }
            });
        }

        public static void LoadList_Affected_ByKeyCyl(MyList<MyGridRowBase> KeyList, MyList<MyGridRowBase> CylList, 
                                                      MyHashSet<MyGridRowBase> KeySuitings_All,
                                                      MyHashSet<MyGridRowBase> CylSuitings_All,
                                                      MyHashSet<MyGridRowBase> KeySuitings_Affected,
                                                      MyHashSet<MyGridRowBase> CylSuitings_Affected,
                                                      IMyWorker Worker)
        {
            // For each lock system of the given keys and cyls, all its Suitings go into the All
            // sets and the Suitings directly used by those keys and cyls into the Affected sets.
            // Then one hop is added through matrix crosses in each direction. A cancellation
            // returns at once and leaves the output sets partly filled.
            using (MyDictionary<int, MyList<IMyRecMain_KeyOrCyl>> Dict = new MyDictionary<int, MyList<IMyRecMain_KeyOrCyl>>())
            {
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                _PopulateDict(Dict, KeyList);
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                _PopulateDict(Dict, CylList);

                foreach (KeyValuePair<int, MyList<IMyRecMain_KeyOrCyl>> pair in Dict)
                {
                    if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                    using (MyDictionary<int, MyRecMain_Suiting> Dict_KeySuiting_All = new MyDictionary<int, MyRecMain_Suiting>())
                    using (MyDictionary<int, MyRecMain_Suiting> Dict_CylSuiting_All = new MyDictionary<int, MyRecMain_Suiting>())
                    {
                        // The ID maps for this lock system come from the cache. The lookups below
                        // index them directly, so every Suiting referenced by a listed key or cyl
                        // must be in the cache list, or KeyNotFoundException is thrown.
                        foreach (MyRecMain_Suiting KeySuiting in
                            MyLockSys_Cache.GetList(pair.Key, TblID_Main.KeySuiting))
                        {
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                            Dict_KeySuiting_All.Add(KeySuiting.p_ID, KeySuiting);
                            KeySuitings_All.Add(KeySuiting);
                        }
                        foreach (MyRecMain_Suiting CylSuiting in
                            MyLockSys_Cache.GetList(pair.Key, TblID_Main.CylSuiting))
                        {
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 
                            Dict_CylSuiting_All.Add(CylSuiting.p_ID, CylSuiting);
                            CylSuitings_All.Add(CylSuiting);
                        }

                        if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 
                        using (MyDictionary<int, MyGridRowBase> Dict_KeySuiting = new MyDictionary<int, MyGridRowBase>())
                        using (MyDictionary<int, MyGridRowBase> Dict_CylSuiting = new MyDictionary<int, MyGridRowBase>())
                        {
                            MyLockSysMatrix Matrix = DbM_Cluster.M.Matrix_Load(pair.Key);
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 

                            // 1) Basis
                            pair.Value.ForEach((KeyOrCyl) =>
                                {
                                    // Side IDs of 0 mean no Suiting. TryAdd keeps one entry per
                                    // Suiting when several keys or cyls share one.
                                    if (KeyOrCyl.p_SuitingA_ID != 0)
                                    {
                                        if (KeyOrCyl.p_IsKey)
                                        {
                                            Dict_KeySuiting.TryAdd (KeyOrCyl.p_SuitingA_ID, Dict_KeySuiting_All[KeyOrCyl.p_SuitingA_ID]);
                                        }
                                        else 
                                        {
                                            Dict_CylSuiting.TryAdd (KeyOrCyl.p_SuitingA_ID, Dict_CylSuiting_All[KeyOrCyl.p_SuitingA_ID]);
                                        }
                                    }
                                    if (KeyOrCyl.p_SuitingB_ID != 0)
                                    {
                                        if (KeyOrCyl.p_IsKey)
                                        {
                                            Dict_KeySuiting.TryAdd(KeyOrCyl.p_SuitingB_ID, Dict_KeySuiting_All[KeyOrCyl.p_SuitingB_ID]);
                                        }
                                        else
                                        {
                                            Dict_CylSuiting.TryAdd(KeyOrCyl.p_SuitingB_ID, Dict_CylSuiting_All[KeyOrCyl.p_SuitingB_ID]);
                                        }
                                    }
                                });
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 
                            KeySuitings_Affected.AddRange(Dict_KeySuiting.Values);
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 
                            CylSuitings_Affected.AddRange(Dict_CylSuiting.Values);

                            // 2) Complete Dict_CylSuiting
                            foreach (MyRecMain_Suiting _KeySuiting in Dict_KeySuiting.Values)
                            {
                                foreach (MyRecMain_Suiting _CylSuiting in Dict_CylSuiting_All.Values)
                                {
                                    if (Matrix.Cross_IsSet (_CylSuiting, _KeySuiting))
                                    {
                                        CylSuitings_Affected.TryAdd (_CylSuiting);
                                    }
                                }
                            }

                            // 2) Complete Dict_KeySuiting
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 
                            // The mirror step: cyl Suitings used directly by listed cyls pull in
                            // every key Suiting they are crossed with.
                            foreach (MyRecMain_Suiting _CylSuiting in Dict_CylSuiting.Values)
                            {
                                foreach (MyRecMain_Suiting _KeySuiting in Dict_KeySuiting_All.Values)
                                {
                                    if (Matrix.Cross_IsSet(_CylSuiting, _KeySuiting))
                                    {
                                        KeySuitings_Affected.TryAdd (_KeySuiting);
                                    }
                                }
                            }
                        } /* using */
                    } /* using */
                } /* foreach */
            } /* using */
        }

        private static bool IsCrossSet(MyRecMain_LockSys recLockSys, 
                                       MyLockSysMatrix matrix,
                                       RecFlag flag,
                                       MyRecMain_Suiting recKeySuiting, MyRecMain_Key recKey, 
                                       MyRecMain_Suiting recCylSuiting, MyRecMain_Cyl recCyl)
        {
            // For the YNN planning types, the Stu's cross info decides whenever it returns a
            // result. With null info, and for every other planning type, the matrix is asked, and
            // a missing Suiting on either side gives false.
            switch (recLockSys.p_PlanningType)
            {
                case StuPlanningType.Suiting_Plan_YNN:
                case StuPlanningType.Suiting_Plan_YNN_ABCDE:
                    {
                        MxCrossInfo Info = MyStu.GetCrossInfo(flag, recCyl, recKey, recCylSuiting, recKeySuiting);
                        if (Info != null)
                        {
                            return Info.p_IsSet;
                        }
                    }
                    break;
            }

            if (recKeySuiting == null || recCylSuiting == null)
                return false;

            return matrix.Cross_IsSet(recCylSuiting, recKeySuiting);
        }

        /// <summary>
        /// retrurns true only if IsSet returns also true for a cross
        /// </summary>
        /// <returns></returns>
        public bool HasAnyCrosses()
        {
            // Defers to the matrix for this Suiting.
            return MyLockSysMatrix.HasAnyCrosses(this);
        }

        public static void LoadList_Affected_ByKeyCyl_ForMatrix(MyList<MyGridRowBase> listKey, 
                                                                MyList<MyGridRowBase> listCyl, 
                                                                out MyDictionary<int, MyGridRowBase> dictKeySuitingAffected,
                                                                out MyDictionary<int, MyGridRowBase> dictCylSuitingAffected,
                                                                out MyDictionary<int, MyGridRowBase> dictKeyAffected,
                                                                out MyDictionary<int, MyGridRowBase> dictCylAffected,
                                                                IMyWorker Worker)
        {
            // The output dictionaries are created before any work, so a cancellation still hands
            // back valid, partly filled dictionaries keyed by record ID.
            dictKeySuitingAffected = new MyDictionary<int, MyGridRowBase>();
            dictCylSuitingAffected = new MyDictionary<int, MyGridRowBase>();
            dictKeyAffected = new MyDictionary<int, MyGridRowBase>();
            dictCylAffected = new MyDictionary<int, MyGridRowBase>();

            // Per lock system: the lock system record, the listed keys with their Suiting, and the
            // listed cyls with side and Suiting. Records with lock system ID 0 are skipped.
            MyDictionary<int, (MyRecMain_LockSys, 
                               MyList<(MyRecMain_Suiting, MyRecMain_Key)>, 
                               MyList<(RecFlag, MyRecMain_Suiting, MyRecMain_Cyl)>)> dictRelated = new MyDictionary<int, (MyRecMain_LockSys,
                                                                                                                           MyList<(MyRecMain_Suiting, MyRecMain_Key)>,
                                                                                                                           MyList<(RecFlag, MyRecMain_Suiting, MyRecMain_Cyl)>)>();

            // Extract to Dict
            foreach (MyRecMain_Key recKey in listKey)
            {
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                int LockSysID = recKey.p_LockSysID;

                if (LockSysID != 0)
                {
                    if (!dictRelated.TryGetValue(LockSysID, out var Value_LockSys))
                    {
                        MyRecMain_LockSys LockSys = recKey.GetForeignRec_LockSys();
                        Value_LockSys = (LockSys, 
                                         new MyList<(MyRecMain_Suiting, MyRecMain_Key)>(),
                                         new MyList<(RecFlag, MyRecMain_Suiting, MyRecMain_Cyl)>());
                        dictRelated.Add(LockSysID, Value_LockSys);
                    }
                    // A key contributes one pair; its Suiting may be null and is then only skipped
                    // when added to the output.
                    MyRecMain_Suiting Suiting = recKey.GetForeignRec_Suiting(MyRecMain_Key.Fld_Suiting_ID);
                    Value_LockSys.Item2.Add((Suiting, recKey));
                }
            }
            foreach (MyRecMain_Cyl recCyl in listCyl)
            {
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                int LockSysID = recCyl.p_LockSysID;

                if (LockSysID != 0)
                {
                    if (!dictRelated.TryGetValue(LockSysID, out var Value_LockSys))
                    {
                        MyRecMain_LockSys LockSys = recCyl.GetForeignRec_LockSys();
                        Value_LockSys = (LockSys,
                                         new MyList<(MyRecMain_Suiting, MyRecMain_Key)>(),
                                         new MyList<(RecFlag, MyRecMain_Suiting, MyRecMain_Cyl)>()); 
                        dictRelated.Add(LockSysID, Value_LockSys);
                    }
                    MyRecMain_Suiting SuitingA = recCyl.GetForeignRec_Suiting(MyRecMain_Cyl.Fld_SuitingA_ID);
                    MyRecMain_Suiting SuitingB = recCyl.GetForeignRec_Suiting(MyRecMain_Cyl.Fld_SuitingB_ID);
                    // A cyl with no Suiting still gets one SideA entry with null, so the second
                    // pass can find keys through the Stu cross info and record the cyl. With only
                    // SideB set, only the SideB entry is added.
                    if (SuitingA == null && SuitingB == null)
                    {
                        Value_LockSys.Item3.Add((RecFlag.SideA, null, recCyl));
                    }
                    else if (SuitingA != null)
                    {
                        Value_LockSys.Item3.Add((RecFlag.SideA, SuitingA, recCyl));
                    }
                    if (SuitingB != null)
                    {
                        Value_LockSys.Item3.Add((RecFlag.SideB, SuitingB, recCyl));
                    }
                }
            }

            // Process all items
            foreach (var pairDict in dictRelated)
            {
                int LockSysID = pairDict.Key;
                MyLockSysMatrix matrix = DbM_Cluster.M.Matrix_Load(LockSysID);
                var tupelValue = pairDict.Value;
                if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;

                // Cyl x Keys
                MyList<(RecFlag, MyRecMain_Suiting, MyRecMain_Cyl)> listSideCyl = new MyList<(RecFlag, MyRecMain_Suiting, MyRecMain_Cyl)>();

                // Every cyl Suiting of the lock system is expanded to one entry per side per cyl
                // using it. A Suiting without cyls keeps one entry with a null cyl, so its crosses
                // still count.
                foreach (MyRecMain_Suiting SuitingCyl in MyLockSys_Cache.GetList(LockSysID, TblID_Main.CylSuiting))
                {
                    if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;

                    MyList<MyGridRowBase> Cyls = MyLockSys_Cache.GetList_KeyOrCylBySuitingList(tupelValue.Item1, new MyGridRowBase[] { SuitingCyl }, TblID_Main.Cyl);
                    if (Cyls.Count == 0)
                    {
                        listSideCyl.Add((RecFlag.SideA, SuitingCyl, null));
                    }
                    else
                    {
                        foreach (MyRecMain_Cyl _Cyl in Cyls)
                        {
                            // A cyl whose two sides use the same Suiting appears twice, once for
                            // each side.
                            if (SuitingCyl.p_ID == _Cyl.p_SuitingA_ID)
                            {
                                listSideCyl.Add((RecFlag.SideA, SuitingCyl, _Cyl));
                            }
                            if (SuitingCyl.p_ID == _Cyl.p_SuitingB_ID)
                            {
                                listSideCyl.Add((RecFlag.SideB, SuitingCyl, _Cyl));
                            }
                        }
                    }
                }

                // Key x Cyls
                MyList<(MyRecMain_Suiting, MyRecMain_Key)> listSideKey = new MyList<(MyRecMain_Suiting, MyRecMain_Key)>();

                // Every key Suiting of the lock system is expanded the same way, one entry per
                // key, or one with a null key when no key uses it.
                foreach (MyRecMain_Suiting SuitingKey in MyLockSys_Cache.GetList(LockSysID, TblID_Main.KeySuiting))
                {
                    MyList<MyGridRowBase> Keys = MyLockSys_Cache.GetList_KeyOrCylBySuitingList(tupelValue.Item1, new MyGridRowBase[] { SuitingKey }, TblID_Main.Key);
                    if (Keys.Count == 0)
                    {
                        listSideKey.Add((SuitingKey, null));
                    }
                    else
                    {
                        foreach (MyRecMain_Key _Key in Keys)
                        {
                            listSideKey.Add((SuitingKey, _Key));
                        }
                    }
                }

                //Basis
                // 1st: Setup all known affected
                foreach ((MyRecMain_Suiting, MyRecMain_Key) KeySuiting in tupelValue.Item2)
                {
                    if (KeySuiting.Item2 != null)
                    {
                        // could be null on a new cyl, without any suiting
                        dictKeyAffected.TryAdd(KeySuiting.Item2.p_ID, KeySuiting.Item2);
                    }
                    if (KeySuiting.Item1 != null)
                    {
                        // could be null on a new cyl, without any suiting
                        dictKeySuitingAffected.TryAdd(KeySuiting.Item1.p_ID, KeySuiting.Item1);
                    }

                    foreach ((RecFlag, MyRecMain_Suiting, MyRecMain_Cyl) CylSuiting in listSideCyl)
                    {
                        if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                        if (IsCrossSet(tupelValue.Item1, matrix, CylSuiting.Item1, KeySuiting.Item1, KeySuiting.Item2, CylSuiting.Item2, CylSuiting.Item3))
                        {
                            if (CylSuiting.Item3 != null)
                            {
                                dictCylAffected.TryAdd(CylSuiting.Item3.p_ID, CylSuiting.Item3);
                            }
                            if (CylSuiting.Item2 != null)
                            {
                                // could be null on a new cyl, without any suiting
                                dictCylSuitingAffected.TryAdd(CylSuiting.Item2.p_ID, CylSuiting.Item2);
                            }
                        }
                    }
                }

                // 2nd: Setup other affected
                foreach ((RecFlag, MyRecMain_Suiting, MyRecMain_Cyl) CylSuiting in tupelValue.Item3)
                {
                    if (CylSuiting.Item3 != null)
                    {
                        // could be null on a new cyl, without any suiting
                        dictCylAffected.TryAdd(CylSuiting.Item3.p_ID, CylSuiting.Item3);
                    }
                    if (CylSuiting.Item2 != null)
                    {
                        // could be null on a new cyl, without any suiting
                        dictCylSuitingAffected.TryAdd(CylSuiting.Item2.p_ID, CylSuiting.Item2);
                    }

                    foreach ((MyRecMain_Suiting, MyRecMain_Key) KeySuiting in listSideKey)
                    {
                        if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                        if (IsCrossSet(tupelValue.Item1, matrix, CylSuiting.Item1, KeySuiting.Item1, KeySuiting.Item2, CylSuiting.Item2, CylSuiting.Item3))
                        {
                            if (KeySuiting.Item2 != null)
                            {
                                // could be null on a new cyl, without any suiting
                                dictKeyAffected.TryAdd(KeySuiting.Item2.p_ID, KeySuiting.Item2);
                            }
                            if (KeySuiting.Item1 != null)
                            {
                                // could be null on a new cyl, without any suiting
                                dictKeySuitingAffected.TryAdd(KeySuiting.Item1.p_ID, KeySuiting.Item1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// retuns all suitings from the database that are connected to the given suiting list
        ///         key suitings <-> cyl connections
        ///         cyl suitings <-> key connections
        /// </summary>
        /// <param name="TblOther"></param>
        /// <param name="SuitingList"></param>
        /// <param name="Worker"></param>
        /// <returns></returns>
        public static MyHashSet<int> LoadOtherID_BySuiting(MyTblMain TblOther, MyList<object[]> SuitingList, IMyWorker Worker)
        {
            // Each input row is read as Suiting ID, MxID and lock system ID, all int. The result
            // holds the IDs of Suitings of the other kind crossed with any input Suiting; an empty
            // input gives an empty set.
            MyHashSet<int> Result = new MyHashSet<int>();
            if (SuitingList.Count > 0)
            {
                using (MyDictionary<int, MyList<object[]>> Dict = new MyDictionary<int, MyList<object[]>>())
                {
                    bool bIsKeySuiting = (TblOther == MyTblMain.p_KeySuiting);

                    foreach (object[] array in SuitingList)
                    {
                        int SuitingID;
                        int SuitingMxID;
                        int LockSysID;
                        MyList<object[]> ValueList;

                        SuitingID = (int)array[0];
                        SuitingMxID = (int)array[1];
                        LockSysID = (int)array[2];

                        // The matrix is loaded for every input row, even when an earlier row
                        // already loaded the same lock system; a row without a matrix is skipped
                        // with a debug message.
                        MyLockSysMatrix matrix = DbM_Cluster.M.Matrix_Load(LockSysID);
                        if (matrix == null)
                        {
                            MyEnvironment.ShowDebugMsgBox("Matrix is Null");
                            continue;
                        }

                        // The other Suitings are read once per lock system and cached in Dict. The
                        // type filter is a bit test, Type & flag = flag, so a type passes only
                        // when it carries all bits of the Key or Cyl flag.
                        if (!Dict.TryGetValue(LockSysID, out ValueList))
                        {
                            ValueList = DbM_Cluster.M.ExecuteReader_ValueList(MyDbMaster<TblID_Main, FldID_Main>.MyDbB.SqlFormat("SELECT {0}, {1} FROM {2} WHERE ({3} & @0 = @0) AND {4} = @1",
                                                                                                      FldID_Main.Suiting_ID,  // the is ID of the other system
                                                                                                      bIsKeySuiting ? FldID_Main.Suiting_MxID_K : FldID_Main.Suiting_MxID_C,
                                                                                                      TblID_Main.Suiting,
                                                                                                      FldID_Main.Suiting_Type,
                                                                                                      FldID_Main.Suiting_FK_LockSys_ID),
                                                                                            Worker,
                                                                                            new MyVistaParam("@0", (int)(bIsKeySuiting ? SuitingType.Key : SuitingType.Cyl)),
                                                                                            new MyVistaParam("@1", LockSysID)
                                                                                           );
                            Dict.Add(LockSysID, ValueList);
                        }

                        // read all other suitings
                        foreach (object[] array2 in ValueList)
                        {
                            // A cancellation ends only this inner loop; the outer loop goes on to
                            // the next input row.
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) break;
                            // Rows that are not exactly two ints, such as a null MxID read as
                            // another type, are skipped.
                            if ((array2.Length == 2) && (array2[0].GetType() == typeof(int)) && (array2[1].GetType() == typeof(int)))
                            {
                                bool IsSet;
                                // The matrix takes cyl ID and MxID first, then key ID and MxID.
                                // When the other Suitings are key Suitings, the input Suiting goes
                                // into the first pair; otherwise it goes into the second.
                                if (bIsKeySuiting)
                                {
                                    IsSet = matrix.Cross_IsSet(SuitingID, SuitingMxID, (int)array2[0], (int)array2[1]);
                                }
                                else
                                {
                                    IsSet = matrix.Cross_IsSet((int)array2[0], (int)array2[1], SuitingID, SuitingMxID);
                                }
                                if (IsSet)
                                {
                                    if (!Result.Contains((int)array2[0]))
                                    {
                                        Result.Add((int)array2[0]);
                                    }
                                }
                            }
                        }
                    } // foreach
                }  // using
            } // if 

            return Result;
        }

        /// <summary>
        /// retuns all suitings from the database that are connected to the given hash
        ///         key suitings <-> cyl connections
        ///         cyl suitings <-> key connections
        /// </summary>
        /// <param name="KeySuitingHash"></param>
        /// <param name="Worker"></param>
        /// <returns></returns>
        public static MyHashSet<int> LoadOtherID_ByKeySuitingHash(MyHashSet<int> KeySuitingHash, IMyWorker Worker)
        {
            // Reads ID, key-side MxID and lock system for the given key Suiting IDs, then finds
            // the cyl Suitings crossed with them. The ID list placeholder is passed to
            // ExecuteReader_List_ById together with the hash.
            using (MyList<object[]> SuitingList = DbM_Cluster.M.ExecuteReader_List_ById(KeySuitingHash,
                                                                                        MyDbMaster<TblID_Main, FldID_Main>.MyDbB.SqlFormat("SELECT {0}.{1}, {0}.{2}, {0}.{3} FROM {0} WHERE {0}.{1} IN({4})",
                                                                                                                //0
                                                                                                                MyTblMain.p_Suiting,
                                                                                                                // 1, 2, 3
                                                                                                                FldID_Main.Suiting_ID,
                                                                                                                FldID_Main.Suiting_MxID_K,
                                                                                                                FldID_Main.Suiting_FK_LockSys_ID,
                                                                                                                // 4
                                                                                                                "@ID_LIST"),
                                                                                        Worker
                                                                                      )
                  )
            {
                return LoadOtherID_BySuiting(MyTblMain.p_CylSuiting, SuitingList, Worker);
            }
        }

        /// <summary>
        /// loads all suitings properties (no matter of type)
        /// </summary>
        /// <param name="KeyOrCylList"></param>
        /// <returns></returns>
        public static MyList<MyGridRowBase> LoadList_AllSuitingByKeyOrCylList(MyList<MyGridRowBase> KeyOrCylList, IMyWorker Worker)
        {
            using (MyHashSet<int> SuitingHash = new MyHashSet<int>())
            {
                // Collects the distinct non-zero side IDs of the given keys or cyls. A
                // cancellation stops collecting, but the IDs gathered so far are still loaded.
                foreach (IMyRecMain_KeyOrCyl item in KeyOrCylList)
                {
                    if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) break;

                    if (item.p_SuitingA_ID != 0)
                    {
                        SuitingHash.TryAdd(item.p_SuitingA_ID);
                    }
                    if (item.p_SuitingB_ID != 0)
                    {
                        SuitingHash.TryAdd(item.p_SuitingB_ID);
                    }
                }

                return DbM_Cluster.M.LoadList_ByPrimaryId(MyTblMain.p_Suiting, SuitingHash, Worker);
            }
        }

        public static void LoadList_AffectedFor_Struct(int LockSysID,
                                                       MyList<MyGridRowBase> List_Key,  MyList<MyGridRowBase> List_Cyl, 
                                                       MyList<MyGridRowBase> List_KeySuiting, MyList<MyGridRowBase> List_CylSuiting, 
                                                       IMyWorker Worker)
        {
            // Works on one lock system only; keys and cyls of other lock systems in the lists are
            // ignored.
            MyLockSysMatrix Matrix = DbM_Cluster.M.Matrix_Load(LockSysID);

            using (MyHashSet<int> SuitingHash_KeySuiting = new MyHashSet<int>())
            using (MyHashSet<int> SuitingHash_CylSuiting = new MyHashSet<int>())
            {
                // 1) any key (free + Y + HG has an affected suiting
                foreach (MyRecMain_Key key in List_Key)
                {
                    // Side IDs of 0 mean no Suiting; the hash sets keep each ID once.
                    if (LockSysID == key.p_LockSysID)
                    {
                        if (key.p_SuitingA_ID != 0)
                        {
                            SuitingHash_KeySuiting.TryAdd(key.p_SuitingA_ID);
                        }
                        if (key.p_SuitingB_ID != 0)
                        {
                            SuitingHash_KeySuiting.TryAdd(key.p_SuitingB_ID);
                        }
                    }
                }
                // 2) collect the suitings of the cyls
                foreach (MyRecMain_Cyl cyl in List_Cyl)
                {
                    if (LockSysID == cyl.p_LockSysID)
                    {
                        if (cyl.p_SuitingA_ID != 0)
                        {
                            SuitingHash_CylSuiting.TryAdd(cyl.p_SuitingA_ID);
                        }
                        if (cyl.p_SuitingB_ID != 0)
                        {
                            SuitingHash_CylSuiting.TryAdd(cyl.p_SuitingB_ID);
                        }
                    }
                }

                using (MyList<MyGridRowBase> listKeySuitingFree = new MyList<MyGridRowBase>())
                {
                    // 3) All Key Suitings will be probably affected .
                    //    Only Cyl Suitings without connections have to be tested
                    using (MyList<MyGridRowBase> listKeySuiting = DbM_Cluster.M.LoadList_ByPrimaryId(MyTblMain.p_Suiting, SuitingHash_KeySuiting, Worker))
                    {
                        if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 
                        // Every key Suiting of a listed key is added to the output; those of
                        // object type Key_Stu_Free are also kept aside for the cross tests in step
                        // 4.
                        listKeySuiting.ForEach(x =>
                        {
                            MyRecMain_Suiting KeySuiting = (MyRecMain_Suiting)x;
                            if (KeySuiting.p_ObjType == StuObjType.Key_Stu_Free)
                            {
                                listKeySuitingFree.Add(KeySuiting);
                            }
                        });
                        List_KeySuiting.AddRange(listKeySuiting);
                    }

                    // 4) Test all remaining suitings
                    using (MyList<MyGridRowBase> listSuiting = DbM_Cluster.M.LoadList_Suiting_ByLockSys(MyTblMain.p_CylSuiting, LockSysID, Worker))
                    {
                        foreach (MyRecMain_Suiting Suiting in listSuiting)
                        {
                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return; 

                            // Cyl Suitings of the listed cyls are added directly. Of the rest,
                            // only those of object type Cyl_Stu_PlusPlusX or Cyl_Stu_MinusMinusX
                            // are tested; all other types are left out.
                            if (SuitingHash_CylSuiting.Contains(Suiting.p_ID))
                            {
                                // add known ones
                                List_CylSuiting.Add(Suiting);
                            }
                            else 
                            {
                                switch (Suiting.p_ObjType)
                                {
                                    case StuObjType.Cyl_Stu_PlusPlusX:
                                    case StuObjType.Cyl_Stu_MinusMinusX:
                                        // check all free keys
                                        foreach (MyRecMain_Suiting KeySuitingFree in listKeySuitingFree)
                                        {
                                            if (MyDbMaster<TblID_Main, FldID_Main>.MyDbB.IsCancellationPending(Worker)) return;
                                            MxCrossInfo Info = MyStu.GetCrossInfo(RecFlag.None, null, null, Suiting, KeySuitingFree);
                                            // With Stu cross info present, both p_IsValid and
                                            // p_IsSet must be true; only without it is the matrix
                                            // asked. This is stricter than IsCrossSet, which reads
                                            // p_IsSet alone.
                                            bool IsSet = Info == null ? Matrix.Cross_IsSet(Suiting, KeySuitingFree) : Info.p_IsValid && Info.p_IsSet;
                                            if (IsSet)
                                            {
                                                List_CylSuiting.Add(Suiting);
                                                // One crossed free key Suiting is enough; breaking
                                                // here also keeps the cyl Suiting from being added
                                                // more than once.
                                                break;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
            } // using
        }

        #endregion Utilities


    }
}
