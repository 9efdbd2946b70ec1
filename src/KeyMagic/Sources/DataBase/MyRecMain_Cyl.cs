/*
 * Represents one row of the cylinder table, which has an A side and an optional B side. It turns
 * the row's columns into display cells, keeps dependent columns consistent on save, and removes
 * suiting records whose links are dropped. A static constructor resolves the field descriptors
 * once and builds a table of the columns each cylinder type must reset; _Fix_Values applies that
 * table on every insert and update. Display goes through GetCellInfo, which sends virtual fields
 * to helpers that read the A side and, when the type info reports a B side, merge B into a dual
 * cell. Updates are split in two steps: UpdateRecPre reads the suiting IDs still stored in the
 * database and UpdateRecPost compares them with the new ones, so both must run for the same record
 * with the same flags.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Article;
using KeyMagic.Sources.DataBase;
using System;
using System.Linq;
using System.Windows.Forms;
using static KeyMagic.Sources.DataBase.DbM_Cluster;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// The class is bound to TblID_Main.Cyl through p_TblID. Per-side members take a RecFlag and
    /// test its SideA bit before its SideB bit, so a flag carrying both bits is treated as side A,
    /// and one carrying neither shows a debug message and yields a fallback value.
    /// </summary>
    public class MyRecMain_Cyl : MyRecB, IMyRecMain_KeyOrCylOrSuiting, IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting, IMyRecMain_KeyOrCyl, IMyRecMain_Protect, IMyRecMain_Stu, IMyRecMain_KeyOrCylOrJourKeyOrCyl, IMyRecMain_Status, IMyMatrixRec_KeyOrCyl
    {
        #region 02 Construction

        public override TblID_Main p_TblID { get { return TblID_Main.Cyl; } }

        /// <summary>
        /// Field descriptors shared by all instances; the static constructor fills them, so they
        /// are set before any member of this class is used.
        /// </summary>
        public static MyFldMain Fld_LockSys_ID;
        public static MyFldMain Fld_SuitingA_ID;
        public static MyFldMain Fld_SuitingB_ID;
        public static MyFldMain Fld_Order_ID;
        public static MyFldMain Fld_Build_ID;
        public static MyFldMain Fld_StructA;
        public static MyFldMain Fld_StructB;
        public static MyFldMain Fld_ElecDescA;
        public static MyFldMain Fld_ElecDescB;
        public static MyFldMain Fld_RoomDescA;
        public static MyFldMain Fld_RoomDescB;
        public static MyFldMain Fld_KeyQuantityA;
        public static MyFldMain Fld_KeyQuantityB;
        public static MyFldMain Fld_CylType;
        public static MyFldMain Fld_Guid;
        public static MyFldMain Fld_Desc_VirtDisp;
        public static MyFldMain Fld_Desc_VirtDispA;
        public static MyFldMain Fld_Desc_VirtDispB;
        public static MyFldMain Fld_ContNo;
        public static MyFldMain Fld_Suiting_VirtDisp;
        public static MyFldMain Fld_SuitingA_VirtDisp;
        public static MyFldMain Fld_SuitingB_VirtDisp;
        public static MyFldMain Fld_Desc;
        public static MyFldMain Fld_Article_VirtDisp;
        public static MyFldMain Fld_DoorNo;
        public static MyFldMain Fld_Quantity;
        /// <summary>
        /// Resolved by its own initializer, which runs before the static constructor body;
        /// p_MechDesc reads its display text.
        /// </summary>
        private static MyFldMain m_Fld_Suiting_Unique_VirtDisp = MyFldMain.Get(FldID_Main.CylSuiting_Unique_VirtDisp);

        /// <summary>
        /// Looks up each descriptor by its FldID_Main and then builds m_Dict_CylType2Fld. For each
        /// cylinder type, that table lists the columns _Fix_ArticleDepVal resets, and every listed
        /// field has a case in that method's switch.
        /// </summary>
        static MyRecMain_Cyl()
        {
            Fld_LockSys_ID = MyFldMain.Get(FldID_Main.Cyl_FK_LockSys_ID);
            Fld_SuitingA_ID = MyFldMain.Get(FldID_Main.Cyl_FK_SuitingA_ID);
            Fld_SuitingB_ID = MyFldMain.Get(FldID_Main.Cyl_FK_SuitingB_ID);
            Fld_Order_ID = MyFldMain.Get(FldID_Main.Cyl_FK_Order_ID);
            Fld_Build_ID = MyFldMain.Get(FldID_Main.Cyl_FK_Build_ID);
            Fld_StructA = MyFldMain.Get(FldID_Main.Cyl_SubCont_StructA);
            Fld_StructB = MyFldMain.Get(FldID_Main.Cyl_SubCont_StructB);
            Fld_ElecDescA = MyFldMain.Get(FldID_Main.Cyl_ElecDescA);
            Fld_ElecDescB = MyFldMain.Get(FldID_Main.Cyl_ElecDescB);
            Fld_RoomDescA = MyFldMain.Get(FldID_Main.Cyl_RoomDescA);
            Fld_RoomDescB = MyFldMain.Get(FldID_Main.Cyl_RoomDescB);
            Fld_KeyQuantityA = MyFldMain.Get(FldID_Main.Cyl_KeyQuantityA);
            Fld_KeyQuantityB = MyFldMain.Get(FldID_Main.Cyl_KeyQuantityB);
            Fld_CylType = MyFldMain.Get(FldID_Main.Cyl_Type);
            Fld_Guid = MyFldMain.Get(FldID_Main.Cyl_GUID);
            Fld_Desc_VirtDisp = MyFldMain.Get(FldID_Main.Cyl_Desc_VirtDisp);
            Fld_Desc_VirtDispA = MyFldMain.Get(FldID_Main.Cyl_Desc_VirtDispA);
            Fld_Desc_VirtDispB = MyFldMain.Get(FldID_Main.Cyl_Desc_VirtDispB);
            Fld_ContNo = MyFldMain.Get(FldID_Main.Cyl_ContNo);
            Fld_Suiting_VirtDisp = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDisp);
            Fld_SuitingA_VirtDisp = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispA);
            Fld_SuitingB_VirtDisp = MyFldMain.Get(FldID_Main.Cyl_Suiting_VirtDispB);
            Fld_Desc = MyFldMain.Get(FldID_Main.Cyl_Desc);
            Fld_Article_VirtDisp = MyFldMain.Get(FldID_Main.Cyl_Article_VirtDisp);
            Fld_DoorNo = MyFldMain.Get(FldID_Main.Cyl_DoorNumber);
            Fld_Quantity = MyFldMain.Get(FldID_Main.Cyl_Quantity);

            // Each entry names the columns the type leaves unused. For example, Mech_A lists
            // ElecDescA plus the B-side suiting, structure, descriptions and key quantity;
            // Elec_A_NOT_EQUAL_B lists both suitings and both structures; MechElec_A_NOT_EQUAL_B
            // resets nothing. A type missing from this table makes _Fix_ArticleDepVal show a debug
            // message and reset nothing.
            MyDictionary<CylType, MyList<MyFldMain>> x = new MyDictionary<CylType, MyList<MyFldMain>>();
            x.Add(CylType.Mech_A, new MyList<MyFldMain>(Fld_ElecDescA, Fld_SuitingB_ID, Fld_StructB, Fld_ElecDescB, Fld_RoomDescB, Fld_KeyQuantityB));
            x.Add(CylType.Mech_A_EQUAL_B, new MyList<MyFldMain>(Fld_ElecDescA, Fld_SuitingB_ID, Fld_StructB, Fld_ElecDescB, Fld_RoomDescB, Fld_KeyQuantityB));
            x.Add(CylType.Mech_A_NOT_EQUAL_B, new MyList<MyFldMain>(Fld_ElecDescA, Fld_ElecDescB));
            x.Add(CylType.Elec_A, new MyList<MyFldMain>(Fld_SuitingA_ID, Fld_StructA, Fld_SuitingB_ID, Fld_StructB, Fld_ElecDescB, Fld_RoomDescB, Fld_KeyQuantityB));
            x.Add(CylType.Elec_A_EQUAL_B, new MyList<MyFldMain>(Fld_SuitingA_ID, Fld_StructA, Fld_SuitingB_ID, Fld_StructB, Fld_ElecDescB, Fld_RoomDescB, Fld_KeyQuantityB));
            x.Add(CylType.Elec_A_NOT_EQUAL_B, new MyList<MyFldMain>(Fld_SuitingA_ID, Fld_StructA, Fld_SuitingB_ID, Fld_StructB));
            x.Add(CylType.MechElec_A, new MyList<MyFldMain>(Fld_SuitingB_ID, Fld_StructB, Fld_ElecDescB, Fld_RoomDescB, Fld_KeyQuantityB));
            x.Add(CylType.MechElec_A_EQUAL_B, new MyList<MyFldMain>(Fld_SuitingB_ID, Fld_StructB, Fld_ElecDescB, Fld_RoomDescB, Fld_KeyQuantityB));
            x.Add(CylType.MechElec_A_NOT_EQUAL_B, new MyList<MyFldMain>());
            m_Dict_CylType2Fld = x;
        }

        //Tools
        public static MyFldB GetSuitingFld(RecFlag Flag)
        {
            // Picks the suiting foreign key column for a side. When neither side bit is set it
            // shows a debug message and falls back to the side A column.
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return Fld_SuitingA_ID;
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return Fld_SuitingB_ID;
            MyEnvironment.ShowDebugMsgBox("GetSuitingFld(): Flag not set");
            return Fld_SuitingA_ID;
        }

        /// <summary>
        /// Builds the record from a row of SQL values handed to the base record; oldSuitingIDA and
        /// oldSuitingIDB start at 0.
        /// </summary>
        public MyRecMain_Cyl(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        //Misc
        public override void SetValue<T>(MyFldB Fld, T Value)
        {
            // Either per-side suiting display field is not stored as text. Its value goes to
            // MyRecMain_Suiting.Connect_Suiting with the matching side flag, and the as cast turns
            // a non-string value into null. All other fields use the base setter.
            switch (Fld.p_FldID)
            {
                case FldID_Main.Cyl_Suiting_VirtDispA: MyRecMain_Suiting.Connect_Suiting(RecFlag.SideA, this, false, (object)Value as String); break;
                case FldID_Main.Cyl_Suiting_VirtDispB: MyRecMain_Suiting.Connect_Suiting(RecFlag.SideB, this, false, (object)Value as String); break;
                default: base.SetValue<T>(Fld, Value); break;
            }
        }
        public override Object Value_Init(MyFldB Fld)
        {
            // The container column gets its own object type: a new record starts with a MyCont_Cyl
            // built from null, and GetStruct and SetStruct work through this object.
            if (Fld.p_FldID == FldID_Main.Cyl_Container)
                return new MyCont_Cyl(null);
            return base.Value_Init(Fld);
        }
        public override Object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            // A loaded container wraps the raw column value in MyCont_Cyl; every other column uses
            // the base conversion.
            if (Fld.p_FldID == FldID_Main.Cyl_Container)
                return new MyCont_Cyl(Value);
            else
                return base.Value_ConvertFromDb(Fld, Value);
        }
        public override MyCellInfo GetCellInfo(Object o, params object[] p)
        {
            // Only MyFldMain arguments are dispatched here. Any other argument, and any field not
            // handled below, falls through to the base implementation.
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);

            if (Fld != null)
            {
                // Columns of the suiting table are shown through the suiting records linked to
                // this cylinder, not from this row.
                if (Fld.p_TblID == TblID_Main.CylSuiting)
                    return GetCellInfo_Suiting(Fld);

                switch (Fld.p_FldID)
                {
                    case FldID_Main.Cyl_Quantity:
                        {
                            // The print flags choose the source: CylQuantity wins over
                            // CylPackedQuantity when both are set, and with neither the stored
                            // quantity is shown. For example, a flag holding only
                            // CylPackedQuantity shows p_MxPackedQuantity as plain text.
                            PrintMatrix_Flag flag = p.FindParam<PrintMatrix_Flag>();
                            int q;
                            if ((flag & PrintMatrix_Flag.CylQuantity) == PrintMatrix_Flag.CylQuantity)
                                q = p_MxQuantity;
                            else if ((flag & PrintMatrix_Flag.CylPackedQuantity) == PrintMatrix_Flag.CylPackedQuantity)
                                q = p_MxPackedQuantity;
                            else
                                q = p_Quantity;
                            return new MyCellInfo(q.ToString());
                        }
                    case FldID_Main.Cyl_Desc_VirtDisp: return GetCellInfo_Desc_VirtDisp();
                    case FldID_Main.Cyl_Desc_VirtDispA: return GetCellInfo_Stu(RecFlag.SideA);
                    case FldID_Main.Cyl_Desc_VirtDispB: return GetCellInfo_Stu(RecFlag.SideB);
                    case FldID_Main.Cyl_RoomDesc_VirtDisp: return GetCellInfo_RoomDesc();
                    case FldID_Main.Cyl_ElecDesc_VirtDisp: return GetCellInfo_ElecDesc();
                    case FldID_Main.Cyl_KeyQuantity_VirtDisp:
                        {
                            PrintMatrix_Flag flag = p.FindParam<PrintMatrix_Flag>();
                            int q;
                            if ((flag & PrintMatrix_Flag.CylQuantity) == PrintMatrix_Flag.CylQuantity)
                                q = p_MxKeyQuantity;
                            else if ((flag & PrintMatrix_Flag.CylPackedQuantity) == PrintMatrix_Flag.CylPackedQuantity)
                                q = p_MxPackedKeyQuantity;
                            else
                            {
                                // With no matrix flag the stored key quantities are shown. A
                                // two-sided type yields a dual cell of A and B; a one-sided type
                                // returns the A cell marked Dual_Possible.
                                MyKeyOrCylTypeInfo Info = GetTypeInfo();
                                MyCellInfo Nfo = base.GetCellInfo(Fld_KeyQuantityA);
                                if (Info.m_HasSideB)
                                    return new MyCellInfo(Nfo, base.GetCellInfo(Fld_KeyQuantityB));
                                Nfo.m_Flags1 |= CellInfoFlag.Dual_Possible;
                                return Nfo;
                            }
                            return new MyCellInfo(q.ToString());
                        }
                    case FldID_Main.Cyl_ReminderDate:
                        // The reminder date keeps the base text but gets a Warning flag once it is
                        // at or before the current local time.
                        return new MyCellInfo(base.GetCellInfo(Fld).m_Text1, GetValue<DateTime>(Fld) <= DateTime.Now ? CellInfoFlag.Warning : 0);
                    // Passes the suiting class's unique display field to GetCellInfo_Suiting,
                    // where the field's FldID decides which branch runs.
                    case FldID_Main.Cyl_Suiting_VirtDisp: return GetCellInfo_Suiting(MyRecMain_Suiting.Fld_CylSuiting_Unique_VirtDisp);
                    // The per-side suiting displays pass QueryB and QueryC rather than SideA and
                    // SideB. The suiting, electronic description and structure that
                    // GetCellInfo_Stu picks depend on the side bits those flags carry.
                    case FldID_Main.Cyl_Suiting_VirtDispA: return GetCellInfo_Stu(RecFlag.QueryB);
                    case FldID_Main.Cyl_Suiting_VirtDispB: return GetCellInfo_Stu(RecFlag.QueryC);
                    case FldID_Main.Cyl_Article_VirtDisp:
                        {
                            // Format and culture come from the params. ArtItem is read once into a
                            // local because every read of that property calls MyArtItem.New_ByRec.
                            Tuple<ArtInfoStrFormat, MyCult> t = p.FindParam2<ArtInfoStrFormat, MyCult>();
                            MyArtItem Item = ArtItem;
                            return new MyCellInfo(Item.Format_Text(t.Item1, t.Item2), Item.StatusImg);
                        }
                    case FldID_Main.Cyl_LockSys_VirtDisp: return new MyCellInfo(MyRecMain_LockSys.FormatDispText(this));
                }
            }

            return base.GetCellInfo(o, p);
        }
        /// <summary>
        /// Gathers one side's inputs and lets the lock system's MyStu format the structure cell.
        /// When no suiting is linked for that side, the suiting type is Undefined and both
        /// structures are null. Otherwise it passes the suiting's type and structure together with
        /// this cylinder's own structure for that side, taken from the container.
        /// </summary>
        public MyCellInfo GetCellInfo_Stu(RecFlag Flag)
        {
            MyRecMain_Suiting Suiting = GetForeignRec_Suiting(Flag);
            String ElecDesc = GetElecDesc(Flag);
            MyKeyOrCylTypeInfo Info = MyKeyOrCylTypeInfo.GetCylType(p_CylType);
            if (Suiting == null)
                return p_Stu.GetCellInfo_Cyl_ByValues(p_LockSysID, Info, Flag, SuitingType.Undefined, null, null, ElecDesc);
            else
                return p_Stu.GetCellInfo_Cyl_ByValues(p_LockSysID, Info, Flag, Suiting.p_SuitingType, Suiting.p_Struct, GetStruct(Flag), ElecDesc);
        }
        /// <summary>
        /// One-sided types show side A only; two-sided types get a dual cell of A and B. Unlike the
        /// key quantity cell, the one-sided result is not marked Dual_Possible.
        /// </summary>
        private MyCellInfo GetCellInfo_Desc_VirtDisp()
        {
            MyCellInfo Nfo = GetCellInfo_Stu(RecFlag.SideA);
            MyKeyOrCylTypeInfo Info = GetTypeInfo();
            if (Info.m_HasSideB)
                return new MyCellInfo(Nfo, GetCellInfo_Stu(RecFlag.SideB));
            return Nfo;
        }
        private MyCellInfo GetCellInfo_Suiting(MyFldMain Fld, params object[] p)
        {
            MyKeyOrCylTypeInfo Info = GetTypeInfo();
            // Types whose info reports no mechanical part show an empty cell for every suiting
            // column.
            if (Info.m_HasMech == false)
                return MyCellInfo.Empty;
            // The unique display is built from the per-side structure cells of this record,
            // queried with QueryB and QueryC, not from a suiting column.
            if (Fld.p_FldID == FldID_Main.CylSuiting_Unique_VirtDisp)
            {
                MyCellInfo NfoA = GetCellInfo_Stu(RecFlag.QueryB);
                if (Info.m_HasSideB)
                    return new MyCellInfo(NfoA, GetCellInfo_Stu(RecFlag.QueryC));
                return NfoA;
            }
            // Any other suiting column is read from the suiting record linked to each side, and an
            // unlinked side shows MyCellInfo.Empty. A one-sided result is flagged Dual_Possible.
            MyRecMain_Suiting S = GetForeignRec_Suiting(RecFlag.SideA);
            MyCellInfo NfoA1 = S == null ? MyCellInfo.Empty : S.GetCellInfo(Fld, p);
            if (Info.m_HasSideB)
            {
                MyRecMain_Suiting S2 = GetForeignRec_Suiting(RecFlag.SideB);
                MyCellInfo NfoB = S2 == null ? MyCellInfo.Empty : S2.GetCellInfo(Fld, p);
                return new MyCellInfo(NfoA1, NfoB);
            }
            NfoA1.m_Flags1 |= CellInfoFlag.Dual_Possible;
            return NfoA1;
        }
        private MyCellInfo GetCellInfo_RoomDesc()
        {
            // The stored B room description is displayed only when the type has a B side;
            // otherwise only side A is shown.
            MyKeyOrCylTypeInfo Info = GetTypeInfo();
            MyCellInfo Nfo = base.GetCellInfo(Fld_RoomDescA);

            if (Info.m_HasSideB)
                return new MyCellInfo(Nfo, base.GetCellInfo(Fld_RoomDescB));
            return Nfo;
        }
        private MyCellInfo GetCellInfo_ElecDesc()
        {
            // Same rule as the room description: the B value joins a dual cell only for two-sided
            // types.
            MyKeyOrCylTypeInfo Info = GetTypeInfo();
            MyCellInfo Nfo = base.GetCellInfo(Fld_ElecDescA);

            if (Info.m_HasSideB)
                return new MyCellInfo(Nfo, base.GetCellInfo(Fld_ElecDescB));
            return Nfo;
        }





        #endregion

        #region Matrix
        /// <summary>
        /// The matrix members are auto-properties with no column behind them. They hold values in
        /// memory only; GetCellInfo reads the quantities when print flags request them.
        /// </summary>
        public MxRecType p_MxRecType { get { return CommonControls.MxRecType.Cyl; } }
        /// <summary>
        /// Only IsMxCylSideB is read in this class: Matrix_GetForeignRec_Suiting uses side B when
        /// it is true and side A otherwise.
        /// </summary>
        public bool IsMxCylSideA { get; set; }
        public bool IsMxCylSideB { get; set; }
        public int p_MxQuantity { get; set; }
        public int p_MxKeyQuantity { get; set; }
        public int p_MxPackedQuantity { get; set; }
        public int p_MxPackedKeyQuantity { get; set; }
        #endregion

        #region Foreign Rec
        /// <summary>
        /// Cast with as, so a foreign record of another type yields null, the same as no link.
        /// </summary>
        public MyRecMain_LockSys GetForeignRec_LockSys() { return GetForeignRec(Fld_LockSys_ID) as MyRecMain_LockSys; }
        public MyRecMain_Suiting GetForeignRec_Suiting(MyFldMain ForeignFld)
        {
            // Accepts either the foreign key column or the virtual display column of a side. Any
            // other field shows a debug message and returns null.
            switch (ForeignFld.p_FldID)
            {
                case FldID_Main.Cyl_FK_SuitingA_ID:
                case FldID_Main.Cyl_Suiting_VirtDispA: return GetForeignRec(Fld_SuitingA_ID) as MyRecMain_Suiting;
                case FldID_Main.Cyl_FK_SuitingB_ID:
                case FldID_Main.Cyl_Suiting_VirtDispB: return GetForeignRec(Fld_SuitingB_ID) as MyRecMain_Suiting;
            }
            MyEnvironment.ShowDebugMsgBox(string.Format("Unknown: {0}", ForeignFld));
            return null;
        }
        public MyRecMain_Suiting GetForeignRec_Suiting(RecFlag Flag)
        {
            // Side A wins when both bits are set; with neither bit set the method shows a debug
            // message and returns null.
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return GetForeignRec(Fld_SuitingA_ID) as MyRecMain_Suiting;
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return GetForeignRec(Fld_SuitingB_ID) as MyRecMain_Suiting;
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: QrySideX not set");
            return null;
        }

        public IMyMatrixRec_Suiting Matrix_GetForeignRec_Suiting()
        {
            return GetForeignRec_Suiting(IsMxCylSideB ? RecFlag.SideB : RecFlag.SideA);
        }
        #endregion

        #region Insert / Update / Delete
        public override void InsertRecPre(InsFlag flag)
        {
            // Before the first save, an invalid user sort key is replaced by one from
            // EnsureSortKey_Last(0) on the cylinder table, and then dependent values are fixed as
            // on update.
            if (MyUserSort.IsValid(p_SortKey) == false)
            {
                MyEnvironment.ShowDebugMsgBox("User defined sort key not valid");
                p_SortKey = MyTblMain.p_Cyl.EnsureSortKey_Last(0);
            }
            _Fix_Values();
        }


        public void Load_OldSuitingID(out int OldSuitingID_A, out int OldSuitingID_B)
        {
            // Reads the suiting IDs stored for this row's primary key directly from the database,
            // so it sees the values from before the pending update rather than the in-memory ones.
            Object[] O = DbM_Cluster.M.ExecuteReader_Value(MyDbB.SqlFormat("SELECT {0}, {1} FROM {2} WHERE {3} = {4}", Fld_SuitingA_ID, Fld_SuitingB_ID, p_Tbl, p_Tbl.p_PrimaryKey, p_ID));
            // Both outputs stay 0 unless exactly two values come back. Each one also stays 0 when
            // its value is not an Int32, such as a database null.
            OldSuitingID_A = OldSuitingID_B = 0;
            if (O != null&&O.Length == 2)
            {
                if (O[0].GetType() == typeof(Int32)) OldSuitingID_A = (Int32)O[0];
                if (O[1].GetType() == typeof(Int32)) OldSuitingID_B = (Int32)O[1];
            }
        }
        /// <summary>
        /// Carry the stored suiting IDs from UpdateRecPre to UpdateRecPost; they are refreshed only
        /// when cleanup is enabled.
        /// </summary>
        int oldSuitingIDA, oldSuitingIDB;
        private void CleanUp_Suiting(int OldSuitingID, int NewSuitingID)
        {
            // Deletes a suiting this cylinder no longer points to, but only if the suiting allows
            // automatic deletion. Nothing happens when there was no old link (0) or the link is
            // unchanged. Example: old 17 and new 0 loads suiting 17 and deletes it only if
            // CanAutoDeleteSuiting returns true; a suiting that cannot be loaded is left alone.
            if (OldSuitingID == 0 || OldSuitingID == NewSuitingID) return;
            MyRecMain_Suiting Suiting = DbM_Cluster.M.LoadRec_ByPrimaryId<MyRecMain_Suiting>(OldSuitingID);
            if (Suiting != null && Suiting.CanAutoDeleteSuiting() == true)
                Suiting.DeleteRec();
        }
        public override void UpdateRecPre(UpdFlag flag)
        {
            // _Fix_Values can set a suiting ID to 0 for the current type, for example when the
            // type has no B side, and UpdateRecPost then treats that ID as dropped.
            _Fix_Values();
            if (MyDbB.IsUpdFlagSet(flag, UpdFlag.No_CleanUpSuiting) == false)
            {
                Load_OldSuitingID(out oldSuitingIDA, out oldSuitingIDB);
            }
        }
        public override void UpdateRecPost(UpdFlag flag)
        {
            // Compares each side's previously stored ID with the current one and cleans up the
            // side that changed. When No_CleanUpSuiting is set, the suitings are left untouched.
            if (MyDbB.IsUpdFlagSet(flag, UpdFlag.No_CleanUpSuiting) == false)
            {
                CleanUp_Suiting(oldSuitingIDA, GetForeignID(Fld_SuitingA_ID));
                CleanUp_Suiting(oldSuitingIDB, GetForeignID(Fld_SuitingB_ID));
            }
        }

        public override DeleteState CanDelete()
        {
            // A protected cylinder is refused before the base checks run.
            if (p_ProtectType == ProtectType.Protected)
                return DeleteState.Protect;
            return base.CanDelete();
        }
        public override void DeleteStep_Post()
        {
            // After deletion, each linked suiting is passed with a new ID of 0, so any nonzero
            // link is considered for automatic deletion.
            CleanUp_Suiting(GetForeignID(Fld_SuitingA_ID), 0);
            CleanUp_Suiting(GetForeignID(Fld_SuitingB_ID), 0);
        }
        #endregion

        #region LocalTools

        private void _Fix_Values()
        {
            // Runs the type-dependent reset first and then uppercases both electronic
            // descriptions, so descriptions the reset cleared stay empty.
            _Fix_ArticleDepVal();
            p_ElecDescA = p_ElecDescA.ToUpper();
            p_ElecDescB = p_ElecDescB.ToUpper();
        }

        static MyDictionary<CylType, MyList<MyFldMain>> m_Dict_CylType2Fld;
        private void _Fix_ArticleDepVal()
        {
            // The article may adjust the cylinder type first, and the lookup below uses the
            // resulting type. Every listed column is then reset: descriptions to an empty string,
            // suiting IDs and the B key quantity to 0, and structures to an empty MyCont_Struct.
            ArtItem.Art.Fix_CylType(this);

            MyList<MyFldMain> Fld_InUsed_ForCylType;

            if (m_Dict_CylType2Fld.TryGetValue(p_CylType, out Fld_InUsed_ForCylType) == true)
            {
                foreach (MyFldMain t in Fld_InUsed_ForCylType)
                {
                    Object tmp = null;
                    switch (t.p_FldID)
                    {
                        case FldID_Main.Cyl_ElecDescA:
                        case FldID_Main.Cyl_ElecDescB:
                        case FldID_Main.Cyl_RoomDescB:
                            tmp = string.Empty;
                            break;
                        case FldID_Main.Cyl_FK_SuitingA_ID:
                        case FldID_Main.Cyl_FK_SuitingB_ID:
                            tmp = 0;
                            break;
                        case FldID_Main.Cyl_SubCont_StructA:
                        case FldID_Main.Cyl_SubCont_StructB:
                            tmp = MyCont_Struct.New(StuObjType.Empty);
                            break;
                        case FldID_Main.Cyl_KeyQuantityB:
                            tmp = 0;
                            break;
                        default:
                            // A listed field without a reset value is reported and skipped, since
                            // tmp stays null.
                            CommonClasses.MyEnvironment.ShowDebugMsgBox(string.Format("Fld not supported: {0}", t));
                            break;
                    }
                    // None of the reset fields is a per-side suiting display field, so the
                    // overridden SetValue passes them to the base setter.
                    if (tmp != null) SetValue(t, tmp);
                }
            }
            else CommonClasses.MyEnvironment.ShowDebugMsgBox("Should not happen");
        }
        #endregion

        #region IMyRecMain_Stu
        /// <summary>
        /// The status connection ID is the building ID; both names read and write the same column.
        /// </summary>
        public int p_StatConID
        {
            get { return p_BuildID; }
            set { p_BuildID = value; }
        }
        #endregion

        #region IMyRecMain_Status
        public MyDbMaster<TblID_Main, FldID_Main>.MyRecB GetConRec()
        {
            // The connected record is the foreign record on the building table.
            return GetForeignRec(MyTblMain.p_Build);
        }
        #endregion

        #region IMyRecMain_KeyOrCyl

        public bool SetStatus(Status s)
        {
            // Writes only on a real change, stamping the current time and the logged-in user's
            // name, and then returns true. An unchanged status returns false and leaves the stamps
            // as they were.
            if (p_Status != s)
            {
                p_Status = s;
                p_LastStatUpd = DateTime.Now;
                p_LastStatUser = DbM_Cluster.M.p_Rec_User.p_LastLoginName;
                return true;
            }
            return false;
        }

        public bool SetStatus_Ordered()
        {
            return SetStatus(Status.Cyl_Ordered);
        }

        #endregion

        #region IMyRecMain_Protect
        public ProtectType p_ProtectType
        {
            get { return GetValue<ProtectType>(FldID_Main.Cyl_ProtectType); }
            set { SetValue(FldID_Main.Cyl_ProtectType, value); }
        }

        public bool SetProtectType(ProtectType pt)
        {
            // Returns whether the protection type actually changed; an equal value is not written
            // again.
            if (p_ProtectType != pt)
            {
                p_ProtectType = pt;
                return true;
            }
            return false;
        }
        #endregion

        #region IMyRecMain_KeyOrCylOrJourKeyOrCyl
        public IMyRecMain_Jour NewJour(Status StatOld, MyRecB Build)
        {
            // The caller passes the status from before the change, while p_StatusNew reads the
            // current p_Status, so the transition is recorded only when this runs after the status
            // was set. ConID is 0 when no building is given.
            MyRecMain_JourCyl J = DbM_Cluster.M.NewRec<MyRecMain_JourCyl>();
            J.p_MainID = p_ID;
            J.p_ConID = Build == null ? 0 : Build.p_ID;
            J.p_StatusOld = StatOld;
            J.p_StatusNew = p_Status;
            J.p_StatUser = DbP_Cluster.User_LoggedIn_Name;
            J.p_Date = DateTime.Now;

            // Copies each non-virtual column mapped for the journal table. Building columns come
            // from the Build argument, suiting columns come from side A into m_FldA and from side
            // B into m_FldB, and every other column comes from this record.
            foreach (var p in MyJourInfo.m_Dict_Orig2Jour[J.p_TblID].Where(p => p.Key.p_IsVirtual == false))
            {
                MyRecB R = null;
                MyRecB R2 = null;
                switch (p.Key.p_TblID)
                {
                    case TblID_Main.Build: R = Build; break;
                    case TblID_Main.CylSuiting: R = GetForeignRec_Suiting(RecFlag.SideA); R2 = GetForeignRec_Suiting(RecFlag.SideB); break;
                    default: R = this; break;
                }
                // A mapping with no A target is always reported. A missing B target is reported
                // only when a side B suiting exists, and null sources are skipped.
                if (p.Value.m_FldA == null)
                    MyEnvironment.ShowDebugMsgBox(string.Format("Check Fld: {0}", p.Key));
                else if (R != null)
                    J.CpyFld_NoNull(R, p.Key, p.Value.m_FldA);
                if (p.Value.m_FldB == null)
                {
                    if (R2 != null) MyEnvironment.ShowDebugMsgBox(string.Format("Check Fld: {0}", p.Key));
                }
                else if (R2 != null) J.CpyFld_NoNull(R2, p.Key, p.Value.m_FldB);
            }

            return J;
        }
        #endregion

        #region Spalten

        public String p_ElecDescA { get { return GetValue<String>(Fld_ElecDescA); } set { SetValue<String>(Fld_ElecDescA, value); } }
        public String p_ElecDescB { get { return GetValue<String>(Fld_ElecDescB); } set { SetValue<String>(Fld_ElecDescB, value); } }

        public String GetElecDesc(RecFlag Flag)
        {
            // Returns an empty string, after a debug message, when neither side bit is set.
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return p_ElecDescA;
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return p_ElecDescB;
            MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
            return String.Empty;
        }
        public void SetElecDesc(RecFlag Flag, String ElecDesc)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                p_ElecDescA = ElecDesc;
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                p_ElecDescB = ElecDesc;
            else
                MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
        }

        /// <summary>
        /// The mechanical description is the display text of the unique suiting virtual field.
        /// </summary>
        public String p_MechDesc { get { return GetText_Disp(m_Fld_Suiting_Unique_VirtDisp); } }

        /// <summary>
        /// A cylinder record always answers false here.
        /// </summary>
        public bool p_IsKey { get { return false; } }

        public Int32 p_LockSysID { get { return GetValue<Int32>(Fld_LockSys_ID); } set { SetValue(Fld_LockSys_ID, value); } }

        public Int32 GetSuitingID(MyFldMain Fld)
        {
            // Unlike the other per-side helpers, an unknown field here opens a regular MessageBox
            // instead of a debug box, and returns 0.
            switch (Fld.p_FldID)
            {
                case FldID_Main.Cyl_FK_SuitingA_ID:
                case FldID_Main.Cyl_FK_SuitingB_ID: return GetValue<Int32>(Fld);
                default: MessageBox.Show(String.Format("Fld unknown: {0}", Fld)); return 0;
            }
        }

        public Int32 p_SuitingA_ID { get { return GetValue<Int32>(Fld_SuitingA_ID); } set { SetValue(Fld_SuitingA_ID, value); } }
        public Int32 p_SuitingB_ID { get { return GetValue<Int32>(Fld_SuitingB_ID); } set { SetValue(Fld_SuitingB_ID, value); } }

        public void SetSuitingID(MyFldMain Fld, Int32 ID)
        {
            // Only the two suiting foreign key columns can be written this way; any other field
            // shows a debug message and nothing is stored.
            switch (Fld.p_FldID)
            {
                case FldID_Main.Cyl_FK_SuitingA_ID:
                case FldID_Main.Cyl_FK_SuitingB_ID: SetValue(Fld, ID); break;
                default: MyEnvironment.ShowDebugMsgBox(String.Format("Fld unknown: {0}", Fld)); break;
            }
        }

        public Int32 GetSuitingID(RecFlag Flag)
        {
            // Returns 0 for a flag without a side bit, the same value as an unlinked side.
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return GetValue<Int32>(Fld_SuitingA_ID);
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return GetValue<Int32>(Fld_SuitingB_ID);
            MyEnvironment.ShowDebugMsgBox("GetSuitingID(): Flag not set");
            return 0;
        }
        public void SetSuitingID(RecFlag Flag, Int32 ID)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                SetValue(Fld_SuitingA_ID, ID);
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                SetValue(Fld_SuitingB_ID, ID);
            else
                MyEnvironment.ShowDebugMsgBox("SetSuitingID(): Flag not set");
        }

        public Int32 GetKeyQuantity(RecFlag Flag)
        {
            // Side A reads KeyQuantityA and side B reads KeyQuantityB; with no side bit set it
            // returns 0.
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                return GetValue<Int32>(Fld_KeyQuantityA);
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                return GetValue<Int32>(Fld_KeyQuantityB);
            MyEnvironment.ShowDebugMsgBox("GetKeyQuantity(): Flag not set");
            return 0;
        }
        public void SetKeyQuantity(RecFlag Flag, int Quantity)
        {
            if (DbM_Common.IsFlagSet(Flag, RecFlag.SideA))
                SetValue(Fld_KeyQuantityA, Quantity);
            else if (DbM_Common.IsFlagSet(Flag, RecFlag.SideB))
                SetValue(Fld_KeyQuantityB, Quantity);
            else
                MyEnvironment.ShowDebugMsgBox("SetKeyQuantity(): Flag not set");
        }

        public Int32 p_OrderID { get { return GetValue<Int32>(FldID_Main.Cyl_FK_Order_ID); } set { SetValue(FldID_Main.Cyl_FK_Order_ID, value); } }
        public Int32 p_BuildID { get { return GetValue<Int32>(FldID_Main.Cyl_FK_Build_ID); } set { SetValue(FldID_Main.Cyl_FK_Build_ID, value); } }
        public DateTime p_ReminderDate { get { return GetValue<DateTime>(FldID_Main.Cyl_ReminderDate); } set { SetValue(FldID_Main.Cyl_ReminderDate, value); } }
        public Status p_Status { get { return GetValue<Status>(FldID_Main.Cyl_Status); } set { SetValue(FldID_Main.Cyl_Status, value); } }
        public DateTime p_LastStatUpd { get { return GetValue<DateTime>(FldID_Main.Cyl_LastStatUpd); } set { SetValue(FldID_Main.Cyl_LastStatUpd, value); } }
        public string p_LastStatUser { get { return GetValue<string>(FldID_Main.Cyl_LastStatUser); } set { SetValue(FldID_Main.Cyl_LastStatUser, value); } }
        public Int32 p_Quantity { get { return GetValue<Int32>(FldID_Main.Cyl_Quantity); } set { SetValue(FldID_Main.Cyl_Quantity, value); } }
        public Int32 p_KeyQuantityA { get { return GetValue<Int32>(FldID_Main.Cyl_KeyQuantityA); } set { SetValue(FldID_Main.Cyl_KeyQuantityA, value); } }
        public Int32 p_KeyQuantityB { get { return GetValue<Int32>(FldID_Main.Cyl_KeyQuantityB); } set { SetValue(FldID_Main.Cyl_KeyQuantityB, value); } }
        /// <summary>
        /// Computed on each read through GetCellInfo; these virtual descriptions have no setter.
        /// </summary>
        public String p_Desc_VirtDispA { get { return GetCellInfo(Fld_Desc_VirtDispA).m_Text1; } }
        public String p_Desc_VirtDispB { get { return GetCellInfo(Fld_Desc_VirtDispB).m_Text1; } }
        public String p_Desc { get { return GetValue<String>(Fld_Desc); } set { SetValue(Fld_Desc, value); } }
        public string p_DoorNumber { get { return GetValue<string>(FldID_Main.Cyl_DoorNumber); } set { SetValue(FldID_Main.Cyl_DoorNumber, value); } }
        public String p_RoomDescA { get { return GetValue<String>(Fld_RoomDescA); } set { SetValue(Fld_RoomDescA, value); } }
        public String p_RoomDescB { get { return GetValue<String>(Fld_RoomDescB); } set { SetValue(Fld_RoomDescB, value); } }
        public String p_ContNo { get { return GetValue<String>(Fld_ContNo); } set { SetValue(Fld_ContNo, value); } }
        public String p_SuitingA_VirtDisp { get { return GetText_Disp(Fld_SuitingA_VirtDisp); } }
        public String p_SuitingB_VirtDisp { get { return GetText_Disp(Fld_SuitingB_VirtDisp); } }
        /// <summary>
        /// Every read calls MyArtItem.New_ByRec with this record, so callers that need the item
        /// more than once keep it in a local.
        /// </summary>
        public MyArtItem ArtItem { get { return MyArtItem.New_ByRec(this); } }
        public String p_Article { get { return GetValue<String>(FldID_Main.Cyl_Article); } set { SetValue(FldID_Main.Cyl_Article, value); } }
        public Guid p_Guid { get { return GetValue<Guid>(Fld_Guid); } set { SetValue(Fld_Guid, value); } }
        public string p_Article_Disp { get { return ArtItem.Format_Text(ArtInfoStrFormat.Disp_Art_With_Options); } }
        /// <summary>
        /// The article type returned by GetArticle_Order is discarded; only the text and the
        /// changed flag are passed back.
        /// </summary>
        public String GetArticle_ForOrder(out Boolean changed) { KeyMagic.Sources.Article.ArtType m; return MyArtItem.GetArticle_Order(this, out changed, out m); }
        public String p_Note { get { return GetValue<String>(FldID_Main.Cyl_Note); } set { SetValue(FldID_Main.Cyl_Note, value); } }
        public CylType p_CylType { get { return GetValue<CylType>(Fld_CylType); } set { SetValue(Fld_CylType, value); } }
        public MyKeyOrCylTypeInfo GetTypeInfo() { return MyKeyOrCylTypeInfo.GetCylType(p_CylType); }
        /// <summary>
        /// Valid when the structure cell's validation code is OK and its text is not empty. Null
        /// params are passed because the description cells read none.
        /// </summary>
        public bool IsValid_VirtDescA
        {
            get
            {
                MyCellInfo c = GetCellInfo(Fld_Desc_VirtDispA, null);
                return c.ParamAs<MyStuCellInfoParam>().m_ValidCode == StuValidCode.OK && String.IsNullOrEmpty(c.m_Text1) == false;
            }
        }
        public bool IsValid_VirtDescB
        {
            get
            {
                // A one-sided type has nothing to check on side B and counts as valid.
                if (GetTypeInfo().m_HasSideB == true)
                {
                    MyCellInfo c = GetCellInfo(Fld_Desc_VirtDispB, null);
                    return c.ParamAs<MyStuCellInfoParam>().m_ValidCode == StuValidCode.OK && String.IsNullOrEmpty(c.m_Text1) == false;
                }
                return true;
            }
        }
        public DateTime p_ImportDate { get { return GetValue<DateTime>(FldID_Main.Cyl_ImportDate); } set { SetValue(FldID_Main.Cyl_ImportDate, value); } }
        public String p_SortKey { get { return GetValue<String>(FldID_Main.Cyl_SortKey); } set { SetValue(FldID_Main.Cyl_SortKey, value); } }
        public MyCont_Cyl p_Container { get { return GetValue<MyCont_Cyl>(FldID_Main.Cyl_Container); } set { SetValue(FldID_Main.Cyl_Container, value); } }

        public MyStu p_Stu
        {
            get
            {
                // Structures are formatted by the linked lock system's MyStu; with no lock system
                // an empty MyStu is used instead.
                MyRecMain_LockSys LockSys = GetForeignRec_LockSys();
                if (LockSys == null) return MyStu.NewEmpty();
                return LockSys.p_Stu;
            }
        }
        /// <summary>
        /// Per-side structures are kept inside the container object, reached through p_Container,
        /// and are not read through a separate column accessor.
        /// </summary>
        public MyCont_Struct GetStruct(RecFlag Flag) { return p_Container.GetStruct(Flag); }
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct) { p_Container.SetStruct(Flag, Struct); }
        #endregion
    }
}
