/*
 * Edits the print objects (texts, address blocks, lines, images) that a MyPrintDoc holds for the
 * layout position of this control's layout. The position is derived from the layout ID, and
 * p_ObjList returns the document's list for that position, which adds, deletes and edits change.
 * The list box mirrors that list index by index. Selecting an entry fills the edit panel through
 * _WriteObj. Edits flow back through _ReadObj, after which the entry's label is rebuilt and the
 * first print preview re-renders. m_Writing mutes the change handlers while controls are filled in
 * code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CommonClasses;
using CommonControls;
using KeyMagic.Print;
using KeyMagic.Sources;

namespace KeyMagic.UserControls
{
    public class MyCtrl_PrintSett_Layout : MyUserControl
    {
        #region Controls

        private ListBox         m_List_Obj;
        private Panel           m_Panel_ObjBtn;
        private Button          m_Btn_NewText;
        private Button          m_Btn_NewLine;
        private Button          m_Btn_Delete;
        private Panel           m_Panel_Edit;
        private Label[]         m_Label_Rect;
        private NumericUpDown[] m_Num_Rect;
        private Label           m_Label_Text;
        private TextBox         m_Text;
        private ComboBox        m_Combo_PlaceHolder;
        private Button          m_Btn_PlaceHolder;
        private Label           m_Label_Option;
        private ComboBox        m_Combo_Option;

        #endregion

        private bool                m_Writing;
        /// <summary>
        /// Placeholders offered in the combo box, in the same order as its items, so a combo index
        /// picks the placeholder to insert.
        /// </summary>
        private MyList<PlaceHolder> m_List_PlaceHolder;

        private MyPrintDoc p_PrintDoc
        {
            get { return FindParam<MyPrintDoc>(); }
        }

        public MyCtrl_PrintSett_Layout(MyUserCtrlInitData InitData)
        : base(InitData)
        {
        }

        public override void OnInitDesignerCode()
        {
            m_List_Obj          = new ListBox();
            m_Panel_ObjBtn      = new Panel();
            m_Btn_NewText       = new Button();
            m_Btn_NewLine       = new Button();
            m_Btn_Delete        = new Button();
            m_Panel_Edit        = new Panel();
            m_Label_Rect        = new Label[4];
            m_Num_Rect          = new NumericUpDown[4];
            m_Label_Text        = new Label();
            m_Text              = new TextBox();
            m_Combo_PlaceHolder = new ComboBox();
            m_Btn_PlaceHolder   = new Button();
            m_Label_Option      = new Label();
            m_Combo_Option      = new ComboBox();

            SuspendLayout();

            // The bottom panels are added after this fill-docked list, and WinForms docks
            // later-added controls first. The panels therefore take their heights at the bottom,
            // with the edit panel lowest, and the list fills the rest.
            m_List_Obj.Dock         = DockStyle.Fill;
            m_List_Obj.IntegralHeight = false;
            m_List_Obj.Name         = "m_List_Obj";
            m_List_Obj.SelectedIndexChanged += new EventHandler(_OnObjSelected);

            // The three buttons sit in one row 106 pixels apart, at x = 6, 112 and 218.
            int x = 6;
            foreach (Button b in new[] { m_Btn_NewText, m_Btn_NewLine, m_Btn_Delete })
            {
                b.Location  = new Point(x, 4);
                b.Size      = new Size(100, 26);
                b.UseVisualStyleBackColor = true;
                x += 106;
            }
            m_Btn_NewText.Click    += new EventHandler(_OnNewTextClick);
            m_Btn_NewLine.Click    += new EventHandler(_OnNewLineClick);
            m_Btn_Delete.Click     += new EventHandler(_OnDeleteClick);
            m_Panel_ObjBtn.Dock     = DockStyle.Bottom;
            m_Panel_ObjBtn.Height   = 34;
            m_Panel_ObjBtn.Controls.AddRange(new Control[] { m_Btn_NewText, m_Btn_NewLine, m_Btn_Delete });

            // The rectangle spin boxes are indexed X, Y, W, H, the same order used in _WriteObj
            // and _ReadObj.
            string[] RectText = new string[] { "X", "Y", "W", "H" };
            for (int i = 0; i < 4; i++)
            {
                m_Label_Rect[i]             = new Label();
                m_Label_Rect[i].Location    = new Point(6 + i * 85, 10);
                m_Label_Rect[i].Size        = new Size(18, 20);
                m_Label_Rect[i].Text        = RectText[i];
                m_Num_Rect[i]               = new NumericUpDown();
                m_Num_Rect[i].Location      = new Point(24 + i * 85, 6);
                m_Num_Rect[i].Size          = new Size(62, 22);
                m_Num_Rect[i].Minimum       = 0;
                // All four boxes, including X and Y, share the range 0..LAYOUT_WIDTH. _WriteObj
                // clamps stored values into this range.
                m_Num_Rect[i].Maximum       = MyPrintDoc.LAYOUT_WIDTH;
                m_Num_Rect[i].Increment     = 100;
                m_Num_Rect[i].ValueChanged += new EventHandler(_OnValueChanged);
                m_Panel_Edit.Controls.Add(m_Label_Rect[i]);
                m_Panel_Edit.Controls.Add(m_Num_Rect[i]);
            }
            m_Label_Text.Location       = new Point(6, 38);
            m_Label_Text.Size           = new Size(100, 20);
            m_Text.Location             = new Point(6, 58);
            m_Text.Size                 = new Size(334, 90);
            m_Text.Multiline            = true;
            m_Text.AcceptsReturn        = true;
            m_Text.ScrollBars           = ScrollBars.Vertical;
            // Text is committed on Leave rather than on every keystroke, so an edit is read back
            // once, when focus moves on.
            m_Text.Leave               += new EventHandler(_OnValueChanged);
            m_Combo_PlaceHolder.Location = new Point(6, 154);
            m_Combo_PlaceHolder.Size    = new Size(230, 22);
            m_Combo_PlaceHolder.DropDownStyle = ComboBoxStyle.DropDownList;
            m_Btn_PlaceHolder.Location  = new Point(242, 152);
            m_Btn_PlaceHolder.Size      = new Size(98, 26);
            m_Btn_PlaceHolder.UseVisualStyleBackColor = true;
            m_Btn_PlaceHolder.Click    += new EventHandler(_OnPlaceHolderClick);
            m_Label_Option.Location     = new Point(6, 188);
            m_Label_Option.Size         = new Size(100, 20);
            m_Combo_Option.Location     = new Point(110, 184);
            m_Combo_Option.Size         = new Size(230, 22);
            m_Combo_Option.DropDownStyle = ComboBoxStyle.DropDownList;
            // Changes to the option combo commit at once. Refills in _WriteObj happen while
            // m_Writing is set, so they are ignored.
            m_Combo_Option.SelectedIndexChanged += new EventHandler(_OnValueChanged);
            m_Panel_Edit.Dock           = DockStyle.Bottom;
            m_Panel_Edit.Height         = 216;
            m_Panel_Edit.Controls.AddRange(new Control[] { m_Label_Text, m_Text, m_Combo_PlaceHolder, m_Btn_PlaceHolder, m_Label_Option, m_Combo_Option });

            BackColor   = Color.White;
            Dock        = DockStyle.Fill;
            Controls.Add(m_List_Obj);
            Controls.Add(m_Panel_ObjBtn);
            Controls.Add(m_Panel_Edit);
            Name        = "MyCtrl_PrintSett_Layout";

            ResumeLayout(false);
        }

        public override void OnRegisterDataHandlingType()
        {
            p_DataHandlingType = DataHandlingType.ReadWrite;
        }

        public override void OnInitCtrls()
        {
            m_Btn_NewText.Text      = MyCult.GetStr(StrID.Text);
            m_Btn_NewLine.Text      = MyCult.GetStr(StrID.Line);
            m_Btn_Delete.Text       = MyCult.GetStr(StrID.Delete);
            m_Label_Text.Text       = MyCult.GetStr(StrID.Text);
            m_Btn_PlaceHolder.Text  = MyCult.GetStr(StrID.Add);

            // Only General and AddressFld placeholders are offered for layout text.
            m_List_PlaceHolder = new MyList<PlaceHolder>(MyTools.GetEnumValues<PlaceHolder>(delegate (PlaceHolder ph)
            {
                PlaceHolderClass Class = MyPlaceHolderInfo.GetClass(ph);
                return Class == PlaceHolderClass.General || Class == PlaceHolderClass.AddressFld;
            }));
            m_Combo_PlaceHolder.Items.Clear();
            foreach (PlaceHolder ph in m_List_PlaceHolder)
                m_Combo_PlaceHolder.Items.Add(MyPlaceHolderInfo.PlaceHolder2Str(ph));
            // Preselects the first entry. An empty list leaves index -1, which _OnPlaceHolderClick
            // ignores.
            if (m_Combo_PlaceHolder.Items.Count > 0)
                m_Combo_PlaceHolder.SelectedIndex = 0;
        }

        #region Data

        /// <summary>
        /// Any exception from LayID2Position becomes Unknown. That blocks adding objects and makes
        /// p_ObjList null.
        /// </summary>
        private DocuObjPos p_Pos
        {
            get
            {
                MyPrintDoc Doc = p_PrintDoc;
                try
                {
                    return Doc == null ? DocuObjPos.Unknown : Doc.LayID2Position(p_Lay.p_ID);
                }
                catch
                {
                    return DocuObjPos.Unknown;
                }
            }
        }

        private MyList<MyPrintObj> p_ObjList
        {
            get
            {
                MyPrintDoc Doc = p_PrintDoc;
                DocuObjPos Pos = p_Pos;
                // Null when there is no document or no valid position. Every caller checks for
                // null before using the list.
                if (Doc == null || Pos == DocuObjPos.Unknown)
                    return null;
                Doc.Ensure_Initialization();
                return Doc.p_PrintDocObj[Pos];
            }
        }

        private IMyDocuObj p_CurObj
        {
            get
            {
                MyList<MyPrintObj> List = p_ObjList;
                int i = m_List_Obj.SelectedIndex;
                // Maps the list box selection to the same index in the object list. No selection,
                // or an index past the end of the list, gives null.
                return List == null || i < 0 || i >= List.Count ? null : List[i].p_DocuObj;
            }
        }

        /// <summary>
        /// Builds the list-box label from a kind name plus the rectangle. For example, a Text_Other
        /// object at X 100, Y 200, 300 wide and 40 high reads as the localised word for text
        /// followed by " (Other)   [100, 200, 300 x 40]".
        /// </summary>
        private static string _ObjText(IMyDocuObj Obj)
        {
            string s;
            switch (Obj.p_Class)
            {
                case DocuObjClass.RtfText: s = MyCult.GetStr(StrID.Text) + " (" + Obj.p_Type.ToString().Replace("Text_", string.Empty) + ")"; break;
                case DocuObjClass.RtfTextAddr: s = MyCult.GetStr(StrID.Address); break;
                case DocuObjClass.Line: s = MyCult.GetStr(StrID.Line); break;
                case DocuObjClass.Image: s = MyCult.GetStr(StrID.Logo); break;
                // Other classes fall back to the plain type name.
                default: s = Obj.p_Type.ToString(); break;
            }
            Rectangle r = Obj.p_Rect;
            return string.Format("{0}   [{1}, {2}, {3} x {4}]", s, r.X, r.Y, r.Width, r.Height);
        }

        public override void OnWriteCtrlData()
        {
            // Rebuilding the list selects the first object, if there is one.
            _FillList(0);
        }

        /// <summary>
        /// SelIndex is clamped into the refilled list, so an index past the end selects the last
        /// entry. For example, after deleting item 4 of 5, SelIndex 4 becomes index 3.
        /// </summary>
        private void _FillList(int SelIndex)
        {
            // Muted while the items change, because Clear and setting SelectedIndex raise
            // SelectedIndexChanged. The editor is filled once afterwards by the _WriteObj call
            // below.
            m_Writing = true;
            try
            {
                m_List_Obj.Items.Clear();
                MyList<MyPrintObj> List = p_ObjList;
                if (List != null)
                    foreach (MyPrintObj Obj in List)
                        m_List_Obj.Items.Add(_ObjText(Obj.p_DocuObj));
                if (m_List_Obj.Items.Count > 0)
                    m_List_Obj.SelectedIndex = Math.Min(Math.Max(SelIndex, 0), m_List_Obj.Items.Count - 1);
            }
            finally
            {
                m_Writing = false;
            }
            _WriteObj();
        }

        private void _WriteObj()
        {
            IMyDocuObj Obj = p_CurObj;
            MyPrintDoc Doc = p_PrintDoc;
            m_Writing = true;
            try
            {
                // With no selection, the panel and the Delete button are disabled and the editor
                // fields keep their earlier contents.
                m_Panel_Edit.Enabled = Obj != null;
                m_Btn_Delete.Enabled = Obj != null;
                if (Obj == null)
                    return;
                Rectangle r = Obj.p_Rect;
                int[] Values = new int[] { r.X, r.Y, r.Width, r.Height };
                for (int i = 0; i < 4; i++)
                    m_Num_Rect[i].Value = Math.Min(Math.Max(Values[i], 0), MyPrintDoc.LAYOUT_WIDTH);

                bool HasText = Obj is MyCont_DocuObjText || Obj is MyCont_DocuObjAddr;
                m_Text.Enabled = m_Combo_PlaceHolder.Enabled = m_Btn_PlaceHolder.Enabled = HasText;
                // Text objects show the text for the document's temporary culture. Line breaks are
                // converted to Environment.NewLine for the multiline box, and _ReadObj turns them
                // back into "\n".
                if (Obj is MyCont_DocuObjText ObjText)
                    m_Text.Text = ObjText.GetText(Doc.p_TempCult.p_Cult).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                else if (Obj is MyCont_DocuObjAddr ObjAddr)
                    m_Text.Text = (ObjAddr.p_Text ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
                else
                    m_Text.Text = string.Empty;

                // The option combo is rebuilt for each object. It lists line types for lines and
                // alignments for images, and stays empty and disabled for anything else.
                m_Combo_Option.Items.Clear();
                m_Label_Option.Text = string.Empty;
                if (Obj is MyCont_DocuObjLine ObjLine)
                {
                    m_Label_Option.Text = MyCult.GetStr(StrID.Line);
                    foreach (DocuObjLineType t in MyTools.GetEnumValues<DocuObjLineType>(DocuObjLineType.Unknown))
                        m_Combo_Option.Items.Add(t);
                    // Setting SelectedItem by value works because the items are the boxed enum
                    // values themselves, not strings.
                    m_Combo_Option.SelectedItem = ObjLine.p_LineType;
                }
                else if (Obj is MyCont_DocuObjImg ObjImg)
                {
                    m_Label_Option.Text = MyCult.GetStr(StrID.Alignment);
                    foreach (ImgAlignment a in MyTools.GetEnumValues<ImgAlignment>(ImgAlignment.Unknown))
                        m_Combo_Option.Items.Add(a);
                    m_Combo_Option.SelectedItem = ObjImg.p_Alignment;
                }
                m_Combo_Option.Enabled = m_Combo_Option.Items.Count > 0;
            }
            finally
            {
                m_Writing = false;
            }
        }

        /// <summary>
        /// Copies the editor back into the selected object: first the rectangle, then at most one
        /// type-specific field, chosen by the first matching type in the else-if chain.
        /// </summary>
        private void _ReadObj()
        {
            IMyDocuObj Obj = p_CurObj;
            MyPrintDoc Doc = p_PrintDoc;
            if (Obj == null)
                return;
            Obj.p_Rect = new Rectangle((int)m_Num_Rect[0].Value, (int)m_Num_Rect[1].Value, (int)m_Num_Rect[2].Value, (int)m_Num_Rect[3].Value);
            // Text is stored for the document's temporary culture, the same culture whose text
            // _WriteObj displayed.
            if (Obj is MyCont_DocuObjText ObjText)
                ObjText.p_Dict_Text[Doc.p_TempCult.p_Cult] = m_Text.Text.Replace("\r\n", "\n");
            else if (Obj is MyCont_DocuObjAddr ObjAddr)
                ObjAddr.p_Text = m_Text.Text.Replace("\r\n", "\n");
            else if (Obj is MyCont_DocuObjLine ObjLine && m_Combo_Option.SelectedItem is DocuObjLineType LineType)
                ObjLine.p_LineType = LineType;
            else if (Obj is MyCont_DocuObjImg ObjImg && m_Combo_Option.SelectedItem is ImgAlignment Alignment)
                ObjImg.p_Alignment = Alignment;
        }

        public override bool OnReadCtrlData(ReadReason Reason)
        {
            // Commits the selected object. Nothing here reports failure, so the read always
            // succeeds.
            _ReadObj();
            return true;
        }

        private void _RefreshPreview()
        {
            // Only the first preview control is re-rendered. If none is found, nothing is
            // refreshed.
            MyCtrl_Print_Preview Preview = p_LayHandler.GetUserCtrl_First<MyCtrl_Print_Preview>();
            if (Preview != null)
                Preview.RenderPreview(true);
        }

        #endregion

        #region Events

        private void _OnObjSelected(object sender, EventArgs e)
        {
            // Ignored while the list is being filled in code, because _FillList calls _WriteObj
            // itself once it is done.
            if (!m_Writing)
                _WriteObj();
        }

        private void _OnValueChanged(object sender, EventArgs e)
        {
            if (m_Writing)
                return;
            _ReadObj();
            int i = m_List_Obj.SelectedIndex;
            IMyDocuObj Obj = p_CurObj;
            // Replaces only the selected entry's label, so its rectangle text stays current.
            // m_Writing keeps the item replacement from re-running selection handling.
            if (Obj != null && i >= 0)
            {
                m_Writing = true;
                m_List_Obj.Items[i] = _ObjText(Obj);
                m_Writing = false;
            }
            _RefreshPreview();
        }

        private void _OnPlaceHolderClick(object sender, EventArgs e)
        {
            int i = m_Combo_PlaceHolder.SelectedIndex;
            if (i < 0 || !m_Text.Enabled)
                return;
            // Inserts the placeholder at the caret, replacing any selected text. It then commits
            // at once instead of waiting for the Leave-based commit.
            m_Text.SelectedText = MyPlaceHolderInfo.PlaceHolder2Str(m_List_PlaceHolder[i]);
            _OnValueChanged(sender, e);
        }

        private void _AddObj(IMyDocuObj Obj)
        {
            MyPrintDoc Doc = p_PrintDoc;
            MyList<MyPrintObj> List = p_ObjList;
            if (Doc == null || List == null)
                return;
            // Appends to the document's list, then refills the list box with the new last item
            // selected.
            List.Add(new MyPrintObj(Doc, Obj));
            _FillList(List.Count - 1);
            _RefreshPreview();
        }

        private void _OnNewTextClick(object sender, EventArgs e)
        {
            MyPrintDoc Doc = p_PrintDoc;
            // New text objects get type Text_Other for the document's type and this position. They
            // start at the origin, half the layout width wide and 750 high.
            if (Doc != null && p_Pos != DocuObjPos.Unknown)
                _AddObj(MyCont_DocuObjText.New(Doc.p_Docu.p_Type, p_Pos, DocuObjType.Text_Other, new Rectangle(0, 0, MyPrintDoc.LAYOUT_WIDTH / 2, 750)));
        }

        private void _OnNewLineClick(object sender, EventArgs e)
        {
            // New lines start at the origin, span the full layout width and are 500 high.
            if (p_Pos != DocuObjPos.Unknown)
                _AddObj(MyCont_DocuObjLine.New(p_Pos, new Rectangle(0, 0, MyPrintDoc.LAYOUT_WIDTH, 500), DocuObjLineType.Line));
        }

        private void _OnDeleteClick(object sender, EventArgs e)
        {
            MyList<MyPrintObj> List = p_ObjList;
            int i = m_List_Obj.SelectedIndex;
            if (List == null || i < 0 || i >= List.Count)
                return;
            // Removes by the list box index, which mirrors the object list. Refilling with the
            // same index selects the item that followed, or the new last item.
            List.RemoveAt(i);
            _FillList(i);
            _RefreshPreview();
        }

        #endregion
    }
}
