/*
 * Imports person rows. Each record is created as a MyRecMain_Person, and the sender, recipient,
 * shipping and billing flag fields are captured into public booleans instead of record fields.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_Pers : MyKwdRecImp
	{
		public bool m_Is_Recipient;

		public bool m_Is_Sender;

		public bool m_Is_Shipping;

		public bool m_Is_Billing;

		public MyKwdRecImp_Pers(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
			this.m_Is_Recipient = (this.m_Is_Sender = (this.m_Is_Shipping = (this.m_Is_Billing = false)));
		}

		public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
		{
			return DbM_Cluster.M.NewRec<MyRecMain_Person>();
		}

		public override void AnalyseOrUpdate(MyKwdRecImp.AnalyseMode Mode, MyKwdInfoFid Fid, MatchMode Rec_Match, MatchMode Fld_Match, MyDbMaster<TblID_Main, FldID_Main>.MyRecB Rec)
		{
			KwdFid kwdFid = Fid.KwdFid;
			// Flag ids from P_Flag_Billing to P_Flag_Shipping never reach the base. In Import mode
			// each is parsed as a bool and stored in its member; an unparsable value adds a
			// Hint_Fld error and leaves the member unchanged. Other modes ignore these ids.
			if (kwdFid >= KwdFid.P_Flag_Billing && kwdFid <= KwdFid.P_Flag_Shipping)
			{
				if (Mode == MyKwdRecImp.AnalyseMode.Import)
				{
					object obj;
					if (this._TryParse_Bool(this.AccessFld(Fid), true, out obj))
					{
						switch (Fid.KwdFid)
						{
						case KwdFid.P_Flag_Sender:
							this.m_Is_Sender = (bool)obj;
							break;
						case KwdFid.P_Flag_Recipient:
							this.m_Is_Recipient = (bool)obj;
							break;
						case KwdFid.P_Flag_Shipping:
							this.m_Is_Shipping = (bool)obj;
							break;
						case KwdFid.P_Flag_Billing:
							this.m_Is_Billing = (bool)obj;
							break;
						default:
							MyEnvironment.ShowDebugMsgBox();
							break;
						}
					}
					else
					{
						this.Add_Error(new MyImpErr_KWD(ImpErrKwd.Hint_Fld, Fid.KwdFid));
					}
				}
				return;
			}
			base.AnalyseOrUpdate(Mode, Fid, Rec_Match, Fld_Match, Rec);
		}
	}
}
