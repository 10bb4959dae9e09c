/*
 * Stores a red, green and blue channel and formats them as uppercase hexadecimal RRGGBB text, with
 * an optional leading hash. For example, (255, 128, 0) becomes "FF8000" or "#FF8000". The
 * constructors with fewer arguments set the missing channels to 0.
 */
using System;
using System.Drawing;

namespace evrilix.ListLabel.Export
{
    /// <summary>
    /// Create your own HEX colors.
    /// String output: RRGGBB
    /// </summary>
    public class HexColor
    {
        private uint _red;
        private uint _green;
        private uint _blue;

        public HexColor(uint red) : this(red, 0) { }

        public HexColor(uint red, uint green) : this(red, green , 0) { }

        public HexColor(uint red, uint green, uint blue)
        {
            _red = red;
            _green = green;
            _blue = blue;
        }

        /// <summary>
        /// Copies only the R, G and B bytes from the System.Drawing colour, so any alpha value is
        /// dropped.
        /// </summary>
        public HexColor(Color color)
        {
            _red = color.R;
            _green = color.G;
            _blue = color.B;
        }

        public string ToString(bool withHashKey)
        {
            string result;
            if (withHashKey)
            {
                try
                {
                    // The X2 format writes at least two uppercase hex digits per channel; a
                    // channel value above 255 is not clamped and produces more digits.
                    result = string.Format("#{0}{1}{2}", _red.ToString("X2"), _green.ToString("X2"), _blue.ToString("X2"));
                }
                catch (Exception)
                {
                    result = "FFFFFF";
                }
            }
            else
            {
                try
                {
                    result = string.Format("{0}{1}{2}", _red.ToString("X2"), _green.ToString("X2"), _blue.ToString("X2"));
                }
                catch (Exception)
                {
                    result = "FFFFFF";
                }
            }
            return result;
        }

        public void Set(uint red, uint green, uint blue)
        {
            _red = red;
            _green = green;
            _blue = blue;
        }

        /// <summary>
        /// Each access returns a new instance, so calling Set on one result does not change later
        /// ones.
        /// </summary>
        public static HexColor White { get { return new HexColor(255, 255, 255); } }
        public static HexColor Black { get { return new HexColor(0, 0, 0); } }
    }
}
