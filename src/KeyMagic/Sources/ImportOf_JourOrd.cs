/*
 * Imports three kinds of link records, each a MyKwdRecImp subclass with the same sequence. Init
 * wraps its foreign-key fields, plus a date for the journal entry. BaseCondOK rejects the record
 * when those fields are missing or faulty, and Connect does the linking. The journal handler
 * creates a journal record holding the parsed date and later attaches it to its order. The
 * mechanical-function handler sets one cylinder/key suiting cross in a locking system's matrix,
 * and the person-order handler copies a person into the order addresses chosen by the person's
 * role flags. Init has to run before BaseCondOK or Connect, because the field wrappers they read
 * are only created there.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;
using System.Linq;

namespace KeyMagic.Sources
{
    #region ========== Module_Order ==========

    public class MyKwdRecImp_JourOrd : MyKwdRecImp
    {
        MyKwdImpFld_FK m_FK_Order;
        MyKwdImpFld_DateAndTime m_Date;

        public MyKwdRecImp_JourOrd(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld) { }

        public override void Init()
        {
            // The date value is assembled from two keyword fields, one holding the date and one
            // holding the time.
            m_Date = new MyKwdImpFld_DateAndTime(this, KwdFid.JS_Date, KwdFid.JS_Time);
            m_Date.Analyse(false);

            m_FK_Order = new MyKwdImpFld_FK(this, KwdFid.JS_FK_Order, KwdRid.Order);
            m_FK_Order.Analyse(true);

            base.Init();
        }

        /// <summary>
        /// A base error in either field rejects the record, and so does a missing date. A missing
        /// or invalid order key does not reject it: the record is then imported without an order
        /// link, because Connect skips an invalid key.
        /// </summary>
        public override bool BaseCondOK()
        {
            if (m_FK_Order.BaseErr) return false;
            if (m_Date.BaseErr) return false;

            if (!m_Date.Valid) return false; // Date is mandatory

            return true;
        }

        /// <summary>
        /// Returns null when BaseCondOK fails or the database hands back no record. Otherwise the
        /// new journal record gets only its date here; the order link is made later in Connect.
        /// </summary>
        public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
        {
            if (BaseCondOK())
            {
                // New record
                var Rec = DbM_Cluster.M.NewRec<MyRecMain_JourOrd>();

                if (Rec != null)
                {
                    Rec.SetValue(FldID_Main.JourOrd_Date, m_Date.m_DateTime);
                    return Rec;
                }
            }
            return null;
        }

        /// <summary>
        /// The three foreign-key IDs return early so the base class never stores them as ordinary
        /// fields, and every other field falls through to the base handling. Sender and recipient
        /// keys are skipped too, although this class never reads them.
        /// </summary>
        public override void AnalyseOrUpdate(AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
        {
            // Foreign keys are not stored as fields

            switch (Fid.KwdFid)
            {
                case KwdFid.JS_FK_Order:
                case KwdFid.JS_FK_Sender:
                case KwdFid.JS_FK_Recipient:
                    return;

                default: base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec); break;
            }
        }

        /// <summary>
        /// Returns true only when linking the order changed the record. A failed base check, a
        /// missing record or an invalid order key all give false.
        /// </summary>
        public override bool Connect()
        {
            if (!BaseCondOK()) return false;

            if (m_Rec == null)
            {
                // Passing BaseCondOK with no record to link is an unexpected state, so a debug
                // message box is shown and nothing is linked.
                MyEnvironment.ShowDebugMsgBox();
                return false;
            }

            bool IsModified = false;

            if (m_FK_Order.Valid)
            {
                if (m_FK_Order.Connect(m_Rec)) IsModified = true;
            }
            return IsModified;
        }

    }

    #endregion

    #region ========== Module_MechFunc ========

    public class MyKwdRecImp_MechFunc : MyKwdRecImp
    {
        MyKwdImpFld_FK m_FK_LockSys;

        // We do not support Key or Prof. objects, so we need Suiting record on each side
        MyKwdImpFld_FK m_FK_KeySuiting;
        MyKwdImpFld_FK m_FK_CylSuiting;

        public MyKwdRecImp_MechFunc(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld) { }

        public override void Init()
        {
            // Get FK Locking System
            m_FK_LockSys = new MyKwdImpFld_FK(this, KwdFid.F_FK_LockSys, KwdRid.LockSys);
            m_FK_LockSys.Analyse(false);

            // Get FK Suiting keys
            m_FK_KeySuiting = new MyKwdImpFld_FK(this, KwdFid.F_FK_KeySuiting, KwdRid.Suiting);
            m_FK_KeySuiting.Analyse(false);

            // Get FK Suiting cylinder
            m_FK_CylSuiting = new MyKwdImpFld_FK(this, KwdFid.F_FK_CylSuiting, KwdRid.Suiting);
            m_FK_CylSuiting.Analyse(false);

            base.Init();
        }

        /// <summary>
        /// All three keys are mandatory: each must be free of base errors and valid, so a row
        /// missing either suiting is rejected.
        /// </summary>
        public override bool BaseCondOK()
        {
            if (m_FK_LockSys.BaseErr) return false;
            if (!m_FK_LockSys.Valid) return false;
            if (m_FK_KeySuiting.BaseErr) return false;
            if (!m_FK_KeySuiting.Valid) return false;
            if (m_FK_CylSuiting.BaseErr) return false;
            if (!m_FK_CylSuiting.Valid) return false;
            return true;
        }

        /// <summary>
        /// The lock system is resolved first because both suiting lookups are scoped to it; D is
        /// the key-side suiting and C the cylinder-side one. The matrix is loaded by the lock
        /// system's ID and is touched only when all three records were found.
        /// </summary>
        public override bool Connect()
        {
            if (BaseCondOK())
            {
                var LockSys = m_FK_LockSys.Get_ForeignRec() as MyRecMain_LockSys;
                var D       = m_FK_KeySuiting.Get_ForeignRec(LockSys) as MyRecMain_Suiting;
                var C       = m_FK_CylSuiting.Get_ForeignRec(LockSys) as MyRecMain_Suiting;

                if (LockSys != null && D != null && C != null)
                {
                    var LoadedMatrix = DbM_Cluster.M.Matrix_Load(LockSys.p_ID);
                    // The cylinder suiting is passed first and the key suiting second. If no
                    // matrix loads, the row is dropped without notice.
                    if (LoadedMatrix != null) LoadedMatrix.Cross_Set(C, D, true);
                }
            }
            // Returns false whether or not a cross was set.
            return false;
        }
    }

    #endregion

    #region ========== Module_PersOrd ==========

    public class MyKwdRecImp_PersOrd : MyKwdRecImp
    {
        MyKwdImpFld_FK m_FK_Pers;
        MyKwdImpFld_FK m_FK_Ord;

        public MyKwdRecImp_PersOrd(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld) { }

        public override void Init()
        {
            // Get FK Person
            m_FK_Pers = new MyKwdImpFld_FK(this, KwdFid.W_FK_Person, KwdRid.Pers);
            m_FK_Pers.Analyse(false);

            // Get FK Order
            m_FK_Ord = new MyKwdImpFld_FK(this, KwdFid.W_FK_Order, KwdRid.Order);
            m_FK_Ord.Analyse(false);

            base.Init();
        }

        public override bool BaseCondOK()
        {
            if (m_FK_Pers.BaseErr) return false;
            if (m_FK_Ord.BaseErr) return false;
            if (!m_FK_Pers.Valid || !m_FK_Ord.Valid) return false;

            return true;
        }

        /// <summary>
        /// Resolves the other import records with Get_ForeignImpRec, because the role flags live on
        /// the person's import record, and then works on their m_Rec records.
        /// </summary>
        public override bool Connect()
        {
            if (!BaseCondOK()) return false;

            MyKwdRecImp_Pers  PersRec = m_FK_Pers.Get_ForeignImpRec() as MyKwdRecImp_Pers;
            MyKwdRecImp_Order OrdRec  = m_FK_Ord.Get_ForeignImpRec()  as MyKwdRecImp_Order;

            if (PersRec == null || OrdRec == null) return false;
            // A person with none of the four role flags has no order address to fill, so nothing
            // is done.
            if (!PersRec.m_Is_Billing && !PersRec.m_Is_Recipient && !PersRec.m_Is_Sender && !PersRec.m_Is_Shipping) return false;

            // If either import record holds no record of the expected type, nothing is copied.
            MyRecMain_Person Pers  = PersRec.m_Rec as MyRecMain_Person;
            MyRecMain_Order  Order = OrdRec.m_Rec  as MyRecMain_Order;

            if (Pers != null && Order != null)
            {
                // Person is an FK for a certain address type,
                // according to the address type of the person the corresponding order addr. is filled.
                // E.g.: Person X is the FK for a recipient, update Recipient with Person data.
                if (PersRec.m_Is_Billing) Order.p_Container.p_Addr_Billing.CpyFrom(Pers);
                // The flags are checked independently, so a person flagged as both billing and
                // shipping fills both addresses.
                if (PersRec.m_Is_Recipient) Order.p_Container.p_Addr_Recipient.CpyFrom(Pers);
                if (PersRec.m_Is_Sender) Order.p_Container.p_Addr_Sender.CpyFrom(Pers);
                if (PersRec.m_Is_Shipping) Order.p_Container.p_Addr_Shipping.CpyFrom(Pers);
                // The order is saved once, after all matching addresses have been copied.
                Order.UpdateRec();
            }
            // Always returns false, even after the order was updated.
            return false;
        }
    }

        #endregion
}
