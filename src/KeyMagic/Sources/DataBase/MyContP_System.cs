/*
 * Program-wide settings record with typed accessors for login mode, zero-item generation mode, an
 * updates flag and a feature table. The feature table is stored as one string of key=value lines
 * and converted on every get and set. Changes to a returned dictionary are therefore kept only
 * once it is assigned back.
 */
using CommonClasses;
using System;
using System.Text;

namespace KeyMagic.Sources.DataBase
{
    public class MyContP_System : MyDbMaster<TblID_AppData, FldID_AppData>.MyContB
    {
        /// <summary>
        /// Separates entries in the stored feature string.
        /// </summary>
        private const char FEATURE_DEL = '\n';
        /// <summary>
        /// Splits key from value at its first occurrence only, so a value may itself contain '='.
        /// </summary>
        private const char FEATURE_SEP = '=';

        public override MyDbMaster<TblID_AppData, FldID_AppData>.MyTblB p_Tbl { get { return MyTblProgSett.p_System; } }

        /// <summary>
        /// Null keeps the defaults; otherwise the argument has to be a string.
        /// </summary>
        public MyContP_System(object FlatTree)
        {
            if (FlatTree != null)
                FromFlatTree((string)FlatTree);
        }

        /// <summary>
        /// Each typed property looks up its field descriptor per call and unboxes the stored value,
        /// so the stored type has to match the cast.
        /// </summary>
        public LoginMode p_LoginMode { get { return (LoginMode)GetValue(MyFldProgSett.Get(FldID_AppData.System_LoginMode)); } set { SetValue(MyFldProgSett.Get(FldID_AppData.System_LoginMode), value); } }
        public GenerateZeroItemsMode p_GenZeroItemsMode { get { return (GenerateZeroItemsMode)GetValue(MyFldProgSett.Get(FldID_AppData.System_GenZeroItemsMode)); } set { SetValue(MyFldProgSett.Get(FldID_AppData.System_GenZeroItemsMode), value); } }
        public bool p_Updates { get { return (bool)GetValue(MyFldProgSett.Get(FldID_AppData.System_Updates)); } set { SetValue(MyFldProgSett.Get(FldID_AppData.System_Updates), value); } }

        public MyDictionary<string, string> p_Feature
        {
            get
            {
                // Builds a new dictionary on each call. For example "A=1\n\nB=x=y\nC" yields A→1
                // and B→x=y: the empty line is dropped and C, having no separator, is skipped.
                MyDictionary<string, string> Dict = new MyDictionary<string, string>();
                string s = (string)GetValue(MyFldProgSett.Get(FldID_AppData.System_Feature));
                if (!string.IsNullOrEmpty(s))
                {
                    foreach (string Item in s.Split(new[] { FEATURE_DEL }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int i = Item.IndexOf(FEATURE_SEP);
                        // Requiring i > 0 also skips entries starting with '=', whose key would be
                        // empty.
                        if (i > 0)
                            Dict.TryUpdateOrAdd(Item.Substring(0, i), Item.Substring(i + 1));
                    }
                }
                return Dict;
            }
            set
            {
                // Entries are written in the dictionary's enumeration order, joined by newlines
                // with none trailing; null stores an empty string. For the getter to read them
                // back unchanged, keys must contain neither '=' nor a newline, and values no
                // newline.
                StringBuilder Sb = new StringBuilder();
                if (value != null)
                {
                    foreach (var kv in value)
                    {
                        if (Sb.Length > 0)
                            Sb.Append(FEATURE_DEL);
                        Sb.Append(kv.Key).Append(FEATURE_SEP).Append(kv.Value);
                    }
                }
                SetValue(MyFldProgSett.Get(FldID_AppData.System_Feature), Sb.ToString());
            }
        }
    }
}
