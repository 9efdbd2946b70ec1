/*
 * Owns the fonts used for printing: a base font plus bold, fixed-pitch and fixed-pitch bold
 * variants. The variants are created on first request in GetFont and kept until Dispose. Static
 * factories build the base font from a family name or a font string, and fall back to the small
 * print font. The PrintText overloads pass this cache to MyGraphics.PrintText, which can then pick
 * the font and alignment from the Print_Flag bits.
 */
using System;
using System.Drawing;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources.DataBase;

namespace KeyMagic.Sources
{
    public class MyPrintResourceCache : IDisposable
    {
        #region Members

        Font m_Font;
        Font m_FontBold;
        Font m_FontFixPitch;
        Font m_FontFixPitchBold;

        #endregion

        #region Constructor

        /// <summary>
        /// The instance takes ownership of Font and disposes it in Dispose.
        /// </summary>
        MyPrintResourceCache(Font Font)
        {
            m_Font = Font;
        }

        public static MyPrintResourceCache New_ByFamilyName(string FamilyName, float SizeInPoints)
        {
            // Sizes below 1 point are clamped to 1 point.
            return new MyPrintResourceCache(new Font(FamilyName, Math.Max(SizeInPoints, 1f), FontStyle.Regular, GraphicsUnit.Point));
        }

        public static MyPrintResourceCache New_ByFontStr(string FontStr)
        {
            return New_ByFontStr(FontStr, 1);
        }

        public static MyPrintResourceCache New_ByFontStr(string FontStr, int ZoomMultiplier)
        {
            Font Font = null;
            if (!string.IsNullOrWhiteSpace(FontStr))
            {
                try
                {
                    // A zoom multiplier below 1 is treated as 1. Any exception from the conversion
                    // leads to the fallback font below.
                    Font = FontStr.ConvertToFont(Math.Max(ZoomMultiplier, 1));
                }
                catch
                {
                    Font = null;
                }
            }
            if (Font == null)
                Font = new Font(MyAppearance.Font_Print_Small.FontFamily, MyAppearance.Font_Print_Small.SizeInPoints * Math.Max(ZoomMultiplier, 1), FontStyle.Regular, GraphicsUnit.Point);
            return new MyPrintResourceCache(Font);
        }

        /// <summary>
        /// Keeps the point size of Font and changes the family and style. If the family cannot be
        /// created, the generic monospace family is used instead.
        /// </summary>
        public static Font NewFont_ByFontHeight(Font Font, string FamilyName, FontStyle Style)
        {
            try
            {
                return new Font(FamilyName, Font.SizeInPoints, Style, GraphicsUnit.Point);
            }
            catch
            {
                return new Font(FontFamily.GenericMonospace, Font.SizeInPoints, Style, GraphicsUnit.Point);
            }
        }

        #endregion

        #region Fonts

        public Font p_Font
        {
            get { return m_Font; }
        }

        public Font GetFont(Print_Flag Flag)
        {
            bool Bold = IsFlagSet(Flag, Print_Flag.Font_Bold);
            if (IsFlagSet(Flag, Print_Flag.Font_FixPitch))
            {
                if (Bold)
                    return m_FontFixPitchBold ?? (m_FontFixPitchBold = NewFont_ByFontHeight(m_Font, FontFamily.GenericMonospace.Name, FontStyle.Bold));
                return m_FontFixPitch ?? (m_FontFixPitch = NewFont_ByFontHeight(m_Font, FontFamily.GenericMonospace.Name, FontStyle.Regular));
            }
            if (Bold)
                return m_FontBold ?? (m_FontBold = new Font(m_Font, FontStyle.Bold));
            return m_Font;
        }

        public bool IsFlagSet(Print_Flag Flag, Print_Flag Test)
        {
            // Testing None returns false; without this check, (Flag & None) == None would always
            // be true.
            return Test != Print_Flag.None && (Flag & Test) == Test;
        }

        public StringAlignment GetAlignement(Print_Flag Flag)
        {
            // When both flags are set, Right takes precedence over Center.
            if (IsFlagSet(Flag, Print_Flag.Alignement_Right))
                return StringAlignment.Far;
            if (IsFlagSet(Flag, Print_Flag.Alignement_Center))
                return StringAlignment.Center;
            return StringAlignment.Near;
        }

        #endregion

        #region PrintText

        public void PrintText(MyGraphics g, RectangleF Rect, string Text, Print_Flag Flag)
        {
            g.PrintText(this, Rect, Text, Color.Black, Flag);
        }

        public void PrintText(MyGraphics g, RectangleF Rect, string Text, Color Color_Fore, Print_Flag Flag)
        {
            g.PrintText(this, Rect, Text, Color_Fore, Flag);
        }

        public void PrintText(MyGraphics g, RectangleF Rect, IMyMatrixRec Rec, MyCellInfo CellInfo, MyFldMain Fld, Print_Flag Flag)
        {
            // Without CellInfo nothing is printed.
            if (CellInfo == null)
                return;
            if (CellInfo.p_FixedPitch)
                Flag |= Print_Flag.Font_FixPitch;
            if (Fld != null && Fld.p_Alignment == FldMain_Alignment.Right)
                Flag |= Print_Flag.Alignement_Right;
            // Dual cells split the rectangle into two equal halves. For example, X 10 and width
            // 100 give a left half from 10 to 60 and a right half from 60 to 110.
            if (CellInfo.p_Dual)
            {
                RectangleF Left = Rect;
                Left.Width /= 2;
                RectangleF Right = Left;
                Right.X = Left.Right;
                g.PrintText(this, Left, CellInfo.m_Text1, Color.Black, Flag);
                g.PrintText(this, Right, CellInfo.m_Text2, Color.Black, Flag);
            }
            else
                g.PrintText(this, Rect, CellInfo.m_Text1, Color.Black, Flag);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// All four fonts are disposed, including the base font, so fonts obtained from p_Font or
        /// GetFont must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            foreach (Font f in new Font[] { m_Font, m_FontBold, m_FontFixPitch, m_FontFixPitchBold })
                f?.Dispose();
            m_Font = m_FontBold = m_FontFixPitch = m_FontFixPitchBold = null;
        }

        #endregion
    }
}
