/*
 * Describes a font (name, size, colour, bold, italic, underline, strikeout, character spacing) and
 * turns it into Open XML RunProperties for a Word run. Values come from the constructors or the
 * properties, and CreateFont reads them each time it is called, so later property changes show up
 * in later calls. WordTextParagraph.Serialize prepends the result to each run it builds.
 */
namespace evrilix.ListLabel.Export.Word.Properties
{
	using System;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;

	public class WordPropertyFont
	{
		/// <summary>
		/// Size in points; CreateFont writes it doubled because Word stores font size in
		/// half-points.
		/// </summary>
		private double _fontSize = 12.0;
		private bool _fontBold = false;
		private bool _fontItalic = false;
		private bool _fontUnderline = false;
		private bool _fontStrikeout = false;
		private string _fontName = string.Empty;
		private HexColor _fontColor = HexColor.Black;
		/// <summary>
		/// Character spacing in points; no constructor sets it, so only the Spacing property moves
		/// it away from 0.
		/// </summary>
		private double _spacing = 0.0;

		public double FontSize { get => this._fontSize; set => this._fontSize = value; }

		public bool FontBold { get => this._fontBold; set => this._fontBold = value; }

		public bool FontItalic { get => this._fontItalic; set => this._fontItalic = value; }

		public bool FontUnderline { get => this._fontUnderline; set => this._fontUnderline = value; }

		public bool FontStrikeout { get => this._fontStrikeout; set => this._fontStrikeout = value; }

		public string FontName { get => this._fontName; set => this._fontName = value; }

		public HexColor FontColor { get => this._fontColor; set => this._fontColor = value; }

		public double Spacing { get => this._spacing; set => this._spacing = value; }

		/// <summary>
		/// Keeps the field defaults: empty font name, 12 pt, black, no styling and no spacing.
		/// </summary>
		public WordPropertyFont()
		{
		}

		public WordPropertyFont(string fontName)
			: this(fontName, 12, HexColor.Black, false, false, false, false)
		{
		}

		public WordPropertyFont(string fontName, int fontSize)
			: this(fontName, fontSize, HexColor.Black, false, false, false, false)
		{
		}

		public WordPropertyFont(string fontName, int fontSize, HexColor fontColor)
			: this(fontName, fontSize, fontColor, false, false, false, false)
		{
		}

		public WordPropertyFont(string fontName, int fontSize, HexColor fontColor, bool fontBold)
			: this(fontName, fontSize, fontColor, fontBold, false, false, false)
		{
		}

		public WordPropertyFont(string fontName, int fontSize, HexColor fontColor, bool fontBold, bool fontItalic)
			: this(fontName, fontSize, fontColor, fontBold, fontItalic, false, false)
		{
		}

		public WordPropertyFont(string fontName, int fontSize, HexColor fontColor, bool fontBold, bool fontItalic, bool fontUnderline)
			: this(fontName, fontSize, fontColor, fontBold, fontItalic, fontUnderline, false)
		{
		}

		/// <summary>
		/// Every shorter constructor chains here, passing false for each flag it omits; because the
		/// size parameter is an int, fractional sizes can only be set through FontSize.
		/// </summary>
		public WordPropertyFont(string fontName, int fontSize, HexColor fontColor, bool fontBold, bool fontItalic, bool fontUnderline, bool fontStrikeout)
		{
			this._fontSize = fontSize;
			this._fontBold = fontBold;
			this._fontItalic = fontItalic;
			this._fontUnderline = fontUnderline;
			this._fontStrikeout = fontStrikeout;
			this._fontName = fontName;
			this._fontColor = fontColor;
		}

		public virtual RunProperties CreateFont()
		{
			// Spacing is converted to twips and negated, so a positive _spacing condenses the text
			// and a negative one expands it. The size is doubled, so 10.5 pt gives 21 half-points.
			// The same font name fills the ASCII, high-ANSI and complex-script slots, and
			// underline is either single or none.
			var runProperties = new RunProperties
			{
				Spacing = new Spacing { Val = Convert.ToInt32(UnitConverter.PointToTWIPS(_spacing) * -1) },
				RunFonts = new RunFonts { Ascii = _fontName, HighAnsi = _fontName, ComplexScript = _fontName },
				FontSize = new FontSize { Val = string.Format("{0}", UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(_fontSize * 2)) },
				Bold = new Bold { Val = OnOffValue.FromBoolean(this._fontBold) },
				Italic = new Italic { Val = OnOffValue.FromBoolean(this._fontItalic) },
				Underline = new Underline { Val = this._fontUnderline ? UnderlineValues.Single : UnderlineValues.None },
				Strike = new Strike { Val = OnOffValue.FromBoolean(this._fontStrikeout) },
				Color = new Color { Val = this._fontColor.ToString(false) }
			};
			return runProperties;
		}
	}
}
