/*
 * Describes a line on a printed document by position, rectangle and line style, all stored in the
 * container's member dictionary. New and CloneIt both create the object through the constructor,
 * which fixes the type as Line, and then set the remaining values.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_DocuObjLine : MyContainer<MyCont_DocuObjLine>, IMyDocuObj
    {
        #region Constructor

        /// <summary>
        /// Type and line style are set here because the registered defaults for both are Unknown.
        /// </summary>
        public MyCont_DocuObjLine()
            : base()
        {
            p_Type = DocuObjType.Line;
            p_LineType = DocuObjLineType.Line;
        }

        #endregion

        #region p_Member_Dict

        /// <summary>
        /// The style is stored under ContID.Docu_ObjLine as a DocuObjLineType enum, next to the
        /// type, position and rectangle members.
        /// </summary>
        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjLineType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjLinePos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjLineRect, ContTypeClass.Rectangle),
            new MyContItem(ContID.Docu_ObjLine, ContTypeClass.Int_Enum, typeof(DocuObjLineType), DocuObjLineType.Unknown),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New

        /// <summary>
        /// Sets position, rectangle and style on a new object; the type stays Line from the
        /// constructor.
        /// </summary>
        public static MyCont_DocuObjLine New(DocuObjPos Pos, Rectangle Rect, DocuObjLineType LineType)
        {
            return new MyCont_DocuObjLine()
            {
                p_Pos = Pos,
                p_Rect = Rect,
                p_LineType = LineType
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Computed from the stored type on each read.
        /// </summary>
        public DocuObjClass p_Class
        {
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }

        public DocuObjType p_Type
        {
            get { return (DocuObjType)GetValue(ContID.Docu_ObjLineType); }
            set { SetValue(ContID.Docu_ObjLineType, value); }
        }

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjLinePos); }
            set { SetValue(ContID.Docu_ObjLinePos, value); }
        }

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjLineRect); }
            set { SetValue(ContID.Docu_ObjLineRect, value); }
        }

        public DocuObjLineType p_LineType
        {
            get { return (DocuObjLineType)GetValue(ContID.Docu_ObjLine); }
            set { SetValue(ContID.Docu_ObjLine, value); }
        }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// Copies position, rectangle and style; the type is not carried over and comes from the
        /// constructor.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            return New(p_Pos, p_Rect, p_LineType);
        }

        #endregion
    }
}
