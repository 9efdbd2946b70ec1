/*
 * Maps a lock system row of the main database and ties it to related data. The Info column holds a
 * MyStu, stored as a string and parsed on load, and several virtual columns and convenience
 * properties derive from it. Inserting a record also inserts a sort key and a matrix record for
 * the new ID. Deletion is refused for protected records, or while Key or Cyl records or suitings
 * still refer to the lock system. Static helpers format the number-plus-description display text
 * and load related lists, stopping early on cancellation.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.Article;
using System;
using System.Collections.Generic;
using System.Linq;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_LockSys : MyRecB
    {
        #region Construction

        public override TblID_Main p_TblID { get { return TblID_Main.LockSys; } }

        public static MyFldMain Fld_ID;
        public static MyFldMain Fld_Guid;
        public static MyFldMain Fld_Number;
        public static MyFldMain Fld_SystemDesc;
        public static MyFldMain Fld_Info;
        public static MyFldMain Fld_Brand;
        public static MyFldMain Fld_ObjCat;
        public static MyFldMain Fld_VirtDisp;

        /// <summary>
        /// Resolves the descriptors once so accessors and the static helpers avoid a lookup per
        /// call.
        /// </summary>
        static MyRecMain_LockSys()
        {
            Fld_ID = MyFldMain.Get(FldID_Main.LockSys_ID);
            Fld_Guid = MyFldMain.Get(FldID_Main.LockSys_GUID);
            Fld_Number = MyFldMain.Get(FldID_Main.LockSys_Number);
            Fld_SystemDesc = MyFldMain.Get(FldID_Main.LockSys_SystemDesc);
            Fld_Info = MyFldMain.Get(FldID_Main.LockSys_Info);
            Fld_Brand = MyFldMain.Get(FldID_Main.LockSys_Brand);
            Fld_ObjCat = MyFldMain.Get(FldID_Main.LockSys_ObjectCategory);
            Fld_VirtDisp = MyFldMain.Get(FldID_Main.LockSys_VirtDisp);
        }

        public MyRecMain_LockSys(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// Runs after the record is inserted, so p_ID holds the new ID. A sort-key record and a
        /// matrix record pointing at that ID are inserted before the base post-insert step runs.
        /// m_Db must be a DbM_Common or the cast throws.
        /// </summary>
        public override void InsertRecPost(InsFlag flag)
        {
            ((DbM_Common)m_Db).NewRec_SortKey(p_ID).InsertRec();
            MyRecMain_Matrix matrix = m_Db.NewRec<MyRecMain_Matrix>();
            matrix.p_LockSysID = p_ID;
            matrix.InsertRec();
            base.InsertRecPost(flag);
        }

        /// <summary>
        /// The Info column accepts only values MyStu recognizes as its type; other columns use the
        /// base validation.
        /// </summary>
        public override bool Value_Validate(MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.LockSys_Info)
                return MyStu.IsType(Value);
            return base.Value_Validate(Fld, Value);
        }
        /// <summary>
        /// A new record starts with an empty container and an empty MyStu, so p_Stu and the
        /// properties derived from it have an object to read.
        /// </summary>
        public override object Value_Init(MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.LockSys_Container: return new MyCont_LockSys(null);
                case FldID_Main.LockSys_Info: return MyStu.NewEmpty();
                default: return base.Value_Init(Fld);
            }
        }
        /// <summary>
        /// Info arrives as a string and is parsed into a MyStu; a non-string value reaches
        /// MyStu.New as null.
        /// </summary>
        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.LockSys_Container: return new MyCont_LockSys(Value);
                case FldID_Main.LockSys_Info: return MyStu.New(Value as string, true);
                default: return base.Value_ConvertFromDb(Fld, Value);
            }
        }
        /// <summary>
        /// Writes Info back as a string in full save mode.
        /// </summary>
        public override object Value_ConvertToDb(MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.LockSys_Info)
                return MyStu.ToDB(StuSaveMode.Full, Value);
            return base.Value_ConvertToDb(Fld, Value);
        }
        /// <summary>
        /// Virtual fields are answered from the parsed MyStu instead of a stored column. Because of
        /// the boxing cast, T must be the member's own type or object; for example, the system type
        /// needs GetValue&lt;SystemType&gt;, otherwise an InvalidCastException follows.
        /// </summary>
        public override T GetValue<T>(MyFldB Fld)
        {
            switch (Fld.p_FldID)
            {
                case FldID_Main.LockSys_Info_SysType_Virt: return (T)(object)p_Stu.Type_Sys;
                case FldID_Main.LockSys_Info_PlanningType_Virt: return (T)(object)p_Stu.PlanningType;
                case FldID_Main.LockSys_Info_Location_Virt: return (T)(object)p_Stu.Location;
            }
            return base.GetValue<T>(Fld);
        }
        /// <summary>
        /// Display columns derived from MyStu: the system type text goes through MyFldValues, the
        /// planning type column shows MyStu's own display string, and the location text uses the
        /// MyCult found among the params.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);

            if (Fld != null)
            {
                switch (Fld.p_FldID)
                {
                    case FldID_Main.LockSys_VirtDisp: return new MyCellInfo(p_DisplayText);
                    case FldID_Main.LockSys_Info_SysType_Virt: return new MyCellInfo(MyFldValues.GetDispText((object)p_Stu.Type_Sys, p));
                    case FldID_Main.LockSys_Info_PlanningType_Virt: return new MyCellInfo(p_Stu.ToString_Disp());
                    case FldID_Main.LockSys_Info_Location_Virt: return new MyCellInfo(p_Stu.Location.GetText(MyTools.FindParam<MyCult>(p)));
                }
            }
            return base.GetCellInfo(o, p);
        }

        /// <summary>
        /// Checks run in order: protection first, then any Key or Cyl record or suiting of this
        /// lock system. Only an unprotected, unreferenced record reaches the base rule. The suiting
        /// check loads the full list just to count it.
        /// </summary>
        public override DeleteState CanDelete()
        {
            if (this.p_ProtectType == ProtectType.Protected)
                return DeleteState.Protect;
            if (DbM_Cluster.M.HasAny_KeyOrCyl_ByLockSys(this) || DbM_Cluster.M.LoadList_Suiting_ByLockSys(this.p_ID).Count > 0)
                return DeleteState.LockSys_With_KeyCylSuiting;
            return base.CanDelete();
        }

        #endregion

        #region Display

        /// <summary>
        /// Examples: ("12", "Main") gives "12 - Main", ("12", " ") gives "12", and ("", "Main")
        /// gives "Main". When both are blank, Number is returned as is.
        /// </summary>
        public static string FormatDispText(string Number, string SystemDesc)
        {
            if (string.IsNullOrWhiteSpace(SystemDesc))
                return Number;
            if (string.IsNullOrWhiteSpace(Number))
                return SystemDesc;
            return string.Format("{0} - {1}", Number, SystemDesc);
        }

        /// <summary>
        /// Journal records carry their own copies of the lock system number and description, so
        /// their text comes from those columns. A lock system formats itself and null gives an
        /// empty string. Any other record is resolved through its foreign lock system, giving an
        /// empty string when none is found.
        /// </summary>
        public static string FormatDispText(MyRecB Rec)
        {
            switch (Rec)
            {
                case MyRecMain_JourKey JourKey:
                    return FormatDispText(JourKey.GetValue<string>(FldID_Main.JourKey_LockSys_Number), JourKey.GetValue<string>(FldID_Main.JourKey_LockSys_SystemDesc));
                case MyRecMain_JourCyl JourCyl:
                    return FormatDispText(JourCyl.GetValue<string>(FldID_Main.JourCyl_LockSys_Number), JourCyl.GetValue<string>(FldID_Main.JourCyl_LockSys_SystemDesc));
                case MyRecMain_LockSys LockSys:
                    return LockSys.p_DisplayText;
                case null:
                    return string.Empty;
            }
            MyRecMain_LockSys Foreign = Rec.GetForeignRec(MyTblMain.p_LockSys, null) as MyRecMain_LockSys;
            return Foreign == null ? string.Empty : Foreign.p_DisplayText;
        }

        public string p_DisplayText { get { return FormatDispText(p_Number, p_SystemDesc); } }

        #endregion

        #region Load

        /// <summary>
        /// Returns each distinct lock system referenced by the Key or Cyl records once, in
        /// first-seen order. ID 0 means no lock system and is skipped, and a repeated ID is
        /// rejected by the hash before the foreign record is loaded. Cancellation stops the loop
        /// and returns what was collected so far.
        /// </summary>
        public static MyList<MyGridRowBase> LoadRec_AllByKeyAndCylList(IEnumerable<IMyRecMain_KeyOrCyl> ListKeyCyl, IMyWorker Worker)
        {
            MyList<MyGridRowBase> List = new MyList<MyGridRowBase>();
            MyHashSet<int> Hash = new MyHashSet<int>();
            foreach (IMyRecMain_KeyOrCyl KeyOrCyl in ListKeyCyl)
            {
                if (Worker != null && Worker.p_IsCancellationPending)
                    break;
                if (KeyOrCyl.p_LockSysID == 0 || !Hash.Add(KeyOrCyl.p_LockSysID))
                    continue;
                MyRecMain_LockSys LockSys = KeyOrCyl.GetForeignRec_LockSys();
                if (LockSys != null)
                    List.Add(LockSys);
            }
            return List;
        }

        /// <summary>
        /// Appends to the caller's lists in a fixed order: Key, Cyl, key suiting, cyl suiting, then
        /// Epos. Between steps it checks for cancellation and returns, leaving earlier lists filled
        /// and later ones untouched. A null lock system leaves every list unchanged.
        /// </summary>
        public static void LoadList_ForSymelorExos(MyRecMain_LockSys LockSys, MyList<MyGridRowBase> ListKey, MyList<MyGridRowBase> ListCyl, KwdExpRecFlag Flag,
                                                   MyList<MyKwdExp_Rec> ListKeySuiting, MyList<MyKwdExp_Rec> ListCylSuiting, MyList<MyGridRowBase> ListEpos, IMyWorker Worker)
        {
            if (LockSys == null)
                return;

            ListKey.AddRange(DbM_Cluster.M.LoadList_Key_ByLockSys(LockSys.p_ID, true, Worker));
            if (MyDbB.IsCancellationPending(Worker))
                return;
            ListCyl.AddRange(DbM_Cluster.M.LoadList_Cyl_ByLockSys(LockSys.p_ID, true, Worker));
            if (MyDbB.IsCancellationPending(Worker))
                return;
            // Each suiting row is wrapped as a MyKwdExp_Rec with its KwdRid and the given Flag; a
            // row that is not a MyRecB makes the cast throw.
            foreach (MyGridRowBase Suiting in DbM_Cluster.M.LoadList_Suiting_ByLockSys(MyTblMain.p_KeySuiting, LockSys.p_ID, Worker))
                ListKeySuiting.Add(new MyKwdExp_Rec(KwdRid.KeySuiting, Flag, (MyRecB)Suiting));
            if (MyDbB.IsCancellationPending(Worker))
                return;
            foreach (MyGridRowBase Suiting in DbM_Cluster.M.LoadList_Suiting_ByLockSys(MyTblMain.p_CylSuiting, LockSys.p_ID, Worker))
                ListCylSuiting.Add(new MyKwdExp_Rec(KwdRid.CylSuiting, Flag, (MyRecB)Suiting));
            if (MyDbB.IsCancellationPending(Worker))
                return;
            ListEpos.AddRange(DbM_Cluster.M.LoadList_Equal(MyTblMain.p_Epos, MyRecMain_Epos.Fld_LockSys_ID, LockSys.p_ID, Worker));
        }

        #endregion

        #region Columns

        public MyCont_LockSys p_Container { get { return GetValue<MyCont_LockSys>(FldID_Main.LockSys_Container); } set { SetValue(FldID_Main.LockSys_Container, value); } }

        /// <summary>
        /// The derived properties below read p_Stu on every access, so they follow any change to
        /// Info.
        /// </summary>
        public MyStu p_Stu { get { return GetValue<MyStu>(Fld_Info); } set { SetValue(Fld_Info, value); } }
        public SystemType p_SysType { get { return p_Stu.Type_Sys; } }
        public StuPlanningType p_PlanningType { get { return p_Stu.PlanningType; } }
        public SysClass p_SysClass { get { return p_Stu.SysClass; } }
        public bool p_SystemType_IsMech { get { return p_Stu.p_IsMech; } }
        public bool p_SystemType_IsElec { get { return p_Stu.p_IsElec; } }

        public Guid p_Guid { get { return GetValue<Guid>(Fld_Guid); } set { SetValue(Fld_Guid, value); } }
        public string p_Number { get { return GetValue<string>(Fld_Number); } set { SetValue(Fld_Number, value); } }
        public string p_SystemDesc { get { return GetValue<string>(Fld_SystemDesc); } set { SetValue(Fld_SystemDesc, value); } }
        public string p_Brand { get { return GetValue<string>(Fld_Brand); } set { SetValue(Fld_Brand, value); } }
        public LockSys_ObjCat p_ObjCat { get { return GetValue<LockSys_ObjCat>(Fld_ObjCat); } set { SetValue(Fld_ObjCat, value); } }
        public SystemCode p_SystemCode { get { return GetValue<SystemCode>(FldID_Main.LockSys_SystemCode); } set { SetValue(FldID_Main.LockSys_SystemCode, value); } }
        public DateTime p_FirstOrderDate { get { return GetValue<DateTime>(FldID_Main.LockSys_FirstOrderDate); } set { SetValue(FldID_Main.LockSys_FirstOrderDate, value); } }
        public DateTime p_ImportDate { get { return GetValue<DateTime>(FldID_Main.LockSys_ImportDate); } set { SetValue(FldID_Main.LockSys_ImportDate, value); } }
        public string p_Note { get { return GetValue<string>(FldID_Main.LockSys_Note); } set { SetValue(FldID_Main.LockSys_Note, value); } }
        public ProtectType p_ProtectType { get { return GetValue<ProtectType>(FldID_Main.LockSys_ProtectType); } set { SetValue(FldID_Main.LockSys_ProtectType, value); } }

        /// <summary>
        /// Parsed from the container's feature string using the current system type, so the same
        /// string can be read differently after the system type changes. Setting null stores an
        /// empty string.
        /// </summary>
        public MyFeatureInfo p_FeatureInfo
        {
            get { return MyFeatureInfo.New_ByStr_DB(p_SysType, p_Container.p_Feature); }
            set { p_Container.p_Feature = value == null ? string.Empty : value.ToString_DB(); }
        }

        #endregion
    }
}
