/*
 * Describes a text block on a printed document whose text is kept per culture in a dictionary. New
 * fills that dictionary with a default text for each program culture, chosen by the text type, and
 * GetText picks the text for one culture, falling back to any non-empty text.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_DocuObjText : MyContainer<MyCont_DocuObjText>, IMyDocuObj
    {
        #region Constructor

        /// <summary>
        /// Type starts as Text_Other, and the text dictionary is created here because its type
        /// class has no registered default.
        /// </summary>
        public MyCont_DocuObjText()
            : base()
        {
            p_Type = DocuObjType.Text_Other;
            p_Dict_Text = new MyDictionary<MyCult, string>();
        }

        #endregion

        #region p_Member_Dict

        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjTextType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjTextPos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjTextRect, ContTypeClass.Rectangle),
            new MyContItem(ContID.Docu_ObjText, ContTypeClass.Dict_CultString),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New

        /// <summary>
        /// The type comes from the argument, replacing Text_Other; if the program culture list is
        /// null, the text dictionary stays empty.
        /// </summary>
        public static MyCont_DocuObjText New(DocuType DocuType, DocuObjPos Pos, DocuObjType Type, Rectangle Rect)
        {
            MyCont_DocuObjText thisObj = new MyCont_DocuObjText()
            {
                p_Type = Type,
                p_Pos = Pos,
                p_Rect = Rect
            };
            if (MyCultureInfos.List_ProgCult != null)
                foreach (MyCult Cult in MyCultureInfos.List_ProgCult)
                    thisObj.p_Dict_Text[Cult] = GetDefaultText(DocuType, Type, Cult);
            return thisObj;
        }

        /// <summary>
        /// Title uses the document type's name in the culture; Page joins the localized words for
        /// page and of with the page and total placeholders as four space-separated parts; Date is
        /// the date placeholder alone; the date and signature titles are localized words; any other
        /// type gets an empty string.
        /// </summary>
        public static string GetDefaultText(DocuType DocuType, DocuObjType Type, MyCult Cult)
        {
            switch (Type)
            {
                case DocuObjType.Text_Title:
                    return MyCont_Docu.Type2Text(DocuType, Cult, GetStrFlag.None);
                case DocuObjType.Text_Page:
                    return string.Format("{0} {1} {2} {3}", MyCult.GetStr(StrID.Page, Cult), MyPlaceHolderInfo.PlaceHolder2Str(PlaceHolder.Page),
                                         MyCult.GetStr(StrID.Of, Cult), MyPlaceHolderInfo.PlaceHolder2Str(PlaceHolder.PageTot));
                case DocuObjType.Text_Date:
                    return MyPlaceHolderInfo.PlaceHolder2Str(PlaceHolder.Date);
                case DocuObjType.Text_DateTitle:
                    return MyCult.GetStr(StrID.Date, Cult);
                case DocuObjType.Text_SignatureTitle:
                    return MyCult.GetStr(StrID.Signature, Cult);
                default:
                    return string.Empty;
            }
        }

        #endregion

        #region Properties

        public DocuObjClass p_Class
        {
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }

        public DocuObjType p_Type
        {
            get { return (DocuObjType)GetValue(ContID.Docu_ObjTextType); }
            set { SetValue(ContID.Docu_ObjTextType, value); }
        }

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjTextPos); }
            set { SetValue(ContID.Docu_ObjTextPos, value); }
        }

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjTextRect); }
            set { SetValue(ContID.Docu_ObjTextRect, value); }
        }

        public MyDictionary<MyCult, string> p_Dict_Text
        {
            get { return (MyDictionary<MyCult, string>)GetValue(ContID.Docu_ObjText); }
            set { SetValue(ContID.Docu_ObjText, value); }
        }

        /// <summary>
        /// A culture found in the dictionary wins even when its text is empty; otherwise the first
        /// non-empty text in the dictionary's order is used. Example: with {A: "", B: "x"},
        /// GetText(A) returns "" while GetText(C) or GetText(null) returns "x"; an empty dictionary
        /// returns "".
        /// </summary>
        public string GetText(MyCult Cult)
        {
            string s;
            if (Cult != null && p_Dict_Text.TryGetValue(Cult, out s))
                return s ?? string.Empty;
            foreach (string Text in p_Dict_Text.Values)
                if (!string.IsNullOrEmpty(Text))
                    return Text;
            return string.Empty;
        }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// All four values are copied, and the clone gets a new dictionary object constructed from
        /// the current one instead of the same reference.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            return new MyCont_DocuObjText()
            {
                p_Type = p_Type,
                p_Pos = p_Pos,
                p_Rect = p_Rect,
                p_Dict_Text = new MyDictionary<MyCult, string>(p_Dict_Text)
            };
        }

        #endregion
    }
}
