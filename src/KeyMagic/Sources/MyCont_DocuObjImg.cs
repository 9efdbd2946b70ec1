/*
 * Describes an image on a printed document: position, rectangle, alignment and an address-object
 * GUID, all kept in the container's member dictionary. CloneIt rebuilds the object through New, so
 * a clone holds the same four values plus the type set by the constructor.
 */
using System;
using System.Drawing;
using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_DocuObjImg : MyContainer<MyCont_DocuObjImg>, IMyDocuObj
    {
        #region Constructor

        /// <summary>
        /// Alignment starts at Left here although its registered default is Unknown, so a freshly
        /// constructed image is left-aligned.
        /// </summary>
        public MyCont_DocuObjImg()
            : base()
        {
            p_Type = DocuObjType.Image;
            p_Alignment = ImgAlignment.Left;
            p_AddrObj_Guid = Guid.Empty;
        }

        #endregion

        #region p_Member_Dict

        /// <summary>
        /// The enum members carry their explicit enum type and an Unknown default; the rectangle
        /// and GUID take Rectangle.Empty and Guid.Empty from MyContItem.
        /// </summary>
        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjImgType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjImgPos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjImgRect, ContTypeClass.Rectangle),
            new MyContItem(ContID.Docu_ObjImgAlignment, ContTypeClass.Int_Enum, typeof(ImgAlignment), ImgAlignment.Unknown),
            new MyContItem(ContID.Docu_ObjImgAddrObjGuid, ContTypeClass.Guid),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New

        public static MyCont_DocuObjImg New(DocuObjPos Pos, Rectangle Rect, ImgAlignment Alignment, Guid AddrObj_Guid)
        {
            return new MyCont_DocuObjImg()
            {
                p_Pos = Pos,
                p_Rect = Rect,
                p_Alignment = Alignment,
                p_AddrObj_Guid = AddrObj_Guid
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Derived from p_Type through MyCont_Docu.ObjType2Class on each read, not stored.
        /// </summary>
        public DocuObjClass p_Class
        {
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }

        public DocuObjType p_Type
        {
            get { return (DocuObjType)GetValue(ContID.Docu_ObjImgType); }
            set { SetValue(ContID.Docu_ObjImgType, value); }
        }

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjImgPos); }
            set { SetValue(ContID.Docu_ObjImgPos, value); }
        }

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjImgRect); }
            set { SetValue(ContID.Docu_ObjImgRect, value); }
        }

        public ImgAlignment p_Alignment
        {
            get { return (ImgAlignment)GetValue(ContID.Docu_ObjImgAlignment); }
            set { SetValue(ContID.Docu_ObjImgAlignment, value); }
        }

        public Guid p_AddrObj_Guid
        {
            get { return (Guid)GetValue(ContID.Docu_ObjImgAddrObjGuid); }
            set { SetValue(ContID.Docu_ObjImgAddrObjGuid, value); }
        }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// Passes the four stored values to New; p_Type is not passed, so the clone's type is the
        /// Image set by its constructor.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            return New(p_Pos, p_Rect, p_Alignment, p_AddrObj_Guid);
        }

        #endregion
    }
}
