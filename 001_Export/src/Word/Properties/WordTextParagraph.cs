/*
 * Holds one paragraph's text, font, alignment code and optional line spacing, and builds the run
 * and spacing element that WordPropertyParagraphs.GenerateParagraph places in a paragraph.
 */
namespace evrilix.ListLabel.Export.Word.Properties
{
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;

	public class WordTextParagraph
	{
		public WordPropertyFont PropertyFont { get; set; }

		public string Content { get; set; }

		public int TextAlignment { get; set; }

		public double SpacingBetweenLines { get; set; }

		public bool LineSpacingRuleExact { get; set; }

		private double _spacing;

		public double Spacing
		{
			get => this._spacing;
			set => this._spacing = value;
		}

		public WordTextParagraph()
		{
			this.PropertyFont = new WordPropertyFont();
			this.SpacingBetweenLines = -1d;
			this.LineSpacingRuleExact = false;
		}

		public SpacingBetweenLines GetSpacingBetweenLines()
		{
			// A value of -1 means the paragraph has no spacing of its own, so null is returned and
			// the caller falls back to its shared defaults.
			if (this.SpacingBetweenLines != -1)
			{
				return new SpacingBetweenLines()
				{
					Before = "0",
					After = "0",
					Line = UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.PointToTWIPS(this.SpacingBetweenLines)),
					LineRule = this.LineSpacingRuleExact ? LineSpacingRuleValues.Exact : LineSpacingRuleValues.Auto
				};
			}
			return null;
		}

		public Run Serialize()
		{
			Run run = new Run();
			// Font properties are prepended so they stay the run's first child, and preserved
			// space keeps leading and trailing blanks in Content.
			if (this.PropertyFont != null)
				run.PrependChild(this.PropertyFont.CreateFont());
			Text text = new Text { Text = this.Content, Space = SpaceProcessingModeValues.Preserve };
			run.Append(text);
			return run;
		}
	}
}
