/*
 * Imports suiting rows tied to a lock system. Init analyses the lock-system foreign key and the
 * suiting type. BaseCondOK requires both to be valid and free of base errors. New_Rec creates the
 * suiting under the resolved lock-system record, or returns null when that record cannot be found.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_Suiting : MyKwdRecImp
	{
		public MyKwdImpFld_FK m_FK_LockSys;

		public MyKwdImpFld_Suiting m_SuitingType;

		public MyKwdRecImp_Suiting(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override void Init()
		{
			this.m_FK_LockSys = new MyKwdImpFld_FK(this, KwdFid.C_FK_LockSys, KwdRid.LockSys);
			this.m_FK_LockSys.Analyse(false);
			this.m_SuitingType = new MyKwdImpFld_Suiting(this, KwdFid.C_SuitingType);
			this.m_SuitingType.Analyse();
			base.Init();
		}

		public override bool BaseCondOK()
		{
			return !this.m_FK_LockSys.BaseErr && this.m_FK_LockSys.Valid && !this.m_SuitingType.BaseErr && this.m_SuitingType.Valid;
		}

		public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
		{
			if (this.BaseCondOK())
			{
				MyDbMaster<TblID_Main, FldID_Main>.MyRecB myRecB = this.m_FK_LockSys.Get_ForeignRec();
				if (myRecB != null)
				{
					// With MyKwd.speedUp set, the next key and cylinder suiting sort keys for this
					// lock system come from m_Dda. An MxID is drawn only for each side the new
					// suiting is flagged for. Otherwise NewRec_Suiting gets just the lock-system
					// id and type.
					if (MyKwd.speedUp)
					{
						MyRecMain_Suiting myRecMain_Suiting = DbM_Cluster.M.NewRec_Suiting(myRecB.p_ID, this.m_SuitingType.m_Value, this.m_Mod.m_Imp.m_Dda.GetNextSortKey(MyTblMain.p_KeySuiting, myRecB.p_ID), this.m_Mod.m_Imp.m_Dda.GetNextSortKey(MyTblMain.p_CylSuiting, myRecB.p_ID));
						if (myRecMain_Suiting.p_IsKeySuiting)
						{
							myRecMain_Suiting.p_MxID_K = this.m_Mod.m_Imp.m_Dda.GetNextMxID(MyTblMain.p_KeySuiting, myRecB.p_ID);
						}
						if (myRecMain_Suiting.p_IsCylSuiting)
						{
							myRecMain_Suiting.p_MxID_C = this.m_Mod.m_Imp.m_Dda.GetNextMxID(MyTblMain.p_CylSuiting, myRecB.p_ID);
						}
						return myRecMain_Suiting;
					}
					return DbM_Cluster.M.NewRec_Suiting(myRecB.p_ID, this.m_SuitingType.m_Value);
				}
			}
			return null;
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			// In Import mode the two product-model foreign-key fields are not passed to the base.
			if (Mode == MyKwdRecImp.AnalyseMode.Import)
			{
				KwdFid kwdFid = Fid.KwdFid;
				if (kwdFid == KwdFid.C_FK_IAK_SuitingProdModelMech || kwdFid == KwdFid.C_FK_IAK_SuitingProdModelElec)
				{
					return;
				}
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}
	}
}
