/*
 * Maps a row of the Build table to typed properties and adds display and delete rules. Frequently
 * used field descriptors are fetched once in the static constructor. The container column is
 * wrapped in a MyCont_Build both for new records and on load. GetCellInfo builds a virtual room
 * description cell from the two room description columns and computes the quantity columns. A
 * protected record refuses deletion before any base check runs.
 */
using CommonClasses;
using CommonControls;
using System;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_Build : MyRecB
    {
        #region Construction

        public override TblID_Main p_TblID { get { return TblID_Main.Build; } }

        public static MyFldMain Fld_ID;
        public static MyFldMain Fld_Guid;
        public static MyFldMain Fld_RoomDescA;
        public static MyFldMain Fld_RoomDescB;

        /// <summary>
        /// Resolves the descriptors once, so the property accessors and GetCellInfo avoid a lookup
        /// per call.
        /// </summary>
        static MyRecMain_Build()
        {
            Fld_ID = MyFldMain.Get(FldID_Main.Build_ID);
            Fld_Guid = MyFldMain.Get(FldID_Main.Build_GUID);
            Fld_RoomDescA = MyFldMain.Get(FldID_Main.Build_RoomDescA);
            Fld_RoomDescB = MyFldMain.Get(FldID_Main.Build_RoomDescB);
        }

        public MyRecMain_Build(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        public override object Value_Init(MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.Build_Container)
                return new MyCont_Build(null);
            return base.Value_Init(Fld);
        }
        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            // The raw database value is passed straight to the container constructor.
            if (Fld.p_FldID == FldID_Main.Build_Container)
                return new MyCont_Build(Value);
            return base.Value_ConvertFromDb(Fld, Value);
        }
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);

            // The virtual column combines the base cells of RoomDescA and RoomDescB into one cell.
            if (Fld != null && Fld.p_FldID == FldID_Main.Build_RoomDesc_VirtDisp)
                return new MyCellInfo(base.GetCellInfo(Fld_RoomDescA), base.GetCellInfo(Fld_RoomDescB));
            // The text of both quantity columns comes from MyCalcFld using this record, not from
            // the base lookup.
            if (Fld != null && (Fld.p_FldID == FldID_Main.Build_CylQuantity || Fld.p_FldID == FldID_Main.Build_CylKeyQuantity))
                return new MyCellInfo(MyCalcFld.GetDispText(Fld, this));
            return base.GetCellInfo(o, p);
        }

        /// <summary>
        /// Protection wins: a protected record reports Protect without consulting the base rule.
        /// </summary>
        public override DeleteState CanDelete()
        {
            if (this.p_ProtectType == ProtectType.Protected)
                return DeleteState.Protect;
            return base.CanDelete();
        }

        #endregion

        #region Columns

        public MyCont_Build p_Container { get { return GetValue<MyCont_Build>(FldID_Main.Build_Container); } set { SetValue(FldID_Main.Build_Container, value); } }
        /// <summary>
        /// Uses the cached descriptor where one exists and the field ID elsewhere.
        /// </summary>
        public Guid p_Guid { get { return GetValue<Guid>(Fld_Guid); } set { SetValue(Fld_Guid, value); } }
        public string p_DoorNumber { get { return GetValue<string>(FldID_Main.Build_DoorNumber); } set { SetValue(FldID_Main.Build_DoorNumber, value); } }
        public string p_Desc { get { return GetValue<string>(FldID_Main.Build_Desc); } set { SetValue(FldID_Main.Build_Desc, value); } }
        public string p_RoomDescA { get { return GetValue<string>(Fld_RoomDescA); } set { SetValue(Fld_RoomDescA, value); } }
        public string p_RoomDescB { get { return GetValue<string>(Fld_RoomDescB); } set { SetValue(Fld_RoomDescB, value); } }
        public string p_Note { get { return GetValue<string>(FldID_Main.Build_Note); } set { SetValue(FldID_Main.Build_Note, value); } }
        public ProtectType p_ProtectType { get { return GetValue<ProtectType>(FldID_Main.Build_ProtectType); } set { SetValue(FldID_Main.Build_ProtectType, value); } }

        #endregion
    }
}
