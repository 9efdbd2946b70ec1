/*
 * Holds the print settings of two document objects: a matrix that crosses key data with cylinder
 * data, and a single sub-table. Every property stores and loads its value through the base
 * container's GetValue and SetValue. Each one uses a ContID that its class registers once, in the
 * static member dictionary. The matrix works out which data type goes on each axis from its
 * display flags. It then maps that to one of four table types and uses it to reach the matching
 * field list, lines per row, range and article format. Both classes have CloneIt, which builds a
 * new object and gives it new list and dictionary instances made from the source ones.
 */
using System;
using System.Drawing;
using System.Linq;
using CommonClasses;
using KeyMagic.Sources.DataBase;
using KeyMagic.Print;
using CommonControls;

namespace KeyMagic.Sources
{
    /// <summary>
    /// Settings for the matrix object of a printed document. It has four table slots (Key, Cyl,
    /// KeySuiting, CylSuiting), each with its own field list, lines per row and range. Only Key and
    /// Cyl also carry an article format and a packed flag.
    /// </summary>
    public class MyCont_DocuObjMatrix : MyContainer<MyCont_DocuObjMatrix>, IMyDocuObj
    {
        #region Constructor

        /// <summary>
        /// Gives all four field lists an empty list and both article formats the options format.
        /// The display flags, rectangle and font are not assigned here; New fills them, and CloneIt
        /// copies them.
        /// </summary>
        public MyCont_DocuObjMatrix()
            : base()
        {
            // The object type is fixed to Matrix here. New and CloneIt do not assign it again, so
            // they rely on this line.
            p_Type = DocuObjType.Matrix;
            p_Key_List_Fld = new MyList<MyFldMain>();
            p_Cyl_List_Fld = new MyList<MyFldMain>();
            p_KeySuiting_List_Fld = new MyList<MyFldMain>();
            p_CylSuiting_List_Fld = new MyList<MyFldMain>();
            p_Key_ArtForm = ArtInfoStrFormat.Disp_Art_With_Options;
            p_Cyl_ArtForm = ArtInfoStrFormat.Disp_Art_With_Options;
            p_KeyPacked = false;
            p_CylPacked = false;
        }

        #endregion

        #region p_Member_Dict

        /// <summary>
        /// Registers every member this class stores, once per type. Enum members carry their enum
        /// type and an Unknown default. The font entry uses the short MyContItem overload with no
        /// storage class given. Each property below reads and writes only the ContIDs listed here.
        /// </summary>
        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_ObjMxType, ContTypeClass.Int_Enum, typeof(DocuObjType), DocuObjType.Unknown),
            new MyContItem(ContID.Docu_ObjMxPos, ContTypeClass.Int_Enum, typeof(DocuObjPos), DocuObjPos.Unknown),
            new MyContItem(ContID.Docu_ObjMxRect, ContTypeClass.Rectangle),
            new MyContItem(ContID.Docu_ObjMxFont),
            new MyContItem(ContID.Docu_ObjMxShowCyl, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxShowKey, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxShowE, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxKeyInLine, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxRotateZM, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxHdrLeft, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxTblKeyFld, ContTypeClass.List_Fld),
            new MyContItem(ContID.Docu_ObjMxTblKeyLinesPerRow, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_ObjMxTblKeyRange, ContTypeClass.Int_Enum, typeof(DocuObjMatrixRange), DocuObjMatrixRange.Unknown),
            new MyContItem(ContID.Docu_ObjMxTblCylFld, ContTypeClass.List_Fld),
            new MyContItem(ContID.Docu_ObjMxTblCylLinesPerRow, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_ObjMxTblCylRange, ContTypeClass.Int_Enum, typeof(DocuObjMatrixRange), DocuObjMatrixRange.Unknown),
            new MyContItem(ContID.Docu_ObjMxTblKeySuitingFld, ContTypeClass.List_Fld),
            new MyContItem(ContID.Docu_ObjMxTblKeySuitingLinesPerRow, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_ObjMxTblKeySuitingRange, ContTypeClass.Int_Enum, typeof(DocuObjMatrixRange), DocuObjMatrixRange.Unknown),
            new MyContItem(ContID.Docu_ObjMxTblCylSuitingFld, ContTypeClass.List_Fld),
            new MyContItem(ContID.Docu_ObjMxTblCylSuitingLinesPerRow, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_ObjMxTblCylSuitingRange, ContTypeClass.Int_Enum, typeof(DocuObjMatrixRange), DocuObjMatrixRange.Unknown),
            new MyContItem(ContID.Docu_ObjMxTblKeyArtForm, ContTypeClass.Int_Enum, typeof(ArtInfoStrFormat), ArtInfoStrFormat.Unknown),
            new MyContItem(ContID.Docu_ObjMxTblCylArtForm, ContTypeClass.Int_Enum, typeof(ArtInfoStrFormat), ArtInfoStrFormat.Unknown),
            new MyContItem(ContID.Docu_ObjMxKeyPacked, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_ObjMxCylPacked, ContTypeClass.Bool),
        });

        /// <summary>
        /// Hands the static registration to the base container, so that all instances share one
        /// member set.
        /// </summary>
        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region public static New(TemplateID ID)

        /// <summary>
        /// Builds a matrix ready for use with template ID. The header rectangle is 1200 by 750 from
        /// the DEF_HDR constants, and both key and cylinder data are shown. Every table gets one
        /// line per row, range All, and the default field list that MyCont_Tbl gives for
        /// DocuType.Matrix and that table type. The suiting tables get no article format, because
        /// only Key and Cyl have one.
        /// </summary>
        public static MyCont_DocuObjMatrix New(TemplateID ID)
        {
            return new MyCont_DocuObjMatrix()
            {
                p_Pos = DocuObjPos.Matrix,
                p_Rect = new Rectangle(0, 0, DEF_HDR_WIDTH_IN_MILLI_METERS, DEF_HDR_HEIGHT_IN_MILLI_METERS),
                p_Font = MyAppearance.Font_Print_Small.ConvertToString(),
                p_ShowCyl = true,
                p_ShowKey = true,
                p_ShowE = false,
                p_KeyInLine = false,
                p_RotateZM = false,
                p_HdrLeft = false,
                p_Key_List_Fld = MyCont_Tbl.GetDefaultList(DocuType.Matrix, ID, DocuObjTblType.Key),
                p_Key_LinesPerRow = 1,
                p_Key_Range = DocuObjMatrixRange.All,
                p_Key_ArtForm = ArtInfoStrFormat.Disp_Art_With_Options,
                p_KeyPacked = false,
                p_Cyl_List_Fld = MyCont_Tbl.GetDefaultList(DocuType.Matrix, ID, DocuObjTblType.Cyl),
                p_Cyl_LinesPerRow = 1,
                p_Cyl_Range = DocuObjMatrixRange.All,
                p_Cyl_ArtForm = ArtInfoStrFormat.Disp_Art_With_Options,
                p_CylPacked = false,
                p_KeySuiting_List_Fld = MyCont_Tbl.GetDefaultList(DocuType.Matrix, ID, DocuObjTblType.KeySuiting),
                p_KeySuiting_LinesPerRow = 1,
                p_KeySuiting_Range = DocuObjMatrixRange.All,
                p_CylSuiting_List_Fld = MyCont_Tbl.GetDefaultList(DocuType.Matrix, ID, DocuObjTblType.CylSuiting),
                p_CylSuiting_LinesPerRow = 1,
                p_CylSuiting_Range = DocuObjMatrixRange.All
            };
        }

        #endregion

        #region p_Type

        /// <summary>
        /// Not stored; it is worked out from p_Type on each read through MyCont_Docu.ObjType2Class.
        /// </summary>
        public DocuObjClass p_Class { 
            get { return MyCont_Docu.ObjType2Class(p_Type); }
        }
        public DocuObjType p_Type
        {
            // The stored member is read back as object and cast to the enum type it was registered
            // with.
            get { return (DocuObjType)GetValue(ContID.Docu_ObjMxType); }
            set { SetValue(ContID.Docu_ObjMxType, value); }
        }

        #endregion

        #region public p_Pos

        public DocuObjPos p_Pos
        {
            get { return (DocuObjPos)GetValue(ContID.Docu_ObjMxPos); }
            set { SetValue(ContID.Docu_ObjMxPos, value); }
        }

        #endregion

        #region Rect

        public Rectangle p_Rect
        {
            get { return (Rectangle)GetValue(ContID.Docu_ObjMxRect); }
            set { SetValue(ContID.Docu_ObjMxRect, value); }
        }

        #endregion

        #region Font

        public string p_Font
        {
            get { return (string)GetValue(ContID.Docu_ObjMxFont); }
            set { SetValue(ContID.Docu_ObjMxFont, value); }
        }

        #endregion

        #region ShowCyl

        public bool p_ShowCyl
        {
            get { return (bool)GetValue(ContID.Docu_ObjMxShowCyl); }
            set { SetValue(ContID.Docu_ObjMxShowCyl, value); }
        }

        #endregion

        #region ShowKey

        public bool p_ShowKey
        {
            get
            {
                // Rotation overrides the stored flag: while p_RotateZM is true this reads false
                // whatever was set. The setter still stores its value, so turning rotation off
                // brings back the earlier choice.
                if (p_RotateZM) return false;
                return (bool)GetValue(ContID.Docu_ObjMxShowKey);
            }
            set { SetValue(ContID.Docu_ObjMxShowKey, value); }
        }

        #endregion

        #region ShowE

        public bool p_ShowE
        {
            get
            {
                // Like p_ShowKey, this is forced to false while p_RotateZM is true, and the stored
                // value stays untouched underneath.
                if (p_RotateZM) return false;

                return (bool)GetValue(ContID.Docu_ObjMxShowE);
            }
            set { SetValue(ContID.Docu_ObjMxShowE, value); }
        }

        #endregion

        #region KeyPacked

        public bool p_KeyPacked
        {
            get { return (bool)GetValue(ContID.Docu_ObjMxKeyPacked); }
            set { SetValue(ContID.Docu_ObjMxKeyPacked, value); }
        }

        #endregion

        #region CylPacked

        public bool p_CylPacked
        {
            get { return (bool)GetValue(ContID.Docu_ObjMxCylPacked); }
            set { SetValue(ContID.Docu_ObjMxCylPacked, value); }
        }

        #endregion

        #region KeyInLine

        public bool p_KeyInLine
        {
            get { return (bool)GetValue(ContID.Docu_ObjMxKeyInLine); }
            set { SetValue(ContID.Docu_ObjMxKeyInLine, value); }
        }

        #endregion

        #region RotateZM

        public bool p_RotateZM
        {
            get { return (bool)GetValue(ContID.Docu_ObjMxRotateZM); }
            set { SetValue(ContID.Docu_ObjMxRotateZM, value); }
        }

        #endregion

        #region HdrLeft

        public bool p_HdrLeft
        {
            get { return (bool)GetValue(ContID.Docu_ObjMxHdrLeft); }
            set { SetValue(ContID.Docu_ObjMxHdrLeft, value); }
        }

        #endregion

        #region Table settings by type

        /// <summary>
        /// Collapses the eleven matrix data variants listed here onto the four table types. The
        /// packed, without-true-E and rotated forms share the settings of their base table. Any
        /// value not listed throws a plain Exception.
        /// </summary>
        public static DocuObjTblType MxDataType2DocuObjTblType(MxDataType Type)
        {
            switch (Type)
            {
                case MxDataType.KeySuiting:
                case MxDataType.KeySuitingWithoutTrueE:
                case MxDataType.KeySuitingRot:
                    return DocuObjTblType.KeySuiting;
                case MxDataType.CylSuiting:
                case MxDataType.CylSuitingRot:
                    return DocuObjTblType.CylSuiting;
                case MxDataType.Key:
                case MxDataType.KeyWithoutTrueE:
                case MxDataType.KeyPacked:
                case MxDataType.KeyPackedWithoutTrueE:
                    return DocuObjTblType.Key;
                case MxDataType.Cyl:
                case MxDataType.CylPacked:
                    return DocuObjTblType.Cyl;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Picks the field list for one table type. Any type other than the four throws, so callers
        /// must not pass Unknown.
        /// </summary>
        public MyList<MyFldMain> Get_List_Fld(DocuObjTblType Type)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    return p_Key_List_Fld;
                case DocuObjTblType.Cyl:
                    return p_Cyl_List_Fld;
                case DocuObjTblType.KeySuiting:
                    return p_KeySuiting_List_Fld;
                case DocuObjTblType.CylSuiting:
                    return p_CylSuiting_List_Fld;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Reads the lines-per-row value of one table type and throws for any other type, like
        /// Get_List_Fld.
        /// </summary>
        public int Get_LinesPerRow(DocuObjTblType Type)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    return p_Key_LinesPerRow;
                case DocuObjTblType.Cyl:
                    return p_Cyl_LinesPerRow;
                case DocuObjTblType.KeySuiting:
                    return p_KeySuiting_LinesPerRow;
                case DocuObjTblType.CylSuiting:
                    return p_CylSuiting_LinesPerRow;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Stores the value as given, with no check against MIN_LINES_PER_ROW or MAX_LINES_PER_ROW;
        /// any type other than the four throws.
        /// </summary>
        public void Set_LinesPerRow(DocuObjTblType Type, int LinesPerRow)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    p_Key_LinesPerRow = LinesPerRow;
                    break;
                case DocuObjTblType.Cyl:
                    p_Cyl_LinesPerRow = LinesPerRow;
                    break;
                case DocuObjTblType.KeySuiting:
                    p_KeySuiting_LinesPerRow = LinesPerRow;
                    break;
                case DocuObjTblType.CylSuiting:
                    p_CylSuiting_LinesPerRow = LinesPerRow;
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Returns the range of the chosen table; types outside the four throw.
        /// </summary>
        public DocuObjMatrixRange Get_Range(DocuObjTblType Type)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    return p_Key_Range;
                case DocuObjTblType.Cyl:
                    return p_Cyl_Range;
                case DocuObjTblType.KeySuiting:
                    return p_KeySuiting_Range;
                case DocuObjTblType.CylSuiting:
                    return p_CylSuiting_Range;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Writes the range of the chosen table; types outside the four throw, and nothing is
        /// stored.
        /// </summary>
        public void Set_Range(DocuObjTblType Type, DocuObjMatrixRange Range)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    p_Key_Range = Range;
                    break;
                case DocuObjTblType.Cyl:
                    p_Cyl_Range = Range;
                    break;
                case DocuObjTblType.KeySuiting:
                    p_KeySuiting_Range = Range;
                    break;
                case DocuObjTblType.CylSuiting:
                    p_CylSuiting_Range = Range;
                    break;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Unlike the other accessors, the suiting tables do not throw here. They have no article
        /// format, so KeySuiting, CylSuiting and any other type return Unknown.
        /// </summary>
        public ArtInfoStrFormat Get_ArtForm(DocuObjTblType Type)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    return p_Key_ArtForm;
                case DocuObjTblType.Cyl:
                    return p_Cyl_ArtForm;
                default:
                    return ArtInfoStrFormat.Unknown;
            }
        }

        /// <summary>
        /// Writes only for Key and Cyl. For the suiting tables and any other type the call does
        /// nothing, without an error.
        /// </summary>
        public void Set_ArtForm(DocuObjTblType Type, ArtInfoStrFormat f)
        {
            switch (Type)
            {
                case DocuObjTblType.Key:
                    p_Key_ArtForm = f;
                    break;
                case DocuObjTblType.Cyl:
                    p_Cyl_ArtForm = f;
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region public p_Key_List_Fld { get; set; }

        public MyList<MyFldMain> p_Key_List_Fld
        {
            // The key field list is stored as one member and cast back to MyList<MyFldMain> on
            // read.
            get { return (MyList<MyFldMain>)GetValue(ContID.Docu_ObjMxTblKeyFld); }
            set { SetValue(ContID.Docu_ObjMxTblKeyFld, value); }
        }

        #endregion

        #region public p_Key_LinesPerRow { get; set; }

        public int p_Key_LinesPerRow
        {
            // Key table lines per row; New sets 1, and the constants below give a range of 0 to 3.
            get { return (int)GetValue(ContID.Docu_ObjMxTblKeyLinesPerRow); }
            set { SetValue(ContID.Docu_ObjMxTblKeyLinesPerRow, value); }
        }

        #endregion

        #region public p_Key_Range { get; set; }


        public DocuObjMatrixRange p_Key_Range
        {
            get { return (DocuObjMatrixRange)GetValue(ContID.Docu_ObjMxTblKeyRange); }
            set { SetValue(ContID.Docu_ObjMxTblKeyRange, value); }
        }

        #endregion

        #region p_Key_ArtForm

        /// <summary>
        /// Article format used for the Key table; Get_ArtForm and Set_ArtForm reach it for
        /// DocuObjTblType.Key.
        /// </summary>
        public ArtInfoStrFormat p_Key_ArtForm
        {
            get { return (ArtInfoStrFormat)GetValue(ContID.Docu_ObjMxTblKeyArtForm); }
            set { SetValue(ContID.Docu_ObjMxTblKeyArtForm, value); }
        }

        #endregion

        #region public p_Cyl_List_Fld { get; set; }

        public MyList<MyFldMain> p_Cyl_List_Fld
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.Docu_ObjMxTblCylFld); }
            set { SetValue(ContID.Docu_ObjMxTblCylFld, value); }
        }

        #endregion

        #region public p_Cyl_LinesPerRow { get; set; }

        public int p_Cyl_LinesPerRow
        {
            get { return (int)GetValue(ContID.Docu_ObjMxTblCylLinesPerRow); }
            set { SetValue(ContID.Docu_ObjMxTblCylLinesPerRow, value); }
        }

        #endregion

        #region public p_Cyl_Range { get; set; }


        public DocuObjMatrixRange p_Cyl_Range
        {
            get { return (DocuObjMatrixRange)GetValue(ContID.Docu_ObjMxTblCylRange); }
            set { SetValue(ContID.Docu_ObjMxTblCylRange, value); }
        }

        #endregion

        #region p_Cyl_ArtForm

        /// <summary>
        /// Article format used for the Cyl table; Get_ArtForm and Set_ArtForm reach it for
        /// DocuObjTblType.Cyl.
        /// </summary>
        public ArtInfoStrFormat p_Cyl_ArtForm
        {
            get { return (ArtInfoStrFormat)GetValue(ContID.Docu_ObjMxTblCylArtForm); }
            set { SetValue(ContID.Docu_ObjMxTblCylArtForm, value); }
        }

        #endregion

        #region p_KeySuiting_List_Fld

        /// <summary>
        /// Field list of the KeySuiting table, which has no article format of its own.
        /// </summary>
        public MyList<MyFldMain> p_KeySuiting_List_Fld
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.Docu_ObjMxTblKeySuitingFld); }
            set { SetValue(ContID.Docu_ObjMxTblKeySuitingFld, value); }
        }

        #endregion

        #region p_KeySuiting_LinesPerRow

        public int p_KeySuiting_LinesPerRow
        {
            get { return (int)GetValue(ContID.Docu_ObjMxTblKeySuitingLinesPerRow); }
            set { SetValue(ContID.Docu_ObjMxTblKeySuitingLinesPerRow, value); }
        }

        #endregion

        #region p_KeySuiting_Range

        public DocuObjMatrixRange p_KeySuiting_Range
        {
            get { return (DocuObjMatrixRange)GetValue(ContID.Docu_ObjMxTblKeySuitingRange); }
            set { SetValue(ContID.Docu_ObjMxTblKeySuitingRange, value); }
        }

        #endregion

        #region p_CylSuiting_List_Fld

        /// <summary>
        /// Field list of the CylSuiting table, which has no article format of its own.
        /// </summary>
        public MyList<MyFldMain> p_CylSuiting_List_Fld
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.Docu_ObjMxTblCylSuitingFld); }
            set { SetValue(ContID.Docu_ObjMxTblCylSuitingFld, value); }
        }

        #endregion

        #region p_CylSuiting_LinesPerRow

        public int p_CylSuiting_LinesPerRow
        {
            get { return (int)GetValue(ContID.Docu_ObjMxTblCylSuitingLinesPerRow); }
            set { SetValue(ContID.Docu_ObjMxTblCylSuitingLinesPerRow, value); }
        }

        #endregion

        #region p_CylSuiting_Range

        public DocuObjMatrixRange p_CylSuiting_Range
        {
            get { return (DocuObjMatrixRange)GetValue(ContID.Docu_ObjMxTblCylSuitingRange); }
            set { SetValue(ContID.Docu_ObjMxTblCylSuitingRange, value); }
        }

        #endregion

        #region Data types

        /// <summary>
        /// Works out the key-side type, then the cylinder-side type, then puts one on each axis.
        /// Rotation wins and gives KeySuitingRot; otherwise ShowKey picks a Key variant by ShowE
        /// and KeyPacked, and without ShowKey a KeySuiting variant by ShowE. The cylinder side is
        /// CylPacked or Cyl when ShowCyl is set, otherwise CylSuiting. For example, with ShowKey
        /// and KeyPacked true, ShowE, ShowCyl and KeyInLine false, Hor gives CylSuiting and the
        /// vertical axis gives KeyPackedWithoutTrueE.
        /// </summary>
        public MxDataType GetHorOrVerDataType(bool Hor)
        {
            MxDataType _KeyType;

            if (p_RotateZM)
            {
                _KeyType = MxDataType.KeySuitingRot;
            }
            else if (p_ShowKey)
            {
                // The inner if/else forms one whole statement, so the next else pairs with the
                // p_ShowE test and not with p_KeyPacked.
                if (p_ShowE)
                    if (p_KeyPacked)
                        _KeyType = MxDataType.KeyPacked;
                    else
                        _KeyType = MxDataType.Key;
                else
                    if (p_KeyPacked)
                        _KeyType = MxDataType.KeyPackedWithoutTrueE;
                    else
                        _KeyType = MxDataType.KeyWithoutTrueE;
            }
            else
            {
                // Reached only when keys are hidden and there is no rotation; the suiting variant
                // still follows p_ShowE.
                if (p_ShowE)
                    _KeyType = MxDataType.KeySuiting;
                else
                    _KeyType = MxDataType.KeySuitingWithoutTrueE;
            }


            MxDataType _CylType;

            if (p_ShowCyl)
            {
                if (p_CylPacked)
                    _CylType = MxDataType.CylPacked;
                else
                    _CylType = MxDataType.Cyl;
            }
            else
                _CylType = MxDataType.CylSuiting;

            // KeyInLine puts key data on the horizontal axis and cylinder data on the vertical
            // one; without it the two swap.
            if (Hor)
            {
                if (p_KeyInLine)
                    return _KeyType;
                else
                    return _CylType;
            }
            else
            {
                if (p_KeyInLine)
                    return _CylType;
                else
                    return _KeyType;
            }
        }

        /// <summary>
        /// Recomputed on each read, so it follows any change of the display flags at once.
        /// </summary>
        public MxDataType p_HorDataType
        {
            get { return GetHorOrVerDataType(true); }
        }

        public MxDataType p_VerDataType
        {
            get { return GetHorOrVerDataType(false); }
        }

        /// <summary>
        /// Table type of the horizontal data, found through MxDataType2DocuObjTblType; it changes
        /// when KeyInLine or the show flags change.
        /// </summary>
        public DocuObjTblType p_Type_Row
        {
            get { return MxDataType2DocuObjTblType(p_HorDataType); }
        }

        /// <summary>
        /// Table type of the vertical data, found in the same way from p_VerDataType.
        /// </summary>
        public DocuObjTblType p_Type_Col
        {
            get { return MxDataType2DocuObjTblType(p_VerDataType); }
        }

        /// <summary>
        /// Key data sits on the horizontal axis when KeyInLine is set, so that axis is chosen.
        /// Every key-side data type maps to Key or KeySuiting, so this always gives one of those
        /// two.
        /// </summary>
        public DocuObjTblType p_Type_KeyOrKeySuiting
        {
            get
            {
                if (p_KeyInLine)
                    return p_Type_Row;
                else
                    return p_Type_Col;
            }
        }

        /// <summary>
        /// Mirror of p_Type_KeyOrKeySuiting: it picks the axis holding cylinder data and gives Cyl
        /// or CylSuiting.
        /// </summary>
        public DocuObjTblType p_Type_CylOrCylSuiting
        {
            get
            {
                if (p_KeyInLine)
                    return p_Type_Col;
                else
                    return p_Type_Row;
            }
        }

        #endregion

        #region IMyDocuObj Members

        /// <summary>
        /// Copies each setting into a fresh matrix, and the constructor supplies the Matrix type.
        /// p_ShowKey and p_ShowE are read through their getters, so when p_RotateZM is set the
        /// clone stores false for both. Each field list is passed into a new MyList, so the clone
        /// holds its own list objects.
        /// </summary>
        public IMyDocuObj CloneIt()
        {
            return new MyCont_DocuObjMatrix()
            {
                p_Pos = p_Pos,
                p_Rect = p_Rect,
                p_Font = p_Font,
                p_ShowCyl = p_ShowCyl,
                p_ShowKey = p_ShowKey,
                p_ShowE = p_ShowE,
                p_KeyInLine = p_KeyInLine,
                p_RotateZM = p_RotateZM,
                p_HdrLeft = p_HdrLeft,
                p_Key_List_Fld = new MyList<MyFldMain>(p_Key_List_Fld),
                p_Key_LinesPerRow = p_Key_LinesPerRow,
                p_Key_Range = p_Key_Range,
                p_Key_ArtForm = p_Key_ArtForm,
                p_KeyPacked = p_KeyPacked,
                p_Cyl_List_Fld = new MyList<MyFldMain>(p_Cyl_List_Fld),
                p_Cyl_LinesPerRow = p_Cyl_LinesPerRow,
                p_Cyl_Range = p_Cyl_Range,
                p_Cyl_ArtForm = p_Cyl_ArtForm,
                p_CylPacked = p_CylPacked,
                p_KeySuiting_List_Fld = new MyList<MyFldMain>(p_KeySuiting_List_Fld),
                p_KeySuiting_LinesPerRow = p_KeySuiting_LinesPerRow,
                p_KeySuiting_Range = p_KeySuiting_Range,
                p_CylSuiting_List_Fld = new MyList<MyFldMain>(p_CylSuiting_List_Fld),
                p_CylSuiting_LinesPerRow = p_CylSuiting_LinesPerRow,
                p_CylSuiting_Range = p_CylSuiting_Range
            };
        }
        #endregion

        #region MyConstants

        /// <summary>
        /// Header size defaults are 1200 by 750, inside the 400 to 1400 bounds given by the MIN and
        /// MAX constants below.
        /// </summary>
        public const int DEF_HDR_WIDTH_IN_MILLI_METERS = 1200;
        public const int DEF_HDR_HEIGHT_IN_MILLI_METERS = 750;
        public const int MAX_HDR_WIDTH_OR_HEIGHT_IN_MILLI_METERS = 1400;
        public const int MIN_HDR_WIDTH_OR_HEIGHT_IN_MILLI_METERS = 400;
        /// <summary>
        /// Lines per row run from 0 to 3. CALC_LINES_PER_ROW shares the value 0 with
        /// MIN_LINES_PER_ROW.
        /// </summary>
        public const int CALC_LINES_PER_ROW = 0;
        public const int MIN_LINES_PER_ROW = 0;
        public const int MAX_LINES_PER_ROW = 3;

        #endregion
    }

    /// <summary>
    /// Settings of one sub-table: its table type, whether it is active, its font, lines per row,
    /// article format, field list and titles per culture.
    /// </summary>
    public class MyCont_TblSub : MyContainer<MyCont_TblSub>, IMyDocuTbl
    {
        #region Constructor

        /// <summary>
        /// Starts with an empty field list and title dictionary, one line per row and the options
        /// article format. Type, active flag and font are left to New or to the caller.
        /// </summary>
        public MyCont_TblSub()
            : base()
        {
            p_List_Fld = new MyList<MyFldMain>();
            p_Dict_Title = new MyDictionary<MyCult, string>();
            p_LinesPerRow = 1;
            p_ArtForm = ArtInfoStrFormat.Disp_Art_With_Options;
        }

        #endregion

        #region Member_Dict

        /// <summary>
        /// Registers the seven stored members of a sub-table; titles are kept as a
        /// culture-to-string dictionary.
        /// </summary>
        public static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[]
        {
            new MyContItem(ContID.Docu_TblSubType, ContTypeClass.Int_Enum, typeof(DocuObjTblType), DocuObjTblType.Unknown),
            new MyContItem(ContID.Docu_TblSubActive, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_TblSubLinesPerRow, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_TblSubFont),
            new MyContItem(ContID.Docu_TblSubFld, ContTypeClass.List_Fld),
            new MyContItem(ContID.Docu_TblSubTitle, ContTypeClass.Dict_CultString),
            new MyContItem(ContID.Docu_TblSubArtForm, ContTypeClass.Int_Enum, typeof(ArtInfoStrFormat), ArtInfoStrFormat.Unknown),
        });

        public override MyDictionary<int, MyContItem> p_Member_Dict
        {
            get { return m_Member_Dict; }
        }

        #endregion

        #region New(DocuType, ID, TblType, FontStr, Active)

        /// <summary>
        /// Builds a sub-table of TblType, active or not, with the default field list that
        /// MyCont_Tbl gives for DocuType, ID and TblType. The font is stored only when FontStr
        /// passes both checks. Otherwise p_Font is left as the constructor left it, with no value
        /// assigned.
        /// </summary>
        public static MyCont_TblSub New(DocuType DocuType, TemplateID ID, DocuObjTblType TblType, string FontStr, bool Active)
        {
            MyCont_TblSub thisObj = new MyCont_TblSub();

            thisObj.p_Type = TblType;

            thisObj.p_Active = Active;

            thisObj.p_List_Fld = MyCont_Tbl.GetDefaultList(DocuType, ID, TblType);

            // The blank check runs first, so null, empty or whitespace text such as "   " is never
            // passed to CanConvertToFont. Text that is not blank but fails that check is also
            // dropped without an error.
            if (!string.IsNullOrWhiteSpace(FontStr))
                if (FontStr.CanConvertToFont())
                    thisObj.p_Font = FontStr;

            return thisObj;
        }

        #endregion

        #region p_Type

        public DocuObjTblType p_Type
        {
            get { return (DocuObjTblType)GetValue(ContID.Docu_TblSubType); }
            set { SetValue(ContID.Docu_TblSubType, value); }
        }

        #endregion

        #region p_Active

        public bool p_Active
        {
            get { return (bool)GetValue(ContID.Docu_TblSubActive); }
            set { SetValue(ContID.Docu_TblSubActive, value); }
        }

        #endregion

        #region Font

        public string p_Font
        {
            get { return (string)GetValue(ContID.Docu_TblSubFont); }
            set { SetValue(ContID.Docu_TblSubFont, value); }
        }

        #endregion

        #region p_LinesPerRow

        public int p_LinesPerRow
        {
            get { return (int)GetValue(ContID.Docu_TblSubLinesPerRow); }
            set { SetValue(ContID.Docu_TblSubLinesPerRow, value); }
        }

        #endregion

        #region p_ArtForm

        public ArtInfoStrFormat p_ArtForm
        {
            get { return (ArtInfoStrFormat)GetValue(ContID.Docu_TblSubArtForm); }
            set { SetValue(ContID.Docu_TblSubArtForm, value); }
        }

        #endregion

        #region p_List_Fld

        public MyList<MyFldMain> p_List_Fld
        {
            get { return (MyList<MyFldMain>)GetValue(ContID.Docu_TblSubFld); }
            set { SetValue(ContID.Docu_TblSubFld, value); }
        }

        #endregion

        #region p_Dict_Title

        /// <summary>
        /// Table titles keyed by culture; CloneIt puts them into a new dictionary, so the clone's
        /// title dictionary is a separate instance.
        /// </summary>
        public MyDictionary<MyCult, string> p_Dict_Title
        {
            get { return (MyDictionary<MyCult, string>)GetValue(ContID.Docu_TblSubTitle); }
            set { SetValue(ContID.Docu_TblSubTitle, value); }
        }

        #endregion

        #region p_Tbl

        /// <summary>
        /// Not stored; on each read it is looked up from p_Type through MyCont_Docu.TblType2Tbl.
        /// </summary>
        public MyTblMain_Module p_Tbl
        {
            get { return MyCont_Docu.TblType2Tbl(p_Type); }
        }

        #endregion

        
        /// <summary>
        /// Builds a new sub-table with every stored setting. The field list and the title
        /// dictionary are passed into new MyList and MyDictionary instances rather than shared.
        /// p_Font is read through its getter, so whatever that returns for an unset font is what
        /// the clone stores.
        /// </summary>
        public MyCont_TblSub CloneIt()
        {
            MyCont_TblSub result = new MyCont_TblSub()
            {
                p_List_Fld = new MyList<MyFldMain>(p_List_Fld),
                p_Dict_Title = new MyDictionary<MyCult, string>(p_Dict_Title),
                p_LinesPerRow = p_LinesPerRow,
                p_ArtForm = p_ArtForm,
                p_Type = p_Type,
                p_Active = p_Active,
                p_Font = p_Font,
            };
            return result;
        }
    }
}
