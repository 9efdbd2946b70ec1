using CommonClasses;
using KeyMagic.Sources.DataBase;
using System.Linq;

namespace KeyMagic.Sources
{
    #region ==================== MyKwdImp_IdInfo ==============================

    /// <summary>
    /// Contains an import file fld (ID) value, can be:
    /// - an empty string (optional)
    /// - a value that is not a valid fld ID
    /// - a value that is a valid fld ID, but not supported
    /// - a value that is a valid and supported fld ID
    /// </summary>
    public class MyKwdImp_IdInfo
    {
        public MyKwdModImp  m_Mod;
        public KwdFid       m_HdrID;        // Header kwd ID from CSV import, is needed to get exact error (for tracking errors)
        public string       m_DispText_Ext; // Disp text with fld ID
        public string       m_DispText;     // Disp text
        public IdInfoState  m_State;
        public MyKwdInfoFid m_FldInfo;

        /// <summary>
        /// State stays Unknown until Init is called.
        /// </summary>
        public MyKwdImp_IdInfo(MyKwdModImp Mod, KwdFid HdrID)
        {
            m_Mod    = Mod;
            m_HdrID  = HdrID;
            m_State  = IdInfoState.Unknown;
            m_FldInfo = null;
        }

        private MyKwdRecImp_Header Hdr { get { return m_Mod.m_Imp.m_Rec_Header; } }

        /// <summary>
        /// Only Valid counts as having an ID; Valid_NotSupported does not.
        /// </summary>
        public bool HasID { get { return m_State == IdInfoState.Valid; } }

        public void Init(string Text)
        {
            // Whitespace-only text is treated the same as empty.
            if (string.IsNullOrWhiteSpace(Text))
            {
                // Empty -> OK
                m_State = IdInfoState.Empty;
                m_DispText_Ext = m_DispText = string.Empty;
                return;
            }

            int FldID;
            // The text must parse as an int, and there must be a field dictionary for the header's
            // version. Otherwise, e.g. for "abc", the state is Error and the raw text is kept for
            // display.
            if (int.TryParse(Text, out FldID)
            && m_Mod.m_Dict_Fld.TryGetValue(Hdr.m_Vers, out var FldDict))
            {
                // Fld found
                if (FldDict.TryGetValue((KwdFid)FldID, out m_FldInfo))
                {
                    // A known field without display entries is not supported and shows the raw
                    // text. With entries, the first entry's text plus the numeric ID forms the
                    // extended text, e.g. "Name (12)", and only the X_PossibleID flag makes it
                    // Valid.
                    if (m_FldInfo.m_Dict_Fld == null || m_FldInfo.m_Dict_Fld.Count == 0)
                    {
                        // Set Disp Text with ID than return as valid
                        m_DispText_Ext = m_DispText = Text;
                        m_State = IdInfoState.Valid_NotSupported;
                        return;
                    }

                    // Try to get a disp text
                    m_DispText = m_FldInfo.m_Dict_Fld.First().Value.p_Text;

                    // From here on, we have a disp text
                    m_DispText_Ext = string.Format("{0} ({1})", m_DispText, (int)m_FldInfo.KwdFid);

                    // Is the fld supported?
                    if (m_FldInfo.IsFlagSet(FldFlag.X_PossibleID)) m_State = IdInfoState.Valid; else m_State = IdInfoState.Valid_NotSupported;
                    return;
                }
            }

            // No valid ID, or not in version dict -> error
            m_State = IdInfoState.Error;
            m_DispText_Ext = m_DispText = Text;
        }
    }

        #endregion
}
