/*
 * Maps a row of the old article table, exposing its single text column of values as p_Values for
 * reading and writing.
 */
namespace KeyMagic.Sources.DataBase
{
    public class MyRecArt_OldArticle : MyDbMaster<TblID_Article, FldID_Article>.MyRecB
    {
        public override TblID_Article p_TblID { get { return TblID_Article.OldArt; } }

        public MyRecArt_OldArticle(MyDbMaster<TblID_Article, FldID_Article>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        public string p_Values { get { return GetValue<string>(FldID_Article.OldArt_Values); } set { SetValue(FldID_Article.OldArt_Values, value); } }
    }
}
