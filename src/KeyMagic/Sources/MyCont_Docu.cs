/*
 * Holds one printable document template (its type, name, printer, culture, copies, orientation and
 * margins) together with the layout objects placed on it, kept in one list per page position. A
 * fresh template comes from New, which runs _Init to add a main table, matrix or struct object
 * plus a preset header, end-text and footer layout chosen by the document class. Loading works in
 * two phases. Item_Load takes numbered records one by one: it creates a layout object at each
 * begin record and routes later records to that object, its current table or its current
 * sub-table. Load_Step2 then files the collected objects under their positions and resets those
 * cursors. Static helpers map document types to classes, tables, texts, images, print layouts and
 * sort orders, and several of them throw for an unknown value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Properties;
using KeyMagic.Sources.DataBase;
using KeyMagic.Sources.Dialogs;

namespace KeyMagic.Sources {

    /// <summary>
    /// The container class holding all data of one printing document.
    /// Documents are incl. lists, letters, order forms, plans and struct diagrams.
    /// Documents can be created by the user.
    /// </summary>
    public class MyCont_Docu : MyContainer<MyCont_Docu> {

        #region Constants

        /// <summary>
        /// Minimum length of property Name. It is not allowed to save a template with a shorter name.
        /// </summary>
        public const int MIN_NAME_LEN = 1;

        /// <summary>
        /// Maximum length of property Name. It is not allowed to save a template with a longer name.
        /// </summary>
        public const int MAX_NAME_LEN = 50;

        /// <summary>
        /// Minimum lengthe of property Desc. Empty messages are allowed.
        /// </summary>
        public const int MIN_DESC_LEN = 0;

        /// <summary>
        /// Maximum length of property Desc. It is not allowed to save a template with a longer message.
        /// </summary>
        public const int MAX_DESC_LEN = 200;

        /// <summary>
        /// Minimum number of copies.
        /// </summary>
        public const int MIN_COPIES = 1;

        /// <summary>
        /// Maximum number of copies.
        /// </summary>
        public const int MAX_COPIES = 99;

        /// <summary>
        /// Minimum page margin.
        /// </summary>
        public const int MIN_MARGIN = 0;

        /// <summary>
        /// Maximum page margin.
        /// </summary>
        public const int MAX_MARGIN = 100;

        #endregion

        #region Fields

        /// <summary>
        /// Default document page margins if not specified with <see cref="p_Margins"/>.
        /// </summary>
        public static Margins Default_Margins = new Margins(10, 10, 10, 10);

        /// <summary>
        /// Default amount of copies if not specified with <see cref="p_Copies"/>.
        /// </summary>
        public static int Default_Copies = 1;

        /// <summary>
        /// Default value of <see cref="p_Landscape"/>. True to print in landscape, false to print in portrait (default).
        /// </summary>
        public static Boolean Default_Landscape = false;

        /// <summary>
        /// Default for p_Used given to each new container; true makes a fresh template count as
        /// used, so _MapImgID keeps its normal tree images.
        /// </summary>
        public static Boolean Default_Use = true;

        /// <summary>
        /// Load cursor: the layout object made by the latest begin record in Item_Load. Follow-up
        /// records go to it, records arriving while it is null are dropped, and Load_Step2 resets
        /// it.
        /// </summary>
        private IMyDocuObj m_CurrentDocObj; //implements <see cref="IMyDocuObj"/>
        /// <summary>
        /// Load cursor for table records 600 to 607: record 600 sets it to a new table added to the
        /// current table object, and it then receives that record and the later table records until
        /// the next 600 or Load_Step2.
        /// </summary>
        private MyCont_Tbl m_CurrentTbl;
        /// <summary>
        /// Staging list for objects created in Item_Load, in arrival order; Load_Step2 moves them
        /// into p_Dict_Obj and clears it, so it is empty outside a load.
        /// </summary>
        public MyList<IMyDocuObj> m_List_DocuObj = new MyList<IMyDocuObj>();
        /// <summary>
        /// Member table of persisted values keyed by ContID, each with its value kind; the two enum
        /// members get Unknown as their default. It hides the base table through new static and is
        /// handed out by the p_Member_Dict override below.
        /// </summary>
        public new static MyDictionary<Int32, MyContItem> m_Member_Dict = RegisterMember(new MyContItem[] {
            new MyContItem(ContID.Docu_Used, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_Type, ContTypeClass.Int_Enum, typeof(DocuType), DocuType.Unknown),
            new MyContItem(ContID.Docu_Guid, ContTypeClass.Guid),
            new MyContItem(ContID.Docu_Name),
            new MyContItem(ContID.Docu_Desc),
            new MyContItem(ContID.Docu_Printer),
            new MyContItem(ContID.Docu_Culture, ContTypeClass.Int_Enum, typeof(CultID), CultID.Unknown),
            new MyContItem(ContID.Docu_Copies, ContTypeClass.Int32),
            new MyContItem(ContID.Docu_Landscape, ContTypeClass.Bool),
            new MyContItem(ContID.Docu_Margins, ContTypeClass.Margins),
            new MyContItem(ContID.Docu_Obj, ContTypeClass.Dict_DocuObj)
        });
        /// <summary>
        /// Load cursor for sub-table records 650 to 656, set by record 650 on the current table;
        /// Load_Step2 resets it.
        /// </summary>
        private MyCont_TblSub m_CurrentSubTbl;

        /// <summary>
        /// Document classes in display order: Letter, List, MatrixOrStruct, Order, the same
        /// sequence as the ranks 1 to 4 that Class2Order gives.
        /// </summary>
        public static MyList<DocuClassType> m_List_DocuClass_Ordered = new MyList<DocuClassType>(
            DocuClassType.Letter, DocuClassType.List, DocuClassType.MatrixOrStruct, DocuClassType.Order
        );

        #endregion

        /// <summary>
        /// Returns the static table registered above, so all instances share one member set.
        /// </summary>
        public override MyDictionary<Int32, MyContItem> p_Member_Dict {
            get { return m_Member_Dict; }
        }

        #region Constructor

        /// <summary>
        /// Builds an empty template: one empty object list per position that GetEnumValues yields
        /// for DocuObjPos, then defaults for each member. The type stays Unknown and no layout
        /// objects exist until _Init runs through New. p_Name starts empty, so its getter shows the
        /// unnamed text until a name of 1 to 50 characters is set.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleInvalidCastExceptionInForeachLoop")]
        public MyCont_Docu() {
            // The lists must exist before _Init, which indexes p_Dict_Obj[pos] directly and relies
            // on each position key being present.
            this.p_Dict_Obj = new MyDictionary<DocuObjPos, MyList<IMyDocuObj>>();
            foreach (DocuObjPos pos in MyTools.GetEnumValues<DocuObjPos>(DocuObjPos.Unknown)) {
                this.p_Dict_Obj.Add(pos, new MyList<IMyDocuObj>());
            }

            // Init primary properties with default values
            this.p_Used = MyCont_Docu.Default_Use;
            this.p_Type = DocuType.Unknown;
            this.p_Guid = Guid.NewGuid();
            this.p_Name = string.Empty;
            this.p_Desc = string.Empty;
            this.p_Printer = string.Empty;
            this.p_CultID = CultID.UseProgCult;
            this.p_Copies = MyCont_Docu.Default_Copies;
            this.p_Landscape = MyCont_Docu.Default_Landscape;
            this.p_Margins = MyCont_Docu.Default_Margins;
        }

        #endregion

        /// <summary>
        /// Checks an untyped margin value against MIN_MARGIN to MAX_MARGIN (0 to 100) through
        /// MyValidation and returns the validation item rather than a bool.
        /// </summary>
        public static MyValidationItem IsValid_Margin(object Value) {
            return MyValidation.Validate_ByValue_Int(Value, MIN_MARGIN, MAX_MARGIN);
        }

        /// <summary>
        /// Copies must lie between 1 and 99 inclusive, the same range IsCopiesValid applies to an
        /// Int32.
        /// </summary>
        public static MyValidationItem IsValid_Copies(object Value) {
            return MyValidation.Validate_ByValue_Int(Value, MIN_COPIES, MAX_COPIES);
        }

        /// <summary>
        /// Name and description checks take an untyped value and check it against MIN/MAX_NAME_LEN
        /// (1 to 50) or MIN/MAX_DESC_LEN (0 to 200); IsNameValid and IsDescValid below apply the
        /// same bounds to a typed string.
        /// </summary>
        public static MyValidationItem IsValid_Name(object Value) {
            return MyValidation.Validate_ByValue_String(Value, MIN_NAME_LEN, MAX_NAME_LEN);
        }

        public static MyValidationItem IsValid_Desc(object Value) {
            return MyValidation.Validate_ByValue_String(Value, MIN_DESC_LEN, MAX_DESC_LEN);
        }

        /// <summary>
        /// Second load phase, to be called after all Item_Load records are in. It files each staged
        /// object under its p_Pos, creating a list for a position that has none yet, then empties
        /// the staging list and clears all three cursors so a later load starts fresh. Objects of
        /// one position keep their file order and are appended after any already in that list.
        /// </summary>
        public override void Load_Step2() {
            // objects read by Item_Load wait in m_List_DocuObj: file them under their position
            foreach (IMyDocuObj Obj in m_List_DocuObj) {
                // TryGetValue plus Add covers a position with no list yet instead of relying on
                // the indexer.
                if (!p_Dict_Obj.TryGetValue(Obj.p_Pos, out MyList<IMyDocuObj> List)) {
                    p_Dict_Obj.Add(Obj.p_Pos, List = new MyList<IMyDocuObj>());
                }
                List.Add(Obj);
            }
            // Clearing here stops a second Load_Step2 call from filing the same objects twice.
            m_List_DocuObj.Clear();
            m_CurrentDocObj = null;
            m_CurrentTbl = null;
            m_CurrentSubTbl = null;
        }

        /// <summary>
        /// Empties each position list but keeps the keys, so indexing p_Dict_Obj[pos] afterwards
        /// still finds an empty list.
        /// </summary>
        public void ClearDocuObj() {
            foreach (MyList<IMyDocuObj> List in this.p_Dict_Obj.Values) {
                List.Clear();
            }
        }

        /// <summary>
        /// Maps an object type to the class used to build and show it. All sixteen text types
        /// become RtfText, Address becomes RtfTextAddr, and each other listed type has a class of
        /// its own. An unlisted type, such as Unknown, shows a debug message box and returns
        /// DocuObjClass.Unknown instead of throwing.
        /// </summary>
        public static DocuObjClass ObjType2Class(DocuObjType type) {
            switch (type) {
                case DocuObjType.Text_Title:
                case DocuObjType.Text_Header:
                case DocuObjType.Text_End1:
                case DocuObjType.Text_End2:
                case DocuObjType.Text_End3:
                case DocuObjType.Text_Page:
                case DocuObjType.Text_Date:
                case DocuObjType.Text_MatrixCol1:
                case DocuObjType.Text_MatrixCol2:
                case DocuObjType.Text_MatrixCol3:
                case DocuObjType.Text_MatrixCol4:
                case DocuObjType.Text_StructCol1:
                case DocuObjType.Text_StructCol2:
                case DocuObjType.Text_DateTitle:
                case DocuObjType.Text_SignatureTitle:
                case DocuObjType.Text_Other:
                    return DocuObjClass.RtfText;

                case DocuObjType.Address:
                    return DocuObjClass.RtfTextAddr;

                case DocuObjType.Line:
                    return DocuObjClass.Line;

                case DocuObjType.Image:
                    return DocuObjClass.Image;

                case DocuObjType.Table:
                    return DocuObjClass.Table;

                case DocuObjType.Matrix:
                    return DocuObjClass.Matrix;

                case DocuObjType.Struct:
                    return DocuObjClass.Struct;

                default:
                    MyEnvironment.ShowDebugMsgBox();
                    return DocuObjClass.Unknown;
            }
        }

        /// <summary>
        /// Chooses the tree image for this template's nodes. A used template keeps the given ID
        /// unchanged. An unused one gets the NotUsed variant of the eight mapped IDs, for example
        /// Header_16x16 becomes Header_NotUsed_16x16, and any other ID becomes Warning1_16x16.
        /// </summary>
        private ImgID _MapImgID(ImgID ImgID) {

            if (p_Used) {
                return ImgID;
            }

            switch (ImgID) {
                case KeyMagic.ImgID.DocuList_16x16: return KeyMagic.ImgID.DocuList_NotUsed_16x16;
                case KeyMagic.ImgID.DocuLetter_16x16: return KeyMagic.ImgID.DocuLetter_NotUsed_16x16;
                case KeyMagic.ImgID.DocuOrder_16x16: return KeyMagic.ImgID.DocuOrder_NotUsed_16x16;
                case KeyMagic.ImgID.DocuMatrix_16x16: return KeyMagic.ImgID.DocuMatrix_NotUsed_16x16;
                case KeyMagic.ImgID.Middle_16x16: return KeyMagic.ImgID.Middle_NotUsed_16x16;
                case KeyMagic.ImgID.Header_16x16: return KeyMagic.ImgID.Header_NotUsed_16x16;
                case KeyMagic.ImgID.Footer_16x16: return KeyMagic.ImgID.Footer_NotUsed_16x16;
                case KeyMagic.ImgID.Options_16x16: return KeyMagic.ImgID.Options_NotUsed_16x16;
            }
            return KeyMagic.ImgID.Warning1_16x16;
        }

        /// <summary>
        /// Updates the images of a tree node and its direct children from the MyLayout in each Tag,
        /// using _MapImgID so the icons follow p_Used. Grandchildren are not visited, children
        /// without a MyLayout tag keep their images, and a node without one returns before its
        /// children are touched.
        /// </summary>
        public void SetTreeNodeImage(TreeNode Node) {
            MyLayout layout = Node.Tag as MyLayout;
            if (layout == null) {
                return;
            }

            // The key is the enum member's name as ToString gives it; the selected and normal
            // image keys are set to the same value.
            Node.SelectedImageKey = Node.ImageKey = _MapImgID(layout.p_ImgID).ToString();

            foreach (TreeNode child in Node.Nodes) {
                layout = child.Tag as MyLayout;
                if (layout != null) {
                    child.SelectedImageKey = child.ImageKey = _MapImgID(layout.p_ImgID).ToString();
                }
            }
        }

        /// <summary>
        /// Create a new container instance with default data.
        /// </summary>
        /// <param name="docuType">Type of the document to be created.</param>
        /// <param name="id">ID of the main entry.</param>
        /// <returns>Instance of this class.</returns>
        public static MyCont_Docu New(DocuType docuType, TemplateID id) {
            // _Init must run after the constructor, since it adds to the position lists the
            // constructor creates and reads p_Class from the type it sets.
            MyCont_Docu result = new MyCont_Docu();
            result._Init(docuType, id);
            return result;
        }

        /// <summary>
        /// Sets the type, then builds the preset layout in two switches on p_Class, which is
        /// derived from that type. The first adds the main data object: a table for list, letter
        /// and order documents, or a matrix or struct object. The second adds header, end-text and
        /// footer objects with fixed rectangles on a page width of 50000, and sets portrait for
        /// letters and orders, landscape otherwise. A type whose class is Unknown only gets its
        /// type set; the MatrixOrStruct class with any other type throws.
        /// </summary>
        [SuppressMessage("ReSharper", "PossibleInvalidCastExceptionInForeachLoop")]
        private void _Init(DocuType Type, TemplateID ID) {

            // Must come first: p_Class reads p_Type, so both switches below depend on this
            // assignment.
            p_Type = Type;

            //Main table
            switch (p_Class) {
                case DocuClassType.List:
                case DocuClassType.Order:
                case DocuClassType.Letter:
                    // Letters, orders and lists all share one table object at the Table position;
                    // p_List_DocuTbl_Main later reads the first entry there.
                    p_Dict_Obj[DocuObjPos.Table].Add(MyCont_DocuObjTbl.New(Type, ID));
                    break;

                case DocuClassType.MatrixOrStruct:
                    switch (Type) {
                        case DocuType.Matrix:
                            // Matrix and struct objects have positions of their own;
                            // p_DocuObj_Matrix reads the first entry of the Matrix position.
                            p_Dict_Obj[DocuObjPos.Matrix].Add(MyCont_DocuObjMatrix.New(ID));
                            break;

                        case DocuType.Struct:
                            p_Dict_Obj[DocuObjPos.Struct].Add(MyCont_DocuObjStruct.New(ID));
                            break;

                        default:
                            throw new Exception();
                    }
                    break;
            }

            int A; //width of the header address
            int A2; //left and width of the header logo
            int A3; //width of the footer texts (date, page number)
            int A4; //left of the page number
            int C; //page width
            int G; //firm name height
            int G5; //entry title height
            int G6; //header text top
            int G7; //header text height
            int G9; //width of the date and signature lines
            int E; //signature line left distance
            int H3; //entry title top
            int H5; //top of the address on the right side
            int F2; //footer line height
            int F3; //footer line top
            int F4; //footer text top
            int F7; //text height
            int E1; //top of the end texts
            int H2; //letter signature height

            // Letters and orders share the portrait layout below; lists, matrices and structs each
            // get a landscape layout of their own.
            switch (p_Class) {
                case DocuClassType.Order:
                case DocuClassType.Letter:
                    p_Landscape = false;

                    // Portrait coordinates: A and A2 are half of the page width C, so the header
                    // address fills the left half (0 to 25000) and the logo the right half (25000
                    // to 50000). A3 is a quarter, so the footer date spans 0 to 12500 and the page
                    // number starts at A4 = 37500 and ends at C.
                    C = 50000;
                    A = 25000;
                    A2 = 25000;
                    A3 = 12500;
                    A4 = 37500;
                    // G9 and C - E are both 23500, giving two equal date and signature columns, 0
                    // to 23500 and 26500 to 50000, with a gap of 3000 between them.
                    G9 = 23500;
                    E = 26500;
                    G = 4000;
                    H5 = 8000;
                    H3 = 16000;
                    G5 = 1400;
                    G6 = 18000;
                    G7 = 2000;
                    F3 = 1300;
                    F2 = 500;
                    F4 = 800;
                    F7 = 750;
                    E1 = 1000;
                    H2 = 2200;

                    //Headline for all pages (first headline)
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjAddr.New_YourOrg(DocuObjPos.Header_First, new Rectangle(0, 0, A, G), AddrFormatType.Addr_Header, false, false));
                    // The logo rectangle uses A2 both as its left edge and as its width, which
                    // places it exactly over the right half of the page.
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjImg.New(DocuObjPos.Header_First, new Rectangle(A2, 0, A2, G), ImgAlignment.Right, MyRecAppData_Address.YourOrg));

                    // The right-hand address under the logo starts at H5 = 8000. Orders show the
                    // recipient from the connection settings and letters the connected person;
                    // letters also get a full-width header text at G6 = 18000.
                    switch (p_Class) {
                        case DocuClassType.Order:
                            p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjAddr.New(DocuObjPos.Header_First, new Rectangle(A2, H5, A2, G), DocuObjAddrType.Conn_Sett_Recipient));
                            break;

                        case DocuClassType.Letter:
                            p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjAddr.New(DocuObjPos.Header_First, new Rectangle(A2, H5, A2, G), DocuObjAddrType.Conn_Pers));
                            p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_First, DocuObjType.Text_Header, new Rectangle(0, G6, C, G7)));
                            break;

                        default:
                            throw new Exception();
                    }

                    // The entry title spans the full width at H3 = 16000, so in letters it sits
                    // above the header text at 18000.
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_First, DocuObjType.Text_Title, new Rectangle(0, H3, C, G5)));

                    //Stuff an end of a letter or an order
                    switch (p_Class) {
                        case DocuClassType.Order:
                            // Order end block, traced with E1 = 1000: End1 across the full width
                            // at 1000, a line at 2000, End2 and End3 side by side at 4000 split at
                            // A = 25000, then the shipping and billing addresses at 5000, again
                            // split at A.
                            var iY = E1;

                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjText.New(Type, DocuObjPos.EndText, DocuObjType.Text_End1, new Rectangle(0, iY, 50000, 750)));
                            iY += 1000;

                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjLine.New(DocuObjPos.EndText, new Rectangle(0, iY, 50000, 750), DocuObjLineType.Line));
                            iY += 2000;

                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjText.New(Type, DocuObjPos.EndText, DocuObjType.Text_End2, new Rectangle(0, iY, A, 750)));
                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjText.New(Type, DocuObjPos.EndText, DocuObjType.Text_End3, new Rectangle(A, iY, 25000, 750)));
                            iY += 1000;

                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjAddr.New(DocuObjPos.EndText, new Rectangle(0, iY, A, G), DocuObjAddrType.Conn_Sett_Shipping));
                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjAddr.New(DocuObjPos.EndText, new Rectangle(A, iY, A, G), DocuObjAddrType.Conn_Sett_Billing));
                            break;

                        case DocuClassType.Letter:
                            var iHeight1 = 1700;

                            // Letter types 1, 2, 3 and 5 start with an End1 text at E1 and push
                            // the later parts down by 2000; types 4, 6 and 7 have none.
                            switch (p_Type) {
                                case DocuType.Letter_1:
                                case DocuType.Letter_2:
                                case DocuType.Letter_3:
                                case DocuType.Letter_5:
                                    p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjText.New(Type, DocuObjPos.EndText, DocuObjType.Text_End1, new Rectangle(0, E1, 50000, 750)));
                                    E1 += 2000;
                                    break;
                            }

                            // All letter types except 5 and 6 get date and signature titles, each
                            // with a line under it, after which E1 moves down by 4000. Letter_1
                            // traced: End1 at 1000, titles at 3000, lines at 4700, signature
                            // address at 7000. Letter_4: titles at 1000, lines at 2700, signature
                            // at 5000. Letter_6: only the signature, at 1000.
                            switch (p_Type) {
                                case DocuType.Letter_5:
                                case DocuType.Letter_6:
                                    break;

                                default:
                                    var iY1 = E1;
                                    var iY2 = iY1 + iHeight1;
                                    p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjText.New(Type, DocuObjPos.EndText, DocuObjType.Text_DateTitle, new Rectangle(0, iY1, G9, 750)));
                                    p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjLine.New(DocuObjPos.EndText, new Rectangle(0, iY2, G9, 750), DocuObjLineType.Line));
                                    p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjText.New(Type, DocuObjPos.EndText, DocuObjType.Text_SignatureTitle, new Rectangle(E, iY1, C - E, 750)));
                                    p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjLine.New(DocuObjPos.EndText, new Rectangle(E, iY2, C - E, 750), DocuObjLineType.Line));
                                    E1 += 4000;
                                    break;
                            }

                            // For each letter type the own organisation's signature block comes
                            // last, at whatever top E1 reached, using the left column width G9.
                            p_Dict_Obj[DocuObjPos.EndText].Add(MyCont_DocuObjAddr.New_YourOrg(DocuObjPos.EndText, new Rectangle(0, E1, G9, H2), AddrFormatType.Singnature, false, false));
                            break;
                    }

                    // Letters and orders get the same footer on the first page and on later pages:
                    // a line at F3 = 1300, then the date at the left and the page number at A4 =
                    // 37500, both at F4 = 800.
                    foreach (DocuObjPos pos in new DocuObjPos[] { DocuObjPos.Footer_First, DocuObjPos.Footer_Other }) {
                        p_Dict_Obj[pos].Add(MyCont_DocuObjLine.New(pos, new Rectangle(0, F3, C, F2), DocuObjLineType.Line));
                        p_Dict_Obj[pos].Add(MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_Date, new Rectangle(0, F4, A3, F7)));
                        p_Dict_Obj[pos].Add(MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_Page, new Rectangle(A4, F4, A3, F7)));
                    }

                    break;

                case DocuClassType.List:
                    // The list layout fills only Header_First and Footer_First, so no preset
                    // header or footer objects are placed for later pages here.
                    p_Landscape = true;

                    var iImgHeight = 4000; //logo height
                    var iImgWidth = 12500; //logo width
                    var iTitleHeight = 1400; //list title height
                    var iTitleWidth = 25000; //list title width
                    var iF3 = 1300; //footer line top
                    var iMarginVert1 = 37500;

                    var iF4 = 800; //date/page top
                    var iF7 = 750; //date/page height

                    //Headline for all pages
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjAddr.New_YourOrg(DocuObjPos.Header_First, new Rectangle(0, 0, iImgWidth, iImgHeight), AddrFormatType.Addr_Header, false, false));
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjLine.New(DocuObjPos.Header_First, new Rectangle(0, iImgHeight, 50000, 500), DocuObjLineType.Line));
                    // The title sits right of the address block: its top is 4000 - 1400 + 1 =
                    // 2601, and it spans x 12500 to 37500, between the address and the logo.
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_First, DocuObjType.Text_Title, new Rectangle(iImgWidth, iImgHeight - iTitleHeight + 1, iTitleWidth, iTitleHeight))); //Headline
                    // The logo takes the last quarter, 37500 to 50000, at the same height as the
                    // address on the left.
                    p_Dict_Obj[DocuObjPos.Header_First].Add(MyCont_DocuObjImg.New(DocuObjPos.Header_First, new Rectangle(iMarginVert1, 0, iImgWidth, iImgHeight), ImgAlignment.Right, MyRecAppData_Address.YourOrg));

                    //Footer
                    p_Dict_Obj[DocuObjPos.Footer_First].Add(MyCont_DocuObjLine.New(DocuObjPos.Footer_First, new Rectangle(0, iF3, 50000, 500), DocuObjLineType.Line));
                    p_Dict_Obj[DocuObjPos.Footer_First].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Footer_First, DocuObjType.Text_Date, new Rectangle(0, iF4, iImgWidth, iF7)));
                    p_Dict_Obj[DocuObjPos.Footer_First].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Footer_First, DocuObjType.Text_Page, new Rectangle(iMarginVert1, iF4, iImgWidth, iF7)));
                    break;

                case DocuClassType.MatrixOrStruct:
                    switch (Type) {
                        case DocuType.Matrix:
                            p_Landscape = true;

                            // Matrix header traced: the image sits at x 33333 with width 14666 and
                            // the address at x 500 with width 32333, both 500 down and 12500 high,
                            // with a line at 13000 that is 1000 high. Below it four column texts
                            // run from y 14000 with height 35500, at x 500, 16833, 33166 and 40316
                            // with widths 15833, 15833, 6650 and 9184, separated by gaps of 500.
                            int TableStart = 33333;
                            int TableWidth = 14666;
                            int HeaderX = 500;
                            int Header1Width = 32333;
                            int HeaderWidth = 15833;
                            int HeaderWidth4 = 6650;
                            int HeaderX2 = HeaderX + HeaderWidth + 500;
                            int HeaderX3 = HeaderX2 + HeaderWidth + 500;
                            int HeaderX4 = HeaderX3 + HeaderWidth4 + 500;
                            int HeaderWidth4a = 50000 - HeaderX4 - 500;
                            int HeaderY = 500;
                            int HeaderHeight = 12500;
                            int Header2Y = HeaderHeight + 500;
                            int Header2Height = 1000;
                            int HeaderLineY = Header2Y + Header2Height;
                            // HeaderHeight2 and HeaderWidth4a are what remains of 50000 after the
                            // earlier parts and a last gap of 500, so column 4 and all column
                            // texts end at 49500.
                            int HeaderHeight2 = 50000 - HeaderLineY - 500;

                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjImg.New(DocuObjPos.Header_Matrix, new Rectangle(TableStart, HeaderY, TableWidth, HeaderHeight), ImgAlignment.Right, MyRecAppData_Address.YourOrg));
                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjAddr.New_YourOrg(DocuObjPos.Header_Matrix, new Rectangle(HeaderX, HeaderY, Header1Width, HeaderHeight), AddrFormatType.Addr_Matrix, true, true));
                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_Matrix, DocuObjType.Text_MatrixCol1, new Rectangle(HeaderX, HeaderLineY, HeaderWidth, HeaderHeight2)));
                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_Matrix, DocuObjType.Text_MatrixCol2, new Rectangle(HeaderX2, HeaderLineY, HeaderWidth, HeaderHeight2)));
                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_Matrix, DocuObjType.Text_MatrixCol3, new Rectangle(HeaderX3, HeaderLineY, HeaderWidth4, HeaderHeight2)));
                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjText.New(Type, DocuObjPos.Header_Matrix, DocuObjType.Text_MatrixCol4, new Rectangle(HeaderX4, HeaderLineY, HeaderWidth4a, HeaderHeight2)));

                            p_Dict_Obj[DocuObjPos.Header_Matrix].Add(MyCont_DocuObjLine.New(DocuObjPos.Header_Matrix, new Rectangle(0, Header2Y, 50000, Header2Height), DocuObjLineType.Line));
                            break;

                        case DocuType.Struct:
                            p_Landscape = true;

                            // Struct header, built alike for the first and later pages: logo at
                            // the left from 0 to 12500, the organisation address from x 12500 with
                            // width 25000 and height 2600, the title under it at y 2601, two
                            // column texts at 37500 and 43750 with width 6250 each, ending at
                            // 50000, and a line at y 4000.
                            int HeaderImgWidth = 12500;
                            int HeaderImgHeight = 4000;
                            int HeaderTxtHeight = 1400;
                            int HeaderX1Width = 25000;
                            int HeaderY2 = HeaderImgHeight - HeaderTxtHeight + 1;
                            int LineWidth = 37500;
                            int Line2Y = 1300;
                            int DateY = 800;
                            int DateHeight = 750;
                            int ColWidth = 6250;
                            int ColX2 = LineWidth + ColWidth;

                            Rectangle R1 = new Rectangle(HeaderImgWidth, HeaderY2, HeaderX1Width, HeaderTxtHeight);
                            Rectangle R2A = new Rectangle(LineWidth, 0, ColWidth, HeaderImgHeight);
                            Rectangle R2B = new Rectangle(ColX2, 0, ColWidth, HeaderImgHeight);

                            // R1, R2A and R2B are shared by both pages, but each position gets
                            // newly created objects, so the two headers can be edited apart.
                            foreach (DocuObjPos pos in new DocuObjPos[] { DocuObjPos.Header_First, DocuObjPos.Header_Other }) {
                                MyCont_DocuObjText DocuObjText1;

                                switch (pos) {
                                    case DocuObjPos.Header_First:
                                    case DocuObjPos.Header_Other:
                                        DocuObjText1 = MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_Title, R1);
                                        break;

                                    default:
                                        throw new Exception();
                                }

                                IMyDocuObj[] objs = new IMyDocuObj[] {
                                    MyCont_DocuObjAddr.New_YourOrg(pos, new Rectangle(HeaderImgWidth, 0, HeaderX1Width, HeaderImgHeight - HeaderTxtHeight), AddrFormatType.Addr_Struct, true, true),
                                    MyCont_DocuObjLine.New(pos, new Rectangle(0, HeaderImgHeight, 50000, 500), DocuObjLineType.Line),
                                    DocuObjText1,
                                    MyCont_DocuObjImg.New(pos, new Rectangle(0, 0, HeaderImgWidth, HeaderImgHeight), ImgAlignment.Left, MyRecAppData_Address.YourOrg),
                                    MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_StructCol1, R2A),
                                    MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_StructCol2, R2B)
                                };
                                p_Dict_Obj[pos].AddRange(objs);
                            }

                            // Struct footer for both pages: a line at 1300, then the date at the
                            // left and the page number at LineWidth = 37500, both 800 down.
                            foreach (DocuObjPos pos in new DocuObjPos[] { DocuObjPos.Footer_First, DocuObjPos.Footer_Other }) {
                                IMyDocuObj[] objs = new IMyDocuObj[] {
                                    MyCont_DocuObjLine.New(pos, new Rectangle(0, Line2Y, 50000, 500), DocuObjLineType.Line),
                                    MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_Date, new Rectangle(0, DateY, HeaderImgWidth, DateHeight)),
                                    MyCont_DocuObjText.New(Type, pos, DocuObjType.Text_Page, new Rectangle(LineWidth, DateY, HeaderImgWidth, DateHeight))
                                };
                                p_Dict_Obj[pos].AddRange(objs);
                            }


                            break;

                        default:
                            throw new Exception();
                    }
                    break;
            }
        }

        /// <summary>
        /// Collapses each document type into its class. A type not listed, such as Unknown, yields
        /// DocuClassType.Unknown: _Init, Class2Text and Class2ImgID accept that without throwing,
        /// while Class2Order and both print layout lookups throw.
        /// </summary>
        public static DocuClassType Type2Class(DocuType Type) {
            switch (Type) {
                case DocuType.List_L:
                case DocuType.List_K:
                case DocuType.List_C:
                case DocuType.List_B:
                case DocuType.List_P:
                case DocuType.List_KS:
                case DocuType.List_CS:
                case DocuType.List_O:
                case DocuType.List_JK:
                case DocuType.List_JC:
                case DocuType.List_JO:
                    return DocuClassType.List;
                case DocuType.Letter_1:
                case DocuType.Letter_2:
                case DocuType.Letter_3:
                case DocuType.Letter_4:
                case DocuType.Letter_5:
                case DocuType.Letter_6:
                case DocuType.Letter_7:
                    return DocuClassType.Letter;
                case DocuType.Order_1:
                case DocuType.Order_2:
                case DocuType.Order:
                case DocuType.OrderCallback:
                    return DocuClassType.Order;
                case DocuType.Matrix:
                case DocuType.Struct:
                    return DocuClassType.MatrixOrStruct;
                default:
                    return DocuClassType.Unknown;
            }
        }

        /// <summary>
        /// Only list types have a main table type, one per list. Every other type, letters and
        /// orders included, gives Unknown, which TblType2Tbl rejects.
        /// </summary>
        public static DocuObjTblType DocuType2MainTblType(DocuType Type) {
            switch (Type) {
                case DocuType.List_L:
                    return DocuObjTblType.LockSys;
                case DocuType.List_K:
                    return DocuObjTblType.Key;
                case DocuType.List_C:
                    return DocuObjTblType.Cyl;
                case DocuType.List_P:
                    return DocuObjTblType.Person;
                case DocuType.List_KS:
                    return DocuObjTblType.KeySuiting;
                case DocuType.List_CS:
                    return DocuObjTblType.CylSuiting;
                case DocuType.List_B:
                    return DocuObjTblType.Build;
                case DocuType.List_O:
                    return DocuObjTblType.Order;
                case DocuType.List_JK:
                    return DocuObjTblType.JourKey;
                case DocuType.List_JC:
                    return DocuObjTblType.JourCyl;
                case DocuType.List_JO:
                    return DocuObjTblType.JourOrd;
                default:
                    return DocuObjTblType.Unknown;
            }
        }

        /// <summary>
        /// Returns the table types a document type can draw on: the single main table for lists,
        /// key and cylinder tables with their suitings for matrices, order, key and cylinder for
        /// orders, and person plus keys for letters. Letter_2 leaves out Key and keeps only
        /// Key_AlreadyIssued. Struct and Unknown get an empty list, never null.
        /// </summary>
        public static MyList<DocuObjTblType> DocuType2TblTypes(DocuType Type) {
            switch (Type) {
                case DocuType.List_L:
                case DocuType.List_K:
                case DocuType.List_C:
                case DocuType.List_B:
                case DocuType.List_P:
                case DocuType.List_KS:
                case DocuType.List_CS:
                case DocuType.List_O:
                case DocuType.List_JK:
                case DocuType.List_JC:
                case DocuType.List_JO:
                    return new MyList<DocuObjTblType>(DocuType2MainTblType(Type));

                case DocuType.Matrix:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Key, DocuObjTblType.Cyl, DocuObjTblType.KeySuiting, DocuObjTblType.CylSuiting);

                case DocuType.Order_1:
                case DocuType.Order_2:
                case DocuType.Order:
                case DocuType.OrderCallback:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Order, DocuObjTblType.Key, DocuObjTblType.Cyl);

                case DocuType.Letter_1:
                case DocuType.Letter_3:
                case DocuType.Letter_4:
                case DocuType.Letter_5:
                case DocuType.Letter_6:
                case DocuType.Letter_7:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Person, DocuObjTblType.Key, DocuObjTblType.Key_AlreadyIssued);

                case DocuType.Letter_2:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Person, DocuObjTblType.Key_AlreadyIssued);

                default:
                    return new MyList<DocuObjTblType>();
            }
        }

        /// <summary>
        /// Returns a preset of lists that should be added to the document as sub-tables.
        /// To the subtable all other tables will be related by its foreign keys.
        /// Result may be null if missing implementation.
        /// </summary>
        public static MyList<DocuObjTblType> GetSubTblTypes(DocuType Type) {
            switch (Type) {
                case DocuType.List_L:
                    return new MyList<DocuObjTblType>(DocuObjTblType.CylSuiting, DocuObjTblType.Cyl, DocuObjTblType.KeySuiting, DocuObjTblType.Key);

                case DocuType.List_K:
                    return new MyList<DocuObjTblType>(DocuObjTblType.KeySuiting, DocuObjTblType.Cyl, DocuObjTblType.Person, DocuObjTblType.Order, DocuObjTblType.Build, DocuObjTblType.JourKey);

                case DocuType.List_C:
                    return new MyList<DocuObjTblType>(DocuObjTblType.CylSuiting, DocuObjTblType.Key, DocuObjTblType.Person, DocuObjTblType.Order, DocuObjTblType.Build, DocuObjTblType.JourCyl);

                case DocuType.List_B:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Cyl, DocuObjTblType.Key, DocuObjTblType.Person);

                case DocuType.List_P:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Cyl, DocuObjTblType.Key, DocuObjTblType.Build, DocuObjTblType.JourKey);

                case DocuType.List_KS:
                    return new MyList<DocuObjTblType>(DocuObjTblType.CylSuiting, DocuObjTblType.Key);

                case DocuType.List_CS:
                    return new MyList<DocuObjTblType>(DocuObjTblType.KeySuiting, DocuObjTblType.Cyl);

                case DocuType.List_O:
                    return new MyList<DocuObjTblType>(DocuObjTblType.Cyl, DocuObjTblType.Key, DocuObjTblType.JourOrd);

                // List_JK, List_JC and List_JO break out of the switch and, like each non-list
                // type, reach the null return, so callers must check the result.
                case DocuType.List_JK:
                    break;

                case DocuType.List_JC:
                    break;

                case DocuType.List_JO:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Shows the font of DocuFont as display text in the box; the temporary Font built from the
        /// stored string is disposed once its text is taken. With no DocuFont the text is left as
        /// is, and ControlHelper gets the flags true, false, true instead of true, true, false.
        /// </summary>
        public static void RefreshFontTextBox(IMyDocuFont DocuFont, MyTextBox textBox) {
            if (DocuFont == null) {
                MyForm.ControlHelper(textBox, true, false, true);
                return;
            }

            using (Font f = DocuFont.p_Font.ConvertToFont()) {
                textBox.p_TextBox.Text = MyFldValues.GetDispText(f);
            }
            MyForm.ControlHelper(textBox, true, true, false);
        }

        /// <summary>
        /// Opens a font dialog preset with the stored font. On OK the chosen font is stored back as
        /// a string and true is returned. Cancel or a null DocuFont returns false and changes
        /// nothing, so callers can refresh only on true.
        /// </summary>
        public static bool OnShowFontDialog(IMyDocuFont DocuFont) {
            if (DocuFont != null) {
                FontDialog FontDlg = new FontDialog();

                FontDlg.ShowEffects = false;
                FontDlg.ShowHelp = false;

                // The preset Font is disposed when this block ends; after ShowDialog only
                // FontDlg.Font, the dialog's selection, is read.
                using (Font f = DocuFont.p_Font.ConvertToFont()) {
                    FontDlg.Font = f;

                    if (FontDlg.ShowDialog() == DialogResult.OK) {
                        DocuFont.p_Font = FontDlg.Font.ConvertToString();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps a table type to its main table module. Key_AlreadyIssued shares the key table with
        /// Key, and Unknown or any other unlisted type throws.
        /// </summary>
        public static MyTblMain_Module TblType2Tbl(DocuObjTblType Type) {
            switch (Type) {
                case DocuObjTblType.LockSys:
                    return MyTblMain.p_LockSys;
                case DocuObjTblType.Build:
                    return MyTblMain.p_Build;
                case DocuObjTblType.Person:
                    return MyTblMain.p_Pers;
                case DocuObjTblType.Order:
                    return MyTblMain.p_Order;
                case DocuObjTblType.Cyl:
                    return MyTblMain.p_Cyl;
                case DocuObjTblType.CylSuiting:
                    return MyTblMain.p_CylSuiting;
                case DocuObjTblType.JourKey:
                    return MyTblMain.p_JourKey;
                case DocuObjTblType.JourCyl:
                    return MyTblMain.p_JourCyl;
                case DocuObjTblType.JourOrd:
                    return MyTblMain.p_JourOrd;
                case DocuObjTblType.Key:
                case DocuObjTblType.Key_AlreadyIssued:
                    return MyTblMain.p_Key;
                case DocuObjTblType.KeySuiting:
                    return MyTblMain.p_KeySuiting;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Only meaningful for list types: any other type maps to DocuObjTblType.Unknown, so
        /// TblType2Tbl throws.
        /// </summary>
        public static MyTblMain_Module DocuType2Tbl(DocuType Type) {
            return TblType2Tbl(DocuType2MainTblType(Type));
        }

        /// <summary>
        /// Display text of a class. MatrixOrStruct joins the plural key plan and structure texts as
        /// "{0}, {1}", and an unknown class gives "?".
        /// </summary>
        public static String Class2Text(DocuClassType Type) {
            switch (Type) {
                case DocuClassType.List:
                    return MyCult.GetStr(StrID.List_p);

                case DocuClassType.Letter:
                    return MyCult.GetStr(StrID.LetterForms);

                case DocuClassType.Order:
                    return MyCult.GetStr(StrID.OrderForms);

                case DocuClassType.MatrixOrStruct:
                    return MyCult.GetStr_Format("{0}, {1}", StrID.KeyPlan_p, StrID.Struct_p);

                default:
                    return "?";
            }
        }

        /// <summary>
        /// List types read "&lt;List&gt;: &lt;table name&gt;"; DocuType2Tbl is reached only in this
        /// branch, for types whose main table is defined. Other types look up a string ID: Order
        /// shares the text of Order_1, OrderCallback shares that of Order_2, and a type with no ID,
        /// such as Unknown, falls back to GetStr_Obj on the enum name.
        /// </summary>
        public static String Type2Text(DocuType Type, MyCult Cult, GetStrFlag f) {
            switch (Type2Class(Type)) {
                case DocuClassType.List:
                    // The flag f reaches only the "List" word; the table name always uses
                    // NoDbgInfo and ShowAsDefaultItem.
                    return MyCult.GetStr_Format("{0}: {1}", Cult, GetStrFlag.None, MyCult.GetStr(StrID.List, Cult, f | GetStrFlag.NoDbgInfo), DocuType2Tbl(Type).GetText(Cult, GetStrFlag.NoDbgInfo | GetStrFlag.ShowAsDefaultItem));

                default:
                    StrID strID = StrID.Undefined;
                    switch (Type) {
                        case DocuType.Letter_1: strID = StrID.DocLetter1; break;
                        case DocuType.Letter_2: strID = StrID.DocLetter2; break;
                        case DocuType.Letter_3: strID = StrID.DocLetter3; break;
                        case DocuType.Letter_4: strID = StrID.DocLetter4; break;
                        case DocuType.Letter_5: strID = StrID.DocLetter5; break;
                        case DocuType.Letter_6: strID = StrID.DocLetter6; break;
                        case DocuType.Letter_7: strID = StrID.DocLetter7; break;
                        case DocuType.Order_1: strID = StrID.DocOrder1; break;
                        case DocuType.Order_2: strID = StrID.DocOrder2; break;
                        case DocuType.Order: strID = StrID.DocOrder1; break;
                        case DocuType.OrderCallback: strID = StrID.DocOrder2; break;
                        case DocuType.Matrix: strID = StrID.KeyPlan; break;
                        case DocuType.Struct: strID = StrID.Struct; break;
                    }

                    if (strID == StrID.Undefined) {
                        return MyCult.GetStr_Obj(Type.ToString());
                    }
                    return MyCult.GetStr(strID, Cult, f);
            }
        }

        /// <summary>
        /// Passes a null culture on to the three-argument overload.
        /// </summary>
        public static String Type2Text(DocuType Type, GetStrFlag f) {
            return Type2Text(Type, null, f);
        }

        /// <summary>
        /// Key_AlreadyIssued has a text of its own because it shares the key table with Key; other
        /// types use the table's plural text, and Unknown throws through TblType2Tbl.
        /// </summary>
        public static String TblType2Text(DocuObjTblType Type) {

            if (Type == DocuObjTblType.Key_AlreadyIssued) {
                return MyCult.GetStr(StrID.KeysOrdered);
            }
            return TblType2Tbl(Type).p_TextPlural;
        }

        /// <summary>
        /// Connected person addresses fit letters only and the four connection-settings addresses
        /// fit orders only; any other address type, such as Pers or Sett, is allowed for any class.
        /// </summary>
        public Boolean IsAddrTypePossible(DocuObjAddrType AddrType) {

            switch (AddrType) {
                case DocuObjAddrType.Conn_Pers:
                    return p_Class == DocuClassType.Letter;

                case DocuObjAddrType.Conn_Sett_Sender:
                case DocuObjAddrType.Conn_Sett_Recipient:
                case DocuObjAddrType.Conn_Sett_Billing:
                case DocuObjAddrType.Conn_Sett_Shipping:
                    return p_Class == DocuClassType.Order;
            }
            return true;
        }

        /// <summary>
        /// Rank used to sort address types: the plain person address first, then the connection
        /// types, the plain settings address last. An unlisted value shows a debug message and
        /// ranks 0, next to Pers.
        /// </summary>
        public Int32 AddrTypeSortOrder(DocuObjAddrType AddrType) {

            switch (AddrType) {
                case DocuObjAddrType.Pers: return 0;

                case DocuObjAddrType.Conn_Pers: return 1;
                case DocuObjAddrType.Conn_Sett_Billing: return 2;
                case DocuObjAddrType.Conn_Sett_Recipient: return 3;
                case DocuObjAddrType.Conn_Sett_Sender: return 4;
                case DocuObjAddrType.Conn_Sett_Shipping: return 5;

                case DocuObjAddrType.Sett: return 6;
            }

            MyEnvironment.ShowDebugMsgBox("value not supported");
            return 0;
        }

        /// <summary>
        /// Keeps the address types this document's class allows and sorts them by
        /// AddrTypeSortOrder. Among the types ranked there, a letter gets Pers, Conn_Pers, Sett,
        /// and an order gets Pers, then Billing, Recipient, Sender, Shipping, then Sett.
        /// </summary>
        public MyList<DocuObjAddrType> GetSortedAddrTypeList() {
            MyList<DocuObjAddrType> result = new MyList<DocuObjAddrType>();

            foreach (DocuObjAddrType type in MyTools.GetEnumValues<DocuObjAddrType>(DocuObjAddrType.Unknown)) {
                if (IsAddrTypePossible(type)) {
                    result.Add(type);
                }
            }
            result.SortExt(new MyComparer_WithDelegate<DocuObjAddrType>((DocuObjAddrType A, DocuObjAddrType B) => AddrTypeSortOrder(A).CompareTo(AddrTypeSortOrder(B))));
            return result;
        }

        /// <summary>
        /// Builds combo box entries in the sorted order above, each with a localized text and an
        /// image. A type with no case here throws, so each type that IsAddrTypePossible lets
        /// through needs one. The temporary sorted list is disposed once the items are built.
        /// </summary>
        public MyList<MyComboBoxItem> NewAddressComboBoxList() {
            MyList<MyComboBoxItem> result = new MyList<MyComboBoxItem>();

            using (MyList<DocuObjAddrType> types = this.GetSortedAddrTypeList()) {

                foreach (DocuObjAddrType type in types) {
                    String text;
                    Image img;

                    switch (type) {
                        case DocuObjAddrType.Sett:
                            text = MyCult.GetStr(StrID.Address);
                            img = global::KeyMagic.Properties.Resources.Address_16x16;
                            break;
                        case DocuObjAddrType.Pers:
                            text = MyCult.GetStr(StrID.Addr_Pers);
                            img = global::KeyMagic.Properties.Resources.Person_16x16;
                            break;
                        case DocuObjAddrType.Conn_Pers:
                            text = MyCult.GetStr(StrID.ConPers);
                            img = global::KeyMagic.Properties.Resources.MainCon;
                            break;
                        case DocuObjAddrType.Conn_Sett_Billing:
                            text = MyCult.GetStr(StrID.Billing_Addr);
                            img = global::KeyMagic.Properties.Resources.MainCon;
                            break;
                        case DocuObjAddrType.Conn_Sett_Recipient:
                            text = MyCult.GetStr(StrID.Recipient_Addr);
                            img = global::KeyMagic.Properties.Resources.MainCon;
                            break;
                        case DocuObjAddrType.Conn_Sett_Sender:
                            text = MyCult.GetStr(StrID.Sender_Addr);
                            img = global::KeyMagic.Properties.Resources.MainCon;
                            break;
                        case DocuObjAddrType.Conn_Sett_Shipping:
                            text = MyCult.GetStr(StrID.Shipping_Addr);
                            img = global::KeyMagic.Properties.Resources.MainCon;
                            break;

                        default:
                            throw new Exception();
                    }
                    result.Add(new MyComboBoxItem(type, text, img));
                }
            }
            return result;
        }

        /// <summary>
        /// Print layout for the document's class; an Unknown class throws here, as it does in
        /// Type2ParentPrintLayoutID below.
        /// </summary>
        public static LayoutID Type2PrintLayoutID(DocuType Type) {
            switch (Type2Class(Type)) {
                case DocuClassType.List:
                    return LayoutID.PrintDocu_List;
                case DocuClassType.Letter:
                    return LayoutID.PrintDocu_Letter;
                case DocuClassType.Order:
                    return LayoutID.PrintDocu_Order;
                case DocuClassType.MatrixOrStruct:
                    return LayoutID.PrintDocu_Matrix;
                default:
                    throw new Exception();
            }
        }

        public static LayoutID Type2ParentPrintLayoutID(DocuType Type) {
            switch (Type2Class(Type)) {
                case DocuClassType.List:
                    return LayoutID.PrintDocu_List_Parent;
                case DocuClassType.Letter:
                    return LayoutID.PrintDocu_Letter_Parent;
                case DocuClassType.Order:
                    return LayoutID.PrintDocu_Order_Parent;
                case DocuClassType.MatrixOrStruct:
                    return LayoutID.PrintDocu_Matrix_Parent;
                default:
                    throw new Exception();
            }
        }

        /// <summary>
        /// Ranks used by NewComparer_DocuClassType, matching m_List_DocuClass_Ordered; Unknown
        /// throws, so that comparer must never be given it.
        /// </summary>
        public static Int32 Class2Order(DocuClassType Class) {
            switch (Class) {
                case DocuClassType.Letter: return 1;
                case DocuClassType.List: return 2;
                case DocuClassType.MatrixOrStruct: return 3;
                case DocuClassType.Order: return 4;
                default: throw new Exception();
            }
        }

        /// <summary>
        /// An unknown class gets the warning image instead of an exception.
        /// </summary>
        public static ImgID Class2ImgID(DocuClassType Type) {
            switch (Type) {
                case DocuClassType.List:
                    return ImgID.DocuList_16x16;
                case DocuClassType.Letter:
                    return ImgID.DocuLetter_16x16;
                case DocuClassType.Order:
                    return ImgID.DocuOrder_16x16;
                case DocuClassType.MatrixOrStruct:
                    return ImgID.DocuMatrix_16x16;
                default:
                    return ImgID.Warning1_16x16;
            }
        }

        public static ImgID Type2ImgID(DocuType Type) {
            return Class2ImgID(Type2Class(Type));
        }

        /// <summary>
        /// Loads the class icon through MyImageResource; Type2ImgID above gives the same ID without
        /// loading it.
        /// </summary>
        public static Image Type2Img(DocuType Type) {
            return MyImageResource.GetImage(Class2ImgID(Type2Class(Type)));
        }

        /// <summary>
        /// Orders document types by their localized plural display text, so the order follows the
        /// current language; each comparison builds both texts anew.
        /// </summary>
        public static IComparer<DocuType> NewComparer_DocuType() {
            return new MyComparer_WithDelegate<DocuType>((DocuType A, DocuType B) => Type2Text(A, GetStrFlag.Plural).CompareTo(Type2Text(B, GetStrFlag.Plural)));
        }

        public static IComparer<DocuClassType> NewComparer_DocuClassType() {
            return new MyComparer_WithDelegate<DocuClassType>((DocuClassType A, DocuClassType B) => Class2Order(A).CompareTo(Class2Order(B)));
        }

        /// <summary>
        /// First load phase, called once per stored record. Begin records 350, 400, 450, 500, 550,
        /// 700 and 1300 create a layout object of the matching kind, make it current and stage it
        /// in m_List_DocuObj. Later object records go to the current object, table records to its
        /// current table, and sub-table records to the current sub-table. Records before any begin
        /// record are dropped, and IDs not listed here go to the base container.
        /// </summary>
        public override void Item_Load(Int32 ID, String s) {

            switch (ID) {
                case 350:
                case 400:
                case 450:
                case 500:
                case 550:
                case 700:
                case 1300:
                    switch (ID) {
                        case 350: //DocObj Beg Img
                            Int32 i350; DocuObjType IParsed350;
                            // Image and text begin records carry the object type as a number. A
                            // value that does not parse as int, or names no DocuObjType member,
                            // yields Unknown: "abc" does, and so does a number outside the enum.
                            if (!int.TryParse(s, out i350) || !MyTools.TryConvert2Enum<DocuObjType>(i350, out IParsed350)) IParsed350 = DocuObjType.Unknown;
                            m_CurrentDocObj = new MyCont_DocuObjImg() { p_Type = IParsed350 };
                            break;

                        case 400: //DocObj Beg Txt
                            Int32 i400; DocuObjType IParsed400;
                            if (!int.TryParse(s, out i400) || !MyTools.TryConvert2Enum<DocuObjType>(i400, out IParsed400)) IParsed400 = DocuObjType.Unknown;
                            m_CurrentDocObj = new MyCont_DocuObjText() { p_Type = IParsed400 };
                            break;

                        case 450: //DocObj Beg Addr
                            m_CurrentDocObj = new MyCont_DocuObjAddr();
                            break;

                        case 500: //DocObj Beg Line
                            m_CurrentDocObj = new MyCont_DocuObjLine();
                            break;

                        case 550: //DocObj Beg Tbl
                            m_CurrentDocObj = new MyCont_DocuObjTbl();
                            break;

                        case 700: //DocObj Beg Matrix
                            m_CurrentDocObj = new MyCont_DocuObjMatrix();
                            break;

                        case 1300: //DocObj Beg Struct
                            m_CurrentDocObj = new MyCont_DocuObjStruct();
                            break;

                        default:
                            throw new Exception();
                    }
                    // Staged here rather than filed; Load_Step2 files it by position once all
                    // records are read.
                    m_List_DocuObj.Add(m_CurrentDocObj);
                    break;

                case 351: //DocObj Img Type
                case 352: //DocObj Img Position
                case 353: //DocObj Img Size
                case 355: //DocObj Img ID
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                case 401: //DocObj Text Type
                case 402: //DocObj Text Position
                case 403: //DocObj Text String
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                case 451: //DocObj Addr Type
                case 452: //DocObj Addr Position
                case 453: //DocObj Addr Addr
                case 454: //DocObj Addr Mark
                case 455: //DocObj Addr ID
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                case 501: //DocObj Line Type
                case 502: //DocObj Line Position
                case 503: //DocObj Line String
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                case 551: //DocObj Tbl Position
                case 552: //DocObj Tbl PosList
                case 553: //DocObj Tbl Header
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                // Table records only apply when the current object is a table object. Record 600
                // appends a new MyCont_Tbl to it and makes that the current table, which then
                // receives this record and the later table records; other IDs arriving with no
                // current table are dropped.
                case 600: //Tbl Beg
                case 601: //Tbl Flags
                case 602: //Tbl Grouped
                case 603: //Tbl Sort
                case 604: //Tbl Conditions
                case 605: //Tbl Type
                case 607: //Tbl Font
                    if (m_CurrentDocObj != null) {
                        MyCont_DocuObjTbl CurrentDocObj = m_CurrentDocObj as MyCont_DocuObjTbl;

                        if (CurrentDocObj != null) {
                            if (ID == 600)
                                CurrentDocObj.p_List_Tbl.Add(m_CurrentTbl = new MyCont_Tbl());
                            if (m_CurrentTbl != null) {
                                m_CurrentTbl.Item_Load(ID, s);
                            }
                        }
                    }
                    break;

                // Sub-table records need a current table. Record 650 appends a new MyCont_TblSub
                // and makes it current, and that sub-table receives 650 itself and the following
                // 651 to 656.
                case 650:
                case 651:
                case 652:
                case 653:
                case 654:
                case 655:
                case 656:
                    if (m_CurrentTbl != null) {
                        if (ID == 650) {
                            m_CurrentTbl.p_List_TblSub.Add(m_CurrentSubTbl = new MyCont_TblSub());
                        }

                        if (m_CurrentSubTbl != null) {
                            m_CurrentSubTbl.Item_Load(ID, s);
                        }
                    }
                    break;

                // Matrix and plan records are handed to the current object, whatever its kind.
                case 701: //Matrix Key
                case 702: //Matrix Cylinder
                case 703: //Matrix Position
                case 704: //Matrix Size
                case 705: //Matrix KeyPosition
                case 706: //Matrix CylPosition
                case 707: //Matrix KeySize
                case 708: //Matrix CylSize
                case 709: //Matrix KeyFont
                case 710: //Matrix CylFont
                case 711: //Matrix MaxColor
                case 800: //Plan Logo Beg
                case 801: //Plan Logo Pos
                case 802: //Plan Logo Hdl
                case 803: //Plan Logo ID
                case 850: //Plan Text Slot
                case 851: //Plan Text Position
                case 852: //Plan Text Size
                case 853: //Plan Text Font
                case 900: //Plan Line Beg
                case 901: //Plan Line Handle
                case 902: //Plan Line Mode
                case 950: //Plan Shape Beg
                case 951: //Plan Shape Type
                case 952: //Plan Shape Points
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                case 1301: //DocObj Struct Size A
                case 1302: //DocObj Struct Size B
                    if (m_CurrentDocObj != null) {
                        m_CurrentDocObj.Item_Load(ID, s);
                    }
                    break;

                default: //All other
                    base.Item_Load(ID, s);
                    break;
            }
        }

        /// <summary>
        /// Name must not be null, as Length is read directly; a 1-character name passes, a
        /// 51-character one fails.
        /// </summary>
        public static Boolean IsNameValid(String Name) {
            return Name.Length >= MIN_NAME_LEN && Name.Length <= MAX_NAME_LEN;
        }

        /// <summary>
        /// With MIN_DESC_LEN at 0, only the upper bound of 200 can fail.
        /// </summary>
        public static Boolean IsDescValid(String Name) {
            return Name.Length >= MIN_DESC_LEN && Name.Length <= MAX_DESC_LEN;
        }

        public static Boolean IsTypeValid(DocuType Type) {
            return Type != DocuType.Unknown;
        }

        public static Boolean IsCopiesValid(Int32 Copies) {
            return Copies >= MIN_COPIES && Copies <= MAX_COPIES;
        }

        /// <summary>
        /// Flag if the template is used or unused (is for the user invisible in normal mode)
        /// </summary>
        [Category(MyBase.Cat_Used)]
        public Boolean p_Used {
            // When false, _MapImgID switches this template's tree icons to their NotUsed variants.
            get { return (Boolean)GetValue(ContID.Docu_Used); }
            set { SetValue(ContID.Docu_Used, value); }
        }

        /// <summary>
        /// Type of document.
        /// </summary>
        [Category(MyBase.Cat_Main)]
        [TypeConverter(typeof(MyEnumConverter<DocuType, StrID>))]
        public DocuType p_Type {
            // Setting the type also changes p_Class, which is derived from it on each read; _Init
            // relies on this.
            get { return (DocuType)GetValue(ContID.Docu_Type); }
            set { SetValue(ContID.Docu_Type, value); }
        }

        [Browsable(false)]
        public DocuClassType p_Class {
            // Not stored: recomputed from p_Type on every read.
            get { return Type2Class(p_Type); }
        }

        [Category(MyBase.Cat_SoftwareInternal)]
        [ReadOnly(true)]
        public System.Guid p_Guid {
            // The constructor assigns a fresh Guid to each new container.
            get { return (System.Guid)GetValue(ContID.Docu_Guid); }
            set { SetValue(ContID.Docu_Guid, value); }
        }

        /// <summary>
        /// Custom name of this document (template)
        /// </summary>
        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_TempName)]
        public String p_Name {
            // Returns the localized unnamed text for a stored name outside 1 to 50 characters, for
            // example the empty name a new container starts with. The stored value is left
            // unchanged, so GetValue still returns the raw name.
            get {
                String result = (String)GetValue(ContID.Docu_Name);

                if (IsNameValid(result)) {
                    return result;
                }
                return MyCult.GetStr(StrID.UnNamed);
            }
            set { SetValue(ContID.Docu_Name, value); }
        }

        /// <summary>
        /// User message/comment
        /// </summary>
        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_Desc)]
        public String p_Desc {
            get { return (String)GetValue(ContID.Docu_Desc); }
            set { SetValue(ContID.Docu_Desc, value); }
        }

        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_Printer)]
        [TypeConverter(typeof(MyPrinterConverter))]
        public String p_Printer {
            get { return (String)GetValue(ContID.Docu_Printer); }
            set { SetValue(ContID.Docu_Printer, value); }
        }

        /// <summary>
        /// Language and country code for this document (template)
        /// </summary>
        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_Culture)]
        [TypeConverter(typeof(MyEnumConverter<CultID, StrID>))]
        public CultID p_CultID {
            get { return (CultID)GetValue(ContID.Docu_Culture); }
            set { SetValue(ContID.Docu_Culture, value); }
        }

        [Browsable(false)]
        public MyCult p_Cult {
            // Looks up the culture for p_CultID on each read. The Boolean result of TryGet is
            // ignored, so a failed lookup returns whatever TryGet leaves in its out parameter.
            get {
                MyCult result;
                MyCultureInfos.TryGet(this.p_CultID, out result);
                return result;
            }
        }

        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_Copies)]
        public Int32 p_Copies {
            // Stored as given; the 1 to 99 range is checked only by the validation helpers, not by
            // this setter.
            get { return (Int32)GetValue(ContID.Docu_Copies); }
            set { SetValue(ContID.Docu_Copies, value); }
        }

        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_Landscape)]
        public Boolean p_Landscape {
            // _Init overwrites the constructor's default: false for letters and orders, true for
            // the other classes.
            get { return (Boolean)GetValue(ContID.Docu_Landscape); }
            set { SetValue(ContID.Docu_Landscape, value); }
        }

        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_Margins)]
        public Margins p_Margins {
            get { return (Margins)GetValue(ContID.Docu_Margins); }
            set { SetValue(ContID.Docu_Margins, value); }
        }

        [Category(MyBase.Cat_Main)]
        [DisplayName(MyBase.PName_DocObjs)]
        [Browsable(false)]
        public MyDictionary<DocuObjPos, MyList<IMyDocuObj>> p_Dict_Obj {
            // Position lists of all layout objects. The constructor fills it with one empty list
            // per position, and _Init and Load_Step2 add to those lists.
            get { return (MyDictionary<DocuObjPos, MyList<IMyDocuObj>>)GetValue(ContID.Docu_Obj); }
            set { SetValue(ContID.Docu_Obj, value); }
        }

        [Browsable(false)]
        public MyList<MyCont_Tbl> p_List_DocuTbl_Main {
            // Requires a MyCont_DocuObjTbl as the first object at the Table position, which _Init
            // adds only for list, letter and order documents; a matrix or struct document has none
            // there.
            get { return ((MyCont_DocuObjTbl)p_Dict_Obj[DocuObjPos.Table][0]).p_List_Tbl; }
        }

        [Browsable(false)]
        public MyCont_Tbl p_DocuTbl_Main {
            // Reads the first table of the main table object; further entries in that list are not
            // reached through this property.
            get { return p_List_DocuTbl_Main[0]; } //Only the first is linked.
        }

        [Browsable(false)]
        public Boolean p_HasDocuTbl_Sub {
            // Depends on p_DocuTbl_Main, so it has the same precondition; true once the main table
            // holds at least one sub-table.
            get { return p_DocuTbl_Main.p_List_TblSub.Count > 0; }
        }


        [Browsable(false)]
        public MyCont_DocuObjMatrix p_DocuObj_Matrix {
            // Only valid for matrix documents, the one type _Init gives a Matrix object; the cast
            // requires that first entry to be a MyCont_DocuObjMatrix.
            get { return (MyCont_DocuObjMatrix)p_Dict_Obj[DocuObjPos.Matrix][0]; }
        }
    }
}
