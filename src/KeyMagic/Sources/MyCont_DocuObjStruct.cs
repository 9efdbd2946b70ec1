/*
 * Describes the structure area of a printed document with only a type, a position and a rectangle
 * in the container's member dictionary; the constructor sets both type and position to Struct.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_DocuObjStruct : MyContainer<MyCont_DocuObjStruct>, IMyDocuObj
    {
        #region Constructor

        public MyCont_DocuObjStruct()
            : base()
        {
            p_Type = DocuObjType.Struct;
            p_Pos = DocuObjPos.Struct;
        }

        #endregion

        #region p_Member_Dict

        /// <summary>
        /// The rectangle has no explicit default, so it falls back to Rectangle.Empty through
        /// MyContItem.
        /// </summary>
        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjStuType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjStuPos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjStuRect, ContTypeClass.Rectangle),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New

        /// <summary>
        /// Places the rectangle at 0,0 with MyPrintDoc.LAYOUT_WIDTH as both its width and its
        /// height; the position set here matches the one the constructor already gives.
        /// </summary>
        public static MyCont_DocuObjStruct New(TemplateID ID)
        {
            return new MyCont_DocuObjStruct()
            {
                p_Pos = DocuObjPos.Struct,
                p_Rect = new Rectangle(0, 0, MyPrintDoc.LAYOUT_WIDTH, MyPrintDoc.LAYOUT_WIDTH)
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read-only class derived from the stored type through MyCont_Docu.ObjType2Class.
        /// </summary>
        public DocuObjClass p_Class
        {
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }

        public DocuObjType p_Type
        {
            get { return (DocuObjType)GetValue(ContID.Docu_ObjStuType); }
            set { SetValue(ContID.Docu_ObjStuType, value); }
        }

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjStuPos); }
            set { SetValue(ContID.Docu_ObjStuPos, value); }
        }

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjStuRect); }
            set { SetValue(ContID.Docu_ObjStuRect, value); }
        }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// Copies position and rectangle only; the type comes from the constructor, so a clone
        /// starts with type Struct.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            return new MyCont_DocuObjStruct()
            {
                p_Pos = p_Pos,
                p_Rect = p_Rect
            };
        }

        #endregion
    }
}
