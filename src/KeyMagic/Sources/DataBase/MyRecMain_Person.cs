/*
 * Represents one person row that also serves as an address. Columns are read and written by field
 * ID through the base record, and the container column is wrapped in a MyCont_Person. The
 * IMyAddress members map placeholders to person fields, so CpyFrom can take text from any other
 * address. The person's picture is kept in a separate image record linked by the person's ID.
 */
using CommonClasses;
using CommonControls;
using System;
using System.Drawing;
using System.Linq;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Main, KeyMagic.Sources.DataBase.FldID_Main>;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecMain_Person : MyRecB, IMyAddress
    {
        #region Construction

        public override TblID_Main p_TblID { get { return TblID_Main.Person; } }

        public static MyFldMain Fld_ID;
        public static MyFldMain Fld_Guid;

        static MyRecMain_Person()
        {
            Fld_ID = MyFldMain.Get(FldID_Main.Person_ID);
            Fld_Guid = MyFldMain.Get(FldID_Main.Person_GUID);
        }

        /// <summary>
        /// Created with NewRec on first access and then reused for every caller; nothing here
        /// inserts it into the database.
        /// </summary>
        private static MyRecMain_Person m_EmptyPers;
        public static MyRecMain_Person EmptyPers
        {
            get
            {
                if (m_EmptyPers == null)
                    m_EmptyPers = DbM_Cluster.M.NewRec<MyRecMain_Person>();
                return m_EmptyPers;
            }
        }

        public MyRecMain_Person(MyDbB Db, object[] SqlValues) : base(Db, SqlValues) { }

        /// <summary>
        /// A new record gets a MyCont_Person built from null, and a loaded record wraps the raw
        /// database value.
        /// </summary>
        public override object Value_Init(MyFldB Fld)
        {
            if (Fld.p_FldID == FldID_Main.Person_Container)
                return new MyCont_Person(null);
            return base.Value_Init(Fld);
        }
        public override object Value_ConvertFromDb(MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Main.Person_Container)
                return new MyCont_Person(Value);
            return base.Value_ConvertFromDb(Fld, Value);
        }
        /// <summary>
        /// Balance and key quantity are computed for display by MyCalcFld instead of being read
        /// from a stored value. Other columns go to the base.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            MyFldMain Fld = MyCellInfo.Extract<MyFldMain>(o);

            if (Fld != null && (Fld.p_FldID == FldID_Main.Person_Balance || Fld.p_FldID == FldID_Main.Person_KeyQuantity))
                return new MyCellInfo(MyCalcFld.GetDispText(Fld, this));
            return base.GetCellInfo(o, p);
        }

        /// <summary>
        /// A protected person is refused before the base rules are asked.
        /// </summary>
        public override DeleteState CanDelete()
        {
            if (this.p_ProtectType == ProtectType.Protected)
                return DeleteState.Protect;
            return base.CanDelete();
        }

        #endregion

        #region Columns

        public MyCont_Person p_Container { get { return GetValue<MyCont_Person>(FldID_Main.Person_Container); } set { SetValue(FldID_Main.Person_Container, value); } }
        public Guid p_Guid { get { return GetValue<Guid>(Fld_Guid); } set { SetValue(Fld_Guid, value); } }
        public float p_Deposit { get { return GetValue<float>(FldID_Main.Person_Deposit); } set { SetValue(FldID_Main.Person_Deposit, value); } }
        public float p_BalanceRest { get { return GetValue<float>(FldID_Main.Person_BalanceRest); } set { SetValue(FldID_Main.Person_BalanceRest, value); } }
        public string p_FirstName { get { return GetValue<string>(FldID_Main.Person_FirstName); } set { SetValue(FldID_Main.Person_FirstName, value); } }
        public string p_Name1 { get { return GetValue<string>(FldID_Main.Person_Name1); } set { SetValue(FldID_Main.Person_Name1, value); } }
        public string p_Company { get { return GetValue<string>(FldID_Main.Person_Company); } set { SetValue(FldID_Main.Person_Company, value); } }
        public DateTime p_ReminderDate { get { return GetValue<DateTime>(FldID_Main.Person_ReminderDate); } set { SetValue(FldID_Main.Person_ReminderDate, value); } }
        public string p_Note { get { return GetValue<string>(FldID_Main.Person_Note); } set { SetValue(FldID_Main.Person_Note, value); } }
        public ProtectType p_ProtectType { get { return GetValue<ProtectType>(FldID_Main.Person_ProtectType); } set { SetValue(FldID_Main.Person_ProtectType, value); } }

        #endregion

        #region IMyAddress

        /// <summary>
        /// Loads the image records whose person foreign key equals this ID. Returns the first one's
        /// picture, or null when there is none.
        /// </summary>
        public Image Picture_Load()
        {
            using (MyList<MyGridRowBase> list = m_Db.LoadList_ByForeignId(MyTblMain.p_Image, MyTblMain.p_Pers, new MyHashSet<int>(p_ID), null))
            {
                return list.OfType<MyRecMain_Image>().Select(x => x.p_Picture).FirstOrDefault();
            }
        }

        /// <summary>
        /// Updates the first linked image record if one exists, otherwise inserts a new one.
        /// Repeated saves therefore keep reusing the same record.
        /// </summary>
        public void Picture_Save(Image Picture)
        {
            using (MyList<MyGridRowBase> list = m_Db.LoadList_ByForeignId(MyTblMain.p_Image, MyTblMain.p_Pers, new MyHashSet<int>(p_ID), null))
            {
                MyRecMain_Image rec = list.OfType<MyRecMain_Image>().FirstOrDefault();
                if (rec == null)
                {
                    rec = m_Db.NewRec<MyRecMain_Image>();
                    rec.p_PersonID = p_ID;
                    rec.p_Picture = Picture;
                    rec.InsertRec();
                }
                else
                {
                    rec.p_Picture = Picture;
                    rec.UpdateRec();
                }
            }
        }

        public Guid AddrGuid { get { return p_Guid; } }

        /// <summary>
        /// string.Join treats a null part as empty, and Trim drops the leftover space: first name
        /// Anna with no Name1 gives "Anna". The setter ignores its value.
        /// </summary>
        public string AddrDesc
        {
            get { return string.Join(" ", p_FirstName, p_Name1).Trim(); }
            set { }
        }

        /// <summary>
        /// Always the default logo image; the setter ignores its value.
        /// </summary>
        public Image AddrLogo
        {
            get { return MyImageResource.GetImage(ImgID.Virtual_AddressDefaultLogo); }
            set { }
        }

        /// <summary>
        /// A placeholder with no matching person field yields an empty string.
        /// </summary>
        public string GetPlaceHolderText(PlaceHolder ph)
        {
            if (MyPlaceHolderInfo.TryGetID<MyRecMain_Person, FldID_Main>(ph, out FldID_Main fld))
                return GetText_Disp(MyDbB.GetFld(fld));
            return string.Empty;
        }

        /// <summary>
        /// Only string-typed fields are written. A placeholder mapped to another type, or to no
        /// field, is silently ignored.
        /// </summary>
        public void SetPlaceHolderText(PlaceHolder ph, string s)
        {
            if (MyPlaceHolderInfo.TryGetID<MyRecMain_Person, FldID_Main>(ph, out FldID_Main fld))
            {
                MyFldB Fld = MyDbB.GetFld(fld);
                if (Fld.p_Type == typeof(string))
                    SetValue<string>(Fld, s);
            }
        }

        /// <summary>
        /// Copies only the placeholders known for the person type. Other placeholders of the source
        /// are not read, and non-string fields stay unchanged.
        /// </summary>
        public void CpyFrom(IMyAddress addrFrom)
        {
            foreach (PlaceHolder ph in MyPlaceHolderInfo.GetPlaceHolder<MyRecMain_Person>())
                SetPlaceHolderText(ph, addrFrom.GetPlaceHolderText(ph));
        }

        #endregion
    }
}
