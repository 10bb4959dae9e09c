/*
 * Static helpers that scale report values by fixed factors for the Open XML Word elements, convert
 * doubles to the SDK's unsigned integer type, and strip control characters from text before it is
 * written.
 */
using System;

namespace evrilix.ListLabel.Export.Word
{
    public static class WordConverter
    {
        #region Methods
        /// <summary>
        /// Convert.ToUInt32 rounds halves to the even neighbour (2.5 gives 2) and throws
        /// OverflowException for negative values or values above UInt32.MaxValue.
        /// </summary>
        public static DocumentFormat.OpenXml.UInt32Value FromDouble(double doubleValue)
        {
            return Convert.ToUInt32(doubleValue);
        }

        public static double ConvertToWordCoordinates(double value)
        {
            return value * 36;
        }

        public static double ConvertToEMUS(double value)
        {
            return value * 36000;
        }

        public static double ConvertFontSize(double value)
        {
            return value * 100;
        }
        #endregion Methods

        /// <summary>
        /// A ThreadStatic initializer runs only on the first thread, so other threads see null and
        /// get their own buffer lazily below.
        /// </summary>
        [ThreadStatic]
        private static System.Text.StringBuilder removeInvalidXmlCharsBuffer = new System.Text.StringBuilder();

        /// <summary>
        /// Drops every char that char.IsControl reports, including tab, carriage return and line
        /// feed, so a tab between two letters vanishes; a null text throws at text.Length.
        /// </summary>
        public static string RemoveInvalidXmlChars(string text)
        {
            if (removeInvalidXmlCharsBuffer == null)
            {
                removeInvalidXmlCharsBuffer = new System.Text.StringBuilder();
            }
            removeInvalidXmlCharsBuffer.EnsureCapacity(text.Length);
            removeInvalidXmlCharsBuffer.Clear();

            for (int index = 0; index < text.Length; index++)
            {
                char c = text[index];

                if (!char.IsControl(c))
                {
                    removeInvalidXmlCharsBuffer.Append(c);
                }
            }

            return removeInvalidXmlCharsBuffer.ToString();
        }
    }
}
