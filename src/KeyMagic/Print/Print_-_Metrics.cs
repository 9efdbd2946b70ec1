/*
 * Lays out two printed views of one structure object. The first is a graph of boxed rows, one per
 * element kind that is present, showing a count, a description and a first and last display value.
 * The second is a paged two-column table of descriptions. MyMetrics_StructGraph builds its rows in
 * the constructor and measures column widths with a Verdana font at size 10. If the content
 * exceeds the bounds, it scales the font and vertical spacing by a zoom factor before Draw renders
 * it. MyMetrics_StructDesc collects its rows and sizes its columns once; each Draw call then fills
 * one page and advances a cursor kept between calls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;

using CommonClasses;

using KeyMagic.Sources;
using DataBase = KeyMagic.Sources.DataBase;

namespace KeyMagic.Print
{
    /// <summary>
    /// Row graph whose horizontal layout is three running widths: x0 for the count box, x1 from the
    /// left bound to the value column, and x2 for the value column.
    /// </summary>
    public class MyMetrics_StructGraph
    {
        /// <summary>
        /// Minimum width of the count column; MeasureX resets x0 to this before taking the maximum
        /// over all items, at any zoom.
        /// </summary>
        private int x0_def = 150; // Standard-Wert für x0
        /// <summary>
        /// Width of the count box, also used as the indentation step, so an indent of 2 shifts a
        /// row by two count widths.
        /// </summary>
        private int x0 = 150;
        private int y0 = 100;
        /// <summary>
        /// x1 ends up as the offset from the left bound to the value column, because MeasureX1
        /// already includes the indentation and the count box.
        /// </summary>
        private int x1_def = 0;
        private int x1 = 0;
        private int x2_def = 0; // Standard-Wert für x2
        private int x2 = 0;
        /// <summary>
        /// y1 is the row height and y2 the gap between rows; both are rescaled once by Measure when
        /// zooming.
        /// </summary>
        private int y1 = 100;
        private int y2 = 25;
        private int Cnt_Row = 0;
        /// <summary>
        /// Width reserved for the "until" word between two value boxes; it is set by MeasureUntil
        /// before any MeasureX2 call adds it.
        /// </summary>
        private int Until_Space = 0;
        private int Text_Space = 20;
        /// <summary>
        /// Scale applied to the font size and to the vertical metrics; it stays 1 when the unscaled
        /// layout fits the bounds.
        /// </summary>
        private float ZoomMultiplier = 1f;
        private RectangleF m_Bounds = RectangleF.Empty;
        private MyList<MyMetricsItem_StructGraph> m_List = new MyList<MyMetricsItem_StructGraph>();
        private string m_Until = string.Empty;
        /// <summary>
        /// These two flags only feed the return value of Draw.
        /// </summary>
        private bool m_Has_HG = false;
        private bool m_Has_G = false;

        /// <summary>
        /// Builds one item per element kind in a fixed order, which is also the drawing order.
        /// Measure runs last because it needs every item filled in.
        /// </summary>
        public MyMetrics_StructGraph(MyGraphics g, MyStu_YN Stu, RectangleF Bounds, MyCult Cult)
        {
            m_Bounds = Bounds;
            m_Until = MyCult.GetStr(StrID.Until, Cult);
            m_Has_HG = Stu.GetVal_Bool(StuElemType.Has_HG);
            m_Has_G = Stu.GetVal_Bool(StuElemType.Has_G);
            // Every kind gets an item, even when absent, so m_List always holds ten entries; only
            // items with m_Has set are filled and later drawn.
            foreach (StuElemType StuElemType in new StuElemType[]
            {
                StuElemType.Has_GHS,
                StuElemType.Has_YNC,
                StuElemType.Has_ES_GHS,
                StuElemType.Has_HG,
                StuElemType.Has_YNC_HG,
                StuElemType.Has_YNK_HG,
                StuElemType.Has_ES_HG,
                StuElemType.Has_G,
                StuElemType.Has_ES_G,
                StuElemType.Has_YNK,
            })
            {
                MyMetricsItem_StructGraph Item = new MyMetricsItem_StructGraph();
                // Absent kinds keep the item defaults: a count of 0 and empty strings.
                Item.m_Has = Stu.GetVal_Bool(StuElemType);
                if (Item.m_Has)
                {
                    Cnt_Row++;
                    MyStuObjFix StuObj;
                    switch (StuElemType)
                    {
                        case StuElemType.Has_GHS:
                            // Has_GHS always shows a count of 1; its value comes from NewObj with
                            // no element arguments.
                            Item.m_Cnt = 1;
                            Item.m_Indent = 0;
                            Item.m_Desc = MyCult.GetStr(StrID.Stu_GHS_Short, Cult);
                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Key][StuObjType.Key_Stu_GHS];
                            Item.m_ObjA = Stu.Obj_ToString_Disp(StuObj.NewObj());
                            break;

                        case StuElemType.Has_YNK:
                            // m_ObjA shows element index 1 and m_ObjB element index m_Cnt. m_ObjB
                            // is set only when the count exceeds 1; otherwise it stays empty,
                            // which makes ObjText print m_ObjA alone.
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_YNK);
                            Item.m_Indent = 0;
                            Item.m_Desc = MyCult.GetStr(StrID.Stu_YN_Key, Cult);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Key][StuObjType.Key_Stu_YN];
                            Item.m_ObjA = Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_YNK_or_ES, 1));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_YNK_or_ES, Item.m_Cnt));
                            }
                            break;

                        case StuElemType.Has_YNK_HG:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_YNK);
                            // Indent 2 places the count box two count widths to the right of the
                            // left bound.
                            Item.m_Indent = 2;
                            Item.m_Desc = MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_YN_Key, StrID.Stu_Under_HG);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Key][StuObjType.Key_Stu_YN_HG];
                            Item.m_ObjA = Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_YNK_or_ES, 1));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_YNK_or_ES, Item.m_Cnt));
                            }
                            break;

                        case StuElemType.Has_YNC:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_YNC);
                            Item.m_Indent = 1;
                            Item.m_Desc = MyCult.GetStr(StrID.Stu_YN_Cyl_GHS, Cult);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Cyl][StuObjType.Cyl_Stu_YN];
                            // FixYNKIndex replaces the last character with '#' whenever any YNK
                            // exists, so the displayed value reads as a pattern rather than one
                            // concrete index.
                            Item.m_ObjA = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_YNC_or_Pos, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_YNC_or_Pos, Item.m_Cnt)));
                            }
                            break;

                        case StuElemType.Has_YNC_HG:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_YNC_HG);
                            Item.m_Indent = 2;
                            Item.m_Desc = MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_YN_Cyl, StrID.Stu_Under_HG);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Cyl][StuObjType.Cyl_Stu_YN_HG];
                            Item.m_ObjA = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_YNC_or_Pos, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_YNC_or_Pos, Item.m_Cnt)));
                            }
                            break;

                        case StuElemType.Has_ES_GHS:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_ES_GHS);
                            Item.m_Indent = 1;
                            Item.m_Desc = MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_ES_Short, StrID.Stu_Under_GHS);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Cyl][StuObjType.Cyl_Stu_ES_GHS];
                            Item.m_ObjA = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_YNK_or_ES, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_YNK_or_ES, Item.m_Cnt)));
                            }
                            break;

                        case StuElemType.Has_ES_HG:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_ES_HG);
                            Item.m_Indent = 2;
                            Item.m_Desc = MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_ES_Short, StrID.Stu_Under_HG);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Cyl][StuObjType.Cyl_Stu_ES_HG];
                            Item.m_ObjA = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_YNK_or_ES, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_YNK_or_ES, Item.m_Cnt)));
                            }
                            break;

                        case StuElemType.Has_ES_G:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_ES_G);
                            // The indentation is one level deeper when Has_HG is set (3 instead of
                            // 2), so ES_G rows sit beneath the HG level.
                            Item.m_Indent = Stu.GetVal_Bool(StuElemType.Has_HG) ? 3 : 2;
                            Item.m_Desc = MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_ES_Short, StrID.Stu_Under_G);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Cyl][StuObjType.Cyl_Stu_ES_G];
                            Item.m_ObjA = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_G, 1, StuElemType.Elem_YNK_or_ES, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixYNKIndex(Stu, Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_G, 1, StuElemType.Elem_YNK_or_ES, Item.m_Cnt)));
                            }
                            break;

                        case StuElemType.Has_HG:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_HG);
                            // Only the HG and G kinds use two boxes, and only for counts above 1.
                            // Other kinds with an m_ObjB print "A   until   B" inside a single
                            // box.
                            Item.m_TwoRect = Item.m_Cnt > 1;
                            Item.m_Indent = 1;
                            // The plural flag is used for any count other than 1, including a
                            // count of 0.
                            Item.m_Desc = MyCult.GetStr(StrID.Stu_HG, Cult, Item.m_Cnt == 1 ? 0 : GetStrFlag.PL);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Key][StuObjType.Key_Stu_Free];
                            // FixHGorG masks every '0' and '-' with '#'.
                            Item.m_ObjA = FixHGorG(Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixHGorG(Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, Item.m_Cnt)));
                            }
                            break;

                        case StuElemType.Has_G:
                            Item.m_Cnt = Stu.GetVal_Long(StuElemType.Cnt_G);
                            Item.m_TwoRect = Item.m_Cnt > 1;
                            Item.m_Indent = Stu.GetVal_Bool(StuElemType.Has_HG) ? 2 : 1;
                            Item.m_Desc = MyCult.GetStr(StrID.Stu_G, Cult, Item.m_Cnt == 1 ? 0 : GetStrFlag.PL);

                            StuObj = Stu.m_Dict_Info[DataBase.TblID_Main.Key][StuObjType.Key_Stu_Free];
                            // The G value is built with the HG element fixed at 1, so it shows the
                            // G range under the first HG.
                            Item.m_ObjA = FixHGorG(Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_G, 1)));
                            if (Item.m_Cnt > 1)
                            {
                                Item.m_ObjB = FixHGorG(Stu.Obj_ToString_Disp(StuObj.NewObj(StuElemType.Elem_HG, 1, StuElemType.Elem_G, Item.m_Cnt)));
                            }
                            break;

                        default:
                            // Every kind in the array has a case, so this fires only if a kind is
                            // added to the array without one. The item is still added, with only
                            // m_Has set.
                            MyEnvironment.ShowDebugMsgBox(string.Format("{0} not supported", StuElemType.ToString()));
                            break;
                    }
                }
                m_List.Add(Item);
            }
            // Measure must run before Draw, since it sets the zoom and the final widths.
            Measure(g);
        }

        /// <summary>
        /// Computes the column widths for a font of size 10 × Zoom and returns their sum. The
        /// widths are reset to their defaults and then raised to the widest item. MeasureX1 reads
        /// x0 as it stands at that item in the loop.
        /// </summary>
        private float MeasureX(MyGraphics g, float Zoom)
        {
            using (MyPrintResourceCache PrintRes = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_Verdana, 10 * Zoom))
            {
                // Until_Space is measured first because MeasureX2 adds it for two-box rows.
                Until_Space = MeasureUntil(g, PrintRes.GetFont(Print_Flag.None));
                x0 = x0_def;
                x1 = x1_def;
                x2 = x2_def;
                foreach (MyMetricsItem_StructGraph Item in m_List)
                {
                    x0 = Math.Max(x0, MeasureX0(g, PrintRes.GetFont(Print_Flag.None), Item));
                    x1 = Math.Max(x1, MeasureX1(g, PrintRes.GetFont(Print_Flag.None), Item));
                    // Values are measured in the fixed-pitch font because Draw prints them with
                    // Font_FixPitch.
                    x2 = Math.Max(x2, MeasureX2(g, PrintRes.GetFont(Print_Flag.Font_FixPitch), Item));
                }
                // x1 already contains one x0, so this sum counts the count box twice when checking
                // the width.
                return x0 + x1 + x2;
            }
        }

        /// <summary>
        /// Chooses the zoom factor from the unscaled size. Example: width 1000 with MinX 1250 gives
        /// a ratio of 0.8. MinY = 2×100 + 10×100 + 9×25 = 1425, so height 1200 gives a ratio of
        /// about 0.84. The zoom is min(0.8, 0.84) = 0.8, which is above the floor of 0.79.
        /// </summary>
        private void Measure(MyGraphics g)
        {
            float MinX = MeasureX(g, 1.0f);
            // Two margins plus one row height per item and one gap between each pair of items;
            // m_List.Count counts all ten candidate kinds.
            float MinY = (2 * y0) + (m_List.Count * y1) + ((m_List.Count - 1) * y2);
            if (MinX <= m_Bounds.Width && MinY <= m_Bounds.Height)
            {
                ZoomMultiplier = 1f;
                return;
            }
            // The zoom never drops below 0.79, so content needing a smaller scale can extend past
            // the bounds.
            ZoomMultiplier = Math.Max(Math.Min(m_Bounds.Width / MinX, m_Bounds.Height / MinY), 0.79f);
            // The y values are scaled only here, and Measure is called only from the constructor,
            // so the scaling does not compound.
            y0 = (ZoomMultiplier * y0).RoundToInt();
            y1 = (ZoomMultiplier * y1).RoundToInt();
            y2 = (ZoomMultiplier * y2).RoundToInt();
            // Widths are recomputed with the zoomed font; the return value is not needed because
            // MeasureX sets the fields directly.
            MeasureX(g, ZoomMultiplier);
        }

        /// <summary>
        /// Example: "A.B.3" becomes "A.B.#" when HasAny_YNK is set. With the flag set, s must be
        /// non-empty, or Remove gets index -1 and throws ArgumentOutOfRangeException.
        /// </summary>
        private string FixYNKIndex(MyStu Stu, string s)
        {
            StringBuilder sb = new StringBuilder(s);
            if (Stu.GetVal_Bool(StuElemType.HasAny_YNK)) // falls Key oder Key-Ersatz vorhanden sind
            {
                sb.Remove(sb.Length - 1, 1);
                sb.Append('#', 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Example: "A-0" becomes "A##".
        /// </summary>
        private string FixHGorG(string s)
        {
            StringBuilder sb = new StringBuilder(s);
            sb.Replace('0', '#');
            sb.Replace('-', '#');
            return sb.ToString();
        }

        /// <summary>
        /// Example: m_ObjA "X1" and m_ObjB "X9" give "X1   until   X9", with three spaces on each
        /// side of the localized word.
        /// </summary>
        private string ObjText(MyMetricsItem_StructGraph Item)
        {
            if (string.IsNullOrEmpty(Item.m_ObjB))
            {
                return Item.m_ObjA;
            }
            return MyCult.GetStr_Format("{0}   {1}   {2}", Item.m_ObjA, m_Until, Item.m_ObjB);
        }

        /// <summary>
        /// The "until" text width, plus padding on both sides, plus 10 extra units.
        /// </summary>
        private Int32 MeasureUntil(MyGraphics g, Font f)
        {
            return (2 * Text_Space + g.MeasureString(m_Until, f).Width + 10).RoundToInt();
        }

        /// <summary>
        /// Padding plus the width of the count's digits; MeasureX compares this against the 150
        /// minimum.
        /// </summary>
        private int MeasureX0(MyGraphics g, Font f, MyMetricsItem_StructGraph Item)
        {
            return (2 * Text_Space + g.MeasureString(Item.m_Cnt.ToString(), f).Width).RoundToInt();
        }

        /// <summary>
        /// Example: indent 2, x0 150, Text_Space 20 and a description 300 wide give 3×150 + 40 +
        /// 300 = 790.
        /// </summary>
        private int MeasureX1(MyGraphics g, Font f, MyMetricsItem_StructGraph Item)
        {
            return ((Item.m_Indent + 1) * x0 + 2 * Text_Space + g.MeasureString(Item.m_Desc, f).Width).RoundToInt();
        }

        private int MeasureX2(MyGraphics g, Font f, MyMetricsItem_StructGraph Item)
        {
            // In a two-box row both values get their own padding, with the "until" gap between
            // them.
            if (Item.m_TwoRect)
            {
                return (g.MeasureString(Item.m_ObjA, f).Width + 2 * Text_Space + Until_Space + g.MeasureString(Item.m_ObjB, f).Width + 2 * Text_Space).RoundToInt();
            }
            return (g.MeasureString(ObjText(Item), f).Width + 2 * Text_Space).RoundToInt();
        }

        /// <summary>
        /// CalculateOnly skips all drawing. In every mode the method returns whether the structure
        /// has HG or G.
        /// </summary>
        public bool Draw(MyGraphics g, DocuObjDrawMode Mode)
        {
            if (Mode != DocuObjDrawMode.CalculateOnly)
            {
                using (MyPrintResourceCache PrintRes = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_Verdana, (10 * ZoomMultiplier)))
                {
                    int Y = (m_Bounds.Top).RoundToInt() + y0;
                    // Only present items are drawn, and absent kinds leave no gap because Y
                    // advances only per drawn row.
                    foreach (MyMetricsItem_StructGraph Item in m_List.Where(x => x.m_Has))
                    {
                        int ix0 = Item.m_Indent * x0;
                        int X0 = (m_Bounds.Left).RoundToInt() + ix0; // x-Koordinate des Rechtecks der Anzahl
                        int X1 = X0 + x0; // x-Koordinate des Rechtecks der Bezeichnung
                        // X2 is not indented, so every row's value column lines up at the same x1
                        // offset.
                        int X2 = (m_Bounds.Left).RoundToInt() + x1; // x-Koordinate des Rechtecks der Abmessung

                        Rectangle RectA = Rectangle.Empty;
                        Rectangle RectB = Rectangle.Empty;

                        if (Item.m_TwoRect)
                        {
                            // d is half the width left after x1 and the "until" gap. Example:
                            // width 1600, x1 790 and Until_Space 120 give d = 345. RectA then ends
                            // at left + x1 + d, and RectB starts one Until_Space later with width
                            // d.
                            int d = ((m_Bounds.Width).RoundToInt() - x1 - Until_Space) / 2;
                            RectA = new Rectangle(X0, Y, x1 - ix0 + d, y1);
                            g.DrawRectangleBorder(RectA, Color.Black, 1);
                            RectB = new Rectangle(RectA.Right + Until_Space, RectA.Top, d, RectA.Height);
                            g.DrawRectangleBorder(RectB, Color.Black, 1);
                        }
                        else
                        {
                            // A single box extends from the indented count box to the right bound.
                            RectA = new Rectangle(X0, Y, ((m_Bounds.Right).RoundToInt() - X0), y1);
                            g.DrawRectangleBorder(RectA, Color.Black, 1);
                        }

                        // Divider between the count and the description.
                        g.DrawLine(X1, Y, X1, Y + y1);

                        // The count is centred in a box x0 wide that starts at the row's
                        // indentation.
                        RectangleF RectCnt = new RectangleF(X0, Y, x0, y1);
                        PrintRes.PrintText(g, RectCnt, Item.m_Cnt.ToString(), Print_Flag.Alignement_Center);

                        RectangleF RectName = new RectangleF(X1 + Text_Space, Y, x1, y1);
                        PrintRes.PrintText(g, RectName, Item.m_Desc, Print_Flag.None);

                        g.DrawLine(X2, Y, X2, Y + y1);
                        if (Item.m_TwoRect)
                        {
                            RectangleF RectVal1 = new RectangleF(X2 + Text_Space, Y, RectA.Right - Text_Space, y1);
                            PrintRes.PrintText(g, RectVal1, Item.m_ObjA, Print_Flag.Font_FixPitch);
                            
                            // The "until" word sits in the gap between the two boxes, inset by
                            // Text_Space on both sides.
                            RectangleF RectUnd = new RectangleF(RectA.Right + Text_Space, RectA.Top, RectB.Left - RectA.Right - 2 * Text_Space, RectA.Height);
                            PrintRes.PrintText(g, RectUnd, m_Until, Print_Flag.None);

                            RectangleF RectVal2 = new RectangleF(RectB.Left + Text_Space, Y, RectB.Right - Text_Space, y1);
                            PrintRes.PrintText(g, RectVal2, Item.m_ObjB, Print_Flag.Font_FixPitch);
                        }
                        else
                        {
                            RectangleF RectVal = new RectangleF(X2 + Text_Space, Y, RectA.Right - Text_Space, y1);
                            PrintRes.PrintText(g, RectVal, ObjText(Item), Print_Flag.Font_FixPitch);
                        }
                        // Advances to the next row: one row height plus one gap.
                        Y += y1 + y2;
                    }
                }
            }
            return m_Has_HG || m_Has_G;
        }
    }

    /// <summary>
    /// Paged description table. Rows fill each column top to bottom, then move to the next column.
    /// m_Current persists across Draw calls, so each call continues where the previous page
    /// stopped.
    /// </summary>
    public class MyMetrics_StructDesc
    {
        /// <summary>
        /// m_Rows is the number of rows per column and m_Current the next row to draw. m_ColPerPage
        /// is the number of columns per page; 0 means not even one column fits.
        /// </summary>
        private int m_Rows = 0;
        private int m_Current = 0;
        private int m_ColPerPage = 0;

        /// <summary>
        /// Minimum widths of the label and text columns; Calculate widens them to the content and
        /// then stretches them to fill the page.
        /// </summary>
        private float x1 = 220f;
        private float x2 = 440f;
        private float Col_Space = 20f;
        private float y = 60f;
        private float Text_Space = 15f;
        private float Border_Space = 50f;

        private RectangleF m_Bounds = RectangleF.Empty;
        private MyList<MyMetricsItem_StructDesc> m_List = new MyList<MyMetricsItem_StructDesc>();
        /// <summary>
        /// HG label rows are bold only when G rows are nested under them, so each group header
        /// stands out.
        /// </summary>
        private Print_Flag m_Flag1_HG = Print_Flag.None;

        /// <summary>
        /// With HG, each HG row is followed by all its G rows; without HG, G rows use HG index 1.
        /// Example: Cnt_HG 2 and Cnt_G 3 give 2 + 2×3 = 8 rows. With neither, the list is empty.
        /// </summary>
        public MyMetrics_StructDesc(MyGraphics g, MyStu_YN Stu, RectangleF Bounds, PrintMode Mode, MyCult Cult)
        {
            bool Has_HG = Stu.GetVal_Bool(StuElemType.Has_HG);
            bool Has_G = Stu.GetVal_Bool(StuElemType.Has_G);
            long Cnt_HG = Stu.GetVal_Long(StuElemType.Cnt_HG);
            long Cnt_G = Stu.GetVal_Long(StuElemType.Cnt_G);

            m_Bounds = Bounds;
            m_Flag1_HG = Has_HG && Has_G ? Print_Flag.Style_Bold : Print_Flag.None;

            if (Has_HG)
            {
                // The loops are 1-based up to the count, so a count of 0 adds no rows.
                for (int HG = 1; HG <= Cnt_HG; HG++)
                {
                    m_List.Add(new MyMetricsItem_StructDesc(
                        MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_HG, Stu.ToString_Elem_Disp_HG(HG)),
                        m_Flag1_HG,
                        GetText1(Stu, HG, 0, Mode, Cult),
                        Print_Flag.None));
                    if (Has_G)
                    {
                        for (int G = 1; G <= Cnt_G; G++)
                        {
                            m_List.Add(new MyMetricsItem_StructDesc(
                                MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_G, Stu.ToString_Elem_Disp_G(G)),
                                Print_Flag.None,
                                GetText1(Stu, HG, G, Mode, Cult),
                                Print_Flag.None));
                        }
                    }
                }
            }
            else if (Has_G)
            {
                for (int G = 1; G <= Cnt_G; G++)
                {
                    m_List.Add(new MyMetricsItem_StructDesc(
                        MyCult.GetStr_Format("{0} {1}", Cult, StrID.Stu_G, Stu.ToString_Elem_Disp_G(G)),
                        Print_Flag.None,
                        GetText1(Stu, 1, G, Mode, Cult),
                        Print_Flag.None));
                }
            }
            // Calculate needs the finished list to measure the widest texts.
            Calculate(g);
        }

        /// <summary>
        /// Print mode uses the stored description for the HG/G pair (G = 0 for an HG row); any
        /// other mode uses a localized test string, so layout works without real data.
        /// </summary>
        private string GetText1(MyStu_YN Stu_YN, int HG, int G, PrintMode Mode, MyCult Cult)
        {
            if (Mode == PrintMode.Print)
            {
                return Stu_YN.Desc.Get(HG, G);
            }
            else
            {
                return MyCult.GetStr(StrID.Test, Cult);
            }
        }

        /// <summary>
        /// Example: a 2000×1400 bounds with the default widths gives 680 per column, so 2 columns.
        /// Then d ≈ 1.47, x1 ≈ 323.5, x2 ≈ 647.1, and Col_Space ≈ 2000 − 1941.2 = 58.8. The rows
        /// per column come from (1400 − 100) / 60 ≈ 21.7, converted by RoundToInt.
        /// </summary>
        private void Calculate(MyGraphics g)
        {
            using (MyPrintResourceCache PrintRes = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_Verdana, 10))
            {
                foreach (MyMetricsItem_StructDesc Item in m_List)
                {
                    x1 = Math.Max(x1, 2 * Text_Space + g.MeasureString(Item.m_Text1, PrintRes.GetFont(Item.m_Flag1)).Width.RoundToInt());
                    x2 = Math.Max(x2, 2 * Text_Space + g.MeasureString(Item.m_Text2, PrintRes.GetFont(Item.m_Flag2)).Width.RoundToInt());
                }
            }
            m_Rows = ((m_Bounds.Height - 2 * Border_Space) / y).RoundToInt();
            // Integer division: if one column is wider than the bounds this gives 0, and Draw then
            // returns false at once.
            m_ColPerPage = (int)m_Bounds.Width / (int)(x1 + x2 + Col_Space);

            // d is at least 1, so columns are only ever stretched, never shrunk below their
            // measured widths.
            float d = Math.Max(1, m_Bounds.Width / (m_ColPerPage * (x1 + x2 + Col_Space)));
            x1 *= d;
            x2 *= d;
            if (m_ColPerPage > 1)
            {
                // Leftover width is shared equally among the gaps between columns; a single column
                // has no gap.
                Col_Space = (m_Bounds.Width - (m_ColPerPage * (x1 + x2))) / (m_ColPerPage - 1);
            }
            else
            {
                Col_Space = 0;
            }
        }

        /// <summary>
        /// Draws one page and returns true while rows remain for another page. m_Current advances
        /// even in CalculateOnly mode, so a counting pass consumes rows just as a drawing pass
        /// does.
        /// </summary>
        public bool Draw(MyGraphics g, DocuObjDrawMode Mode)
        {
            if (m_ColPerPage == 0)
            {
                return false;
            }
            using (MyPrintResourceCache PrintRes = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_Verdana, 10))
            {
                bool Draw = Mode != DocuObjDrawMode.CalculateOnly;
                for (int c = 0; c < m_ColPerPage; c++)
                {
                    bool Last = c == m_ColPerPage - 1;
                    RectangleF Rect1;
                    if (m_ColPerPage == 1)
                    {
                        // A single column spans the full width, so its right border sits on the
                        // right bound.
                        Rect1 = new RectangleF(m_Bounds.Left, m_Bounds.Top + Border_Space, m_Bounds.Width, y);
                    }
                    else if (Last)
                    {
                        // The last column is aligned to the right bound, so rounding in the gap
                        // width cannot leave a ragged edge.
                        Rect1 = new RectangleF(m_Bounds.Right - (x1 + x2), m_Bounds.Top + Border_Space, x1 + x2, y);
                    }
                    else
                    {
                        Rect1 = new RectangleF(m_Bounds.Left + c * (x1 + x2 + Col_Space), m_Bounds.Top + Border_Space, x1 + x2, y);
                    }
                    for (int r = 0; r < m_Rows; r++)
                    {
                        if (m_Current >= m_List.Count)
                        {
                            // Returning false here ends paging once the list runs out partway
                            // through a page.
                            return false;
                        }
                        MyMetricsItem_StructDesc Item = m_List[m_Current];
                        if (Draw)
                        {
                            if (r == 0)
                            {
                                // Only the first row draws a top line; every later row reuses the
                                // previous row's bottom line.
                                g.DrawLine(Rect1.Left, Rect1.Top, Rect1.Right, Rect1.Top);
                            }
                            g.DrawLine(Rect1.Left, Rect1.Bottom, Rect1.Right, Rect1.Bottom);
                            g.DrawLine(Rect1.Left, Rect1.Top, Rect1.Left, Rect1.Bottom);
                            // Divider between the label and the text at x1.
                            g.DrawLine(Rect1.Left + x1, Rect1.Top, Rect1.Left + x1, Rect1.Bottom);
                            g.DrawLine(Rect1.Right, Rect1.Top, Rect1.Right, Rect1.Bottom);

                            RectangleF Rect;
                            Rect = new RectangleF(Rect1.Left + Text_Space, Rect1.Top, x1 - 2 * Text_Space, Rect1.Height);
                            PrintRes.PrintText(g, Rect, Item.m_Text1, Item.m_Flag1);

                            Rect = new RectangleF(Rect1.Left + x1 + Text_Space, Rect1.Top, x2 - 2 * Text_Space, Rect1.Height);
                            PrintRes.PrintText(g, Rect, Item.m_Text2, Item.m_Flag2);
                        }
                        // The row rectangle moves down one row even when nothing is drawn, keeping
                        // the cursor in step with the layout.
                        Rect1.Offset(0, y);
                        m_Current++;
                    }
                }
            }
            // True means the page filled up while rows are still pending.
            return m_Current < m_List.Count;
        }
    }

    /// <summary>
    /// One table row: a label and a text, each printed with its own flags.
    /// </summary>
    public class MyMetricsItem_StructDesc
    {
        public string m_Text1 = null;
        public string m_Text2 = null;
        public Print_Flag m_Flag1 = Print_Flag.None;
        public Print_Flag m_Flag2 = Print_Flag.None;

        public MyMetricsItem_StructDesc(string Text1, Print_Flag Flag1, string Text2, Print_Flag Flag2)
        {
            m_Text1 = Text1;
            m_Text2 = Text2;
            m_Flag1 = Flag1;
            m_Flag2 = Flag2;
        }
    }

    /// <summary>
    /// One graph row; the defaults describe a kind that is not present.
    /// </summary>
    public class MyMetricsItem_StructGraph
    {
        public bool m_Has = false;
        public bool m_TwoRect = false;
        public Int32 m_Indent = 0;
        /// <summary>
        /// Int64 matches the value returned by GetVal_Long.
        /// </summary>
        public Int64 m_Cnt = 0;
        public string m_Desc = string.Empty;
        public string m_ObjA = string.Empty;
        /// <summary>
        /// An empty value here means the row shows only m_ObjA.
        /// </summary>
        public string m_ObjB = string.Empty;
    }
}
