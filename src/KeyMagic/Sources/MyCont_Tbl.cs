/*
 * Describes one table inside a document: its table type, active flag, font, lines per row,
 * article-info format, printable fields, sub-tables and per-culture titles, all kept as registered
 * container members. New fills a table from the template's default print field list, and p_Tbl
 * maps the stored table type back to the module table each time it is read.
 */
using System;
using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_Tbl : MyContainer<MyCont_Tbl>, IMyDocuTbl
    {
        #region Constructor

        /// <summary>
        /// Gives the list and dictionary members empty instances and sets lines per row to 1 and
        /// the article format to Disp_Art_With_Options; type, active flag and font are not set
        /// here.
        /// </summary>
        public MyCont_Tbl()
            : base()
        {
            p_List_Fld = new MyList<MyFldMain>();
            p_List_TblSub = new MyList<MyCont_TblSub>();
            p_Dict_Title = new MyDictionary<MyCult, string>();
            p_LinesPerRow = 1;
            p_ArtForm = ArtInfoStrFormat.Disp_Art_With_Options;
        }

        #endregion

        #region Member_Dict

        /// <summary>
        /// The article-format default registered here is Unknown, but the constructor overwrites
        /// it, so new instances start with Disp_Art_With_Options.
        /// </summary>
        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_TblType, ContTypeClass.Int_Enum, typeof(DocuObjTblType), DocuObjTblType.Unknown),
            new MyContItem(ContID.Docu_TblActive, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_TblLinesPerRow, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_TblFont),
            new MyContItem(ContID.Docu_TblFld, ContTypeClass.List_Fld),
            new MyContItem(ContID.Docu_TblTitle, ContTypeClass.Dict_CultString),
            new MyContItem(ContID.Docu_Tbl_List, ContTypeClass.List_DocuTblSub),
            new MyContItem(ContID.Docu_TblArtForm, ContTypeClass.Int_Enum, typeof(ArtInfoStrFormat), ArtInfoStrFormat.Unknown),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region GetDefaultList(DocuType, ID, TblType)

        /// <summary>
        /// Maps TblType to its module table through MyCont_Docu.TblType2Tbl and builds a new MyList
        /// from that table's default Print list for the given template.
        /// </summary>
        public static MyList<MyFldMain> GetDefaultList(DocuType DocuType, TemplateID ID, DocuObjTblType TblType)
        {
            return new MyList<MyFldMain>((MyList<MyFldMain>)MyCont_Docu.TblType2Tbl(TblType).GetDefaultList(MyListType.Print, ID));
        }

        #endregion

        #region New(DocuType, ID, TblType, FontStr, Active)

        /// <summary>
        /// Sets the type first, because GetDefaultList and p_Tbl both depend on the table type.
        /// </summary>
        public static MyCont_Tbl New(DocuType DocuType, TemplateID ID, DocuObjTblType TblType, string FontStr, bool Active)
        {
            MyCont_Tbl thisObj = new MyCont_Tbl();

            thisObj.p_Type = TblType;

            thisObj.p_Active = Active;

            thisObj.p_List_Fld = GetDefaultList(DocuType, ID, TblType);

            // The font is stored only when the string is non-blank and CanConvertToFont accepts
            // it; otherwise p_Font keeps whatever the container holds for that member.
            if (!string.IsNullOrWhiteSpace(FontStr))
                if (FontStr.CanConvertToFont())
                    thisObj.p_Font = FontStr;

            return thisObj;
        }

        #endregion

        #region p_Type

        public DocuObjTblType p_Type
        {
            get { return (DocuObjTblType)GetValue(ContID.Docu_TblType); }
            set { SetValue(ContID.Docu_TblType, value); }
        }

        #endregion

        #region p_Active

        public bool p_Active
        {
            get { return (bool)GetValue(ContID.Docu_TblActive); }
            set { SetValue(ContID.Docu_TblActive, value); }
        }

        #endregion

        #region Font

        public string p_Font
        {
            get { return (string)GetValue(ContID.Docu_TblFont); }
            set { SetValue(ContID.Docu_TblFont, value); }
        }

        #endregion

        #region p_LinesPerRow

        public int p_LinesPerRow
        {
            get { return (int)GetValue(ContID.Docu_TblLinesPerRow); }
            set { SetValue(ContID.Docu_TblLinesPerRow, value); }
        }

        #endregion

        #region p_ArtForm

        public ArtInfoStrFormat p_ArtForm
        {
            get { return (ArtInfoStrFormat)GetValue(ContID.Docu_TblArtForm); }
            set { SetValue(ContID.Docu_TblArtForm, value); }
        }

        #endregion

        #region p_List_Fld

        public MyList<MyFldMain> p_List_Fld
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.Docu_TblFld); }
            set { SetValue(ContID.Docu_TblFld, value); }
        }

        #endregion

        #region p_List_TblSub

        public MyList<MyCont_TblSub> p_List_TblSub
        {
            get { return (MyList<MyCont_TblSub>)GetValue(ContID.Docu_Tbl_List); }
            set { SetValue(ContID.Docu_Tbl_List, value); }
        }

        #endregion

        #region p_Dict_Title

        public MyDictionary<MyCult, string> p_Dict_Title
        {
            get { return (MyDictionary<MyCult, string>)GetValue(ContID.Docu_TblTitle); }
            set { SetValue(ContID.Docu_TblTitle, value); }
        }

        #endregion

        #region p_Tbl

        /// <summary>
        /// Not stored: every read looks the table up again from p_Type, so changing p_Type changes
        /// the table returned.
        /// </summary>
        public MyTblMain_Module p_Tbl
        {
            get { return MyCont_Docu.TblType2Tbl(p_Type); }
        }

        #endregion
    }
}
