/*
 * Imports cylinder journal rows. Before base.Init, Init analyses the lock-system path (system,
 * structure, location), the date and time pair, and the foreign keys to cylinder and building.
 * BaseCondOK rejects a row when any helper reports a base error or the date is invalid; otherwise
 * it accepts the row only if the lock-system helper is Used or Empty. New_Rec lets the lock-system
 * helper create the record and stamps the date. Connect then links the foreign keys and uses the
 * article flag collected in SetValue.
 */
using System;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_JourCyl : MyKwdRecImp
	{
		private MyKwdImpFld_Stu m_Stu;

		private MyKwdImpFld_FK m_FK_Cyl;

		private MyKwdImpFld_FK m_FK_Build;

		private MyKwdImpFld_DateAndTime m_Date;

		/// <summary>
		/// Becomes true once a non-blank article value has passed through SetValue, and Init resets
		/// it to false.
		/// </summary>
		private bool articleSet;

		public MyKwdRecImp_JourCyl(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override void Init()
		{
			this.articleSet = false;
			this.m_Stu = new MyKwdImpFld_Stu(this, KwdFid.JD_LockSys_System, KwdFid.JD_LockSys_Struct, KwdFid.JD_LockSys_Location);
			this.m_Stu.Analyse();
			this.m_Date = new MyKwdImpFld_DateAndTime(this, KwdFid.JD_Date, KwdFid.JD_Time);
			this.m_Date.Analyse(false);
			this.m_FK_Cyl = new MyKwdImpFld_FK(this, KwdFid.JD_FK_Cyl, KwdRid.Cyl);
			this.m_FK_Cyl.Analyse(true);
			this.m_FK_Build = new MyKwdImpFld_FK(this, KwdFid.JD_FK_Build, KwdRid.Build);
			this.m_FK_Build.Analyse(true);
			base.Init();
		}

		public override bool BaseCondOK()
		{
			// Any base error fails the row, even on a foreign key that is otherwise optional for
			// Connect.
			if (this.m_Stu.BaseErr || this.m_Date.BaseErr || this.m_FK_Cyl.BaseErr || this.m_FK_Build.BaseErr)
			{
				return false;
			}
			if (!this.m_Date.Valid)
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
				MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = this.m_Stu.New_Rec();
				if (myRecB != null)
				{
					myRecB.SetValue(FldID_Main.JourCyl_Date, this.m_Date.m_DateTime);
					return myRecB;
				}
			}
			return null;
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			KwdFid kwdFid = Fid.KwdFid;
			// Skips the four field ids starting at JD_Cyl_Design and the three starting at
			// JD_Cyl_UserLabel, counted by enum order; these never reach the base.
			if ((kwdFid >= KwdFid.JD_Cyl_Design && kwdFid - KwdFid.JD_Cyl_Design <= 3) || (kwdFid >= KwdFid.JD_Cyl_UserLabel && kwdFid - KwdFid.JD_Cyl_UserLabel <= 2))
			{
				return;
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}

		public override void SetValue(MyKwdInfoFid Fid, MatchMode Rec_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, object Value)
		{
			if (Fid.KwdFid == KwdFid.JD_Cyl_Article)
			{
				string text = Value as string;
				this.articleSet = !string.IsNullOrWhiteSpace(text);
			}
			base.SetValue(Fid, Rec_Match, Rec, Value);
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
			if (this.m_FK_Cyl.Valid)
			{
				flag = this.m_FK_Cyl.Connect(this.m_Rec);
			}
			bool flag2 = false;
			if (this.m_FK_Build.Valid)
			{
				flag2 = this.m_FK_Build.Connect(this.m_Rec);
			}
			bool flag3 = false;
			// For version Kwd_13 rows on Symelor systems, MyArtItem.Asterisk is prepended to the
			// article once. For example, an article A becomes Asterisk followed by A, while an
			// article already starting with it is left alone.
			if (this.articleSet && this.Vers == ImpExpVers.Kwd_13)
			{
				MyRecMain_JourCyl myRecMain_JourCyl = this.m_Rec as MyRecMain_JourCyl;
				if (myRecMain_JourCyl != null && myRecMain_JourCyl.p_LockSys_SysClass == SysClass.Symelor && !myRecMain_JourCyl.p_Article.StartsWith(MyArtItem.Asterisk))
				{
					myRecMain_JourCyl.p_Article = MyArtItem.Asterisk + myRecMain_JourCyl.p_Article;
					flag3 = true;
				}
			}
			// True when any of the three steps changed the record.
			return flag || flag2 || flag3;
		}
	}
}
