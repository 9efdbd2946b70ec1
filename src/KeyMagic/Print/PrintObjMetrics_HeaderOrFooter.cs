/*
 * Places and draws a header, footer, end-text or matrix-header object of a print document.
 * CalcBorders maps the object's layout rectangle on each layout pass. GetRect shifts it onto the
 * page according to the object's position. Draw renders its text, address, line or image there.
 * Text goes through ReplacePlaceHolder, which fills «Name» placeholders via the document's
 * FormatPlaceHolder, then through DrawText.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Text.RegularExpressions;
using CommonClasses;
using KeyMagic.Sources;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Print
{
    public class PrintObjMetrics_HeaderOrFooter : IMyPrintObjMetrics
    {
        #region Members

        /// <summary>
        /// Matches a name of letters, digits and underscores between « and ». The name is parsed as
        /// a PlaceHolder value later.
        /// </summary>
        static readonly Regex m_RegexPlaceHolder = new Regex("«([A-Za-z0-9_]+)»");

        MyPrintObj m_PrintObj;
        MyPrintDoc m_Doc;
        RectangleF m_Rect;

        #endregion

        #region Constructor

        public PrintObjMetrics_HeaderOrFooter(MyPrintObj PrintObj)
        {
            m_PrintObj = PrintObj;
            m_Doc = PrintObj.p_Doc;
            m_Rect = RectangleF.Empty;
        }

        #endregion

        #region Measurement

        bool IsFooter
        {
            get
            {
                switch (m_PrintObj.p_DocuObj.p_Pos)
                {
                    case DocuObjPos.Footer_First:
                    case DocuObjPos.Footer_Other:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public void CalcBorders(MyGraphics g, MyDocData DocData)
        {
            // The rectangle is stored unplaced; GetRect adds the page offsets on each call.
            m_Rect = m_Doc.MapLayUnitRect2TenthMilliMeter(m_PrintObj.p_DocuObj.p_Rect);
        }

        public RectangleF GetRect(bool Relative)
        {
            // In relative form a footer rectangle is moved so its top sits at the layout
            // rectangle's bottom edge. Other rectangles come back unchanged.
            if (Relative)
            {
                if (IsFooter)
                    return new RectangleF(m_Rect.X, m_Rect.Bottom, m_Rect.Width, m_Rect.Height);
                return m_Rect;
            }
            RectangleF r = m_Rect;
            switch (m_PrintObj.p_DocuObj.p_Pos)
            {
                case DocuObjPos.Footer_First:
                case DocuObjPos.Footer_Other:
                    {
                        // All objects in the same footer position move together, so the lowest one
                        // ends on the bottom border. Bottoms of 200 and 350 with a border bottom
                        // of 2800 give a vertical offset of 2450.
                        float h = 0;
                        foreach (MyPrintObj po in m_Doc.p_PrintDocObj[m_PrintObj.p_DocuObj.p_Pos])
                            h = Math.Max(h, m_Doc.MapLayUnitRect2TenthMilliMeter(po.p_DocuObj.p_Rect).Bottom);
                        r.Offset(m_Doc.p_Borders.Left, m_Doc.p_Borders.Bottom - h);
                    }
                    break;
                case DocuObjPos.EndText:
                    // End text starts at the document's current next-top position.
                    r.Offset(m_Doc.p_Borders.Left, m_Doc.p_NextTop);
                    break;
                case DocuObjPos.Header_Matrix:
                    {
                        // The matrix header sits at the inner header rectangle of the matrix
                        // object, the last one found if there are several. Without one it falls
                        // back to the page border origin.
                        PointF Origin = m_Doc.p_Borders.Location;
                        foreach (MyPrintObj po in m_Doc.p_PrintDocObj[DocuObjPos.Matrix])
                            if (po.p_Metrics is PrintObjMetrics_Matrix MatrixMetrics)
                                Origin = MatrixMetrics.p_InnerHdrRect.Location;
                        r.Offset(Origin);
                    }
                    break;
                default:
                    r.Offset(m_Doc.p_Borders.Left, m_Doc.p_Borders.Top);
                    break;
            }
            return r;
        }

        #endregion

        #region Draw

        string ReplacePlaceHolder(DocuObjDrawMode Mode, MyDocData DocData, string Text)
        {
            if (string.IsNullOrEmpty(Text))
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            // Line endings are normalised so CRLF and LF texts split the same way.
            foreach (string Line in Text.Replace("\r\n", "\n").Split('\n'))
            {
                bool HasPlaceHolder = false;
                string s = m_RegexPlaceHolder.Replace(Line, delegate (Match m)
                {
                    PlaceHolder ph;
                    // Names that are not PlaceHolder values stay as written and do not count as
                    // placeholders.
                    if (!Enum.TryParse(m.Groups[1].Value, out ph))
                        return m.Value;
                    HasPlaceHolder = true;
                    return m_Doc.FormatPlaceHolder(Mode, DocData, m_PrintObj, ph) ?? string.Empty;
                });
                // A line that held a placeholder and became blank is dropped, but blank lines
                // without placeholders are kept. Lines that remain are trimmed and joined with LF.
                if (HasPlaceHolder && string.IsNullOrWhiteSpace(s))
                    continue;
                if (sb.Length > 0)
                    sb.Append('\n');
                sb.Append(s.Trim());
            }
            return sb.ToString();
        }

        void DrawText(MyGraphics g, RectangleF r, string Text, float SizeInPoints, Print_Flag FirstLineFlag, Print_Flag Flag)
        {
            if (string.IsNullOrEmpty(Text))
                return;
            using (MyPrintResourceCache rc = MyPrintResourceCache.New_ByFamilyName(MyAppearance.FontName_SansSerif, SizeInPoints))
            {
                float y = r.Top;
                bool First = true;
                foreach (string Line in Text.Split('\n'))
                {
                    // The first line can use its own style, such as the bold first line of a
                    // settings address.
                    Print_Flag f = First ? FirstLineFlag : Flag;
                    float h = g.GetFontHeight(rc.GetFont(f));
                    // From the first line that would end more than one unit below the rectangle,
                    // all further lines are skipped. The first line is always drawn, even if it
                    // overflows.
                    if (y + h > r.Bottom + 1 && !First)
                        break;
                    rc.PrintText(g, new RectangleF(r.Left, y, r.Width, h), Line, f);
                    y += h;
                    First = false;
                }
            }
        }

        IMyAddress GetAddrObj(Guid AddrGuid)
        {
            if (AddrGuid == Guid.Empty || DbM_Cluster.M == null)
                return null;
            // An empty guid or a missing cluster gives null. The second argument is false only in
            // Program_Settings mode.
            return DbM_Cluster.M.m_Address_Cache.GetAddr(AddrGuid, m_Doc.p_Mode != PrintMode.Program_Settings);
        }

        public bool Draw(MyGraphics g, MyDocData DocData, DocuObjDrawMode Mode)
        {
            // Calculate-only passes draw nothing. Every path here returns false.
            if (Mode == DocuObjDrawMode.CalculateOnly)
                return false;
            IMyDocuObj DocuObj = m_PrintObj.p_DocuObj;
            // Without document data the object is always drawn; with data, the data can suppress
            // it.
            if (DocData != null && !DocData.CanPrintDocuObj(Mode, DocuObj))
                return false;
            RectangleF r = GetRect(false);
            switch (DocuObj.p_Class)
            {
                case DocuObjClass.RtfText:
                    {
                        MyCont_DocuObjText ObjText = (MyCont_DocuObjText)DocuObj;
                        string s = ReplacePlaceHolder(Mode, DocData, ObjText.GetText(m_Doc.p_TempCult.p_Cult));
                        switch (ObjText.p_Type)
                        {
                            case DocuObjType.Text_Title:
                                DrawText(g, r, s, 14, Print_Flag.Font_Bold, Print_Flag.Font_Bold);
                                break;
                            case DocuObjType.Text_Page:
                                DrawText(g, r, s, 8, Print_Flag.Alignement_Right, Print_Flag.Alignement_Right);
                                break;
                            case DocuObjType.Text_Date:
                                DrawText(g, r, s, 8, Print_Flag.None, Print_Flag.None);
                                break;
                            default:
                                DrawText(g, r, s, 10, Print_Flag.None, Print_Flag.None);
                                break;
                        }
                    }
                    break;
                case DocuObjClass.RtfTextAddr:
                    {
                        MyCont_DocuObjAddr ObjAddr = (MyCont_DocuObjAddr)DocuObj;
                        // A settings address is looked up only once and kept on the object, so
                        // later draws reuse it.
                        if (ObjAddr.p_AddrType == DocuObjAddrType.Sett && ObjAddr.p_AddrObj == null)
                            ObjAddr.p_AddrObj = GetAddrObj(ObjAddr.p_AddrObj_Guid);
                        string s = ReplacePlaceHolder(Mode, DocData, ObjAddr.p_Text);
                        DrawText(g, r, s, 10, ObjAddr.p_AddrType == DocuObjAddrType.Sett ? Print_Flag.Font_Bold : Print_Flag.None, Print_Flag.None);
                    }
                    break;
                case DocuObjClass.Line:
                    {
                        MyCont_DocuObjLine ObjLine = (MyCont_DocuObjLine)DocuObj;
                        // Lines are centred vertically in the rectangle. A double line puts two
                        // strokes 5 units above and below that centre.
                        float y = r.Top + r.Height / 2;
                        using (Pen p = new Pen(Color.Black, 3))
                        {
                            switch (ObjLine.p_LineType)
                            {
                                case DocuObjLineType.DottedLine:
                                    p.DashStyle = DashStyle.Dot;
                                    break;
                                case DocuObjLineType.DashedLine:
                                    p.DashStyle = DashStyle.Dash;
                                    break;
                            }
                            if (ObjLine.p_LineType == DocuObjLineType.DoubleLine)
                            {
                                g.DrawLine(p, r.Left, y - 5, r.Right, y - 5);
                                g.DrawLine(p, r.Left, y + 5, r.Right, y + 5);
                            }
                            else
                                g.DrawLine(p, r.Left, y, r.Right, y);
                        }
                    }
                    break;
                case DocuObjClass.Image:
                    {
                        MyCont_DocuObjImg ObjImg = (MyCont_DocuObjImg)DocuObj;
                        IMyAddress Addr = GetAddrObj(ObjImg.p_AddrObj_Guid);
                        Image Img = Addr != null ? Addr.AddrLogo : null;
                        // Nothing is drawn without a logo or with any zero size, which also keeps
                        // the zoom division off zero.
                        if (Img == null || Img.Width <= 0 || Img.Height <= 0 || r.Width <= 0 || r.Height <= 0)
                            break;
                        // The image is scaled to fit while keeping its aspect ratio, and aligned
                        // to the top. A 100×100 logo in a 400×200 rectangle gets zoom 2 and size
                        // 200×200; centred alignment puts it at left + 100.
                        float Zoom = Math.Min(r.Width / Img.Width, r.Height / Img.Height);
                        SizeF z = new SizeF(Img.Width * Zoom, Img.Height * Zoom);
                        float x;
                        switch (ObjImg.p_Alignment)
                        {
                            case ImgAlignment.Right: x = r.Right - z.Width; break;
                            case ImgAlignment.Centered: x = r.Left + (r.Width - z.Width) / 2; break;
                            default: x = r.Left; break;
                        }
                        g.DrawImage(Img, new RectangleF(x, r.Top, z.Width, z.Height));
                    }
                    break;
            }
            return false;
        }

        #endregion
    }
}
