/*
 * Font settings for PowerPoint text, reusing the Word font base but emitting DrawingML run
 * properties instead of Wordprocessing ones.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertyFont : Word.Properties.WordPropertyFont
    {


        public PowerPointPropertyFont()
        {
            // Passed unchanged to the run size, which DrawingML reads in hundredths of a point, so
            // the default is 3.6 pt.
            this.FontSize = 360;

        }
        /// <summary>
        /// Always throws; PowerPoint callers must use CreatePowerPointFont.
        /// </summary>
        public override DocumentFormat.OpenXml.Wordprocessing.RunProperties CreateFont()
        {
            throw new NotImplementedException("Not Supported by Powerpoint");
        }

        public DocumentFormat.OpenXml.Drawing.RunProperties CreatePowerPointFont()
        {
            TextUnderlineValues underLine = TextUnderlineValues.None;
            if (this.FontUnderline)
            {
                underLine = TextUnderlineValues.Single;

            }
            // Only the typeface follows FontName; panose, pitch family and character set stay
            // fixed whatever the font.
            LatinFont latinFont = new LatinFont() { Typeface = this.FontName, Panose = "030F0702030302020204", PitchFamily = 66, CharacterSet = 0 };

            SolidFill solidFill = new SolidFill();
            RgbColorModelHex srgbClr3 = new RgbColorModelHex() { Val = this.FontColor.ToString(false) };

            solidFill.Append(srgbClr3);

            // Language, Dirty and SpellingError are fixed; FontSize is rounded to an integer.
            DocumentFormat.OpenXml.Drawing.RunProperties rp = new DocumentFormat.OpenXml.Drawing.RunProperties()
            {
                Language = "de-DE",
                FontSize = Convert.ToInt32(this.FontSize),
                Bold = this.FontBold,
                Italic = this.FontItalic,
                Underline = underLine,
                Dirty = false,
                SpellingError = true
            };

            // The fill is appended before the Latin font because the run properties schema puts
            // fills ahead of fonts.
            rp.Append(solidFill);
            rp.Append(latinFont);
            return rp;
        }
    }
}
