/*
 * Represents one row of the key journal table and presents it through the journal, lock-system,
 * key, address and struct interfaces. The lock-system info column is held as a MyStu object,
 * parsed from and written back to its database string, and several virtual fields read their
 * values from it rather than from columns. The two sub-structs live in the container field, and
 * GetStruct/SetStruct forward to it. Lock-system and suiting lookups go first to the journalled
 * key record and continue from there. Display cells for fields of the original key table are
 * mapped to their journal fields before formatting.
 */
using System;
using System.Drawing;
using CommonClasses;
using CommonControls;
using System.Windows.Forms;

namespace KeyMagic.Sources.DataBase
{
    /// <summary>
    /// Implements IMyRecMain_Jour.
    /// </summary>
    public class MyRecMain_JourKey : MyDbMaster<TblID_Main, FldID_Main>.MyRecB, IMyRecMain_Jour, IMyRecB, IMyRecMain_JourKeyOrCyl, IMyRecMain_Stu, IMyRecMain_KeyOrCylOrJourKeyOrCyl, IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting, IMyAddress
    {
        public static MyFldMain Fld_JourKey_Key_ID;
        public static MyFldMain Fld_JourKey_KeySuiting_Type;
        public static MyFldMain Fld_Person_ID;

        private static MyFldMain m_Fld_ElecDesc;

        static MyRecMain_JourKey()
        {
            m_Fld_ElecDesc = MyFldMain.Get(FldID_Main.JourKey_Key_ElecDesc);
            Fld_JourKey_Key_ID = MyFldMain.Get(FldID_Main.JourKey_FK_Key_ID);
            Fld_JourKey_KeySuiting_Type = MyFldMain.Get(FldID_Main.JourKey_KeySuiting_Type);
            Fld_Person_ID = MyFldMain.Get(FldID_Main.JourKey_FK_Person_ID);
        }

        public override TblID_Main p_TblID
        {
            get
            {
                return TblID_Main.JourKey;
            }
        }
        public MyRecMain_JourKey(MyDbMaster<TblID_Main, FldID_Main>.MyDbB Db, object[] SqlValues) :
            base(Db, SqlValues)
        {
        }
        /// <summary>
        /// The lock-system info field accepts only values that MyStu.IsType recognises. Every other
        /// field uses the base checks.
        /// </summary>
        public override bool Value_Validate(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.JourKey_LockSys_Info)
                return MyStu.IsType(Value);
            return base.Value_Validate(Fld, Value);
        }
        /// <summary>
        /// A new record gets an empty container with no flat tree and an empty MyStu, so
        /// p_Container, GetStruct and p_Stu have an object to work on.
        /// </summary>
        public override object Value_Init(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.JourKey_Container:
                    return new MyCont_JourKey(null);
                case FldID_Main.JourKey_LockSys_Info:
                    return MyStu.NewEmpty();
                default:
                    return base.Value_Init(Fld);
            }
        }
        /// <summary>
        /// The container is built from the stored flat-tree value. The lock-system info is parsed
        /// from its string form, and a value that is not a string reaches MyStu.New as null.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.JourKey_Container:
                    return new MyCont_JourKey(Value);
                case FldID_Main.JourKey_LockSys_Info:
                    return MyStu.New(Value as string, true);
                default:
                    return base.Value_ConvertFromDb(Fld, Value);
            }
        }
        /// <summary>
        /// These three virtual fields have no column; their values come from the current MyStu and
        /// are boxed to T. A T that does not match the MyStu member type makes the cast throw.
        /// </summary>
        public override T GetValue<T>(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.JourKey_LockSys_Info_SysType_Virt:
                    return (T)(object)p_Stu.Type_Sys;
                case FldID_Main.JourKey_LockSys_Info_PlanningType_Virt:
                    return (T)(object)p_Stu.PlanningType;
                case FldID_Main.JourKey_LockSys_Info_Location_Virt:
                    return (T)(object)p_Stu.Location;
            }
            return base.GetValue<T>(Fld);
        }
        /// <summary>
        /// The switch reads the ID of the field's query field. The two description cases store
        /// parsed structs and return without calling the base, so the display text itself is not
        /// kept as a value.
        /// </summary>
        public override void SetValue<T>(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, T Value)
        {
            switch (Fld.p_QryFld.p_FldID)
            {
                case FldID_Main.JourKey_Key_Desc_VirtDisp:
                    {
                        MyCont_Struct Struct;
                        MyCont_Struct Struct_ElecSubC;

                        // The display text is parsed against the key table into a suiting struct
                        // and an electronic struct. These are stored as KeySuiting and SideA; a
                        // value that is not a string is passed on as null.
                        MyStu.new_Obj_Disp2DB(this, TblID_Main.Key, (object)Value as string, out Struct, out Struct_ElecSubC);
                        SetStruct(RecFlag.KeySuiting, Struct);
                        SetStruct(RecFlag.SideA, Struct_ElecSubC);
                        return;
                    }
                case FldID_Main.JourKey_KeySuiting_Unique_VirtDisp:
                    // Only the suiting struct is replaced here; the SideA struct keeps its
                    // previous content.
                    SetStruct(RecFlag.KeySuiting, MyStu.new_Obj_Disp2DB_Suiting(
                       this, TblID_Main.KeySuiting, (object)Value as string));
                    return;
            }
            base.SetValue(Fld, Value);
        }
        public override object Value_ConvertToDb(MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld, object Value)
        { 
            // The lock-system info is written back as its string form with descriptions left out
            // (StuSaveMode.Omit_Desc).
            if (Fld.p_FldID == FldID_Main.JourKey_LockSys_Info)
                return MyStu.ToDB(StuSaveMode.Omit_Desc, Value);
            return base.Value_ConvertToDb(Fld, Value);
        }
        /// <summary>
        /// The key's lock-system and suiting foreign fields are not columns of the journal. The key
        /// record is found through JourKey_FK_Key_ID first, and that record resolves the field;
        /// with no key record, the result is null. Example: Key_FK_LockSys_ID leads from journal
        /// row to key record to its lock system.
        /// </summary>
        public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB GetForeignRec(MyDbMaster<TblID_Main, FldID_Main>.MyFldB ForeignFld, IMyWorker Worker)
        {
            MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec_Key;

            switch (ForeignFld.p_FldID)
            {
                case FldID_Main.Key_FK_LockSys_ID:
                case FldID_Main.Key_FK_Suiting_ID:
                    Rec_Key = base.GetForeignRec(MyFldMain.Get(FldID_Main.JourKey_FK_Key_ID), Worker);
                    if (Rec_Key == null)
                        return null;
                    return Rec_Key.GetForeignRec(ForeignFld, Worker);
            }
            return base.GetForeignRec(ForeignFld, Worker);
        }
        /// <summary>
        /// Asks for the key table's lock-system field, so the lookup goes through the key redirect
        /// above. No worker is passed.
        /// </summary>
        public MyRecMain_LockSys GetForeignRec_LockSys()
        {
            return GetForeignRec(MyRecMain_Key.Fld_LockSys_ID, null) as MyRecMain_LockSys;
        }
        public MyRecMain_Key GetForeignRec_Key()
        {
            return GetForeignRec(Fld_JourKey_Key_ID, null) as MyRecMain_Key;
        }
        /// <summary>
        /// Accepts either a journal field or a field of the original table. An original field is
        /// used only when this table's mapping gives it a single journal field (m_FldB null);
        /// otherwise the cell is empty. If no field can be extracted, an error cell is returned.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld;
            MyFldMain Fld_Jour;
            MyJourAB JourAB;

            Fld = MyCellInfo.Extract<MyFldMain>(o);
            if (Fld == null)
                return MyCellInfo.Error;
            if (Fld.p_Tbl.p_IsJour)
                Fld_Jour = Fld;
            else if (MyJourInfo.m_Dict_Orig2Jour[p_Tbl.p_TblID].TryGetValue(Fld, out JourAB) && JourAB.m_FldB == null)
                Fld_Jour = JourAB.m_FldA;
            else
                return MyCellInfo.Empty;

            // Virtual display fields are formatted from MyStu, the lock system or the article. All
            // other fields fall through to the base with the journal field.
            switch (Fld_Jour.p_FldID)
            {
                case FldID_Main.JourKey_Key_LockSys_VirtDisp:
                case FldID_Main.JourKey_LockSys_VirtDisp:
                    return new MyCellInfo(MyRecMain_LockSys.FormatDispText(this));

                case FldID_Main.JourKey_LockSys_Info_SysType_Virt:
                    return new MyCellInfo(MyFldValues.GetDispText((object)p_Stu.Type_Sys, p));
                case FldID_Main.JourKey_LockSys_Info_PlanningType_Virt:
                    return new MyCellInfo(p_Stu.ToString_Disp());
                case FldID_Main.JourKey_LockSys_Info_Location_Virt:
                    return new MyCellInfo(p_Stu.Location.GetText(MyTools.FindParam<MyCult>(p)));

                // Both description fields show the same combined text built from the stored
                // structs, requested with no flag.
                case FldID_Main.JourKey_Key_Desc_VirtDisp:
                case FldID_Main.JourKey_KeySuiting_Unique_VirtDisp:
                    return GetCellInfo_Stu(RecFlag.None);

                case FldID_Main.JourKey_Key_Article_VirtDisp:
                    return new MyCellInfo(p_Article_Disp);
            }
            return base.GetCellInfo(Fld_Jour, p);
        }
        /// <summary>
        /// Builds the struct description from the lock-system ID, the key type info, the suiting
        /// type, both structs and the electronic description. A missing lock-system record gives ID
        /// 0.
        /// </summary>
        public MyCellInfo GetCellInfo_Stu(RecFlag Flag)
        {
            MyRecMain_LockSys Rec_LockSys;
            int LockSys_ID;

            Rec_LockSys = GetForeignRec_LockSys();
            LockSys_ID = Rec_LockSys == null ? 0 : Rec_LockSys.p_ID;
            return p_Stu.GetCellInfo_Key_ByValues(
               LockSys_ID, MyKeyOrCylTypeInfo.GetKeyType(p_KeyType), Flag,
               GetValue<SuitingType>(Fld_JourKey_KeySuiting_Type),
               GetStruct(RecFlag.KeySuiting),
               GetStruct(RecFlag.SideA), GetElecDesc(RecFlag.SideA));
        }

        //----------------------------------------------------------------
        // IMyAddress
        //----------------------------------------------------------------

        public Guid AddrGuid
        {
            get
            {
                return GetValue<Guid>(FldID_Main.JourKey_GUID);
            }
        }
        /// <summary>
        /// The address description is always "?", and its setter discards the value.
        /// </summary>
        public string AddrDesc
        {
            get
            {
                return "?";
            }
            set
            {
            }
        }
        /// <summary>
        /// No logo is kept: the getter returns null and the setter discards the value.
        /// </summary>
        public Image AddrLogo
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
        public string GetPlaceHolderText(PlaceHolder ph)
        {
            FldID_Main FldID;

            // A placeholder with no field for this record type gives an empty string.
            if (MyPlaceHolderInfo.TryGetID<MyRecMain_JourKey, FldID_Main>(ph, out FldID))
                return GetText_Disp(MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFld(FldID));
            return string.Empty;
        }
        public void SetPlaceHolderText(PlaceHolder ph, string s)
        {
            FldID_Main FldID;
            MyDbMaster<TblID_Main, FldID_Main>.MyFldB Fld;

            if (MyPlaceHolderInfo.TryGetID<MyRecMain_JourKey, FldID_Main>(ph, out FldID))
            {
                Fld = MyDbMaster<TblID_Main, FldID_Main>.MyDbB.GetFld(FldID);
                // Only string fields are written; placeholders mapped to fields of other types are
                // ignored.
                if(Fld.p_Type == typeof(String))
                    SetValue(Fld, s);
            }
        }
        /// <summary>
        /// Iterates the placeholders registered for the person record type, not this one. Each text
        /// is read from the source and handed to SetPlaceHolderText, which skips placeholders with
        /// no string field here.
        /// </summary>
        public void CpyFrom(IMyAddress addrFrom)
        {
            PlaceHolder[] Arr;

            Arr = MyPlaceHolderInfo.GetPlaceHolder<MyRecMain_Person>().ToArray();
            foreach (PlaceHolder ph in Arr)
            {
                SetPlaceHolderText(ph, addrFrom.GetPlaceHolderText(ph));
            }
        }

        //----------------------------------------------------------------
        // IMyRecMain_Jour
        //----------------------------------------------------------------

        public int p_MainID
        {
            // The journal's main ID is the journalled key's ID, the same field GetForeignRec_Key
            // follows.
            get
            {
                return GetValue<int>(FldID_Main.JourKey_FK_Key_ID);
            }
            set
            {
                SetValue(FldID_Main.JourKey_FK_Key_ID, value);
            }
        }
        /// <summary>
        /// p_ConID and p_PersonID read and write the same person foreign-key field.
        /// </summary>
        public int p_ConID
        {
            get
            {
                return GetValue<int>(FldID_Main.JourKey_FK_Person_ID);
            }
            set
            {
                SetValue(FldID_Main.JourKey_FK_Person_ID, value);
            }
        }
        public Status p_StatusOld
        {
            get
            {
                return GetValue<Status>(FldID_Main.JourKey_StatusOld);
            }
            set
            {
                SetValue(FldID_Main.JourKey_StatusOld, value);
            }
        }
        public Status p_StatusNew
        {
            get
            {
                return GetValue<Status>(FldID_Main.JourKey_StatusNew);
            }
            set
            {
                SetValue(FldID_Main.JourKey_StatusNew, value);
            }
        }
        public string p_StatUser
        {
            get
            {
                return GetValue<string>(FldID_Main.JourKey_StatUser);
            }
            set
            {
                SetValue(FldID_Main.JourKey_StatUser, value);
            }
        }

        //----------------------------------------------------------------
        // IMyRecMain_Stu
        //----------------------------------------------------------------

        public KeyType p_KeyType
        {
            get
            {
                return GetValue<KeyType>(FldID_Main.JourKey_Key_Type);
            }
            set
            {
                SetValue(FldID_Main.JourKey_Key_Type, value);
            }
        }
        /// <summary>
        /// Each call looks up the type info for the current key type, so it follows changes to
        /// p_KeyType.
        /// </summary>
        public MyKeyOrCylTypeInfo GetTypeInfo()
        {
            return MyKeyOrCylTypeInfo.GetKeyType(p_KeyType);
        }
        /// <summary>
        /// These lock-system properties read the parsed MyStu on each access rather than a column
        /// of their own.
        /// </summary>
        public SystemType p_LockSys_SysType
        {
            get
            {
                return p_Stu.Type_Sys;
            }
        }
        public StuPlanningType p_LockSys_PlanningType
        {
            get
            {
                return p_Stu.PlanningType;
            }
        }
        public SysClass p_LockSys_SysClass
        {
            get
            {
                return p_Stu.SysClass;
            }
        }
        public bool p_LockSys_SystemType_IsMech
        {
            get
            {
                return p_Stu.p_IsMech;
            }
        }
        public bool p_LockSys_SystemType_IsElec
        {
            get
            {
                return p_Stu.p_IsElec;
            }
        }
        public string p_LockSys_Number
        {
            get
            {
                return GetValue<string>(FldID_Main.JourKey_LockSys_Number);
            }
        }
        public string p_LockSys_Brand
        {
            get
            {
                // The brand is the display text of the system class from MyStu.
                return MyFldValues.GetDispText((object)p_LockSys_SysClass);
            }
        }
        public MyStu p_Stu
        {
            get
            {
                return GetValue<MyStu>(FldID_Main.JourKey_LockSys_Info);
            }
        }

        //----------------------------------------------------------------
        // IMyRecMain_KeyOrCyl
        //----------------------------------------------------------------

        public MyArtItem ArtItem 
        { 
            // A new article item is built from this record on every access, so p_Article_Disp and
            // p_Article_Order each create their own.
            get
            {
                return MyArtItem.New_ByRec(this);
            }
        }
        public string p_Article
        {
            get
            {
                return GetValue<string>(FldID_Main.JourKey_Key_Article);
            }
            set
            {
                SetValue(FldID_Main.JourKey_Key_Article, value);
            }
        }
        public string p_Article_Disp
        {
            get
            {
                return ArtItem.Format_Text(ArtInfoStrFormat.Disp_Art_With_Options);
            }
        }
        public string p_Article_Order
        {
            get
            {
                return ArtItem.Format_Text(ArtInfoStrFormat.Order);
            }
        }
        /// <summary>
        /// The flag is not used: the journal has a single electronic description field, read and
        /// written the same way for every flag.
        /// </summary>
        public string GetElecDesc(RecFlag Flag)
        {
            return GetValue<string>(m_Fld_ElecDesc);
        }
        public void SetElecDesc(RecFlag Flag, string ElecDesc)
        {
            SetValue(m_Fld_ElecDesc, ElecDesc);
        }

        //----------------------------------------------------------------
        // IMyRecMain_KeyOrCylOrJourKeyOrCylOrSuiting
        //----------------------------------------------------------------

        public MyCont_Struct GetStruct(RecFlag Flag)
        {
            // Forwards to the container field, so the container's flag rules apply: KeySuiting is
            // tested before SideA, and with neither set the struct is detached.
            return p_Container.GetStruct(Flag);
        }
        public void SetStruct(RecFlag Flag, MyCont_Struct Struct)
        {
            p_Container.SetStruct(Flag, Struct);
        }
        /// <summary>
        /// The key and key-suiting tables are the tables whose display text new_Obj_Disp2DB and
        /// new_Obj_Disp2DB_Suiting parse in SetValue.
        /// </summary>
        public TblID_Main p_TblID_KeyOrCyl
        {
            get
            {
                return TblID_Main.Key;
            }
        }
        public TblID_Main p_TblID_KeyOrCylSuiting
        {
            get
            {
                return TblID_Main.KeySuiting;
            }
        }

        //----------------------------------------------------------------
        // Specific functions and properties
        //----------------------------------------------------------------

        public int p_PersonID
        {
            get
            {
                return GetValue<int>(FldID_Main.JourKey_FK_Person_ID);
            }
            set
            {
                SetValue(FldID_Main.JourKey_FK_Person_ID, value);
            }
        }
        public DateTime p_ImportDate
        {
            get
            {
                return GetValue<DateTime>(FldID_Main.JourKey_ImportDate);
            }
            set
            {
                SetValue(FldID_Main.JourKey_ImportDate, value);
            }
        }
        public DateTime p_Date
        {
            get
            {
                return GetValue<DateTime>(FldID_Main.JourKey_Date);
            }
            set
            {
                SetValue(FldID_Main.JourKey_Date, value);
            }
        }
        /// <summary>
        /// Read-only here; the quantity is taken from the journal column.
        /// </summary>
        public int p_Key_Quantity
        {
            get
            {
                return GetValue<int>(FldID_Main.JourKey_Key_Quantity);
            }
        }
        /// <summary>
        /// Holds both sub-structs. Replacing it swaps the structs that GetStruct, SetStruct and
        /// GetCellInfo_Stu work on.
        /// </summary>
        public MyCont_JourKey p_Container
        {
            get
            {
                return GetValue<MyCont_JourKey>(FldID_Main.JourKey_Container);
            }
            set
            {
                SetValue(FldID_Main.JourKey_Container, value);
            }
        }
    }
}
