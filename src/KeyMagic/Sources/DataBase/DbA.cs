/*
 * Defines the article database and its single shared instance. DbA_Cluster creates the DbA in Init
 * and closes it in Close, which does nothing if Init never ran. DbA supplies the stamp, version
 * and system-table settings the base class checks, and builds its table set in Init_Class. It
 * handles the two open paths: OpenStep_New writes one system record from the caller's arguments,
 * while OpenStep_Existing accepts an existing file only in read-only mode. MyTblArt gives static
 * lookup of each registered table by ID.
 */
using CommonClasses;
using static KeyMagic.Sources.DataBase.MyDbMaster<KeyMagic.Sources.DataBase.TblID_Article, KeyMagic.Sources.DataBase.FldID_Article>;
using System;

namespace KeyMagic.Sources.DataBase {
	public static class DbA_Cluster {
		public const string Stamp = "article data";
		public static DbA A;
		public static void Init() {
			A = new DbA();
		}
		public static void Close() {
			if (A != null) {
				A.Close();
			}
		}
	}

	public class DbA : MyDbMaster<TblID_Article, FldID_Article>.MyDbB {
		public override string Stamp => DbA_Cluster.Stamp;
		public override Version Vers => new Version(0, 0, 0, 0);
		public override TblID_Article TblID_System => TblID_Article.Sys;
		public override FldID_Article FldID_Stamp => FldID_Article.Sys_Stamp;
		public override FldID_Article FldID_Version => FldID_Article.Sys_Vers_Article;
		public override bool ConversionRequired(Version vers) {
			return false;
		}
		public override bool CheckVers(Version vers) {
			return vers >= MyVers.Vers_MinArticleDB;
		}
		public MyRecArt_System Rec_System { get => (MyRecArt_System)RecB_System; set => RecB_System = value; }
		public override void Init_Class() {
			// Any table ID that reaches the switch without a case throws, so a new TblID_Article
			// value needs a record type added here.
			TblID_Article[] TblID_Array = MyTools.GetEnumValues<TblID_Article>(TblID_Article.Undefined);
			foreach (TblID_Article tblID in TblID_Array) {
				string prefix = tblID.ToString();
				Type RecType;
				switch (tblID) {
					case TblID_Article.Sys:
						RecType = typeof(MyRecArt_System);
						break;
					case TblID_Article.Art:
						RecType = typeof(MyRecArt_Article);
						break;
					case TblID_Article.VarOpt:
						RecType = typeof(MyRecArt_VarOpt);
						break;
					case TblID_Article.SpecFeat:
						RecType = typeof(MyRecArt_SpecFeatures);
						break;
					case TblID_Article.OldArt:
						RecType = typeof(MyRecArt_OldArticle);
						break;
					case TblID_Article.OldVarOpt:
						RecType = typeof(MyRecArt_OldVarOpt);
						break;
					default:
						throw new Exception();
				}
				MyList<MyFldB> Columns = new MyList<MyFldB>();
				// Columns are picked by name prefix. For Art the prefix is "Art_", which fields
				// starting with "OldArt_" do not match, so the Art and OldArt columns stay apart.
				foreach (FldID_Article f in MyTools.GetEnumValues<FldID_Article>(x => x.ToString().StartsWith(prefix + "_"))) {
					Columns.Add(MyFldArt.New(f));
				}
				Register_Tbl(new MyTblArt(tblID, RecType, Columns));
			}
		}

		public override MyDbResult OpenStep_New(params object[] Arg) {
			Version vers = MyTools.FindParam<Version>(Arg);
			DateTime dataVers = MyTools.FindParam<DateTime>(Arg);
			DateTime prodVers = MyTools.FindParamLast<DateTime>(Arg);
			string userName = MyTools.FindParam<string>(Arg);
			// DateTime values are structs and cannot be null, so only the version and user name
			// are checked. Version.ToString(4) throws if the version lacks build or revision
			// parts.
			if (vers == null || userName == null) {
				return MyDbResult.Err;
			}

			Rec_System = NewRec<MyRecArt_System>();
			Rec_System.p_ArticleVers_Str = vers.ToString(4);
			Rec_System.p_Date_Data = dataVers;
			Rec_System.p_Date_Prod = prodVers;
			Rec_System.p_UserName = userName;
			Rec_System.InsertRec();
			return MyDbResult.OK;
		}

		public override MyDbResult OpenStep_Existing(params object[] Arg) {
			// An existing file is accepted only when opened read-only; in any other mode Err is
			// returned.
			if (!VistaOpenMode_ReadOnly) {
                return MyDbResult.Err;
            }
			return MyDbResult.OK;
		}
	}

	public class MyTblArt : MyDbMaster<TblID_Article, FldID_Article>.MyTblB {
		public static MyTblArt p_Sys => MyDbB.GetTbl<MyTblArt>(TblID_Article.Sys);
        public static MyTblArt p_Art => MyDbB.GetTbl<MyTblArt>(TblID_Article.Art);
        public static MyTblArt p_VarOpt => MyDbB.GetTbl<MyTblArt>(TblID_Article.VarOpt);
		public static MyTblArt p_SpecFeat => MyDbB.GetTbl<MyTblArt>(TblID_Article.SpecFeat);
        public static MyTblArt p_OldArt => MyDbB.GetTbl<MyTblArt>(TblID_Article.OldArt);
        public static MyTblArt p_OldVarOpt => MyDbB.GetTbl<MyTblArt>(TblID_Article.OldVarOpt);
        public MyTblArt(TblID_Article TblID, Type RecType, MyList<MyFldB> Columns) :
			base(TblID, TblID, RecType, TblFlag.IsInDb, Columns) {
		}
	}
}
