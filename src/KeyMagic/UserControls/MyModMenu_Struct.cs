/*
 * Paints a lock-system structure menu into a bitmap and places two clickable table buttons on it.
 * The bitmap has a header with an image and label/value rows for four lock-system fields, plus two
 * lower panels. Each panel has an upper part that holds a button and a lower part that lists
 * status entries with icons. LoadMenu runs CreateImage first, because RefreshMetrics sets m_rc and
 * the panel rectangles that AddMnuBtn then reads. A button click asks the tree control to select a
 * node whose layout parameter matches the clicked table.
 */
using System;

using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using CommonClasses;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.UserControls
{
    internal class MyModMenu_Struct : Sources.MyImageMenu
    {
        /// <summary>
        /// Its height plus two image margins gives the header height m_h1; with an 87-pixel image,
        /// 87 + 8 = 95.
        /// </summary>
        private readonly Image m_imgLockSys;
        private readonly int m_margin;
        private readonly int m_img_margin;
        private readonly int m_h1;
        private readonly int m_first_col_width;
        /// <summary>
        /// One row per entry of m_fldIDs: column 0 holds the field label with a colon, column 1 the
        /// record's display text. Both are filled once in the constructor, so later calls to
        /// RefreshMetrics reuse the same strings.
        /// </summary>
        private readonly string[,] m_locksys_txt;
        private readonly Font m_font;
        private readonly Font m_font_fix_pitch;
        private readonly FldID_Main[] m_fldIDs;
        private readonly Color m_ColorArea1;
        private readonly Color m_ColorArea2;
        private readonly Color m_ColorBorder;
        /// <summary>
        /// Rebuilt by every RefreshMetrics call and drawn by DrawItems; each entry pairs a layout
        /// rectangle with its string and font.
        /// </summary>
        private readonly MyList<Tuple<RectangleF, string, Font>> m_itemText;
        private readonly MyList<Tuple<Rectangle, Image>> m_itemImage;
        /// <summary>
        /// Menu rectangle in control coordinates, while the other rectangles are relative to the
        /// bitmap; AddMnuBtn adds this offset to reach control coordinates.
        /// </summary>
        private Rectangle m_rc;
        private Rectangle m_rcA;
        private Rectangle m_rcBmp;
        /// <summary>
        /// B1 and B2 are the left and right lower panels; B11/B21 are their upper two thirds, and
        /// B12/B22 hold the rest.
        /// </summary>
        private Rectangle m_rcB1;
        private Rectangle m_rcB11;
        private Rectangle m_rcB12;
        private Rectangle m_rcB2;
        private Rectangle m_rcB21;
        private Rectangle m_rcB22;
        private readonly MyRecMain_LockSys m_rec_locksys;

        /// <summary>
        /// Text values and the label column width are computed here, so RefreshMetrics only has to
        /// lay them out.
        /// </summary>
        public MyModMenu_Struct(MyCtrl_StructInfo Ctrl) : base(Ctrl)
        {
            this.m_rc = this.p_Rect;
            this.m_margin = 5;
            this.m_imgLockSys = MyImageResource.GetImage(ImgID.LockSys_87x87);
            this.m_img_margin = 4;
            this.m_font = MyAppearance.Font_Grid;
            this.m_font_fix_pitch = MyAppearance.Font_Cons_10;
            this.m_h1 = this.m_imgLockSys.Height + (2 * this.m_img_margin);
            this.m_fldIDs = new FldID_Main[4]
            {
               FldID_Main.LockSys_Info_SysType_Virt,
               FldID_Main.LockSys_SystemDesc,
               FldID_Main.LockSys_SystemCode,
               FldID_Main.LockSys_Number
            };
            this.m_rec_locksys = ((MyCtrl_StructInfo)this.p_Ctrl).m_rec_locksys;
            this.m_itemText = new MyList<Tuple<RectangleF, string, Font>>();
            this.m_itemImage = new MyList<Tuple<Rectangle, Image>>();
            this.m_locksys_txt = new string[this.m_fldIDs.Length, 2];
            this.m_first_col_width = 0;

            for (int i = 0; i < this.m_fldIDs.Length; i++)
            {
                MyFldMain fld = MyFldMain.Get(this.m_fldIDs[i]);
                this.m_locksys_txt[i, 0] = string.Format("{0}:", fld.p_Text);
                this.m_locksys_txt[i, 1] = this.m_rec_locksys.GetText_Disp(fld);
                // Keeps the widest label in pixels: labels measuring 60 and 85 leave 85, and every
                // value then starts at the same x.
                this.m_first_col_width = Math.Max(this.m_first_col_width, TextRenderer.MeasureText(this.m_locksys_txt[i, 0], this.m_font).Width);
            }
            this.m_ColorArea1 = MyAppearance.GetColor(ColorID.MainMenu_Back);
            this.m_ColorArea2 = MyAppearance.GetColor(ColorID.MenuBtn_Back);
            this.m_ColorBorder = MyAppearance.GetColor(ColorID.MenuTbl_Fore_Text);
        }

        /// <summary>
        /// Recomputes all rectangles from the current p_Rect and rebuilds both item lists, so a
        /// changed control width is picked up on the next CreateImage.
        /// </summary>
        private void RefreshMetrics()
        {
            this.m_itemText.Clear();
            this.m_itemImage.Clear();
            this.m_rc = this.p_Rect;
            this.m_rcBmp = this.m_rc;
            // One pixel smaller than the bitmap in each direction; its size bounds the header and
            // the panels below.
            var rcA = new Rectangle(0, 0, this.m_rcBmp.Width - 1, this.m_rcBmp.Height - 1);

            this.m_rcA = new Rectangle(0, 0, rcA.Width, this.m_h1);
            var rcImg = new Rectangle(this.m_img_margin, this.m_img_margin, this.m_imgLockSys.Width, this.m_imgLockSys.Height);
            this.m_itemImage.Add(Tuple.Create(rcImg, this.m_imgLockSys));
            // Labels start 25 pixels right of the image in 19-pixel rows. With the image at x 4
            // (right edge 91) and a label width of 85, labels sit at x 116 and values at 206,
            // running to the header width minus 5.
            var rcT1 = new RectangleF(rcImg.Right + 5 * this.m_margin, rcImg.Top, this.m_first_col_width, 19);
            var rcT2 = new RectangleF(rcT1.Right + this.m_margin, rcImg.Top, this.m_rcA.Width - rcT1.Right - this.m_margin, rcT1.Height);
            for (int i = 0; i < this.m_locksys_txt.GetLength(0); i++)
            {
                this.m_itemText.Add(Tuple.Create(rcT1, this.m_locksys_txt[i, 0], this.m_font));
                this.m_itemText.Add(Tuple.Create(rcT2, this.m_locksys_txt[i, 1], this.m_font));
                rcT1.Offset(0, rcT1.Height);
                rcT2.Offset(0, rcT2.Height);
            }

            // Example with a 600×400 bitmap: rcA is 599×399, height = 399 − 5 − 95 = 299, and w =
            // (599 − 5) / 2 = 297, so a 5-pixel gap separates the two panels.
            var height = rcA.Height - this.m_margin - this.m_h1;
            var w = (rcA.Width - this.m_margin) / 2;
            this.m_rcB1 = new Rectangle(0, this.m_h1 + this.m_margin, w, height);
            // Integer division: 299 / 3 * 2 = 198, so B11 spans y 101–299 and B12 starts at 300
            // with height 299 − 198 − 2 = 99.
            this.m_rcB11 = new Rectangle(this.m_rcB1.Left + 1, this.m_rcB1.Top + 1, this.m_rcB1.Width - 1, this.m_rcB1.Height / 3 * 2);
            this.m_rcB12 = new Rectangle(this.m_rcB1.Left + 1, this.m_rcB11.Bottom + 1, this.m_rcB1.Width - 1, this.m_rcB1.Height - this.m_rcB11.Height - 2);

            // Throws InvalidCastException unless p_Stu is a MyStu_YN.
            var stu = (Sources.MyStu_YN)this.m_rec_locksys.p_Stu;
            // Each entry pairs a boolean status flag with its icon and a label built from the key
            // display pattern and a localized string.
            var sIL = new MyList<Tuple<Sources.StuElemType, ImgID, string>>
            {
                 Tuple.Create(Sources.StuElemType.Has_GHS, Sources.MyStu_YN.m_ImgID_Key_GHS, Sources.MyCult.GetStr_Format("{0}  {1}",  stu.Obj_ToString_Disp_Pattern(TblID_Main.Key, Sources.StuObjType.Key_Stu_GHS), Sources.StrID.Stu_GHS_Short)),
                 Tuple.Create(Sources.StuElemType.Has_YNK, Sources.MyStu_YN.m_ImgID_Key_YN, Sources.MyCult.GetStr_Format("{0}  {1}",  stu.Obj_ToString_Disp_Pattern(TblID_Main.Key, Sources.StuObjType.Key_Stu_YN),   Sources.StrID.Stu_YN_Key)),
                 Tuple.Create(Sources.StuElemType.Has_YNK_HG, Sources.MyStu_YN.m_ImgID_Key_YN_HG, Sources.MyCult.GetStr_Format("{0}  {1} {2}",  stu.Obj_ToString_Disp_Pattern(TblID_Main.Key, Sources.StuObjType.Key_Stu_YN_HG), Sources.StrID.Stu_YN_Key, Sources.StrID.Stu_Under_HG)),
                 Tuple.Create(Sources.StuElemType.Has_Free, Sources.MyStu_YN.m_ImgID_Key_Free, Sources.MyCult.GetStr_Format("{0}  {1}",  stu.Obj_ToString_Disp_Pattern(TblID_Main.Key, Sources.StuObjType.Key_Stu_Free),    Sources.StrID.Stu_Key_Free))
            };
            // Icons are 16×16 and start one margin inside B12. The text begins right of the icon
            // and extends to B11's right edge, which equals B12's.
            var rcIL = new Rectangle(this.m_rcB12.Left + this.m_margin, this.m_rcB12.Top + this.m_margin, 16, 16);
            var rcTxt = new RectangleF(rcIL.Right + this.m_margin, rcIL.Top, this.m_rcB11.Right - rcIL.Right - this.m_margin, 19);
            foreach (var t in sIL)
            {
                // Only flags that are true get a row, and each row advances 19 pixels, so skipped
                // entries leave no gaps.
                if (stu.GetVal_Bool(t.Item1))
                {
                    this.m_itemImage.Add(Tuple.Create(rcIL, MyImageResource.GetImage(t.Item2)));
                    rcIL.Offset(0, 19);
                    this.m_itemText.Add(Tuple.Create(rcTxt, t.Item3, this.m_font_fix_pitch));
                    rcTxt.Offset(0, 19);
                }
            }

            // Right-aligned: with rcA.Width 599 and w 297, B2 starts at 302.
            this.m_rcB2 = new Rectangle(rcA.Width - w, this.m_h1 + this.m_margin, w, height);
            this.m_rcB21 = new Rectangle(this.m_rcB2.Left + 1, this.m_rcB2.Top + 1, this.m_rcB2.Width - 1, this.m_rcB2.Height / 3 * 2);
            this.m_rcB22 = new Rectangle(this.m_rcB2.Left + 1, this.m_rcB21.Bottom + 1, this.m_rcB2.Width - 1, this.m_rcB2.Height - this.m_rcB21.Height - 2);
            sIL = new MyList<Tuple<Sources.StuElemType, ImgID, string>>
            {
                 Tuple.Create(Sources.StuElemType.Has_YNC, Sources.MyStu_YN.m_ImgID_Cyl_YN, Sources.MyCult.GetStr_Format("{0}  {1}", stu.Obj_ToString_Disp_Pattern(TblID_Main.Cyl, Sources.StuObjType.Cyl_Stu_YN),  Sources.StrID.Stu_YN_Cyl_GHS)),
                 Tuple.Create(Sources.StuElemType.Has_YNC_HG, Sources.MyStu_YN.m_ImgID_Cyl_YN_HG, Sources.MyCult.GetStr_Format("{0}  {1} {2}", stu.Obj_ToString_Disp_Pattern(TblID_Main.Cyl, Sources.StuObjType.Cyl_Stu_YN_HG),  Sources.StrID.Stu_YN_Cyl, Sources.StrID.Stu_Under_HG)),
                 Tuple.Create(Sources.StuElemType.Has_ES_GHS, Sources.MyStu_YN.m_ImgID_Cyl_ES_GHS, Sources.MyCult.GetStr_Format("{0}  {1} {2}", stu.Obj_ToString_Disp_Pattern(TblID_Main.Cyl, Sources.StuObjType.Cyl_Stu_ES_GHS), Sources.StrID.Stu_ES_Short, Sources.StrID.Stu_Under_GHS)),
                 Tuple.Create(Sources.StuElemType.Has_ES_HG, Sources.MyStu_YN.m_ImgID_Cyl_ES_HG, Sources.MyCult.GetStr_Format("{0}  {1} {2}", stu.Obj_ToString_Disp_Pattern(TblID_Main.Cyl, Sources.StuObjType.Cyl_Stu_ES_HG), Sources.StrID.Stu_ES_Short, Sources.StrID.Stu_Under_HG)),
                 Tuple.Create(Sources.StuElemType.Has_ES_G, Sources.MyStu_YN.m_ImgID_Cyl_ES_G,  Sources.MyCult.GetStr_Format("{0}  {1} {2}", stu.Obj_ToString_Disp_Pattern(TblID_Main.Cyl, Sources.StuObjType.Cyl_Stu_ES_G),  Sources.StrID.Stu_ES_Short, Sources.StrID.Stu_Under_G))
            };
            rcIL = new Rectangle(this.m_rcB22.Left + this.m_margin, this.m_rcB22.Top + this.m_margin, 16, 16);
            rcTxt = new RectangleF(rcIL.Right + this.m_margin, rcIL.Top, this.m_rcB21.Right - rcIL.Right - this.m_margin, 19);
            foreach (var t in sIL)
            {
                if (stu.GetVal_Bool(t.Item1))
                {
                    this.m_itemImage.Add(Tuple.Create(rcIL, MyImageResource.GetImage(t.Item2)));
                    rcIL.Offset(0, 19);
                    this.m_itemText.Add(Tuple.Create(rcTxt, t.Item3, this.m_font_fix_pitch));
                    rcTxt.Offset(0, 19);
                }
            }
        }

        /// <summary>
        /// Returns a new bitmap that the caller owns and must dispose. Fills and borders are
        /// painted before the items so that text and icons stay on top.
        /// </summary>
        public Image CreateImage()
        {
            this.RefreshMetrics();
            var img = new Bitmap(this.m_rcBmp.Width, this.m_rcBmp.Height);
            using (var g = Graphics.FromImage(img))
            {
                this.DrawA(g);
                this.DrawB(g);
                this.DrawItems(g);
            }

            return img;
        }

        private void DrawA(Graphics g)
        {
            g.FillRectangle(this.m_ColorArea2, this.m_rcA);
            g.DrawRectangleBorder(this.m_rcA, this.m_ColorBorder);
        }

        private void DrawB(Graphics g)
        {
            g.FillRectangle(this.m_ColorArea1, this.m_rcB11);
            g.FillRectangle(this.m_ColorArea2, this.m_rcB12);
            g.DrawRectangleBorder(this.m_rcB1, this.m_ColorBorder);

            g.FillRectangle(this.m_ColorArea1, this.m_rcB21);
            g.FillRectangle(this.m_ColorArea2, this.m_rcB22);
            g.DrawRectangleBorder(this.m_rcB2, this.m_ColorBorder);
        }

        private void DrawItems(Graphics g)
        {
            // The brush is disposed after the text loop; images are drawn after all text.
            using (var brush = new SolidBrush(this.m_ColorBorder))
            {
                foreach (var t in this.m_itemText)
                {
                    g.DrawString(t.Item2, t.Item3, brush, t.Item1, StringFormat.GenericTypographic);
                }
            }

            foreach (var t in this.m_itemImage)
            {
                g.DrawImage(t.Item2, t.Item1);
            }
        }

        /// <summary>
        /// Control width minus 200, clamped to 600–800: a width of 1200 gives 800, and a width of
        /// 700 gives 600.
        /// </summary>
        private int MenuWidth => Math.Min(800, Math.Max(600, this.p_Ctrl.Width - 200));

        public override Rectangle p_Rect
        {
            get
            {
                int xPos = this.MenuWidth;
                // Centered horizontally with the left edge at least 10, at a fixed top of 100 and
                // height of 400. For a control width of 700: menu width 600, left (700 − 600) / 2
                // = 50.
                return new Rectangle(Math.Max(10, (this.p_Ctrl.Width - xPos) / 2), 100, xPos, 400);
            }
        }

        private void AddMnuBtn(Rectangle rcRelative, MyTblMain_Module tbl)
        {
            // Centers a 129×129 button in rcRelative. For B11 = (1, 101, 297, 198) its left is
            // m_rc.Left + 1 + 84. The table is passed as the click parameter so OnClick can
            // recover it.
            var mykeyBtnParam = new Sources.MyImageMenuBtn_Param(new Rectangle(this.m_rc.Left + rcRelative.Left + (rcRelative.Width - 129) / 2, this.m_rc.Top + rcRelative.Top + (rcRelative.Height - 129) / 2, 129, 129), tbl.p_Img_87x87, this.OnClick, new object[] { tbl }, this.m_Btn_DrawInfo, false, false, new Sources.MyImageMenuBtnTxt[2]);
            var mykeyBtn = new Sources.MyImageMenuBtnRect(this, mykeyBtnParam);
            this.Add(mykeyBtn); // add to system
        }

        /// <summary>
        /// CreateImage must come first, because it refreshes m_rc and m_rcB11/m_rcB21, which
        /// AddMnuBtn reads.
        /// </summary>
        public override void LoadMenu()
        {
            this.p_MenuImage = this.CreateImage();
            this.AddMnuBtn(this.m_rcB11, MyTblMain.p_Key);
            this.AddMnuBtn(this.m_rcB21, MyTblMain.p_Cyl);
        }

        /// <summary>
        /// Params is the array built in AddMnuBtn; it carries the clicked table.
        /// </summary>
        private void OnClick(object[] Params)
        {
            var ctrlTree = ((MyCtrl_StructInfo)this.p_Ctrl).p_LayHandler.GetUserCtrl_First<MyCtrl_Tree>();
            // True only for a MyLayout whose structure data names the item matching the clicked
            // table: Cyl for the cylinder table, Key for the key table. Every other case returns
            // false, including missing data or other tables.
            bool Pred(object x)
            {
                if (!(x is MyLayout))
                {
                    return false;
                }

                var ctrlData = ((MyLayout)x).p_Param.FindParam<Sources.MyCtrlData_Struct>();
                var tbl = Params.FindParam<MyTblMain_Module>();
                if ((ctrlData == null) || (tbl == null))
                {
                    return false;
                }
                if (tbl.p_TblID == TblID_Main.Cyl)
                {
                    return ctrlData.m_item_id == StructItemID.Cyl;
                }
                else if (tbl.p_TblID == TblID_Main.Key)
                {
                    return ctrlData.m_item_id == StructItemID.Key;
                }
                return false;
            }
            ctrlTree.SelectTreeNode(Pred);
        }
    }
}
