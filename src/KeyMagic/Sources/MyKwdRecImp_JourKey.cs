/*
 * Imports key journal rows. Before base.Init, Init analyses the lock-system path (system,
 * structure, location), the date and time pair, and the foreign keys to key and person. BaseCondOK
 * fails on any helper base error or an invalid date; otherwise it passes only when the lock-system
 * helper status is Used or Empty. New_Rec gets the record from the lock-system helper and sets its
 * date. Connect later links key and person and may adjust the article noted in SetValue.
 */
using System;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_JourKey : MyKwdRecImp
	{
		private MyKwdImpFld_FK m_FK_Key;

		private MyKwdImpFld_FK m_FK_Person;

		private MyKwdImpFld_Stu m_Stu;

		private MyKwdImpFld_DateAndTime m_Date;

		/// <summary>
		/// Set in SetValue when the article value is non-blank, and cleared by Init.
		/// </summary>
		private bool articleSet;

		public MyKwdRecImp_JourKey(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override void Init()
		{
			this.articleSet = false;
			this.m_Stu = new MyKwdImpFld_Stu(this, KwdFid.JK_LockSys_System, KwdFid.JK_LockSys_Struct, KwdFid.JK_LockSys_Location);
			this.m_Stu.Analyse();
			this.m_Date = new MyKwdImpFld_DateAndTime(this, KwdFid.JK_Date, KwdFid.JK_Time);
			this.m_Date.Analyse(false);
			this.m_FK_Key = new MyKwdImpFld_FK(this, KwdFid.JK_FK_Key, KwdRid.Key);
			this.m_FK_Key.Analyse(true);
			this.m_FK_Person = new MyKwdImpFld_FK(this, KwdFid.JK_FK_Person, KwdRid.Pers);
			this.m_FK_Person.Analyse(true);
			base.Init();
		}

		public override bool BaseCondOK()
		{
			// A base error on either foreign key fails the whole row here, so Connect never runs
			// for it.
			if (this.m_Stu.BaseErr || this.m_Date.BaseErr || this.m_FK_Key.BaseErr || this.m_FK_Person.BaseErr)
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
					myRecB.SetValue(FldID_Main.JourKey_Date, this.m_Date.m_DateTime);
					return myRecB;
				}
			}
			return null;
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			KwdFid kwdFid = Fid.KwdFid;
			// The four ids starting at JK_Key_Design and the three starting at JK_Key_UserLabel,
			// by enum order, are skipped and never passed to the base.
			if ((kwdFid >= KwdFid.JK_Key_Design && kwdFid - KwdFid.JK_Key_Design <= 3) || (kwdFid >= KwdFid.JK_Key_UserLabel && kwdFid - KwdFid.JK_Key_UserLabel <= 2))
			{
				return;
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}

		public override void SetValue(MyKwdInfoFid Fid, MatchMode Rec_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, object Value)
		{
			if (Fid.KwdFid == KwdFid.JK_Key_Article)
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
			if (this.m_FK_Key.Valid)
			{
				flag = this.m_FK_Key.Connect(this.m_Rec);
			}
			bool flag2 = false;
			if (this.m_FK_Person.Valid)
			{
				flag2 = this.m_FK_Person.Connect(this.m_Rec);
			}
			bool flag3 = false;
			// In Kwd_13 imports on Symelor systems, an article that does not yet start with
			// MyArtItem.Asterisk gets it prefixed. For example, A becomes Asterisk plus A; a
			// second pass sees the prefix and leaves it.
			if (this.articleSet && this.Vers == ImpExpVers.Kwd_13)
			{
				MyRecMain_JourKey myRecMain_JourKey = this.m_Rec as MyRecMain_JourKey;
				if (myRecMain_JourKey != null && myRecMain_JourKey.p_LockSys_SysClass == SysClass.Symelor && !myRecMain_JourKey.p_Article.StartsWith(MyArtItem.Asterisk))
				{
					myRecMain_JourKey.p_Article = MyArtItem.Asterisk + myRecMain_JourKey.p_Article;
					flag3 = true;
				}
			}
			// True if a foreign key connected or the article was changed.
			return flag || flag2 || flag3;
		}
	}
}
