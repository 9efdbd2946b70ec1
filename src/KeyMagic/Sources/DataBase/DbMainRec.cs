/*
 * Stores a lock system's crossing matrix as a grid of bit blocks and fits it, with a few other
 * table records, into the database record layer. MyRecMain_Matrix turns the Matrix_Data column
 * into a MyLockSysMatrix when loaded and back into compressed bytes when saved. MyLockSysMatrix
 * holds one bit per cylinder/key pair, addressed by the suitings' matrix IDs, and grows when
 * written. Its static checks load a lock system's matrix to decide whether a suiting may be
 * auto-deleted or exported. Consolidate records show sums or pass cells on to a source record, and
 * MyDbTool reads a single value straight from a VistaDB file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using CommonClasses;
using CommonControls;

namespace KeyMagic.Sources.DataBase
{
    using System.IO;
    using System.IO.Compression;
    using Ex = Exception;

    /// <summary>
    /// Record of the Matrix table. Every override singles out Matrix_Data and passes all other
    /// fields to the base record, so that column is held in memory as a MyLockSysMatrix rather than
    /// as raw bytes.
    /// </summary>
    public class MyRecMain_Matrix : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
    {
        public override TblID_Main p_TblID { get { return TblID_Main.Matrix; } }

        public MyRecMain_Matrix(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// A new record starts with an empty matrix that has no blocks, not with a null value.
        /// </summary>
        public override object Value_Init(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld) {
            if (Fld.p_FldID == FldID_Main.Matrix_Data) return new MyLockSysMatrix();
            else return base.Value_Init(Fld);
        } // Value_Init

        public override object Value_ConvertFromDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value) {
            // The stored value is read as the compressed byte array written by ConvertToByteArray;
            // the cast throws if the column holds another type.
            if (Fld.p_FldID == FldID_Main.Matrix_Data) return new MyLockSysMatrix((byte[])Value);
            else return base.Value_ConvertFromDb(Fld, Value);
        }

        public override object Value_ConvertToDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value) {
            if (Fld.p_FldID == FldID_Main.Matrix_Data) return ((MyLockSysMatrix)Value).ConvertToByteArray();
            else return base.Value_ConvertToDb(Fld, Value);
        } // Value_ConvertToDb

        public override bool Value_Validate(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value) {
            // The types are compared exactly, so a subclass of MyLockSysMatrix fails validation,
            // and a null Value throws on GetType.
            if (Fld.p_FldID == FldID_Main.Matrix_Data) return Value.GetType() == typeof(MyLockSysMatrix);
            else return base.Value_Validate(Fld, Value);
        } // Value_Validate

        public override MyCellInfo GetCellInfo(object o, params object[] p) {
            var Fld = MyCellInfo.Extract<MyFldMain>(o);
            // The grid cell shows the dimensions and byte size from DispText instead of the binary
            // content.
            if (Fld != null && Fld.p_FldID == FldID_Main.Matrix_Data) return new MyCellInfo(p_MatrixData.DispText());
            return base.GetCellInfo(o, p);
        } // GetCellInfo

        public int p_LockSysID { get { return GetValue<int>(FldID_Main.Matrix_FK_LockSys_ID); } set { SetValue(FldID_Main.Matrix_FK_LockSys_ID, value); } }
        public int p_NextMxID_K { get { return GetValue<int>(FldID_Main.Matrix_NextMxID_K); } set { SetValue(FldID_Main.Matrix_NextMxID_K, value); } }
        public int p_NextMxID_C { get { return GetValue<int>(FldID_Main.Matrix_NextMxID_C); } set { SetValue(FldID_Main.Matrix_NextMxID_C, value); } }
        public MyLockSysMatrix p_MatrixData { get { return GetValue<MyLockSysMatrix>(FldID_Main.Matrix_Data); } set { SetValue(FldID_Main.Matrix_Data, value); } }

    } // MyRecMain_Matrix

    /// <summary>
    /// Bit matrix of crosses between cylinder matrix IDs (MxID_C) and key matrix IDs (MxID_K).
    /// BlockArray[cylinder block][key block] is a 1024-byte block covering 32 cylinders by 256
    /// keys. Inside a block each cylinder owns 32 consecutive bytes, and each key owns one bit of
    /// them.
    /// </summary>
    public class MyLockSysMatrix
    {
        #region Constants --------------------------------------------------------------------------
        //// Es werden Zylinder und Schlüssel immer im 32er und 256er Paket verwaltet.
        //// Ein 32er-Zylinder-Paket und ein 256er-Schlüssel-Paket ergeben mit je 1 Bit für den Kreuzungspunkt 32*256/8 = 1024 Bytes.
        //// 
        //// Damit man sich dadurch nicht in die Quere kommt, gibt es hier drei Konstante. Sie bringen hier Klarheit und Lesbarkeit.
        private const int CylSuitingPerBlock = 32; //32 Zylinder
        private const int KeySuitingPerBlock = 256; //256 Schlüssel
        /// <summary>
        /// Changing any of these breaks matrices already stored, since ConvertFromByteArray reads
        /// blocks of exactly BlockSize bytes.
        /// </summary>
        private const int BlockSize = 1024; //32 * 256 / 8 = 1024 bytes
        #endregion Constants Anfang


        /// <summary>
        /// The outer list is indexed by cylinder block (height, Point.Y) and the inner lists by key
        /// block (width, Point.X). It is null after FreeMemory.
        /// </summary>
        private MyList<MyList<byte[]>> BlockArray;

        //----------------------------------------------------------------------------------------------

        public bool MatrixChanged;
        //----------------------------------------------------------------------------------------------
        public MyLockSysMatrix() { BlockArray = ConvertFromByteArray(null); }
        /// <summary>
        /// Decodes a stored matrix. A null array gives an empty matrix, the same as the
        /// parameterless constructor.
        /// </summary>
        public MyLockSysMatrix(byte[] Array) { BlockArray = ConvertFromByteArray(Array); }

        /// <summary>
        /// Deep copy: each block is copied with ToArray, so edits to the clone never touch this
        /// matrix. The clone starts with MatrixChanged false.
        /// </summary>
        public MyLockSysMatrix Clone() {
            MyLockSysMatrix Result = new MyLockSysMatrix();
            var MatrixArray = new MyList<MyList<byte[]>>().Add2(I => {
                foreach (var Row in BlockArray) I.Add(new MyList<byte[]>().Add2(J => {
                    foreach (var Block in Row) J.Add(Block.ToArray());
                }));
            });

            Result.MatrixChanged = false;
            Result.BlockArray = MatrixArray;
            return Result;
        }

        //----------------------------------------------------------------------------------------------
        /// <summary>
        /// Clears all crosses (bits) of the complete matrix. Then the matrix has no crosses any more.
        /// </summary>
        public void ClearCrosses()
        {
            // This local BlockSize is a Point of block counts, and it hides the byte-size constant
            // of the same name inside this method.
            var BlockSize = _GetBlockSize();
            int EndOfKeys = BlockSize.X * KeySuitingPerBlock;
            int EndOfCyls = BlockSize.Y * CylSuitingPerBlock;
            MatrixChanged = true;
            // Visits every allocated cell bit by bit, which is 8192 calls per block. Cells outside
            // the allocated blocks already read as unset, and nothing is grown here. MatrixChanged
            // is set even when no bit was set before.
            for (int KeyID = 0; KeyID < EndOfKeys; KeyID++)
                for (int CylID = 0; CylID < EndOfCyls; CylID++)
                    if (_IsMxID_Valid(KeyID) && _IsMxID_Valid(CylID)) _Cross_Set(CylID, KeyID, false);
        }
        //----------------------------------------------------------------------------------------------
        public static bool HasKeyCrosses(MyRecMain_Suiting Suiting)
        {
            // Only a key suiting can have key crosses. The matrix is loaded fresh from
            // DbM_Cluster.M for the suiting's lock system, and the scan runs down every allocated
            // cylinder for the suiting's key ID.
            if (Suiting != null && Suiting.p_IsKeySuiting) {
                var Matrix = DbM_Cluster.M.Matrix_Load(Suiting.p_LockSysID);
                if (Matrix != null) return Matrix._Cross_IsAnySet_Key(Matrix._GetBlockSize(), Suiting);
            }
            return false;
        }
        //----------------------------------------------------------------------------------------------
        public static bool HasCylCrosses(MyRecMain_Suiting Suiting)
        {
            // Mirror of HasKeyCrosses for a cylinder suiting: it scans every allocated key for the
            // suiting's cylinder ID.
            if (Suiting != null && Suiting.p_IsCylSuiting) {
                var Matrix = DbM_Cluster.M.Matrix_Load(Suiting.p_LockSysID);
                if (Matrix != null) return Matrix._Cross_IsAnySet_Cyl(Matrix._GetBlockSize(), Suiting);
            }
            return false;
        }
        //----------------------------------------------------------------------------------------------
        public static bool HasAnyCrosses(MyRecMain_Suiting Suiting)
        {
            // Unlike the two checks above, the matrix is loaded once here and shared by the
            // cylinder and key scans. A suiting that is both kinds is therefore tested against one
            // snapshot.
            if (Suiting == null) return false;
            var Matrix = DbM_Cluster.M.Matrix_Load(Suiting.p_LockSysID);
            if (Matrix == null) return false;
            var Size = Matrix._GetBlockSize();

            if (Suiting.p_IsCylSuiting && Matrix._Cross_IsAnySet_Cyl(Size, Suiting)) return true;
            if (Suiting.p_IsKeySuiting && Matrix._Cross_IsAnySet_Key(Size, Suiting)) return true;
            return false;
        }
        //----------------------------------------------------------------------------------------------
        public static bool CanAutoDelete(MyRecMain_Suiting Suiting)
        {
            // A missing suiting or a missing lock system counts as deletable.
            if (Suiting == null) return true;
            var LockSys = Suiting.GetForeignRec_LockSys(); if (LockSys == null) return true;
            // For Mechanical and Electronical planning, the decision depends on the object type
            // shown in the suiting's Suiting_Unique_VirtDisp cell. Every other planning type is
            // deletable only when the suiting has no cross at all.
            switch (LockSys.p_Stu.PlanningType) {
                case StuPlanningType.Mechanical: case StuPlanningType.Electronical: {
                    var Param = Suiting.GetCellInfo(MyFldMain.Get(FldID_Main.Suiting_Unique_VirtDisp)).ParamAs<MyStuCellInfoParam>();
                    if (Param == null) return true;
                    switch (Param.m_ObjType) {
                        case StuObjType.Key_Stu_Free: {
                            var YNC = Param.m_Obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
                            // A YNC value of -1 or 0 allows deletion without looking at the
                            // matrix.
                            if (YNC == -1 || YNC == 0) return true;   // No Zero Mx
                            return !HasKeyCrosses(Suiting);
                        }
                        // These object types are judged by their cylinder crosses only, and all
                        // remaining object types are deletable.
                        case StuObjType.Mot_Stu_Free: case StuObjType.EHand_Ele_Free: return !HasCylCrosses(Suiting);
                        default: return true;
                    }
                }
                default: return !HasAnyCrosses(Suiting);
            }
        }

        /// <summary>
        /// Decides the export status of a key. Cases that cannot be judged return OK: a null key,
        /// no lock system, no Stu parameter, an object type other than Key_Stu_Free, or another
        /// planning type. The first three also show a debug message.
        /// </summary>
        public static MxExpInfo CanExport(MyRecMain_Key Key) {
            if (Key == null) {
                MyEnvironment.ShowDebugMsgBox("Key == null");
                return MxExpInfo.OK;
            }
            MyRecMain_LockSys LockSys = Key.GetForeignRec_LockSys();
            if (LockSys == null) {
                MyEnvironment.ShowDebugMsgBox("no locksys");
                return MxExpInfo.OK;
            }
            switch (LockSys.p_PlanningType) {
                case StuPlanningType.Mechanical: case StuPlanningType.Electronical: {
                    var Param = Key.GetCellInfo_Stu(RecFlag.SideA).ParamAs<MyStuCellInfoParam>();
                    if (Param == null) {
                        MyEnvironment.ShowDebugMsgBox("Param == null");
                        return MxExpInfo.OK;
                    }
                    switch (Param.m_ObjType) {
                        case StuObjType.Key_Stu_Free: {
                            long YNC = Param.m_Obj.GetValue_Long(StuElemType.Elem_YNC_or_Pos);
                            // For YNC -1 without any ES in the lock system, the result is NoCross.
                            // With ES, the result is NoCross when the key's YNK_or_ES value equals
                            // YN_ES.Yes, and OK otherwise.
                            if (YNC == -1) return LockSys.p_Stu.GetVal_Bool(StuElemType.HasAny_ES) ?
                                    Param.m_Obj.GetValue_Long(StuElemType.Elem_YNK_or_ES) == (int)YN_ES.Yes ? MxExpInfo.NoCross : MxExpInfo.OK : MxExpInfo.NoCross;
                            else if (YNC == 0) return MxExpInfo.OK;
                            else {
                                // For any other YNC value, a key with no linked suiting is
                                // NoCross. If the suiting has no key crosses, the result is
                                // NoCross, or NoCross_Changeable when the lock system has ES and
                                // the key's value is not YN_ES.Yes. A suiting with crosses gives
                                // OK.
                                var xSuiting = Key.GetForeignRec_Suiting(RecFlag.SideA); if (xSuiting == null) return MxExpInfo.NoCross;
                                if (!HasKeyCrosses(xSuiting)) return LockSys.p_Stu.GetVal_Bool(StuElemType.HasAny_ES) ?
                                    Param.m_Obj.GetValue_Long(StuElemType.Elem_YNK_or_ES) == (int)YN_ES.Yes ? MxExpInfo.NoCross : MxExpInfo.NoCross_Changeable : MxExpInfo.NoCross;
                            }
                            return MxExpInfo.OK;
                        }
                    }
                    return MxExpInfo.OK;
                }
                default: return MxExpInfo.OK;
            }
        }

        /// <summary>
        /// Decides the export status of a suiting. A null suiting and a missing lock system both
        /// return OK after a debug message.
        /// </summary>
        public static MxExpInfo CanExport(MyRecMain_Suiting Suiting) {
            if (Suiting == null) {
                MyEnvironment.ShowDebugMsgBox("Suiting == null");
                return MxExpInfo.OK;
            }
            MyRecMain_LockSys LockSys = Suiting.GetForeignRec_LockSys();
            if (LockSys == null) {
                MyEnvironment.ShowDebugMsgBox("no locksys");
                return MxExpInfo.OK;
            }
            switch (LockSys.p_PlanningType) {
                case StuPlanningType.Mechanical: case StuPlanningType.Electronical: break;
                default: {
                    // Only outside Mechanical and Electronical planning can a suiting be reported
                    // as NoCross, and only when it is not flagged p_IsE and has no cross in its
                    // matrix.
                    if (!Suiting.p_IsE && !HasAnyCrosses(Suiting)) return MxExpInfo.NoCross;
                    break;
                }
            }
            return MxExpInfo.OK;
        } // CanExport

        //----------------------------------------------------------------------------------------------
        public bool Cross_IsSet(int CylSuitingID, int MxID_C, int KeySuitingID, int MxID_K)
        {
            // Equal suiting IDs count as crossed before the matrix IDs are even checked, so a
            // suiting that is both cylinder and key is treated as crossed with itself.
            if (CylSuitingID == KeySuitingID) return true;
            // Valid IDs outside the allocated blocks read as unset. Invalid IDs (negative or
            // int.MaxValue) also return false, with a debug message on internal workstations.
            if (_IsMxID_Valid(MxID_C) && _IsMxID_Valid(MxID_K)) return _Cross_IsSet(_GetBlockSize(), MxID_C, MxID_K);
            else {
                if (MyEnvironment.p_IsWorkstation_Intern) MyEnvironment.ShowDebugMsgBox("MxID not valid: ");
                return false;
            }
        }
        //----------------------------------------------------------------------------------------------
        public bool Cross_IsSet(MyRecMain_Suiting CylSuiting, MyRecMain_Suiting KeySuiting)
        {
            // The cylinder ID comes from the first argument and the key ID from the second, so the
            // argument order decides which row and which column are read.
            return Cross_IsSet(CylSuiting.p_ID, CylSuiting.p_MxID_C, KeySuiting.p_ID, KeySuiting.p_MxID_K);
        }
        //----------------------------------------------------------------------------------------------
        public void Cross_Set(MyRecMain_Suiting CylSuiting, MyRecMain_Suiting KeySuiting, bool Set)
        {
            // Nothing happens, and MatrixChanged keeps its value, when
            // MyRecMain_Suiting.CanChangeCross refuses the pair or either matrix ID is invalid.
            if (MyRecMain_Suiting.CanChangeCross(CylSuiting, KeySuiting)) {
                if (_IsMxID_Valid(CylSuiting.p_MxID_C) && _IsMxID_Valid(KeySuiting.p_MxID_K)) {
                    // Writing may enlarge BlockArray; see _Cross_Set.
                    _Cross_Set(CylSuiting.p_MxID_C, KeySuiting.p_MxID_K, Set);
                    MatrixChanged = true;
                }
                else if (MyEnvironment.p_IsWorkstation_Intern) MyEnvironment.ShowDebugMsgBox("MxID not valid: ");
            }
        }
        //----------------------------------------------------------------------------------------------
        public static void GetCrossList(IEnumerable<MyGridRowBase> suitings, CrossCallback crossCallback)
        {
            // For each lock system ID this holds its matrix, the cylinder suitings with their
            // MxID_C, and the key suitings with their MxID_K.
            var x_LockSys2Matrix = new MyDictionary<int, (MyLockSysMatrix, MyList<(MyRecMain_Suiting, int)>, MyList<(MyRecMain_Suiting, int)>)>();
            // Every row must be a MyRecMain_Suiting, or the foreach cast throws
            // InvalidCastException. Each lock system's matrix is loaded once, on the first suiting
            // that belongs to it.
            foreach (MyRecMain_Suiting Suiting in suitings) {
                int LockSysID = Suiting.p_LockSysID;
                if (!x_LockSys2Matrix.TryGetValue(LockSysID, out var x_Tuple)) x_LockSys2Matrix.Add(Suiting.p_LockSysID, x_Tuple = (
                    DbM_Cluster.M.Matrix_Load(LockSysID), new MyList<(MyRecMain_Suiting, int)>(), new MyList<(MyRecMain_Suiting, int)>())); ;
                MyLockSysMatrix Matrix = x_Tuple.Item1;
                // A suiting flagged as both kinds goes into both lists. Suitings with invalid
                // matrix IDs are left out.
                if (Suiting.p_IsCylSuiting) {
                    var CylID = Suiting.p_MxID_C;
                    if (Matrix._IsMxID_Valid(CylID)) x_Tuple.Item2.Add((Suiting, CylID));
                }
                if (Suiting.p_IsKeySuiting) {
                    var KeyID = Suiting.p_MxID_K;
                    if (Matrix._IsMxID_Valid(KeyID)) x_Tuple.Item3.Add((Suiting, KeyID));
                }
            }
            // Pairs are formed only within one lock system. Every cylinder is tested against every
            // key, and the callback runs once per set cross, skipping a suiting paired with
            // itself.
            foreach (var x_Tuple in x_LockSys2Matrix.Values) {
                MyLockSysMatrix Matrix = x_Tuple.Item1; var Size = Matrix._GetBlockSize();
                foreach (var x_CylTuple in x_Tuple.Item2) {
                    MyRecMain_Suiting CylSuiting = x_CylTuple.Item1;
                    foreach (var x_KeyTuple in x_Tuple.Item3) {
                        MyRecMain_Suiting KeySuiting = x_KeyTuple.Item1;
                        if (CylSuiting.p_ID != KeySuiting.p_ID && Matrix._Cross_IsSet(Size, x_CylTuple.Item2, x_KeyTuple.Item2)) {
                            crossCallback.Invoke(CylSuiting, KeySuiting);
                        }
                    }
                }
            }
        }

        //----------------------------------------------------------------------------------------------
        protected bool _Cross_IsSet(Point BlockSize, int MxID_C, int MxID_K)
        {
            // Maps the pair to a block, a byte and a bit. Example: MxID_C 40 and MxID_K 300 give
            // cylinder block 1 and key block 1. The byte is 40%32*32 + 300%256/8 = 8*32 + 5 = 261,
            // and the bit is 1<<(300%8) = 16.
            int CylBlockID = MxID_C / CylSuitingPerBlock, KeyBlockID = MxID_K / KeySuitingPerBlock;
            // BlockSize here is the block count from _GetBlockSize, and cells beyond it read as
            // not crossed. Negative IDs are not checked in this method; the callers here filter
            // them with _IsMxID_Valid.
            if (CylBlockID < BlockSize.Y && KeyBlockID < BlockSize.X) {
                int BlockCylPos = MxID_C % CylSuitingPerBlock * CylSuitingPerBlock + MxID_K % KeySuitingPerBlock / 8, BlockKeyBit = 1 << (MxID_K % 8);
                return (BlockArray[CylBlockID][KeyBlockID][BlockCylPos] & BlockKeyBit) != 0;
            }
            return false;
        }
        //----------------------------------------------------------------------------------------------
        private bool _Cross_IsAnySet_Cyl(Point Size, MyRecMain_Suiting Suiting)
        {
            // Walks every key of every allocated key block for this cylinder and stops at the
            // first set bit.
            if (_IsMxID_Valid(Suiting.p_MxID_C)) {
                int CylID = Suiting.p_MxID_C, EndOfKeys = Size.X * KeySuitingPerBlock;
                for (int KeyID = 0; KeyID < EndOfKeys; KeyID++) if (_Cross_IsSet(Size, CylID, KeyID)) return true;
            }
            return false;
        }
        //----------------------------------------------------------------------------------------------
        private bool _Cross_IsAnySet_Key(Point Size, MyRecMain_Suiting Suiting)
        {
            // The same scan, run down the cylinder axis for one key ID.
            if (_IsMxID_Valid(Suiting.p_MxID_K)) {
                int KeyID = Suiting.p_MxID_K, EndOfCyls = Size.Y * CylSuitingPerBlock;
                for (int CylID = 0; CylID < EndOfCyls; CylID++) if (_Cross_IsSet(Size, CylID, KeyID)) return true;
            }
            return false;
        }
        //----------------------------------------------------------------------------------------------
        private void _Cross_Set(int MxID_C, int MxID_K, bool Set)
        {
            // Uses the same addressing as _Cross_IsSet, but the array is grown first so the target
            // block exists. Clearing a bit outside the current size therefore also enlarges the
            // matrix.
            int KeyBlockID = MxID_K / KeySuitingPerBlock, CylBlockID = MxID_C / CylSuitingPerBlock;
            int BlockCylPos = MxID_C % CylSuitingPerBlock * CylSuitingPerBlock + MxID_K % KeySuitingPerBlock / 8;
            byte BlockKeyBit = (byte)(1 << (MxID_K % 8));

            int MaxKeyID = KeyBlockID;
            // Adds empty rows until the cylinder block exists, and widens MaxKeyID to the widest
            // existing row so new rows match the old width. Example: a 1x2 matrix written at
            // MxID_C 70 and MxID_K 10 gains rows 1 and 2, and MaxKeyID becomes 1.
            while (BlockArray.Count <= CylBlockID) { // ggf. um CylSuitingPerBlock Zylinder BlöckeR auffüllen
                BlockArray.Add(new MyList<byte[]>());
                MaxKeyID = Math.Max(MaxKeyID, BlockArray.Max(B => B.Count) - 1);
            }
            // Pads every row with zeroed blocks up to MaxKeyID+1 blocks, leaving longer rows as
            // they are. In the example, all three rows end up with 2 blocks.
            foreach (var Row in BlockArray) // ggf. um MxID_K Schlüssel Blöcke auffüllen
                while (Row.Count <= MaxKeyID) Row.Add(new byte[BlockSize]);

            if (Set) BlockArray[CylBlockID][KeyBlockID][BlockCylPos] |= BlockKeyBit;
            else BlockArray[CylBlockID][KeyBlockID][BlockCylPos] &= (byte)~BlockKeyBit; //<=> AND (NOT BlockKeyBit)
        }
        //----------------------------------------------------------------------------------------------
        public bool _IsMxID_Valid(int MxID) { return MxID >= 0 && MxID < int.MaxValue; }
        //----------------------------------------------------------------------------------------------
        private void _ClearCrosses_BySuiting(MyRecMain_Suiting Suiting, ClearCrossesFlag Flag)
        {
            // The loop range covers only the allocated blocks. The suiting's own ID may lie beyond
            // them, in which case _Cross_Set enlarges the matrix while clearing.
            var Size = _GetBlockSize();
            // A row is cleared only when its flag is present and the suiting has that role.
            // MatrixChanged is set per cleared bit, so a matrix with no allocated blocks stays
            // unchanged.
            if ((Flag & ClearCrossesFlag.ClearRow_Cyl) == ClearCrossesFlag.ClearRow_Cyl && Suiting.p_IsCylSuiting) {
                var EndOfKeys = Size.X * KeySuitingPerBlock;
                for (int KeyID = 0; KeyID < EndOfKeys; KeyID++)
                    if (_IsMxID_Valid(KeyID) && _IsMxID_Valid(Suiting.p_MxID_C)) {
                        _Cross_Set(Suiting.p_MxID_C, KeyID, false); MatrixChanged = true;
                    }
                    else if (MyEnvironment.p_IsWorkstation_Intern) MyEnvironment.ShowDebugMsgBox("MxID not valid: ");
            }
            if ((Flag & ClearCrossesFlag.ClearRow_Key) == ClearCrossesFlag.ClearRow_Key && Suiting.p_IsKeySuiting) {
                var EndOfCyls = Size.Y * CylSuitingPerBlock;
                for (int CylID = 0; CylID < EndOfCyls; CylID++)
                    if (_IsMxID_Valid(CylID) && _IsMxID_Valid(Suiting.p_MxID_K)) {
                        _Cross_Set(CylID, Suiting.p_MxID_K, false); MatrixChanged = true;
                    }
                    else if (MyEnvironment.p_IsWorkstation_Intern) MyEnvironment.ShowDebugMsgBox("MxID not valid: ");
            }
        }
        //----------------------------------------------------------------------------------------------
        public void ClearCrossesBySuiting_CylRow(MyRecMain_Suiting Suiting)
        {
            _ClearCrosses_BySuiting(Suiting, ClearCrossesFlag.ClearRow_Cyl);
        } // ClearCrossesBySuiting_CylRow
        //----------------------------------------------------------------------------------------------
        public void ClearCrossesBySuiting_KeyRow(MyRecMain_Suiting Suiting)
        {
            _ClearCrosses_BySuiting(Suiting, ClearCrossesFlag.ClearRow_Key);
        } // ClearCrossesBySuiting_KeyRow
        //----------------------------------------------------------------------------------------------
        public void ClearCrossesBySuiting_CylAndKeyRow(MyRecMain_Suiting Suiting)
        {
            // Clears both the suiting's cylinder row and its key column with one call.
            _ClearCrosses_BySuiting(Suiting, ClearCrossesFlag.ClearRow_Cyl | ClearCrossesFlag.ClearRow_Key);
        } // ClearCrossesBySuiting_CylAndKeyRow
        //----------------------------------------------------------------------------------------------
        protected Point _GetBlockSize()
        {
            // X is the key block count of the first row, and Y is the number of cylinder rows. An
            // empty matrix gives (0,0).
            return new Point(BlockArray.Count == 0 ? 0 : BlockArray[0].Count, BlockArray.Count);
        } // _GetBlockSize

        //----------------------------------------------------------------------------------------------
        public byte[] ConvertToByteArray()
        {
            var Size = _GetBlockSize();
            // The segments are the width, the height, then all blocks row by row, and
            // MyTools.Compress receives them as one array of byte arrays. The width is taken from
            // the first row only.
            var Array = new byte[2 + Size.Y * Size.X][];
            int Pos = 0;
            // BitConverter writes in the machine's byte order, which ConvertFromByteArray reads
            // back with BitConverter.ToInt32.
            Array[Pos++] = BitConverter.GetBytes(Size.X);
            Array[Pos++] = BitConverter.GetBytes(Size.Y);
            for (int Cyl = 0; Cyl < Size.Y; Cyl++)
                for (int Key = 0; Key < Size.X; Key++) Array[Pos++] = BlockArray[Cyl][Key];
            return MyTools.Compress(Array);
        } // ConvertToByteArray

        public MyList<MyList<byte[]>> ConvertFromByteArray(byte[] Bytes)
        {
            // FreeMemory runs first and leaves BlockArray null; both constructors then assign the
            // returned list.
            FreeMemory();
            MyList<MyList<byte[]>> Ret = new MyList<MyList<byte[]>>();
            // The bytes are read as a raw deflate stream: an 8-byte header with the width and then
            // the height, followed by width*height blocks of BlockSize bytes each.
            if (Bytes != null) using (var Source = new MemoryStream(Bytes))
                using (var Dst = new DeflateStream(Source, CompressionMode.Decompress)) {
                    int w1 = 0, h = 0;
                    var Header = new byte[2 * sizeof(int)];
                    // A header shorter than 8 bytes yields an empty matrix.
                    if (_ReadFull(Dst, Header) == Header.Length) {
                        w1 = BitConverter.ToInt32(Header, 0);
                        h = BitConverter.ToInt32(Header, sizeof(int));
                        for (int I = 0; I < h; I++) {
                            Ret.Add(new MyList<byte[]>());
                            for (int J = 0; J < w1; J++) {
                                var Block = new byte[BlockSize];
                                // A short block ends decoding and returns what was read so far, so
                                // the last row may be shorter than the others. Example: width 2,
                                // height 2 and only 3 full blocks give rows of 2 blocks and 1
                                // block.
                                if (_ReadFull(Dst, Block) == BlockSize) Ret[I].Add(Block);
                                else return Ret;
                            }
                        }
                    }
                }
            return Ret;
        } // ConvertFromByteArray

        /// <summary>
        /// Stream.Read, and DeflateStream in particular, may return fewer bytes than asked for. The
        /// loop keeps reading until the buffer is full or Read returns 0, so the total is below
        /// Buf.Length only at the end of the stream.
        /// </summary>
        private static int _ReadFull(Stream S, byte[] Buf)
        {
            int Total = 0, N;
            while (Total < Buf.Length && (N = S.Read(Buf, Total, Buf.Length - Total)) > 0) Total += N;
            return Total;
        } // _ReadFull

        public string DispText()
        {
            var Size = _GetBlockSize();
            // The byte figure is the uncompressed size: 8 header bytes plus 1024 per block, so 2
            // rows of 3 blocks give 8 + 6*1024 = 6152. With a debugger attached, the compressed
            // length follows after a slash, which runs a full compression on each call.
            return string.Format("Dim: [{0}][{1}] Size: {2}{3} bytes", Size.Y, Size.X, 2 * sizeof(int) + Size.Y * Size.X * BlockSize,
                MyEnvironment.p_IsDebuggerAttached ? ("/" + ConvertToByteArray().Length.ToString()) : string.Empty);
        } // DispText

        public void FreeMemory()
        {
            // Leaves BlockArray null, so it must be assigned again before any cross or size method
            // runs on this instance.
            if (BlockArray != null) {
                for (int I = 0; I < BlockArray.Count; I++) {
                    BlockArray[I].Clear();
                    BlockArray[I] = null;
                }
                BlockArray.Clear();
                BlockArray = null;
            }
        } // FreeMemory

        /// <summary>
        /// GetCrossList calls this once per crossed pair of cylinder suiting and key suiting.
        /// </summary>
        public delegate void CrossCallback(MyRecMain_Suiting cylSuiting, MyRecMain_Suiting keySuiting);
    } // MyLockSysMatrix

    /// <summary>
    /// Record of the Image table, holding a picture and the ID of the person it belongs to.
    /// </summary>
    public class MyRecMain_Image : MyDbMaster<TblID_Main, FldID_Main>.MyRecB
    {
        public override TblID_Main p_TblID { get { return TblID_Main.Image; } }

        public MyRecMain_Image(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        public Image p_Picture { get { return GetValue<Image>(FldID_Main.Image_Data); } set { SetValue(FldID_Main.Image_Data, value); } }
        public int p_PersonID { get { return GetValue<int>(FldID_Main.Image_FK_Person_ID); } set { SetValue(FldID_Main.Image_FK_Person_ID, value); } }
    } // MyRecMain_Image

    /// <summary>
    /// Row of a consolidation view. A detail row points to its source record in p_Rec, and a total
    /// row has p_Rec null. Sum fields are read from p_Dict_Sum, and all other fields from p_Rec.
    /// </summary>
    public class MyRecMain_Consolidate : MyDbMaster<TblID_Main, FldID_Main>.MyRecB {
        public override TblID_Main p_TblID { get { return TblID_Main.Consolidate; } }

        public MyDictionary<MyFldMain, MyConsolidate_Values> p_Dict_Sum { get; set; }
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB p_Rec { get; set; }
        /// <summary>
        /// Static, so the set of fields that can show two values is shared by every consolidation
        /// record.
        /// </summary>
        public static MyHashSet<MyFldMain> p_Hash_HasDual { get; set; }

        public MyRecMain_Consolidate(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        public override MyCellInfo GetCellInfo(object o, params object[] p) {
            // A cell key that is not a MyFldMain is shown as "?".
            var Fld = MyCellInfo.Extract<MyFldMain>(o); if (Fld == null) return new MyCellInfo("?");

            if (Fld.p_IsConsolidateSumFld && p_Dict_Sum.TryGetValue(Fld, out var Sum)) {
                // Dual_Possible marks a field that has a second value in other records but holds
                // only one here. Total rows are also bold.
                var InfoFlag = CellInfoFlag.None; if (!Sum.m_IsDual && p_Hash_HasDual.Contains(Fld)) InfoFlag |= CellInfoFlag.Dual_Possible;
                if (IsTotalRec) InfoFlag |= CellInfoFlag.Bold;
                var Cult = MyTools.FindParam<MyCult>(p); var TextMain = Fld.GetDispText(Sum.m_d1);
                // A dual sum becomes a cell holding two sub-cells. On a total row, both texts are
                // wrapped with the localized Total label through strTotalFormat, giving "label:
                // value".
                if (Sum.m_IsDual) {
                    var TextDual = Fld.GetDispText(Sum.m_d2);
                    if (IsTotalRec) {
                        TextMain = MyCult.GetStr_Format(strTotalFormat, Cult, StrID.Total, TextMain);
                        TextDual = MyCult.GetStr_Format(strTotalFormat, Cult, StrID.Total, TextDual);
                    }
                    return new MyCellInfo(new MyCellInfo(TextMain, InfoFlag), new MyCellInfo(TextDual, InfoFlag));
                } else {
                    if (IsTotalRec) TextMain = MyCult.GetStr_Format(strTotalFormat, Cult, StrID.Total, TextMain);
                    return new MyCellInfo(TextMain, InfoFlag);
                }
            } else {
                // Non-sum fields, and sum fields without an entry, are empty on a total row and
                // are taken from the source record otherwise.
                if (IsTotalRec) return new MyCellInfo(); else return p_Rec.GetCellInfo(Fld, p);
            }
        } // GetCellInfo

        private bool IsTotalRec { get { return p_Rec == null; } }
        static string strTotalFormat = "{0}: {1}";

        /// <summary>
        /// Every field of a total row is drawn bold, whatever the field is.
        /// </summary>
        public override bool IsFontBold(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld) {
            return IsTotalRec;
        } // IsFontBold
    } // MyRecMain_Consolidate

    /// <summary>
    /// Record whose every cell shows the localized Test string.
    /// </summary>
    public class MyRecMain_Test : MyDbMaster<TblID_Main, FldID_Main>.MyRecB {
        public override TblID_Main p_TblID { get { return TblID_Main.Test; } }

        public MyRecMain_Test(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        public override MyCellInfo GetCellInfo(object o, params object[] p) {
            return new MyCellInfo(MyCult.GetStr(StrID.Test));
        } // GetCellInfo

        /// <summary>
        /// Created by a static initializer through DbM_Cluster.M, so that cluster must be usable
        /// when this type is initialised.
        /// </summary>
        public static MyRecMain_Test p_StaticRec = DbM_Cluster.M.NewRec<MyRecMain_Test>();
    } // MyRecMain_Test

    public static class MyDb_Cluster
    {
        /// <summary>
        /// Initialises the four database clusters in a fixed order. Close uses the same order, not
        /// the reverse.
        /// </summary>
        public static void Init()
        {
            DbU_Cluster.Init();
            DbP_Cluster.Init();
            DbA_Cluster.Init();
            DbM_Cluster.Init();
        }
        public static void Close()
        {
            DbU_Cluster.Close();
            DbP_Cluster.Close();
            DbA_Cluster.Close();
            DbM_Cluster.Close();
        }
    } //end of class MyDb_Cluster

    public static class MyDbTool 
    {
        /// <summary>
        /// Opens the file on its own pooled VistaDB connection, reads the first column of the first
        /// row and returns it, or null when the table has no row. The open mode is passed as a raw
        /// enum value.
        /// </summary>
        public static object OpenAndReadValue(string fileName, string tbl, string fld)
        {
            var ConnectStr = new VistaDB.Provider.VistaDBConnectionStringBuilder { OpenMode = (VistaDB.VistaDBDatabaseOpenMode)6, 
                DataSource=fileName, Pooling = true, MinPoolSize = 5, MaxPoolSize = 100 };
            // Both names pass through QuoteName before they are placed into the SQL text.
            var SqlStr = $"SELECT TOP 1 {QuoteName(fld)} FROM {QuoteName(tbl)}";
            object Ret = null;
            using (var Conn = new VistaDB.Provider.VistaDBConnection(ConnectStr.ConnectionString)) {
                using (var Cmd = new VistaDB.Provider.VistaDBCommand(SqlStr, Conn)) {
                    Conn.Open();
                    using (var Rdr = Cmd.ExecuteReader()) {
                        if (Rdr != null && Rdr.Read()) { var V = new object[Rdr.FieldCount]; Rdr.GetValues(V); Ret = V[0]; }
                    }
                }
            }
            // Clears every VistaDB connection pool once the connection is disposed, including
            // pools of other connections, so no pooled connection remains after the read.
            VistaDB.Provider.VistaDBConnection.ClearAllPools();
            return Ret;
        }

        private static string QuoteName(string name)
        {
            // Null, empty, "*" and names already in brackets pass unchanged. Any other name is
            // bracketed with each ] doubled, so my]tbl becomes [my]]tbl].
            if (string.IsNullOrEmpty(name) || name == "*" || (name.StartsWith("[") && name.EndsWith("]"))) return name;
            return "[" + name.Replace("]", "]]") + "]";
        }
    } // MyDbTool
} //end of namespace KeyMagic.Sources.DataBase
