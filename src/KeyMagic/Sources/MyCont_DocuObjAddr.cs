/*
 * Describes an address block on a printed document: position, rectangle, kind of address, an
 * address GUID and a text template made of placeholders. Factories fill the text from
 * GetDefaultText, whose line layout depends on the address format. The resolved address object
 * sits in a plain property outside the member dictionary, so only its GUID is kept there.
 */
using System;
using System.Drawing;
using System.Text;
using CommonClasses;
using KeyMagic.Print;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyCont_DocuObjAddr : MyContainer<MyCont_DocuObjAddr>, IMyDocuObj, IMyDocuObjAddrRef
    {
        #region Constructor

        /// <summary>
        /// The type is set to Address here because its registered default is Unknown.
        /// </summary>
        public MyCont_DocuObjAddr()
            : base()
        {
            p_Type = DocuObjType.Address;
            p_Text = string.Empty;
            p_AddrType = DocuObjAddrType.Unknown;
            p_AddrObj_Guid = Guid.Empty;
            p_AddrObj = null;
        }

        #endregion

        #region p_Member_Dict

        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjAddrType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjAddrPos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjAddrRect, ContTypeClass.Rectangle),
            new MyContItem(ContID.Docu_ObjAddr),
            new MyContItem(ContID.Docu_ObjAddrAddressType, ContTypeClass.Int_Enum, typeof(DocuObjAddrType), DocuObjAddrType.Unknown),
            new MyContItem(ContID.Docu_ObjAddrAddressGuid, ContTypeClass.Guid),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New

        /// <summary>
        /// Uses Addr_Standard, which falls to the default branch of GetDefaultText: company, title
        /// and name, two address lines, then ZIP and place, with no phone or email.
        /// </summary>
        public static MyCont_DocuObjAddr New(DocuObjPos Pos, Rectangle Rect, DocuObjAddrType AddrType)
        {
            return new MyCont_DocuObjAddr()
            {
                p_Pos = Pos,
                p_Rect = Rect,
                p_AddrType = AddrType,
                p_Text = GetDefaultText(AddrFormatType.Addr_Standard, false, false)
            };
        }

        /// <summary>
        /// Uses the Sett address type with the YourOrg GUID, while the caller chooses the text
        /// format and whether phone and email lines are added.
        /// </summary>
        public static MyCont_DocuObjAddr New_YourOrg(DocuObjPos Pos, Rectangle Rect, AddrFormatType Format, bool WithPhone, bool WithEmail)
        {
            return new MyCont_DocuObjAddr()
            {
                p_Pos = Pos,
                p_Rect = Rect,
                p_AddrType = DocuObjAddrType.Sett,
                p_AddrObj_Guid = MyRecAppData_Address.YourOrg,
                p_Text = GetDefaultText(Format, WithPhone, WithEmail)
            };
        }

        static string PH(PlaceHolder ph)
        {
            return MyPlaceHolderInfo.PlaceHolder2Str(ph);
        }

        /// <summary>
        /// Lines are joined with AppendLine and the last one with Append, so there is no trailing
        /// newline; phone and email are added with a leading newline. Example: Addr_Header with
        /// WithPhone true gives four lines: company, first address line, ZIP and place, then phone.
        /// </summary>
        public static string GetDefaultText(AddrFormatType Format, bool WithPhone, bool WithEmail)
        {
            StringBuilder sb = new StringBuilder();
            switch (Format)
            {
                case AddrFormatType.Addr_Header:
                case AddrFormatType.Addr_Matrix:
                case AddrFormatType.Addr_Struct:
                    sb.AppendLine(PH(PlaceHolder.A_Company));
                    sb.AppendLine(PH(PlaceHolder.A_Addr1));
                    sb.Append(PH(PlaceHolder.A_ZIP) + " " + PH(PlaceHolder.A_Place));
                    break;
                // Signature layout: company, then first name and name on one line.
                case AddrFormatType.Singnature:
                    sb.AppendLine(PH(PlaceHolder.A_Company));
                    sb.Append(PH(PlaceHolder.A_FName) + " " + PH(PlaceHolder.A_Name1));
                    break;
                default:
                    sb.AppendLine(PH(PlaceHolder.A_Company));
                    sb.AppendLine(PH(PlaceHolder.A_Title) + " " + PH(PlaceHolder.A_FName) + " " + PH(PlaceHolder.A_Name1));
                    sb.AppendLine(PH(PlaceHolder.A_Addr1));
                    sb.AppendLine(PH(PlaceHolder.A_Addr2));
                    sb.Append(PH(PlaceHolder.A_ZIP) + " " + PH(PlaceHolder.A_Place));
                    break;
            }
            if (WithPhone)
                sb.Append(Environment.NewLine + PH(PlaceHolder.A_Phone));
            if (WithEmail)
                sb.Append(Environment.NewLine + PH(PlaceHolder.A_Email));
            return sb.ToString();
        }

        #endregion

        #region Properties

        public DocuObjClass p_Class
        {
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }

        public DocuObjType p_Type
        {
            get { return (DocuObjType)GetValue(ContID.Docu_ObjAddrType); }
            set { SetValue(ContID.Docu_ObjAddrType, value); }
        }

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjAddrPos); }
            set { SetValue(ContID.Docu_ObjAddrPos, value); }
        }

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjAddrRect); }
            set { SetValue(ContID.Docu_ObjAddrRect, value); }
        }

        public string p_Text
        {
            get { return (string)GetValue(ContID.Docu_ObjAddr); }
            set { SetValue(ContID.Docu_ObjAddr, value); }
        }

        public DocuObjAddrType p_AddrType
        {
            get { return (DocuObjAddrType)GetValue(ContID.Docu_ObjAddrAddressType); }
            set { SetValue(ContID.Docu_ObjAddrAddressType, value); }
        }

        public Guid p_AddrObj_Guid
        {
            get { return (Guid)GetValue(ContID.Docu_ObjAddrAddressGuid); }
            set { SetValue(ContID.Docu_ObjAddrAddressGuid, value); }
        }

        /// <summary>
        /// Not part of what GetValue and SetValue hold; the constructor sets it to null.
        /// </summary>
        public IMyAddress p_AddrObj { get; set; }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// Copies every stored value except the type, which the constructor sets to Address; the
        /// address object reference is shared with the original, not duplicated.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            return new MyCont_DocuObjAddr()
            {
                p_Pos = p_Pos,
                p_Rect = p_Rect,
                p_Text = p_Text,
                p_AddrType = p_AddrType,
                p_AddrObj_Guid = p_AddrObj_Guid,
                p_AddrObj = p_AddrObj
            };
        }

        #endregion
    }
}
