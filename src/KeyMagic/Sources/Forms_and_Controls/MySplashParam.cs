/*
 * Holds splash screen settings: the startup worker and error-message callback, a minimum display
 * time, two backgrounds (each with a brush style, colour and gradient colour), a picture with its
 * sizing style, four text lines, and colours for normal text, marked text and the frame. Every
 * property is set only in the constructor, because the setters are private. The p_Text array's
 * elements can still be overwritten by holders of the array.
 */
using System.Drawing;
using CommonControls;

namespace KeyMagic.Sources.Forms_and_Controls
{
    public class MySplashParam
    {
        #region Construction
        /// <summary>
        /// Each argument goes to the property with the matching name. BackA_GradientA and
        /// BackB_GradientB feed p_BackA_Gradient and p_BackB_Gradient.
        /// </summary>
        public MySplashParam(
            StartUpWorker Worker,
            StartUpShowErrMsg ShowErrMsg,
            int MinTime,
            BrushStyle BackA_Style, Color BackA_Color, Color BackA_GradientA,
            BrushStyle BackB_Style, Color BackB_Color, Color BackB_GradientB,
            PictureBoxSizeStyle PicStyle, Image Pic,
            string Text1, string Text2, string Text3, string Text4,
            Color TextColor, Color TextColorMarked, Color FrameColor)
        {
            p_Worker          = Worker;
            p_ShowErrMsg      = ShowErrMsg;
            p_MinTime         = MinTime;
            p_BackA_Style     = BackA_Style;
            p_BackA_Color     = BackA_Color;
            p_BackA_Gradient  = BackA_GradientA;
            p_BackB_Style     = BackB_Style;
            p_BackB_Color     = BackB_Color;
            p_BackB_Gradient  = BackB_GradientB;
            p_PicStyle        = PicStyle;
            p_Pic             = Pic;
            // The four lines are gathered in argument order, Text1 at index 0. Null lines stay
            // null in the array.
            p_Text            = new string[] { Text1, Text2, Text3, Text4 };
            p_TextColor       = TextColor;
            p_TextColorMarked = TextColorMarked;
            p_FrameColor      = FrameColor;
        }
        #endregion

        #region Properties
        public StartUpWorker        p_Worker            { get; private set; }
        public StartUpShowErrMsg    p_ShowErrMsg        { get; private set; }
        public int                  p_MinTime           { get; private set; }
        public BrushStyle           p_BackA_Style       { get; private set; }
        public Color                p_BackA_Color       { get; private set; }
        public Color                p_BackA_Gradient    { get; private set; }
        public BrushStyle           p_BackB_Style       { get; private set; }
        public Color                p_BackB_Color       { get; private set; }
        public Color                p_BackB_Gradient    { get; private set; }
        public PictureBoxSizeStyle  p_PicStyle          { get; private set; }
        public Image                p_Pic               { get; private set; }
        public string[]             p_Text              { get; private set; }
        public Color                p_TextColor         { get; private set; }
        public Color                p_TextColorMarked   { get; private set; }
        public Color                p_FrameColor        { get; private set; }
        #endregion
    }
}
