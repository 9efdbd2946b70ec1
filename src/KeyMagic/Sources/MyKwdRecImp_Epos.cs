/*
 * Builds Epos records during keyword import. Init analyses helpers for the lock-system foreign
 * key, the media type and the description. BaseCondOK requires all three to be valid. New_Rec then
 * creates the record under the lock system found through the foreign key, together with the parsed
 * media type.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_Epos : MyKwdRecImp
	{
		public MyKwdImpFld_FK m_FK_LockSys;

		public MyKwdImpFld_EposMediaType m_MediaType;

		public MyKwdImpFld_EposDesc m_Desc;

		public MyKwdRecImp_Epos(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override void Init()
		{
			this.m_FK_LockSys = new MyKwdImpFld_FK(this, KwdFid.EP_FK_LockSys, KwdRid.LockSys);
			this.m_FK_LockSys.Analyse(false);
			this.m_MediaType = new MyKwdImpFld_EposMediaType(this, KwdFid.EP_MediaType, KwdFid.EP_Desc);
			this.m_MediaType.Analyse();
			this.m_Desc = new MyKwdImpFld_EposDesc(this, KwdFid.EP_Desc);
			this.m_Desc.Analyse();
			base.Init();
		}

		public override bool BaseCondOK()
		{
			return !this.m_FK_LockSys.BaseErr && this.m_FK_LockSys.Valid && this.m_MediaType.Valid && this.m_Desc.Valid;
		}

		public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
		{
			if (this.BaseCondOK())
			{
				// Without a resolvable lock-system record no Epos record is created and null is
				// returned.
				MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = this.m_FK_LockSys.Get_ForeignRec();
				if (myRecB != null)
				{
					return DbM_Cluster.M.NewRec_Epos(myRecB.p_ID, this.m_MediaType.m_Type);
				}
			}
			return null;
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			// In Import mode the description field and both hint-text key fields are not handed to
			// the base; in other modes they pass through.
			if (Mode == MyKwdRecImp.AnalyseMode.Import)
			{
				KwdFid kwdFid = Fid.KwdFid;
				if (kwdFid == KwdFid.EP_Desc || kwdFid == KwdFid.EP_FK_HL_HintText_Mech || kwdFid == KwdFid.EP_FK_HL_HintText_Elec)
				{
					return;
				}
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}
	}
}
