using System;
using System.Drawing;

namespace RalnoVan.Model
{
    /// <summary>
    /// Colours for amplitudes and densities: a ramp from black through blue, cyan, green and
    /// yellow to red over a value range, a gray ramp, and a colour made as opaque as a value.
    /// </summary>
    public static class ColorCalculator
    {
        /// <summary>
        /// The ramp colour of value between min and max. With blackAtMin a value at or below min
        /// is black; otherwise it takes the first colour above black.
        /// </summary>
        public static Color GetColorUsingAlgorithm(int value, int min, int max, bool blackAtMin)
        {
            if (blackAtMin && value <= min)
            {
                return Color.Black;
            }
            return Ramp(Math.Max(Fraction(value, min, max), 0.1f));
        }

        /// <summary>
        /// Black at min to white at max. The flag is accepted for symmetry with the colour ramp:
        /// gray is black at min either way.
        /// </summary>
        public static Color GetGrayUsingAlgorithm(float value, int min, int max, bool blackAtMin)
        {
            int level = Level(Fraction(value, min, max));
            return Color.FromArgb(level, level, level);
        }

        /// <summary>
        /// Density colouring: no density is transparent, the rest runs up the ramp to red at max.
        /// </summary>
        public static Color GetColorUsingLookup(float value, float min, float max)
        {
            return value <= min ? Color.Transparent : Ramp(Math.Max(Fraction(value, min, max), 0.1f));
        }

        /// <summary>
        /// The colour with an alpha that grows with value from min (clear) to max (opaque).
        /// </summary>
        public static Color GetTransparencyOfColor(Color color, float value, float min, float max)
        {
            return Color.FromArgb(Level(Fraction(value, min, max)), color);
        }

        private static float Fraction(float value, float min, float max)
        {
            return max > min ? Math.Max(0f, Math.Min(1f, (value - min) / (max - min))) : 1f;
        }

        private static int Level(float fraction)
        {
            return (int)(255 * Fraction(fraction, 0f, 1f));
        }

        private static Color Ramp(float t)
        {
            // h runs from 5 (black) over 4 blue, 3 cyan, 2 green and 1 yellow to 0 (red).
            float h = 5 * (1 - t);
            return Color.FromArgb(Level(2 - h), Level(Math.Min(h, 4 - h)), Level(Math.Min(h - 2, 5 - h)));
        }
    }
}
