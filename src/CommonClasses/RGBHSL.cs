/*
 * Scales a colour's HSL lightness by a factor, clamps it to 0..1, and converts back to RGB keeping
 * hue, saturation and alpha. E.g. factor 0 gives black, and factor 1 keeps the colour up to
 * rounding.
 */
using System;
using System.Drawing;

namespace CommonClasses
{
    public static class RGBHSL
    {
        public static Color ModifyBrightness(Color c, double brightness)
        {
            double h = c.GetHue(), s = c.GetSaturation();
            double l = Math.Max(0.0, Math.Min(1.0, c.GetBrightness() * brightness));
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s, p = 2 * l - q;
            Func<double, int> rgb = t =>
            {
                // Hue offsets of plus or minus 1/3 stay within -1/3..4/3, so a single wrap brings
                // t into 0..1.
                t = t < 0 ? t + 1 : t > 1 ? t - 1 : t;
                double v = t < 1 / 6.0 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2 / 3.0 ? p + (q - p) * (2 / 3.0 - t) * 6 : p;
                return (int)Math.Round(v * 255);
            };
            return Color.FromArgb(c.A, rgb(h / 360 + 1 / 3.0), rgb(h / 360), rgb(h / 360 - 1 / 3.0));
        }
    }
}
