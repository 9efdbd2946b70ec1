/*
 * Keeps the last values entered for each replace mode so they can be read back later. Complete
 * replacement, search-and-replace and numbering each store values in a dictionary, and field
 * selection keeps a single field. Every read or write first passes the caller's format through
 * GetQryFormat, so several formats share one stored value. Getters add a default entry the first
 * time a key is read, setters overwrite that entry, and InitVal clears one mode so that its next
 * reads return defaults again.
 */
using CommonClasses;
using KeyMagic.Sources.DataBase;


namespace KeyMagic.Sources.Dialogs
{
    public class MyRecentlyUsedVal
    {
        private MyFldInfo_RepNew FldPleaseSel; // 毎回new演算しない為の予備var
        /// <summary>
        /// Keyed by the format GetQryFormat returns, never by the raw format passed to the public
        /// methods.
        /// </summary>
        private MyDictionary<FldInfo_RepFlagNew, string> Dict_Complete_TextBox;
        private MyDictionary<FldInfo_RepFlagNew, (bool isRegex, string strSearch, string strReplace)> Dict_SearchAndReplace;
        private MyDictionary<FldInfo_RepFlagNew, (string strHead, string strCountUp, string countUpStep, string strTail)> Dict_Number;
        /// <summary>
        /// Starts as the field passed to the constructor, and InitVal sets it back to that field.
        /// </summary>
        private MyFldInfo_RepNew Fld;
        private SuitingType SuitingType;
        private KeyType KeyType;
        private CylType CylType;
        /// <summary>
        /// Null until SetVal_Complete_Epos is called, and InitVal never resets it.
        /// </summary>
        private MyRecMain_Epos RecEpos;

        public MyRecentlyUsedVal(MyFldInfo_RepNew fldPleaseSel)
        {
            FldPleaseSel = fldPleaseSel;
            Dict_Complete_TextBox = new MyDictionary<FldInfo_RepFlagNew, string>();
            Dict_SearchAndReplace = new MyDictionary<FldInfo_RepFlagNew, (bool isRegex, string strSearch, string strReplace)>();
            Dict_Number = new MyDictionary<FldInfo_RepFlagNew, (string strHead, string strCountUp, string countUpStep, string strTail)>();
            SuitingType = SuitingType.PleaseSelect;
            KeyType = KeyType.PleaseSelect;
            CylType = CylType.PleaseSelect;
            FldPleaseSel = fldPleaseSel;
            Fld = fldPleaseSel;
            RecEpos = null;
        }

        /// <summary>
        /// Maps a format to the dictionary key for a mode. Complete keeps F_Float, F_Int and
        /// F_Date_EmptyAllowed apart and turns every other format into F_Str. SearchAndReplace and
        /// Number send F_Str and F_Suiting to F_Str and all other formats to one shared None key.
        /// For example, F_Int stays F_Int under Complete but becomes None under Number.
        /// </summary>
        private FldInfo_RepFlagNew GetQryFormat(ReplaceModeClass modeClass, FldInfo_RepFlagNew format)
        {
            switch (modeClass)
            {
                case ReplaceModeClass.Complete:
                    switch (format)
                    {
                        case FldInfo_RepFlagNew.F_Float:
                        case FldInfo_RepFlagNew.F_Int:
                        case FldInfo_RepFlagNew.F_Date_EmptyAllowed:
                            return format;
                        default:
                            return FldInfo_RepFlagNew.F_Str;
                    }
                case ReplaceModeClass.SearchAndReplace:
                    // 正規表現の文字列得られる文字は日付の文字配列にもあるが紛らわしくなるので、分ける
                    if (format is FldInfo_RepFlagNew.F_Str or FldInfo_RepFlagNew.F_Suiting)
                    { return FldInfo_RepFlagNew.F_Str; }
                    else { return FldInfo_RepFlagNew.None; }
                case ReplaceModeClass.Number:
                    if (format is FldInfo_RepFlagNew.F_Str or FldInfo_RepFlagNew.F_Suiting)
                    { return FldInfo_RepFlagNew.F_Str; }
                    else { return FldInfo_RepFlagNew.None; }
                // Fld mode stores no dictionary values, so any format gives F_Str.
                case ReplaceModeClass.Fld:
                    return FldInfo_RepFlagNew.F_Str;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return FldInfo_RepFlagNew.None;
            }
        }

        /// <summary>
        /// Returns the stored text for the format's key and adds a default on the first read:
        /// "0.00" for F_Float, "0" for F_Int, and an empty string for the F_Str and date keys.
        /// Later reads return the same entry until a setter or InitVal changes it.
        /// </summary>
        public string GetVal_Complete_TextBox(FldInfo_RepFlagNew format)
        {
            FldInfo_RepFlagNew modFormat = GetQryFormat(ReplaceModeClass.Complete, format);
            if (!Dict_Complete_TextBox.TryGetValue(modFormat, out var item))
            {
                item = modFormat switch
                {
                    FldInfo_RepFlagNew.F_Float => "0.00",
                    FldInfo_RepFlagNew.F_Int => "0",
                    _ => string.Empty,
                };
                Dict_Complete_TextBox.Add(modFormat, item);
            }
            return item;
        }

        public SuitingType GetVal_Complete_SuitingType()
        { return SuitingType; }

        public KeyType GetVal_Complete_KeyType()
        { return KeyType; }

        public CylType GetVal_Complete_CylType()
        { return CylType; }

        public MyRecMain_Epos GetVal_Complete_Epos()
        { return RecEpos; }

        /// <summary>
        /// The first read of a key stores and returns a non-regex entry with empty search and
        /// replace text. All formats mapped to None share this one entry.
        /// </summary>
        public (bool isRegex, string strSearch, string strReplace) GetVal_SearchAndReplace(FldInfo_RepFlagNew format)
        {
            FldInfo_RepFlagNew modFormat = GetQryFormat(ReplaceModeClass.SearchAndReplace, format);
            if (!Dict_SearchAndReplace.TryGetValue(modFormat, out var item))
            {
                item = (false, string.Empty, string.Empty);
                Dict_SearchAndReplace.Add(modFormat, item);
            }
            return item;
        }

        /// <summary>
        /// Defaults depend on the key. A first read with F_Str or F_Suiting stores an empty head
        /// and tail, counter "01" and step "1", while the None key gets four empty strings.
        /// </summary>
        public (string strHead, string strCountUp, string countUpStep, string strTail) GetVal_Number(FldInfo_RepFlagNew format)
        {
            FldInfo_RepFlagNew modFormat = GetQryFormat(ReplaceModeClass.Number, format);
            if (!Dict_Number.TryGetValue(modFormat, out var item))
            {
                if (modFormat == FldInfo_RepFlagNew.F_Str)
                {
                    item = (string.Empty, "01", "1", string.Empty);
                }
                else
                {
                    item = (string.Empty, string.Empty, string.Empty, string.Empty);
                }
                Dict_Number.Add(modFormat, item);
            }
            return item;
        }

        public MyFldInfo_RepNew GetVal_Fld()
        { return Fld; }

        /// <summary>
        /// Under Complete, F_Suiting and F_Str share a key, so setting text for one also changes
        /// what a later read of the other returns.
        /// </summary>
        public void SetVal_Complete_TextBox(FldInfo_RepFlagNew format, string str)
        {
            FldInfo_RepFlagNew modFormat = GetQryFormat(ReplaceModeClass.Complete, format);
            Dict_Complete_TextBox.TryGetValue(modFormat, out var item);
            Dict_Complete_TextBox[modFormat] = str;
        }
        public void SetVal_Complete_SuitingType(SuitingType st)
        { SuitingType = st; }

        public void SetVal_Complete_KeyType(KeyType keyType)
        { KeyType = keyType; }

        public void SetVal_Complete_CylType(CylType cylType)
        { CylType = cylType; }

        public void SetVal_Complete_Epos(MyRecMain_Epos recEpos)
        { RecEpos = recEpos; }

        /// <summary>
        /// Stores the whole tuple under the mapped key, so any format mapped to None overwrites the
        /// one shared None entry.
        /// </summary>
        public void SetVal_SearchAndReplace(FldInfo_RepFlagNew format, (bool isRegex, string strSearch, string strReplace) item)
        {
            FldInfo_RepFlagNew modFormat = GetQryFormat(ReplaceModeClass.SearchAndReplace, format);
            Dict_SearchAndReplace.TryGetValue(modFormat, out var val);
            Dict_SearchAndReplace[modFormat] = item;
        }

        public void SetVal_Number(FldInfo_RepFlagNew format, (string strHead, string strCountUp, string countUpStep, string strTail) item)
        {
            FldInfo_RepFlagNew modFormat = GetQryFormat(ReplaceModeClass.Number, format);
            Dict_Number.TryGetValue(modFormat, out var val);
            Dict_Number[modFormat] = item;
        }

        public void SetVal_Fld(MyFldInfo_RepNew fld)
        { Fld = fld; }

        /// <summary>
        /// Resets only the given mode. After its dictionary is cleared, the next getter adds its
        /// default again. Fld goes back to the constructor's field, Complete leaves RecEpos as it
        /// is, and an unknown mode shows the debug message box and changes nothing.
        /// </summary>
        public void InitVal(ReplaceModeClass modeClass)
        {
            switch (modeClass)
            {
                case ReplaceModeClass.Complete:
                    Dict_Complete_TextBox.Clear();
                    SuitingType = SuitingType.PleaseSelect;
                    KeyType = KeyType.PleaseSelect;
                    CylType = CylType.PleaseSelect;
                    break;
                case ReplaceModeClass.SearchAndReplace:
                    Dict_SearchAndReplace.Clear();
                    break;
                case ReplaceModeClass.Number:
                    Dict_Number.Clear();
                    break;
                case ReplaceModeClass.Fld:
                    Fld = FldPleaseSel;
                    break;
                default:
                    MyEnvironment.ShowDebugMsgBox();
                    break;
            }
        }
    }
}
