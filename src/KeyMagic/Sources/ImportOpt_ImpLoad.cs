/*
 * Fills the grid shown after an import file is loaded. It has rows for the header values (file
 * name, file number and count, version, creator, item count, date, import type, delimiter,
 * character set, article data) and a module section with each module's ID field, spread over
 * description, value and hint columns. The static m_Data, m_Step and m_Result are shared by every
 * cell and must be set before any column or cell is built, because Init reads them. Each
 * GetCellInfo or GetCellFlag call builds a fresh MyGridInfo_ImpLoad from column, row and module,
 * which works out text, flags, icon and error marking in one pass.
 */
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;
using System.Drawing;
using KeyMagic.Properties;

namespace KeyMagic.Sources
{
    #region ==================== GridInfo_ImpLoad ================================================

    public class MyGridInfo_ImpLoad
    {
        /// <summary>
        /// These are static, so the whole grid reads a single set of dialog data, step and result;
        /// they must be assigned before columns are built.
        /// </summary>
        public static MyDlgData_Import m_Data;
        public static ImpExpStep       m_Step;
        public static MyImpExpResult   m_Result;

        public GridColID_ImpLoad m_ColID;
        public GridRowID_ImpLoad m_RowID;
        public MyKwdModImp       m_Mod;

        public string              m_Cell_Text;
        public GridColumnFlag      m_Col_Flag;
        public int                 m_Col_Width;
        public CellInfoFlag        m_CellInfo_Flag;
        public System.Drawing.Image m_Cell_Img;
        public GridCellFlag        m_Cell_Flag;
        public bool                m_Cell_BackMarked;
        public bool                m_Cell_OnError;

        private MyGridInfo_ImpLoad()
        {
            m_Cell_Text       = string.Empty;
            m_Col_Flag        = GridColumnFlag.None;
            // Default column width of 200.
            m_Col_Width       = 200;
            m_CellInfo_Flag   = CellInfoFlag.None;
            m_Cell_Img        = null;
            m_Cell_Flag       = GridCellFlag.None;
            m_Cell_BackMarked = false;
            m_Cell_OnError    = false;
            m_Mod             = null;
        }

        /// <summary>
        /// Both follow the dialog's static import, and reading Hdr throws when that import is not a
        /// MyKwdImp. Most Value and Comment rows dereference Hdr without a check, so they need a
        /// loaded header.
        /// </summary>
        public MyKwdImp                 Imp { get { return        MyDlgData_Import.p_Import as MyKwdImp; } }
        public MyKwdRecImp_Header       Hdr { get { return Imp.m_Rec_Header; } }

        public static MyGridInfo_ImpLoad New(GridColID_ImpLoad ColID, GridRowID_ImpLoad RowID, MyKwdModImp Mod)
        {
            var I = new MyGridInfo_ImpLoad();
            I.Init(ColID, RowID, Mod);
            return I;
        }

        private void Init(GridColID_ImpLoad ColID, GridRowID_ImpLoad RowID, MyKwdModImp Mod)
        {
            m_ColID = ColID;
            m_RowID = RowID;
            m_Mod = Mod;

            m_Col_Flag |= GridColumnFlag.CalculateWidth;
            m_CellInfo_Flag |= CellInfoFlag.AlignTopLeft;

            // o collects a string ID, a composed string or a raw value, and is turned into text
            // once at the end. Row/column pairs not listed leave the cell empty.
            object o = null;

            switch (m_ColID)
            {
                case GridColID_ImpLoad.Desc:
                    switch (m_RowID)
                    {
                        // The title cell shows the text for the current step and result. Its
                        // column is marked B when there is no header or the header has errors or
                        // hints, and A otherwise.
                        case GridRowID_ImpLoad.Title:          o = m_Data.GetText_Step(m_Result.p_Result, m_Step); if (Hdr == null || Hdr.HasErrOrHint) m_Col_Flag |= GridColumnFlag.Marked_B; else m_Col_Flag |= GridColumnFlag.Marked_A; break;
                        case GridRowID_ImpLoad.File:           o = StrID.File; break;
                        // Composite labels are formatted from two string IDs, for example the File
                        // and Number labels joined by " - ".
                        case GridRowID_ImpLoad.FileNumber:     o = MyCult.GetStr_Format("{0} - {1}", StrID.File, StrID.Number); break;
                        case GridRowID_ImpLoad.FileCnt:        o = MyCult.GetStr_Format("{0} - {1}", StrID.File, StrID.Count); break;
                        case GridRowID_ImpLoad.Vers:           o = StrID.Vers; break;
                        case GridRowID_ImpLoad.Creator:        o = StrID.CreatedBy; break;
                        case GridRowID_ImpLoad.Content:        o = StrID.Content; break;
                        case GridRowID_ImpLoad.Date:           o = StrID.Date; break;
                        case GridRowID_ImpLoad.ImpType:        o = StrID.ImportType; break;
                        case GridRowID_ImpLoad.Delimiter:      o = StrID.Delimiter; break;
                        case GridRowID_ImpLoad.CharSet:        o = StrID.CharSet; break;
                        case GridRowID_ImpLoad.ArticleData:    o = MyCult.GetStr_Format("{0}: {1}", StrID.Date, StrID.ArtData_p); break;
                        case GridRowID_ImpLoad.IdFld_Title:    o = StrID.Module_p; m_CellInfo_Flag |= CellInfoFlag.Bold; break;
                        // Module rows read m_Mod directly, so a module must be passed for them.
                        case GridRowID_ImpLoad.IdFld_Module:   o = m_Mod.m_Info.m_ModDisp; break;
                    }
                    break;

                case GridColID_ImpLoad.Value:
                    switch (m_RowID)
                    {
                        case GridRowID_ImpLoad.Title:          o = StrID.Value; break;
                        case GridRowID_ImpLoad.File:           o = m_Data.p_FileNameOnly; break;
                        // Each header row flags its cell as faulty when the header holds an error
                        // for that keyword, and shows the field value as read.
                        case GridRowID_ImpLoad.FileNumber:     m_Cell_OnError = Hdr.HasErr(KwdFid.H_FILE_NUMBER); o = Hdr.AccessFld(KwdFid.H_FILE_NUMBER); break;
                        case GridRowID_ImpLoad.FileCnt:        m_Cell_OnError = Hdr.HasErr(KwdFid.H_FILE_COUNT); o = Hdr.AccessFld(KwdFid.H_FILE_COUNT); break;
                        case GridRowID_ImpLoad.Vers:           m_Cell_OnError = Hdr.HasErr(KwdFid.H_VERSION); o = Hdr.AccessFld(KwdFid.H_VERSION); break;
                        case GridRowID_ImpLoad.Creator:        o = Hdr.m_Creator; break;
                        // Shows the total with a matching noun: m_Cnt_Total 1 gives the singular
                        // item text, while 0 or 5 give the plural. The cell is flagged when the
                        // import hit its limit.
                        case GridRowID_ImpLoad.Content:        m_Cell_OnError = Hdr.HasErr(ImpErrKwd.Err_LimitReached); o = MyCult.GetStr_Format("{0} {1}", m_Data.m_Cnt_Total, (m_Data.m_Cnt_Total == 1) ? StrID.ItemSingular : StrID.ItemPlural); break;
                        case GridRowID_ImpLoad.Date:           m_Cell_OnError = Hdr.HasErr(KwdFid.H_DATE); o = Hdr.m_DateDisp; break;
                        case GridRowID_ImpLoad.ImpType:        m_Cell_OnError = Hdr.HasErr(KwdFid.H_IMPEXP_TYPE); o = Hdr.m_ImpTypeDisp; break;
                        case GridRowID_ImpLoad.Delimiter:      m_Cell_OnError = Hdr.HasErr(ImpErrKwd.Err_Header_Delimiter); o = Hdr.m_DelimiterDisp; break;
                        case GridRowID_ImpLoad.CharSet:        m_Cell_OnError = Hdr.HasErr(KwdFid.H_CHAR_SET); o = Hdr.m_CharSetDisp; break;
                        // Files of version Kwd_13 leave this value blank.
                        case GridRowID_ImpLoad.ArticleData:    if (m_Data.p_Version != ImpExpVers.Kwd_13) o = Hdr.m_ArticleDataDisp; break;
                        case GridRowID_ImpLoad.IdFld_Title:    o = StrID.ID_Fld; m_CellInfo_Flag |= CellInfoFlag.Bold; break;
                        case GridRowID_ImpLoad.IdFld_Module:   o = m_Mod.m_IdInfo.m_DispText_Ext;
                                                               // The ID field is flagged only when the header has
                                                               // no base error.
                                                               if (!Hdr.m_BaseError) m_Cell_OnError = Hdr.HasErr(m_Mod.m_IdInfo.m_HdrID); break;
                    }
                    break;

                case GridColID_ImpLoad.Comment:
                    switch (m_RowID)
                    {
                        // The hint column is marked to hold images, which carry the icons set
                        // below.
                        case GridRowID_ImpLoad.Title: o = StrID.Hint; m_Col_Flag |= GridColumnFlag.HasImage; break;

                        case GridRowID_ImpLoad.FileNumber:
                        case GridRowID_ImpLoad.FileCnt:
                        case GridRowID_ImpLoad.Vers:
                        case GridRowID_ImpLoad.Content:
                        case GridRowID_ImpLoad.Date:
                        case GridRowID_ImpLoad.ImpType:
                        case GridRowID_ImpLoad.Delimiter:
                        case GridRowID_ImpLoad.CharSet:
                            // The inner switch only picks which error text to fetch; the shared
                            // block below then chooses text and icon for all eight rows.
                            switch (m_RowID)
                            {
                                case GridRowID_ImpLoad.FileNumber: o = Hdr.TryGetErrText(KwdFid.H_FILE_NUMBER); break;
                                case GridRowID_ImpLoad.FileCnt:    o = Hdr.TryGetErrText(KwdFid.H_FILE_COUNT); break;
                                case GridRowID_ImpLoad.Vers:       o = Hdr.TryGetErrText(KwdFid.H_VERSION); break;
                                case GridRowID_ImpLoad.Content:    o = Hdr.TryGetErrText(ImpErrKwd.Err_LimitReached); break;
                                case GridRowID_ImpLoad.Date:       o = Hdr.TryGetErrText(KwdFid.H_DATE); break;
                                case GridRowID_ImpLoad.ImpType:    o = Hdr.TryGetErrText(KwdFid.H_IMPEXP_TYPE); break;
                                case GridRowID_ImpLoad.Delimiter:  o = Hdr.TryGetErrText(ImpErrKwd.Err_Header_Delimiter); break;
                                case GridRowID_ImpLoad.CharSet:    o = Hdr.TryGetErrText(KwdFid.H_CHAR_SET); break;
                            }

                            // With no error text, only the import type row gets a substitute text,
                            // its type number. With an error, a date problem gets the warning icon
                            // and every other row the stop icon.
                            if (string.IsNullOrWhiteSpace(o as string))
                            {
                                // No error
                                if (m_RowID == GridRowID_ImpLoad.ImpType) o = MyCult.GetStr_Format("{0}: {1}", StrID.Number, Hdr.m_Type.m_KwdStr);
                            }
                            else
                            {
                                // We have an error
                                if (m_RowID == GridRowID_ImpLoad.Date) m_Cell_Img = Resources.Warning2_16x16; else m_Cell_Img = Resources.Stop_16x16;
                            }
                            break;

                        case GridRowID_ImpLoad.IdFld_Module:
                            // ID-field messages are looked up only when the header has no base
                            // error and has recorded at least one error or hint.
                            if (!Hdr.m_BaseError && Hdr.m_List_Err != null && Hdr.m_List_Err.Count > 0)
                            {
                                // Errors take precedence: a hint is fetched only when no error
                                // exists. Both flag the cell, errors with the stop icon and hints
                                // with the warning icon.
                                var Err = Hdr.TryGetErrText_OnlyErr(m_Mod.m_IdInfo.m_HdrID);
                                if (!string.IsNullOrWhiteSpace(Err))
                                {
                                    o = Err;
                                    m_Cell_OnError = true;
                                    m_Cell_Img = Resources.Stop_16x16;
                                }
                                else
                                {
                                    Err = Hdr.TryGetErrText_OnlyHint(m_Mod.m_IdInfo.m_HdrID);
                                    if (!string.IsNullOrWhiteSpace(Err))
                                    {
                                        o = Err;
                                        m_Cell_OnError = true;
                                        m_Cell_Img = Resources.Warning2_16x16;
                                    }
                                }
                            }
                            break;
                    }
                    break;
            }

            // The text is converted once here, so each case above only needs to set o.
            if (o != null) m_Cell_Text = MyCult.GetStr_Obj(o);
        }

    }

    #endregion

    #region ==================== GridCol_ImpLoad =================================================

    public class MyGridCol_ImpLoad : MyGridColumnBase
    {
        public MyGridInfo_ImpLoad m_Info;

        private MyGridCol_ImpLoad(MyGridInfo_ImpLoad Info) : base(Info.m_ColID, Info.m_Col_Width, Info.m_Col_Flag) { m_Info = Info; }
        /// <summary>
        /// The header is built from a Title-row info with no module, which works because title
        /// cells never read m_Mod.
        /// </summary>
        public static MyGridCol_ImpLoad New(GridColID_ImpLoad ID) { return new MyGridCol_ImpLoad(MyGridInfo_ImpLoad.New(ID, GridRowID_ImpLoad.Title, null)); }
        public override string p_Text { get { return m_Info.m_Cell_Text; } }

    }

    #endregion

    #region ==================== GridRow_ImpLoad =================================================

    public class MyGridRow_ImpLoad : MyGridRowBase
    {
        public GridRowID_ImpLoad m_RowID;
        public MyKwdModImp       m_Mod;

        private MyGridRow_ImpLoad(GridRowID_ImpLoad RowID, MyKwdModImp Mod)
        {
            m_RowID = RowID;
            m_Mod   = Mod;
        }

        public static MyGridRow_ImpLoad New(GridRowID_ImpLoad ID, MyKwdModImp Mod) { return new MyGridRow_ImpLoad(ID, Mod); }

        /// <summary>
        /// Any other column type gets a "?" placeholder. The info is rebuilt on every call, so the
        /// cell reflects the current header and static state with nothing cached.
        /// </summary>
        public override MyCellInfo GetCellInfo(object o, params object[] p)
        {
            var C = o as MyGridCol_ImpLoad;
            if (C == null) return new MyCellInfo("?");

            var I = MyGridInfo_ImpLoad.New(C.m_Info.m_ColID, m_RowID, m_Mod);

            SetCellBackMarked(C, I.m_Cell_BackMarked);
            SetCellError(C, I.m_Cell_OnError);
            return new MyCellInfo(I.m_Cell_Text, I.m_CellInfo_Flag, I.m_Cell_Img);
        }

        /// <summary>
        /// Builds its own info to read the cell flag, and falls back to the base grid for other
        /// column types.
        /// </summary>
        public override GridCellFlag GetCellFlag(MyGridColumnBase c)
        {
            var C = c as MyGridCol_ImpLoad;
            if (C != null)
            {
                var I = MyGridInfo_ImpLoad.New(C.m_Info.m_ColID, m_RowID, m_Mod);
                return I.m_Cell_Flag;
            }
            return base.GetCellFlag(c);
        }
    }

    #endregion

}
