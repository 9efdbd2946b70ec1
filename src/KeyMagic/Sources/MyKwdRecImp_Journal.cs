/*
 * Imports rows of the general journal, whose journal type field decides whether the record becomes
 * a key, cylinder or order journal entry. Init analyses the type first, because the status helper
 * is analysed against the resolved journal type. For key and cylinder types it then picks between
 * the mechanical and electronic lock-system fields, and it creates only the foreign-key helpers
 * that type needs. AnalyseOrUpdate uses that choice to drop fields of the other lock-system kind.
 * New_Rec fills date and old/new status into the type's record, and Connect links the type's
 * foreign keys.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_Journal : MyKwdRecImp
	{
		public MyKwdImpFld_JournalType m_JournalType;

		private MyKwdImpFld_Stu m_Stu;
		private MyKwdImpFld_DateAndTime m_Date;
		private MyKwdImpFld_Status m_Status;
		private MyKwdImpFld_FK m_FK_Key;
		private MyKwdImpFld_FK m_FK_Cyl;
		private MyKwdImpFld_FK m_FK_Pers;
		private MyKwdImpFld_FK m_FK_Build;
		private MyKwdImpFld_FK m_FK_Order;

		/// <summary>
		/// True when the mechanical lock-system fields were chosen in Init; it stays true for other
		/// journal types and when neither kind is Used.
		/// </summary>
		private bool TakeMechFld;

		public MyKwdRecImp_Journal(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override void Init()
		{
			this.m_JournalType = new MyKwdImpFld_JournalType(this, KwdFid.J_JournalType);
			this.m_JournalType.Analyse();
			this.m_Date = new MyKwdImpFld_DateAndTime(this, KwdFid.J_Date, KwdFid.J_Time);
			this.m_Date.Analyse(false);
			this.m_Status = new MyKwdImpFld_Status(this, KwdFid.J_StatusOld, KwdFid.J_StatusNew);
			this.m_Status.Analyse(this.m_JournalType.m_JourRid);
			this.TakeMechFld = true;
			KwdRid journalRid = this.m_JournalType.m_JourRid;
			// The mechanical helper wins if Used, else the electronic one if Used. When neither is
			// Used the mechanical helper is kept, so BaseCondOK judges its Empty or other status.
			if (journalRid == KwdRid.JourKey || journalRid == KwdRid.JourCyl)
			{
				MyKwdImpFld_Stu myKwdImpFld_Stu = new MyKwdImpFld_Stu(this, KwdFid.J_LockSys_Mech_System, KwdFid.Unknown, KwdFid.Unknown);
				myKwdImpFld_Stu.Analyse();
				MyKwdImpFld_Stu myKwdImpFld_Stu2 = new MyKwdImpFld_Stu(this, KwdFid.J_LockSys_Elec_System, KwdFid.Unknown, KwdFid.Unknown);
				myKwdImpFld_Stu2.Analyse();
				if (myKwdImpFld_Stu.m_Status == ImpFldStatus.Used)
				{
					this.m_Stu = myKwdImpFld_Stu;
				}
				else if (myKwdImpFld_Stu2.m_Status == ImpFldStatus.Used)
				{
					this.m_Stu = myKwdImpFld_Stu2;
					this.TakeMechFld = false;
				}
				else
				{
					this.m_Stu = myKwdImpFld_Stu;
				}
			}
			// Only the foreign-key helpers for the resolved type are created and the others remain
			// null, so Connect reaches them only through the same type switch.
			switch (this.m_JournalType.m_JourRid)
			{
			case KwdRid.JourKey:
				this.m_FK_Key = new MyKwdImpFld_FK(this, KwdFid.J_FK_Key, KwdRid.Key);
				this.m_FK_Key.Analyse(true);
				this.m_FK_Pers = new MyKwdImpFld_FK(this, KwdFid.J_FK_Person, KwdRid.Pers);
				this.m_FK_Pers.Analyse(true);
				break;
			case KwdRid.JourCyl:
				this.m_FK_Cyl = new MyKwdImpFld_FK(this, KwdFid.J_FK_Cyl, KwdRid.Cyl);
				this.m_FK_Cyl.Analyse(true);
				this.m_FK_Build = new MyKwdImpFld_FK(this, KwdFid.J_FK_Build, KwdRid.Build);
				this.m_FK_Build.Analyse(true);
				break;
			case KwdRid.JourOrd:
				this.m_FK_Order = new MyKwdImpFld_FK(this, KwdFid.J_FK_Order, KwdRid.Order);
				this.m_FK_Order.Analyse(true);
				break;
			}
			base.Init();
		}

		public override bool BaseCondOK()
		{
			if (this.m_JournalType.BaseErr || this.m_Date.BaseErr || this.m_Status.BaseErr)
			{
				return false;
			}
			if (!this.m_JournalType.Valid || !this.m_Date.Valid || !this.m_Status.Valid)
			{
				return false;
			}
			KwdRid journalRid = this.m_JournalType.m_JourRid;
			// Order journals and other types have no lock-system helper, so they pass here before
			// m_Stu is touched.
			if (journalRid != KwdRid.JourKey && journalRid != KwdRid.JourCyl)
			{
				return true;
			}
			if (this.m_Stu.BaseErr)
			{
				return false;
			}
			ImpFldStatus status = this.m_Stu.m_Status;
			if (status == ImpFldStatus.Used || status == ImpFldStatus.Empty)
			{
				return true;
			}
			return false;
		}

		public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
		{
			if (this.BaseCondOK())
			{
				// Key and cylinder entries come from the lock-system helper, while order entries
				// are created directly; each gets the date plus old and new status.
				switch (this.RidNew)
				{
				case KwdRid.JourKey:
				{
					MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = this.m_Stu.New_Rec();
					myRecB.SetValue(FldID_Main.JourKey_Date, this.m_Date.m_DateTime);
					myRecB.SetValue(FldID_Main.JourKey_StatusOld, this.m_Status.m_Status_Old);
					myRecB.SetValue(FldID_Main.JourKey_StatusNew, this.m_Status.m_Status_New);
					return myRecB;
				}
				case KwdRid.JourCyl:
				{
					MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = this.m_Stu.New_Rec();
					myRecB.SetValue(FldID_Main.JourCyl_Date, this.m_Date.m_DateTime);
					myRecB.SetValue(FldID_Main.JourCyl_StatusOld, this.m_Status.m_Status_Old);
					myRecB.SetValue(FldID_Main.JourCyl_StatusNew, this.m_Status.m_Status_New);
					return myRecB;
				}
				case KwdRid.JourOrd:
				{
					MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = DbM_Cluster.M.NewRec<MyRecMain_JourOrd>();
					myRecB.SetValue(FldID_Main.JourOrd_Date, this.m_Date.m_DateTime);
					myRecB.SetValue(FldID_Main.JourOrd_StatusOld, this.m_Status.m_Status_Old);
					myRecB.SetValue(FldID_Main.JourOrd_StatusNew, this.m_Status.m_Status_New);
					return myRecB;
				}
				default:
					MyEnvironment.ShowDebugMsgBox();
					break;
				}
			}
			return null;
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			KwdFid kwdFid = Fid.KwdFid;
			// Skips the two ids starting at J_Key_UserLabel and the two starting at
			// J_Cyl_UserLabel, by enum order.
			if ((kwdFid >= KwdFid.J_Key_UserLabel && kwdFid - KwdFid.J_Key_UserLabel <= 1) || (kwdFid >= KwdFid.J_Cyl_UserLabel && kwdFid - KwdFid.J_Cyl_UserLabel <= 1))
			{
				return;
			}
			bool flag;
			// Fields flagged I_Std always apply, I_Std_Mech only when TakeMechFld is true, and
			// I_Std_Elec only when it is false. Any other import mode is dropped after a debug
			// message.
			switch (Fid.ImpMode)
			{
			case FldFlag.I_Std:
				flag = true;
				break;
			case FldFlag.I_Std_Mech:
				flag = this.TakeMechFld;
				break;
			case FldFlag.I_Std_Elec:
				flag = !this.TakeMechFld;
				break;
			default:
				flag = false;
				MyEnvironment.ShowDebugMsgBox();
				break;
			}
			if (!flag)
			{
				return;
			}
			// Fields with no target field in the record type of RidNew are skipped.
			if (Fid.GetFld(this.RidNew) == null)
			{
				return;
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}

		public override bool Connect()
		{
			if (!this.BaseCondOK())
			{
				return false;
			}
			if (this.m_Rec == null)
			{
				MyEnvironment.ShowDebugMsgBox();
				return false;
			}
			bool flag = false;
			bool flag2 = false;
			switch (this.m_JournalType.m_JourRid)
			{
			case KwdRid.JourKey:
				if (this.m_FK_Key.Valid)
				{
					flag = this.m_FK_Key.Connect(this.m_Rec);
				}
				if (this.m_FK_Pers.Valid)
				{
					flag2 = this.m_FK_Pers.Connect(this.m_Rec);
				}
				break;
			case KwdRid.JourCyl:
				if (this.m_FK_Cyl.Valid)
				{
					flag = this.m_FK_Cyl.Connect(this.m_Rec);
				}
				if (this.m_FK_Build.Valid)
				{
					flag2 = this.m_FK_Build.Connect(this.m_Rec);
				}
				break;
			case KwdRid.JourOrd:
				if (this.m_FK_Order.Valid)
				{
					flag = this.m_FK_Order.Connect(this.m_Rec);
				}
				break;
			}
			// True when either foreign-key connection reported true; journal types outside the
			// three cases return false.
			return flag || flag2;
		}
	}
}
