/*
 * Describes the table area of a printed document, holding a list of MyCont_Tbl tables in the
 * container's member dictionary. New builds the tables a document type needs, with titles per
 * program culture and, for list-class documents, sub tables. CloneIt fills a new object's list
 * with a Container_Clone of each table.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_DocuObjTbl : MyContainer<MyCont_DocuObjTbl>, IMyDocuObj
    {
        #region Constructor

        /// <summary>
        /// The table list is created here because its registered type class gives it a null
        /// default.
        /// </summary>
        public MyCont_DocuObjTbl()
            : base()
        {
            p_Type = DocuObjType.Table;
            p_Pos = DocuObjPos.Table;
            p_List_Tbl = new MyList<MyCont_Tbl>();
        }

        #endregion

        #region p_Member_Dict

        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjTblType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjTblPos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjTblRect, ContTypeClass.Rectangle),
            new MyContItem(ContID.Docu_ObjTbl_List, ContTypeClass.List_DocuTbl),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New

        /// <summary>
        /// For each table type of the document type, a table gets the small print font and a title
        /// in every program culture; a null culture list just yields no titles. Sub tables are
        /// added only when GetSubTblTypes returns a list and the document type's class is List, and
        /// the same sub types go under every main table. Example: a list-class type with two table
        /// types and one sub type gives two tables, each holding one sub table.
        /// </summary>
        public static MyCont_DocuObjTbl New(DocuType DocuType, TemplateID ID)
        {
            MyCont_DocuObjTbl thisObj = new MyCont_DocuObjTbl();
            // The font is converted to its string form once and reused for every table and sub
            // table.
            string FontStr = MyAppearance.Font_Print_Small.ConvertToString();
            foreach (DocuObjTblType TblType in MyCont_Docu.DocuType2TblTypes(DocuType))
            {
                MyCont_Tbl Tbl = MyCont_Tbl.New(DocuType, ID, TblType, FontStr, true);
                Tbl.p_Font = FontStr;
                foreach (MyCult Cult in MyCultureInfos.List_ProgCult ?? new MyList<MyCult>())
                    Tbl.p_Dict_Title[Cult] = MyCont_Docu.TblType2Text(TblType);
                MyList<DocuObjTblType> SubTypes = MyCont_Docu.GetSubTblTypes(DocuType);
                if (SubTypes != null && MyCont_Docu.Type2Class(DocuType) == DocuClassType.List)
                {
                    foreach (DocuObjTblType SubType in SubTypes)
                    {
                        // Sub tables are created with false as the last argument where main tables
                        // pass true.
                        MyCont_TblSub TblSub = MyCont_TblSub.New(DocuType, ID, SubType, FontStr, false);
                        TblSub.p_Font = FontStr;
                        foreach (MyCult Cult in MyCultureInfos.List_ProgCult ?? new MyList<MyCult>())
                            TblSub.p_Dict_Title[Cult] = MyCont_Docu.TblType2Text(SubType);
                        Tbl.p_List_TblSub.Add(TblSub);
                    }
                }
                thisObj.p_List_Tbl.Add(Tbl);
            }
            return thisObj;
        }

        #endregion

        #region Properties

        public DocuObjClass p_Class
        {
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }

        public DocuObjType p_Type
        {
            get { return (DocuObjType)GetValue(ContID.Docu_ObjTblType); }
            set { SetValue(ContID.Docu_ObjTblType, value); }
        }

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjTblPos); }
            set { SetValue(ContID.Docu_ObjTblPos, value); }
        }

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjTblRect); }
            set { SetValue(ContID.Docu_ObjTblRect, value); }
        }

        public MyList<MyCont_Tbl> p_List_Tbl
        {
            get { return (MyList<MyCont_Tbl>)GetValue(ContID.Docu_ObjTbl_List); }
            set { SetValue(ContID.Docu_ObjTbl_List, value); }
        }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// Position and rectangle are copied, the type comes from the constructor, and each table's
        /// Container_Clone result is added to the clone's own list.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            MyCont_DocuObjTbl Clone = new MyCont_DocuObjTbl()
            {
                p_Pos = p_Pos,
                p_Rect = p_Rect
            };
            foreach (MyCont_Tbl Tbl in p_List_Tbl)
                Clone.p_List_Tbl.Add(Tbl.Container_Clone<MyCont_Tbl>());
            return Clone;
        }

        #endregion
    }
}
