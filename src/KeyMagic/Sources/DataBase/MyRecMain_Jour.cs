/*
 * Defines journal records for orders and cylinders, plus the containers that hold their nested
 * values. The record classes expose typed properties that read and write fixed field IDs through
 * GetValue and SetValue. Value_Init and Value_ConvertFromDb build a container object from the raw
 * database value. GetCellInfo maps a field of an original table to its journal counterpart through
 * MyJourInfo.m_Dict_Orig2Jour, and a mapping with two journal fields becomes a two-part cell. For
 * cylinders, lock-system data lives in a MyStu value, and four side-specific structs sit in
 * MyCont_JourCyl, which loads and saves them as nested items of its flat tree.
 */
using CommonClasses;
using CommonControls;
using System;
using System.Data;
using System.Linq;
using System.Text;
using static KeyMagic.Sources.DataBase.DbM_Common;
using static KeyMagic.Sources.DataBase.MyRecMain_LockSys;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// Journal entry for an order, with properties mapped onto the JourOrd_* fields.
    /// </summary>
    public class MyRecMain_JourOrd : MyRecB, IMyRecMain_Jour
    {
        public override TblID_Main p_TblID { get { return TblID_Main.JourOrd; } }

        /// <summary>
        /// Resolved once when the class is initialised, so callers can pass the order foreign key
        /// as a field object without looking it up again.
        /// </summary>
        public static MyFldMain Fld_Order_ID = MyFldMain.Get(FldID_Main.JourOrd_FK_Order_ID);

        public MyRecMain_JourOrd(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// The container field starts as an empty MyCont_JourOrd built from a null flat tree. Every
        /// other field gets the base default.
        /// </summary>
        public override object Value_Init(MyFldB Fld)
        {
            return (Fld.p_FldID == FldID_Main.JourOrd_Container) ? new MyCont_JourOrd(null) : base.Value_Init(Fld);
        }

        /// <summary>
        /// For the container field, the raw database value is handed to the MyCont_JourOrd
        /// constructor instead of going through the base conversion.
        /// </summary>
        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            return (Fld.p_FldID == FldID_Main.JourOrd_Container) ? new MyCont_JourOrd(Value) : base.Value_ConvertFromDb(Fld, Value);
        }

        /// <summary>
        /// Resolves which field a grid cell shows. A field of a journal table is used as is. A
        /// field of the original order table is translated through the journal mapping of this
        /// record's table.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);
            if (Fld == null) return MyCellInfo.Error;
            MyFldMain fldVirt;
            if (Fld.p_Tbl.p_IsJour) fldVirt = Fld;
            else {
                MyJourAB Pair;
                // Only a mapping to a single journal field (m_FldB is null) is shown. An unmapped
                // field, or one mapped to a pair, gives an empty cell, because this class builds
                // no two-part cells.
                if (MyJourInfo.m_Dict_Orig2Jour[this.p_Tbl.p_TblID].TryGetValue(Fld, out Pair) && (Pair.m_FldB == null)) fldVirt = Pair.m_FldA;
                else return MyCellInfo.Empty;
            }
            return base.GetCellInfo(fldVirt, p);
        }

        /// <summary>
        /// Backed by the order foreign key, so setting it changes which order the entry belongs to.
        /// </summary>
        public int p_MainID { get { return GetValue<int>(FldID_Main.JourOrd_FK_Order_ID); } set { SetValue(FldID_Main.JourOrd_FK_Order_ID, value); } }
        /// <summary>
        /// Plain auto-property, not backed by any record field, so its value is not read from or
        /// written to the record's stored values.
        /// </summary>
        public int p_ConID { get; set; }

        public DateTime p_ImportDate { get { return GetValue<DateTime>(FldID_Main.JourOrd_ImportDate); } set { SetValue(FldID_Main.JourOrd_ImportDate, value); } }

        public Status p_StatusOld { get { return GetValue<Status>(FldID_Main.JourOrd_StatusOld); } set { SetValue(FldID_Main.JourOrd_StatusOld, value); } }
        public Status p_StatusNew { get { return GetValue<Status>(FldID_Main.JourOrd_StatusNew); } set { SetValue(FldID_Main.JourOrd_StatusNew, value); } }
        public string p_StatUser { get { return GetValue<string>(FldID_Main.JourOrd_StatUser); } set { SetValue(FldID_Main.JourOrd_StatUser, value); } }

        public DateTime p_Date { get { return GetValue<DateTime>(FldID_Main.JourOrd_Date); } set { SetValue(FldID_Main.JourOrd_Date, value); } }
        public ShipmentType p_ShipmentType { get { return GetValue<ShipmentType>(FldID_Main.JourOrd_Order_ShipmentType); } set { SetValue(FldID_Main.JourOrd_Order_ShipmentType, value); } }
    }

    /// <summary>
    /// Container stored in the JourOrd_Container field; holds values kept in the flat tree instead
    /// of in their own columns.
    /// </summary>
    public class MyCont_JourOrd : MyContB
    {
        public override MyTblB p_Tbl { get { return MyTblMain.p_JourOrd; } }

        public MyCont_JourOrd(object FlatTree) : base(FlatTree) { }

        /// <summary>
        /// A new entry records the current user's last login name as JourOrd_LastUser. All other
        /// fields fall back to the base default.
        /// </summary>
        public override object InitValue(MyFldB Fld) {
            switch (Fld.p_FldID) {
            case FldID_Main.JourOrd_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
            }
            return base.InitValue(Fld);
        }
    }

    /// <summary>
    /// Journal entry for a cylinder. Besides stored fields, it exposes virtual display fields
    /// derived from its MyStu lock-system info, its type info and the side structs in its
    /// container.
    /// </summary>
    public class MyRecMain_JourCyl : MyRecB, IMyRecMain_Jour, IMyRecMain_JourKeyOrCyl, IMyRecMain_Stu, IMyRecMain_KeyOrCylOrJourKeyOrCyl, IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting
    {

        public override TblID_Main p_TblID { get { return TblID_Main.JourCyl; } }
        /// <summary>
        /// Filled by the static constructor and used by the side-dependent getters and cell
        /// builders below.
        /// </summary>
        public static MyFldMain Fld_Cyl_RoomDescA, Fld_Cyl_RoomDescB, Fld_Cyl_ElecDescA, Fld_Cyl_ElecDescB, Fld_Build_RoomDescA, Fld_Build_RoomDescB;
        public static MyFldMain Fld_CylSuiting_TypeA, Fld_CylSuiting_TypeB;
        public static MyFldMain Fld_Cyl_LockSys_ID;
        public static MyFldMain Fld_Cyl_ID;

        static MyRecMain_JourCyl() {
            Fld_Cyl_ElecDescA = MyFldMain.Get(FldID_Main.JourCyl_Cyl_ElecDescA);
            Fld_Cyl_ElecDescB = MyFldMain.Get(FldID_Main.JourCyl_Cyl_ElecDescB);
            Fld_Cyl_RoomDescA = MyFldMain.Get(FldID_Main.JourCyl_Cyl_RoomDescA);
            Fld_Cyl_RoomDescB = MyFldMain.Get(FldID_Main.JourCyl_Cyl_RoomDescB);
            Fld_Build_RoomDescA = MyFldMain.Get(FldID_Main.JourCyl_Build_RoomDescA);
            Fld_Build_RoomDescB = MyFldMain.Get(FldID_Main.JourCyl_Build_RoomDescB);

            Fld_CylSuiting_TypeA = MyFldMain.Get(FldID_Main.JourCyl_CylSuiting_TypeA);
            Fld_CylSuiting_TypeB = MyFldMain.Get(FldID_Main.JourCyl_CylSuiting_TypeB);
            
            // Unlike the other fields here, this one belongs to the Cyl table, not JourCyl.
            // GetForeignRec_LockSys passes it to the foreign-record lookup.
            Fld_Cyl_LockSys_ID = MyFldMain.Get(FldID_Main.Cyl_FK_LockSys_ID);
            Fld_Cyl_ID = MyFldMain.Get(FldID_Main.JourCyl_FK_Cyl_ID);
        }

        public MyRecMain_JourCyl(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// LockSys_Info accepts only values that MyStu.IsType recognises. Other fields use the base
        /// validation.
        /// </summary>
        public override bool Value_Validate(MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.JourCyl_LockSys_Info) return MyStu.IsType(Value);
            return base.Value_Validate(Fld, Value);
        }

        /// <summary>
        /// A new record gets an empty container and an empty MyStu, so p_Container and p_Stu have
        /// objects to work on before anything is loaded.
        /// </summary>
        public override object Value_Init(MyFldB Fld)
        {
            switch (Fld.p_FldID) {
            case FldID_Main.JourCyl_Container: return new MyCont_JourCyl(null);
            case FldID_Main.JourCyl_LockSys_Info: return MyStu.NewEmpty();
            }
            return base.Value_Init(Fld);
        }

        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            switch (Fld.p_FldID) {
            case FldID_Main.JourCyl_Container: return new MyCont_JourCyl(Value);
            // The stored lock-system info is a string. A non-string value reaches MyStu.New as
            // null through the as-cast.
            case FldID_Main.JourCyl_LockSys_Info: return MyStu.New(Value as string, true);
            }
            return base.Value_ConvertFromDb(Fld, Value);
        }

        /// <summary>
        /// Three virtual fields have no storage and are read from p_Stu. The double cast unboxes,
        /// so T must match the property's exact type or the cast throws.
        /// </summary>
        public override T GetValue<T>(MyFldB Fld)
        {
            switch (Fld.p_FldID) {
            case FldID_Main.JourCyl_LockSys_Info_SysType_Virt: return (T)(Object)p_Stu.Type_Sys;
            case FldID_Main.JourCyl_LockSys_Info_PlanningType_Virt: return (T)(Object)p_Stu.PlanningType;
            case FldID_Main.JourCyl_LockSys_Info_Location_Virt: return (T)(Object)p_Stu.Location;
            }
            return base.GetValue<T>(Fld);
        }

        /// <summary>
        /// Switches on the query field's ID, so an alias field with a virtual display ID is caught
        /// as well. Assigning display text parses it into structs instead of storing the text.
        /// </summary>
        public override void SetValue<T>(MyFldB Fld, T Value)
        {
            FldID_Main fld = Fld.p_QryFld.p_FldID;
            switch (fld) {
            case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispA:
                // Suiting display text for side A is parsed into one struct for the CylSuiting
                // table, stored under SuitingSideA.
                SetStruct(RecFlag.SuitingSideA, MyStu.new_Obj_Disp2DB_Suiting(this, TblID_Main.CylSuiting, (object)Value as string));
                break;
            case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispB:
                SetStruct(RecFlag.SuitingSideB, MyStu.new_Obj_Disp2DB_Suiting(this, TblID_Main.CylSuiting, (object)Value as string));
                break;
            case FldID_Main.JourCyl_Cyl_Desc_VirtDispA:
                MyCont_Struct StructMech_A, StructElec_A;
                // Cylinder description text yields two structs: the mechanical one goes to the
                // suiting slot of side A, the electronic one to the plain SideA slot.
                MyStu.new_Obj_Disp2DB(this, TblID_Main.Cyl, (object)Value as string, out StructMech_A, out StructElec_A);
                SetStruct(RecFlag.SuitingSideA, StructMech_A);
                SetStruct(RecFlag.SideA, StructElec_A);
                break;
            case FldID_Main.JourCyl_Cyl_Desc_VirtDispB:
                MyCont_Struct StructMech_B, StructElec_B;
                MyStu.new_Obj_Disp2DB(this, TblID_Main.Cyl, (object)Value as string, out StructMech_B, out StructElec_B);
                SetStruct(RecFlag.SuitingSideB, StructMech_B);
                SetStruct(RecFlag.SideB, StructElec_B);
                break;
            case FldID_Main.JourCyl_Cyl_Desc_VirtDisp: CommonClasses.MyEnvironment.ShowDebugMsgBox("Check this Beat"); break;
            default:
                base.SetValue<T>(Fld, Value);
                break;
            }
        }

        /// <summary>
        /// The MyStu value is written with StuSaveMode.Omit_Desc. Every other field uses the base
        /// conversion.
        /// </summary>
        public override object Value_ConvertToDb(MyFldB Fld, object Value)
        {
            return (Fld.p_FldID == FldID_Main.JourCyl_LockSys_Info) ? MyStu.ToDB(StuSaveMode.Omit_Desc, Value) : base.Value_ConvertToDb(Fld, Value);
        }

        /// <summary>
        /// The lock-system display fields are not reachable from the journal row directly. The
        /// cylinder is fetched through JourCyl_FK_Cyl_ID, and that cylinder record is asked for the
        /// foreign record. The result is null if no cylinder is found.
        /// </summary>
        public override MyRecB GetForeignRec(MyFldB ForeignFld, CommonClasses.IMyWorker Worker) 
        {
            switch (ForeignFld.p_FldID) {
            case FldID_Main.JourCyl_Cyl_LockSys_VirtDisp:
            case FldID_Main.JourCyl_LockSys_VirtDisp:
                {
                    MyRecB Rec = base.GetForeignRec(MyFldMain.Get(FldID_Main.JourCyl_FK_Cyl_ID), Worker);
                    if (Rec == null) return null;
                    else return Rec.GetForeignRec(ForeignFld, Worker);
                }
            }
            return base.GetForeignRec(ForeignFld, Worker);
        }

        public MyRecMain_LockSys GetForeignRec_LockSys()
        {
            // The as-cast gives null when the lookup returns nothing or a record of another type.
            return GetForeignRec(Fld_Cyl_LockSys_ID, null) as MyRecMain_LockSys;
        }

        /// <summary>
        /// Same mapping as the order journal, but a pair mapping gives a two-part cell, and virtual
        /// journal fields are computed below instead of read.
        /// </summary>
        public override CommonControls.MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);
            if (Fld == null) return MyCellInfo.Error;
            MyFldMain fldVirt;
            if (Fld.p_Tbl.p_IsJour) fldVirt = Fld;
            else {
                // The unique suiting display of the original table is answered with the combined
                // description before the mapping is consulted.
                if (Fld.p_FldID == FldID_Main.CylSuiting_Unique_VirtDisp) return this.GetCellInfo_Desc_VirtDisp();
                MyJourAB Pair;
                // Example: an original field mapped to a pair (A, B) becomes one cell whose two
                // parts come from the two journal fields.
                if (MyJourInfo.m_Dict_Orig2Jour[this.p_Tbl.p_TblID].TryGetValue(Fld, out Pair)) {
                    if (Pair.m_FldB == null) fldVirt = Pair.m_FldA;
                    else return new MyCellInfo(base.GetCellInfo(Pair.m_FldA, p), base.GetCellInfo(Pair.m_FldB, p));
                }
                else return MyCellInfo.Empty;
            }

            // Virtual fields: each builds its cell from p_Stu, the container structs or type info.
            // Fields not listed fall through to the base lookup.
            switch (fldVirt.p_FldID) {
            case FldID_Main.JourCyl_Cyl_LockSys_VirtDisp:
            case FldID_Main.JourCyl_LockSys_VirtDisp:
                return new MyCellInfo(MyRecMain_LockSys.FormatDispText(this));
            case FldID_Main.JourCyl_LockSys_Info_SysType_Virt:
                return new MyCellInfo(MyFldValues.GetDispText(p_Stu.Type_Sys, p));
            case FldID_Main.JourCyl_LockSys_Info_PlanningType_Virt:
                return new MyCellInfo(p_Stu.ToString_Disp());
            case FldID_Main.JourCyl_LockSys_Info_Location_Virt:
                return new MyCellInfo(p_Stu.Location.GetText(CommonClasses.MyTools.FindParam<MyCult>(p)));
            case FldID_Main.JourCyl_Cyl_Desc_VirtDisp:
                return GetCellInfo_Desc_VirtDisp();
            case FldID_Main.JourCyl_Cyl_RoomDesc_VirtDisp:
                return GetCellInfo_Cyl_RoomDesc();
            case FldID_Main.JourCyl_Build_RoomDesc_VirtDisp:
                return GetCellInfo_Build_RoomDesc();
            case FldID_Main.JourCyl_Cyl_ElecDesc_VirtDisp:
                return GetCellInfo_ElecDesc();
            case FldID_Main.JourCyl_Cyl_KeyQuantity_VirtDisp:
                return GetCellInfo_KeyQuantity();
            case FldID_Main.JourCyl_Cyl_Desc_VirtDispA:
            case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispA:
                return GetCellInfo_Stu(RecFlag.SideA);
            case FldID_Main.JourCyl_Cyl_Desc_VirtDispB:
            case FldID_Main.JourCyl_CylSuiting_Unique_VirtDispB:
                return GetCellInfo_Stu(RecFlag.SideB);
            case FldID_Main.JourCyl_Cyl_Article_VirtDisp: return new MyCellInfo(p_Article_Disp);
            }

            return base.GetCellInfo(fldVirt, p);
        }

        /// <summary>
        /// Collects one side's suiting type, suiting struct, cylinder struct and electronic
        /// description, and lets p_Stu build the cell. The lock-system ID passed is 0 when no
        /// lock-system record is found.
        /// </summary>
        public MyCellInfo GetCellInfo_Stu(RecFlag SideX)
        {
            MyRecMain_LockSys Rec = this.GetForeignRec_LockSys();
            SuitingType SuitingType = this.GetSuitingType(SideX);
            MyCont_Struct SuitingStruct = this.GetStruct(RecFlag.Suiting | SideX);
            MyCont_Struct CylStruct = this.GetStruct(SideX);
            string ElecDesc = this.GetElecDesc(SideX);
            MyKeyOrCylTypeInfo TypeInfo = MyKeyOrCylTypeInfo.GetCylType(p_CylType);
            if (Rec == null) return p_Stu.GetCellInfo_Cyl_ByValues(0,  TypeInfo, SideX, SuitingType, SuitingStruct, CylStruct, ElecDesc);
            else return p_Stu.GetCellInfo_Cyl_ByValues(Rec.p_ID, TypeInfo, SideX, SuitingType, SuitingStruct, CylStruct, ElecDesc);
        }

        /// <summary>
        /// Side B is appended only when CylType_HasSideB holds for p_CylType. Otherwise the cell
        /// shows side A alone.
        /// </summary>
        private CommonControls.MyCellInfo GetCellInfo_Desc_VirtDisp()
        {
            MyCellInfo InfoA = this.GetCellInfo_Stu(RecFlag.SideA);
            return (MyKeyOrCylTypeInfo.CylType_HasSideB(p_CylType)) ? new MyCellInfo(InfoA, this.GetCellInfo_Stu(RecFlag.SideB)) : InfoA;
        }

        /// <summary>
        /// Room description: side B is added only when the cylinder's type info reports a side B.
        /// </summary>
        private MyCellInfo GetCellInfo_Cyl_RoomDesc()
        {
            MyCellInfo InfoA = this.GetCellInfo(MyRecMain_JourCyl.Fld_Cyl_RoomDescA);
            if (this.GetTypeInfo().m_HasSideB) {
                return new CommonControls.MyCellInfo(InfoA, this.GetCellInfo(MyRecMain_JourCyl.Fld_Cyl_RoomDescB));
            } else {
                return InfoA;
            }
        }

        /// <summary>
        /// Unlike the cylinder room description, this does not check the type. Side B is paired in
        /// only when side A's text is not blank. Example: A is "" and B is "Hall" gives just the
        /// empty A cell.
        /// </summary>
        private MyCellInfo GetCellInfo_Build_RoomDesc()
        {
            MyCellInfo InfoA = this.GetCellInfo(MyRecMain_JourCyl.Fld_Build_RoomDescA);
            MyCellInfo InfoB = this.GetCellInfo(MyRecMain_JourCyl.Fld_Build_RoomDescB);
            return (!string.IsNullOrWhiteSpace(InfoA.m_Text1)) ? new MyCellInfo(InfoA, InfoB) : InfoA;
        }

        /// <summary>
        /// Types without electronics get an empty cell even if descriptions are stored. Otherwise
        /// the A side is shown, plus B when the type has a side B.
        /// </summary>
        private MyCellInfo GetCellInfo_ElecDesc()
        {
            MyKeyOrCylTypeInfo TypeInfo = this.GetTypeInfo();
            if (TypeInfo.m_HasElec) {
                CommonControls.MyCellInfo InfoA = this.GetCellInfo(MyRecMain_JourCyl.Fld_Cyl_ElecDescA);
                if (TypeInfo.m_HasSideB) {
                    return new CommonControls.MyCellInfo(InfoA, this.GetCellInfo(MyRecMain_JourCyl.Fld_Cyl_ElecDescB));
                } else {
                    return InfoA;
                }
            }
            return new CommonControls.MyCellInfo();
        }

        /// <summary>
        /// A one-sided type returns side A marked Dual_Possible. A two-sided type returns both
        /// quantities as a pair.
        /// </summary>
        private MyCellInfo GetCellInfo_KeyQuantity()
        {
            MyKeyOrCylTypeInfo TypeInfo = this.GetTypeInfo();
            CommonControls.MyCellInfo InfoA = this.GetCellInfo(MyFldMain.Get(FldID_Main.JourCyl_Cyl_KeyQuantityA));
            if (TypeInfo.m_HasSideB) {
                return new CommonControls.MyCellInfo(InfoA, this.GetCellInfo(MyFldMain.Get(FldID_Main.JourCyl_Cyl_KeyQuantityB)));
            } else {
                InfoA.m_Flags1 |= CellInfoFlag.Dual_Possible;
                return InfoA;
            }
        }

        // -------------------------------
        // Interface-Implementation
        // -------------------------------

        public int p_MainID { get { return GetValue<int>(FldID_Main.JourCyl_FK_Cyl_ID); } set { SetValue(FldID_Main.JourCyl_FK_Cyl_ID, value); } }
        /// <summary>
        /// Backed by the building foreign key, unlike the order journal, where this property is not
        /// stored.
        /// </summary>
        public int p_ConID { get { return GetValue<int>(FldID_Main.JourCyl_FK_Build_ID); } set { SetValue(FldID_Main.JourCyl_FK_Build_ID, value); } }

        public Status p_StatusOld { get { return GetValue<Status>(FldID_Main.JourCyl_StatusOld); } set { SetValue(FldID_Main.JourCyl_StatusOld, value); } }
        public Status p_StatusNew { get { return GetValue<Status>(FldID_Main.JourCyl_StatusNew); } set { SetValue(FldID_Main.JourCyl_StatusNew, value); } }
        public string p_StatUser { get { return GetValue<string>(FldID_Main.JourCyl_StatUser); } set { SetValue(FldID_Main.JourCyl_StatUser, value); } }

        public CylType p_CylType { get { return GetValue<CylType>(FldID_Main.JourCyl_Cyl_Type); } set { SetValue(FldID_Main.JourCyl_Cyl_Type, value); } }
        public MyKeyOrCylTypeInfo GetTypeInfo() { return MyKeyOrCylTypeInfo.GetCylType(p_CylType); }

        /// <summary>
        /// Both this and the two lock-system display fields use MyRecMain_LockSys.FormatDispText
        /// with this record.
        /// </summary>
        public string p_LockSys_VirtDesc { get { return MyRecMain_LockSys.FormatDispText(this); } }

        public CommonClasses.SystemType p_LockSys_SysType { get { return p_Stu.Type_Sys; } }
        public StuPlanningType p_LockSys_PlanningType { get { return p_Stu.PlanningType; } }
        public CommonClasses.SysClass p_LockSys_SysClass { get { return p_Stu.SysClass; } }
        public bool p_LockSys_SystemType_IsMech { get { return p_Stu.p_IsMech; } }
        public bool p_LockSys_SystemType_IsElec { get { return p_Stu.p_IsElec; } }

        public string p_LockSys_Number { get { return this.GetValue<string>(FldID_Main.JourCyl_LockSys_Number); } }
        public string p_LockSys_Brand { get { return MyFldValues.GetDispText(p_LockSys_SysClass); } }

        /// <summary>
        /// The lock-system properties above all read through this value. It is set up by Value_Init
        /// or Value_ConvertFromDb.
        /// </summary>
        public MyStu p_Stu { get { return GetValue<MyStu>(FldID_Main.JourCyl_LockSys_Info); } }

        /// <summary>
        /// SideA is tested before SideB, so a flag carrying both returns side A. With neither set,
        /// a debug message is shown and an empty string is returned.
        /// </summary>
        public String GetElecDesc(RecFlag Flag)
        {
            if (IsFlagSet(Flag, RecFlag.SideA)) return GetValue<String>(Fld_Cyl_ElecDescA);
            else if (IsFlagSet(Flag, RecFlag.SideB)) return GetValue<String>(Fld_Cyl_ElecDescB);
            CommonClasses.MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
            return string.Empty;
        }

        /// <summary>
        /// Same side selection as GetElecDesc. Returns SuitingType.Undefined when no side flag is
        /// set.
        /// </summary>
        public SuitingType GetSuitingType(RecFlag Flag)
        {
            if (IsFlagSet(Flag, RecFlag.SideA)) return GetValue<SuitingType>(Fld_CylSuiting_TypeA);
            else if (IsFlagSet(Flag, RecFlag.SideB)) return GetValue<SuitingType>(Fld_CylSuiting_TypeB);
            CommonClasses.MyEnvironment.ShowDebugMsgBox("RecFlag: Flag not set");
            return SuitingType.Undefined;
        }

        /// <summary>
        /// With no side flag, nothing is stored and only a debug message is shown.
        /// </summary>
        public void SetElecDesc(RecFlag Flag, String ElecDesc)
        {
            if (IsFlagSet(Flag, RecFlag.SideA)) SetValue(Fld_Cyl_ElecDescA, ElecDesc);
            else if (IsFlagSet(Flag, RecFlag.SideB)) SetValue(Fld_Cyl_ElecDescB, ElecDesc);
            else CommonClasses.MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
        }

        /// <summary>
        /// Both calls go through p_Container, so they act on the container currently stored in
        /// JourCyl_Container.
        /// </summary>
        public MyCont_Struct GetStruct(RecFlag Flag) { return p_Container.GetStruct(Flag); }
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct) { p_Container.SetStruct(Flag, Struct); }

        public TblID_Main p_TblID_KeyOrCyl { get { return TblID_Main.Cyl; } }
        public TblID_Main p_TblID_KeyOrCylSuiting { get { return TblID_Main.CylSuiting; } }

        // -------------------------------
        // Arts
        // -------------------------------

        public MyArtItem ArtItem { get { return MyArtItem.New_ByRec(this); } }
        /// <summary>
        /// Stored article string. The display and order texts below are formatted from a MyArtItem
        /// built from this record.
        /// </summary>
        public string p_Article { get { return GetValue<string>(FldID_Main.JourCyl_Cyl_Article); } set { SetValue(FldID_Main.JourCyl_Cyl_Article, value); } }
        /// <summary>
        /// ArtItem calls MyArtItem.New_ByRec on each access, so each formatted text reflects the
        /// record's current values.
        /// </summary>
        public string p_Article_Disp { get { return this.ArtItem.Format_Text(ArtInfoStrFormat.Disp_Art_With_Options); } }
        public string p_Article_Order { get { return this.ArtItem.Format_Text(ArtInfoStrFormat.Order); } }

        // -------------------------------
        // other Fields
        // -------------------------------

        public DateTime p_ImportDate { get { return GetValue<DateTime>(FldID_Main.JourCyl_ImportDate); } set { SetValue(FldID_Main.JourCyl_ImportDate, value); } }

        public DateTime p_Date { get { return GetValue<DateTime>(FldID_Main.JourCyl_Date); } set { SetValue(FldID_Main.JourCyl_Date, value); } }

        /// <summary>
        /// Read-only here. The quantity is only set through the generic SetValue.
        /// </summary>
        public int p_Cyl_Quantity { get { return GetValue<int>(FldID_Main.JourCyl_Cyl_Quantity); } }

        public MyCont_JourCyl p_Container { get { return GetValue<MyCont_JourCyl>(FldID_Main.JourCyl_Container); } set { SetValue(FldID_Main.JourCyl_Container, value); } }

    }

    /// <summary>
    /// Container for a cylinder journal entry. Besides plain values, it holds four MyCont_Struct
    /// sub-containers: suiting and cylinder structs for sides A and B.
    /// </summary>
    public class MyCont_JourCyl : MyContB
    {
        public override MyTblB p_Tbl { get { return MyTblMain.p_JourCyl; } }

        /// <summary>
        /// Field objects for the four sub-containers, shared by GetStruct, SetStruct and
        /// p_Cyl_StructA.
        /// </summary>
        public static MyFldMain m_Fld_CylSuiting_StructA = MyFldMain.Get(FldID_Main.JourCyl_CylSuiting_SubCont_StructA);
        public static MyFldMain m_Fld_CylSuiting_StructB = MyFldMain.Get(FldID_Main.JourCyl_CylSuiting_SubCont_StructB);
        public static MyFldMain m_Fld_Cyl_StructA = MyFldMain.Get(FldID_Main.JourCyl_Cyl_SubCont_StructA);
        public static MyFldMain m_Fld_Cyl_StructB = MyFldMain.Get(FldID_Main.JourCyl_Cyl_SubCont_StructB);

        public MyCont_JourCyl(Object FlatTree) : base(FlatTree) { }

        /// <summary>
        /// Each sub-container starts as an empty MyCont_Struct, so GetStruct has an object to
        /// return on a fresh entry. LastUser defaults to the current login name.
        /// </summary>
        public override object InitValue(MyFldB Fld) {
            switch (Fld.p_FldID) {
            case FldID_Main.JourCyl_LastUser: return DbM_Cluster.M.p_Rec_User.p_LastLoginName;
            case FldID_Main.JourCyl_Cyl_SubCont_StructA:
            case FldID_Main.JourCyl_Cyl_SubCont_StructB:
            case FldID_Main.JourCyl_CylSuiting_SubCont_StructA:
            case FldID_Main.JourCyl_CylSuiting_SubCont_StructB: return new MyCont_Struct();
            }
            return base.InitValue(Fld);
        }
        /// <summary>
        /// Maps a sub-container field ID to its RecFlag. Any other ID gives RecFlag.None.
        /// </summary>
        private RecFlag GetFlag(FldID_Main FldID)
        {
            switch (FldID) {
            case FldID_Main.JourCyl_CylSuiting_SubCont_StructA: return RecFlag.SuitingSideA;
            case FldID_Main.JourCyl_CylSuiting_SubCont_StructB: return RecFlag.SuitingSideB;
            case FldID_Main.JourCyl_Cyl_SubCont_StructA: return RecFlag.SideA;
            case FldID_Main.JourCyl_Cyl_SubCont_StructB: return RecFlag.SideB;
            default: return RecFlag.None;
            }
        }

        /// <summary>
        /// Nested items carry their parent's field ID. Items under one of the four sub-container
        /// IDs are loaded into the matching struct. This works because Item_Save writes each struct
        /// with (int)Fld.p_FldID as its parent ID.
        /// </summary>
        public override void Item_Load(int ParentID, int ID, string s)
        {
            switch (ParentID) {
            case (int)FldID_Main.JourCyl_Cyl_SubCont_StructA:
            case (int)FldID_Main.JourCyl_Cyl_SubCont_StructB:
            case (int)FldID_Main.JourCyl_CylSuiting_SubCont_StructA:
            case (int)FldID_Main.JourCyl_CylSuiting_SubCont_StructB:
                GetStruct(GetFlag((FldID_Main)ParentID)).Item_Load(ID, s);
                return;
            }
            base.Item_Load(ParentID, ID, s);
        }

        /// <summary>
        /// Switches on Fld.p_FldID, not on the FldID argument. Each sub-container is written as
        /// nested items under its own field ID, which Item_Load uses to route them back.
        /// </summary>
        public override void Item_Save(StringBuilder FlatTree, FldID_Main FldID, MyFldB Fld, object Value)
        {
            FldID_Main fld = Fld.p_FldID;
            switch (fld) {
            case FldID_Main.JourCyl_Cyl_SubCont_StructA:
            case FldID_Main.JourCyl_Cyl_SubCont_StructB:
            case FldID_Main.JourCyl_CylSuiting_SubCont_StructA:
            case FldID_Main.JourCyl_CylSuiting_SubCont_StructB:
                GetStruct(GetFlag(Fld.p_FldID)).ToFlatTree(FlatTree, (int)Fld.p_FldID);
                return;
            }
            base.Item_Save(FlatTree, FldID, Fld, Value);
        }

        /// <summary>
        /// The suiting flags are tested before the plain side flags, and the first match wins, so
        /// this order decides which struct a flag carrying several bits selects. An unrecognised
        /// flag returns a new empty struct that is not stored in the container.
        /// </summary>
        public MyCont_Struct GetStruct(RecFlag Flag) {
            if (IsFlagSet(Flag, RecFlag.SuitingSideA)) return (MyCont_Struct)GetValue(m_Fld_CylSuiting_StructA);
            else if (IsFlagSet(Flag, RecFlag.SuitingSideB)) return (MyCont_Struct)GetValue(m_Fld_CylSuiting_StructB);
            else if (IsFlagSet(Flag, RecFlag.SideA)) return (MyCont_Struct)GetValue(m_Fld_Cyl_StructA);
            else if (IsFlagSet(Flag, RecFlag.SideB)) return (MyCont_Struct)GetValue(m_Fld_Cyl_StructB);

            CommonClasses.MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
            return new MyCont_Struct();
        }

        /// <summary>
        /// Tests flags in the same order as GetStruct. An unrecognised flag stores nothing.
        /// </summary>
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct) {
            if (IsFlagSet(Flag, RecFlag.SuitingSideA)) SetValue(m_Fld_CylSuiting_StructA, Struct);
            else if (IsFlagSet(Flag, RecFlag.SuitingSideB)) SetValue(m_Fld_CylSuiting_StructB, Struct);
            else if (IsFlagSet(Flag, RecFlag.SideA)) SetValue(m_Fld_Cyl_StructA, Struct);
            else if (IsFlagSet(Flag, RecFlag.SideB)) SetValue(m_Fld_Cyl_StructB, Struct);
            else CommonClasses.MyEnvironment.ShowDebugMsgBox("RecQryFlag: Flag not set");
        }

        /// <summary>
        /// Shortcut to the side-A cylinder struct, the same slot as GetStruct(RecFlag.SideA).
        /// </summary>
        public MyCont_Struct p_Cyl_StructA { get { return (MyCont_Struct)GetValue(m_Fld_Cyl_StructA); } set { SetValue(m_Fld_Cyl_StructA, value); } }
    }
}
