/*
 * Describes one field of the article database and builds each descriptor from its field ID. New
 * maps every known FldID_Article to its flags, type class, column dimension, CLR type and default
 * value. Get fetches the descriptor held by the database class for an ID.
 */
using CommonClasses;
using System;

namespace KeyMagic.Sources.DataBase
{
    public class MyFldArt : MyDbMaster<TblID_Article, FldID_Article>.MyFldB
    {
        public MyFldArt(FldID_Article FldID, FldFlag Flags, FldTypeClass FldType, int ColDimension, Type Type, object DefaultValue) :
            base(FldID, Flags, FldType, ColDimension, Type, DefaultValue) { }
        /// <summary>
        /// Used where no column dimension is given; passes 0 to the full constructor.
        /// </summary>
        public MyFldArt(FldID_Article FldID, FldFlag Flags, FldTypeClass FldType, Type Type, object DefaultValue) :
            this(FldID, Flags, FldType, 0, Type, DefaultValue) { }

        public static MyFldArt Get(FldID_Article fldID) { return MyDbMaster<TblID_Article, FldID_Article>.MyDbB.GetFld<MyFldArt>(fldID); }

        public static MyFldArt New(FldID_Article FldID)
        {
            switch (FldID)
            {
                // All six ID fields are integer primary keys stored in the database, with default
                // 0.
                case FldID_Article.Sys_ID:
                case FldID_Article.Art_ID:
                case FldID_Article.VarOpt_ID:
                case FldID_Article.SpecFeat_ID:
                case FldID_Article.OldArt_ID:
                case FldID_Article.OldVarOpt_ID:
                    return new MyFldArt(FldID, FldFlag.IsInDb | FldFlag.IsPrimaryKey, FldTypeClass.Int_PrimaryKey, typeof(int), 0);

                case FldID_Article.Sys_Stamp:
                    // Fixed-length string with dimension 41 whose default is DbA_Cluster.Stamp;
                    // the user name field below uses dimension 101.
                    return new MyFldArt(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, 41, typeof(string), DbA_Cluster.Stamp);
                case FldID_Article.Sys_Vers_Article:
                    return new MyFldArt(FldID, FldFlag.IsInDb, FldTypeClass.Version, typeof(string), string.Empty);
                case FldID_Article.Sys_Date_Data:
                case FldID_Article.Sys_Date_Article:
                    // Both date fields allow an empty value and default to DateTime.MaxValue.
                    return new MyFldArt(FldID, FldFlag.IsInDb, FldTypeClass.DateTime_EmptyAllowed, typeof(DateTime), DateTime.MaxValue);
                case FldID_Article.Sys_UserName:
                    return new MyFldArt(FldID, FldFlag.IsInDb, FldTypeClass.String_FixLen, 101, typeof(string), string.Empty);

                case FldID_Article.Art_Data:
                    return new MyFldArt(FldID, FldFlag.IsInDb, FldTypeClass.ByteArray, typeof(byte[]), null);

                case FldID_Article.VarOpt_Values:
                case FldID_Article.SpecFeat_Values:
                case FldID_Article.OldArt_Values:
                case FldID_Article.OldVarOpt_Values:
                    return new MyFldArt(FldID, FldFlag.IsInDb, FldTypeClass.String_VarLen, typeof(string), string.Empty);

                default:
                    // Any ID not listed throws a plain Exception, so each new article field needs
                    // a case here.
                    throw new Exception();
            }
        }
    }
}
