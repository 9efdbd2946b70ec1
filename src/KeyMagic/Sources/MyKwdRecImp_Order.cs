/*
 * Imports order rows. Before base.Init, Init analyses the last-status-update date and time and the
 * lock-system foreign key. New_Rec creates an order record and sets the last status update only
 * when that date is valid, and Connect links the lock system afterwards. Fields of type T_Str_Cont
 * are not plain columns but entries of an address container on the order, read and written through
 * ContValue.
 */
using System;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_Order : MyKwdRecImp
	{
		private MyKwdImpFld_DateAndTime m_Status_DateTime;

		public MyKwdImpFld_FK m_FK_LockSys;

		public MyKwdRecImp_Order(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override void Init()
		{
			this.m_Status_DateTime = new MyKwdImpFld_DateAndTime(this, KwdFid.O_LastStatUpd_Date, KwdFid.O_LastStatUpd_Time);
			this.m_Status_DateTime.Analyse(true);
			this.m_FK_LockSys = new MyKwdImpFld_FK(this, KwdFid.O_FK_LockSys, KwdRid.LockSys);
			this.m_FK_LockSys.Analyse(true);
			base.Init();
		}

		public override bool BaseCondOK()
		{
			// Version Kwd_13 rows are accepted even if either helper reports a base error.
			return this.Vers == ImpExpVers.Kwd_13 || (!this.m_Status_DateTime.BaseErr && !this.m_FK_LockSys.BaseErr);
		}

		public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
		{
			if (this.BaseCondOK())
			{
				MyRecMain_Order myRecMain_Order = DbM_Cluster.M.NewRec<MyRecMain_Order>();
				if (this.m_Status_DateTime.Valid)
				{
					myRecMain_Order.SetValue(FldID_Main.Order_LastStatUpd, this.m_Status_DateTime.m_DateTime);
				}
				return myRecMain_Order;
			}
			return null;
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
			if (this.m_FK_LockSys.Valid)
			{
				flag = this.m_FK_LockSys.Connect(this.m_Rec);
			}
			return flag;
		}

		/// <summary>
		/// Reads or writes one container-held string. The mapper turns the keyword field id into
		/// the order field holding the address container, plus the ContID inside it. With Set true
		/// it writes Value and returns null; otherwise it returns the stored value, or null if that
		/// value is not a string. A null Value on Set, an unmapped id or a missing container shows
		/// a debug message and returns null without writing.
		/// </summary>
		public string ContValue(MyKwdInfoFid Fid, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, bool Set, object Value)
		{
			if (Set && Value == null)
			{
				MyEnvironment.ShowDebugMsgBox();
				return null;
			}
			Tuple<MyFldMain, ContID> tuple;
			if (!this.m_Mod.m_Imp.m_Mapper_Addr.TryGetValue(Fid.KwdFid, out tuple))
			{
				MyEnvironment.ShowDebugMsgBox();
				return null;
			}
			// Rec is cast directly to MyRecMain_Order, so callers must pass an order record.
			MyCont_AddressOrd myCont_AddressOrd = ((MyRecMain_Order)Rec).p_Container.GetValue(tuple.Item1) as MyCont_AddressOrd;
			if (myCont_AddressOrd == null)
			{
				MyEnvironment.ShowDebugMsgBox();
				return null;
			}
			if (Set)
			{
				myCont_AddressOrd.SetValue(tuple.Item2, Value);
				return null;
			}
			return myCont_AddressOrd.GetValue(tuple.Item2) as string;
		}

		public override object GetDestValue_ForEmptyTest(MyKwdInfoFid Fid, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			if (Fid.FldType == FldFlag.T_Str_Cont)
			{
				// Container-held fields are tested for emptiness through the container, not
				// through a record column.
				return this.ContValue(Fid, Rec, false, null);
			}
			return base.GetDestValue_ForEmptyTest(Fid, Rec);
		}

		public override void SetValue(MyKwdInfoFid Fid, MatchMode Rec_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec, object Value)
		{
			if (Fid.FldType == FldFlag.T_Str_Cont)
			{
				this.ContValue(Fid, Rec, true, Value);
				return;
			}
			base.SetValue(Fid, Rec_Match, Rec, Value);
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			KwdFid kwdFid = Fid.KwdFid;
			// Skips O_Shipping_PostCode and the two ids starting at O_Shipping_F_PostCode, by enum
			// order.
			if (kwdFid == KwdFid.O_Shipping_PostCode || (kwdFid >= KwdFid.O_Shipping_F_PostCode && kwdFid - KwdFid.O_Shipping_F_PostCode <= 1))
			{
				return;
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}
	}
}
