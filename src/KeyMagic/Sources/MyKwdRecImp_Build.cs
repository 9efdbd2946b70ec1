/*
 * Import handler whose only specialisation is creating each new record as a MyRecMain_Build
 * through DbM_Cluster.M.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
	public class MyKwdRecImp_Build : MyKwdRecImp
	{
		public MyKwdRecImp_Build(MyKwdModImp Mod, MyList<string> List_Fld) : base(Mod, List_Fld)
		{
		}

		public override MyDbMaster<TblID_Main, FldID_Main>.MyRecB New_Rec()
		{
			return DbM_Cluster.M.NewRec<MyRecMain_Build>();
		}
	}
}
