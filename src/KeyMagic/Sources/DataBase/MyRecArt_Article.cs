/*
 * Wraps an article row whose data column holds a raw byte blob, and unpacks that blob into a byte
 * array and three strings.
 */
using System;
using System.IO;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyRecArt_Article : MyDbMaster<TblID_Article, FldID_Article>.MyRecB
    {
        public override TblID_Article p_TblID { get { return TblID_Article.Art; } }

        public MyRecArt_Article(MyDbMaster<TblID_Article, FldID_Article>.MyDbB Db, object[] SqlValues)
            : base(Db, SqlValues)
        {
        }

        /// <summary>
        /// Passes the blob through untouched; a value that is not a byte array becomes null.
        /// </summary>
        public override object Value_ConvertFromDb(MyDbMaster<TblID_Article, FldID_Article>.MyFldB Fld, object Value)
        {
            if (Fld.p_FldID == FldID_Article.Art_Data)
                return Value as byte[];
            return base.Value_ConvertFromDb(Fld, Value);
        }

        public byte[] p_Data { get { return GetValue<byte[]>(FldID_Article.Art_Data); } set { SetValue(FldID_Article.Art_Data, value); } }

        /// <summary>
        /// Expects a 32-bit length, that many bytes, then three length-prefixed UTF-8 strings.
        /// Returns false for a null or empty blob, or when any read fails, for example on truncated
        /// data. Outputs read before a failure keep their values, so Bits can be set while the
        /// strings stay empty.
        /// </summary>
        public bool GetData(out byte[] Bits, out string Text, out string DynamicRules, out string Constraints)
        {
            Bits = null;
            Text = DynamicRules = Constraints = string.Empty;
            byte[] Data = p_Data;
            if (Data == null || Data.Length == 0)
                return false;
            try
            {
                using (BinaryReader Reader = new BinaryReader(new MemoryStream(Data), Encoding.UTF8))
                {
                    Bits = Reader.ReadBytes(Reader.ReadInt32());
                    Text = Reader.ReadString();
                    DynamicRules = Reader.ReadString();
                    Constraints = Reader.ReadString();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
