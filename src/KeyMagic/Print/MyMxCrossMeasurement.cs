/*
 * Pairs each matrix cross sign with the measured size of its text in a given font. BuildDict fills
 * a lookup of these for every sign value.
 */
using System.Collections.Generic;
using System.Drawing;
using CommonClasses;
using CommonControls;
using KeyMagic.Sources;

namespace KeyMagic.Print
{
    public class MyMxCrossMeasurement
    {
        public MxCrossSign p_Sign { get; private set; }
        public SizeF p_Size { get; private set; }

        public MyMxCrossMeasurement(MxCrossSign Sign, SizeF Size)
        {
            p_Sign = Sign;
            p_Size = Size;
        }

        public static void BuildDict(MyGraphics g, Font f, ref Dictionary<MxCrossSign, MyMxCrossMeasurement> Dict)
        {
            // The ref argument gets a new dictionary, so earlier entries are dropped. Signs with
            // no text get an empty size and are not measured.
            Dict = new Dictionary<MxCrossSign, MyMxCrossMeasurement>();
            foreach (MxCrossSign Sign in MyTools.GetEnumValues<MxCrossSign>())
            {
                string s = MxCrossInfo.Get(Sign).m_SignStr;
                SizeF Size = string.IsNullOrEmpty(s) ? SizeF.Empty : g.MeasureString(s, f);
                Dict.Add(Sign, new MyMxCrossMeasurement(Sign, Size));
            }
        }
    }
}
