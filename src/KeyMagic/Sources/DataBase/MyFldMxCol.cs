/*
 * Adapts a main-database field descriptor to the IMyMxScreenCol column interface. It takes text
 * and image from the field and a width set by the caller.
 */
using CommonControls;
using System.Drawing;

namespace KeyMagic.Sources.DataBase
{
    public class MyFldMxCol : IMyMxScreenCol
    {
        public MyFldMain p_Fld { get; private set; }
        public int p_Width { get; set; }

        public MyFldMxCol(MyFldMain Fld, int Width)
        {
            p_Fld = Fld;
            p_Width = Width;
        }

        public string p_Text { get { return p_Fld.p_Text; } }
        public string p_TextRotZM { get { return p_Fld.p_Text_AorB; } }
        public Image p_Img { get { return p_Fld.p_Img; } }
        /// <summary>
        /// The plain and the RotZM image both return the same field image, while the RotZM text
        /// comes from p_Text_AorB.
        /// </summary>
        public Image p_ImgRotZM { get { return p_Fld.p_Img; } }

        public bool p_RightAligned
        {
            get
            {
                // Only Int, Float and Double fields report right alignment.
                switch (p_Fld.p_TypeClass)
                {
                    case FldTypeClass.Int:
                    case FldTypeClass.Float:
                    case FldTypeClass.Double:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public override string ToString() { return p_Fld.ToString(); }
    }
}
