/*
 * Collects the paragraphs of one text object and serializes them to WordprocessingML. They are
 * either wrapped in a text-box shape or returned as bare paragraphs for table cells. The
 * constructor seeds one empty placeholder paragraph, and the first AddParagraph call discards it,
 * so an object that is never filled still yields one blank paragraph. GenerateParagraph builds
 * each paragraph's properties, which are line spacing, justification and paragraph-mark
 * formatting, and then appends the run from WordTextParagraph.Serialize.
 */
namespace evrilix.ListLabel.Export.Word.Properties
{
	using System;
	using System.Collections.Generic;
	using DocumentFormat.OpenXml;
	using DocumentFormat.OpenXml.Wordprocessing;
	using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;

	public class WordPropertyParagraphs
	{
		private List<WordTextParagraph> paragraphList { get; set; }

		public double LineSpacingInPoints { get; set; }

		public bool UseAutoModeForLineSpacing { get; set; }

		/// <summary>
		/// Set by the first AddParagraph so that the placeholder is cleared once and never again.
		/// </summary>
		private bool _initialized = false;

		public WordPropertyParagraphs()
		{
			this.paragraphList = new List<WordTextParagraph>();
			this.paragraphList.Add(new WordTextParagraph());
			this.UseAutoModeForLineSpacing = false;
			this.LineSpacingInPoints = -1d;
		}

		public long Count { get => this.paragraphList.Count; }

		public void AddParagraph(WordTextParagraph paragraph)
		{
			if (!this._initialized)
			{
				this.paragraphList.Clear();
				this._initialized = true;
			}
			paragraphList.Add(paragraph);
		}

		public List<OpenXmlElement> TableSerializeParagraph()
		{
			return this.Serialize(true);
		}

		public List<OpenXmlElement> Serialize()
		{
			return this.Serialize(false);
		}

		private List<OpenXmlElement> Serialize(bool tableMode)
		{
			// Non-table mode nests every paragraph in one TextBoxContent inside a TextBoxInfo2 and
			// returns that single shape element.
			if (tableMode == false)
			{
				var shape = new TextBoxInfo2();
				var textbox = new TextBoxContent();

				foreach (var item in this.paragraphList)
				{
					textbox.Append(this.GenerateParagraph(item));
				}

				shape.Append(textbox);
				return new List<OpenXmlElement> { shape };
			}
			else
			{
				List<OpenXmlElement> paragraph = new List<OpenXmlElement>();

				foreach (var item in this.paragraphList)
				{
					paragraph.Add(this.GenerateParagraph(item));
				}
				return paragraph;
			}
		}

		private OpenXmlElement GenerateParagraph(WordTextParagraph item)
		{
			Paragraph paragraph = new Paragraph();
			ParagraphProperties paragraphProps = new ParagraphProperties();

			SpacingBetweenLines spacingBetweenLines = item.GetSpacingBetweenLines();

			// A paragraph's own line spacing wins. Otherwise an empty paragraph gets an at-least
			// line of 20 twips (1 pt), and a filled one uses LineSpacingInPoints with the Auto or
			// Exact rule, depending on UseAutoModeForLineSpacing.
			if (spacingBetweenLines == null)
			{
				if (string.IsNullOrEmpty(item.Content))
				{
					spacingBetweenLines = new SpacingBetweenLines()
					{
						Before = "0",
						After = "0",
						Line = "20",
						LineRule = LineSpacingRuleValues.AtLeast
					};
				}
				else
				{
					spacingBetweenLines = new SpacingBetweenLines()
					{
						Before = "0",
						After = "0",
						Line = UnitConverter.RoundValueAndSetCorrectDecimalDelimiter(UnitConverter.PointToTWIPS(this.LineSpacingInPoints)),
						LineRule = this.UseAutoModeForLineSpacing ? LineSpacingRuleValues.Auto : LineSpacingRuleValues.Exact
					};
				}
			}

			if (spacingBetweenLines != null)
				paragraphProps.Append(spacingBetweenLines);

			var justification = new Justification();

			// Alignment codes are 1 for left, 2 for center, 3 for right and 5 for justified; any
			// other value, including 0 and 4, falls back to left.
			switch (item.TextAlignment)
			{
				case 1:
					justification.Val = JustificationValues.Left;
					break;

				case 2:
					justification.Val = JustificationValues.Center;
					break;

				case 3:
					justification.Val = JustificationValues.Right;
					break;

				case 5:
					justification.Val = JustificationValues.Both;
					break;

				default:
					justification.Val = JustificationValues.Left;
					break;
			}

			paragraphProps.Append(justification);

			// Empty paragraphs get no run at all, and their paragraph mark is shrunk to 4
			// half-points (2 pt) so the blank line stays small.
			if (string.IsNullOrEmpty(item.Content))
			{
				var runProperties = new ParagraphMarkRunProperties();
				var fontSize = new FontSize { Val = "4" };
				var fontSizeComplexScript = new FontSizeComplexScript { Val = "4" };
				runProperties.Append(fontSize);
				runProperties.Append(fontSizeComplexScript);
				paragraphProps.Append(runProperties);
				paragraph.Append(paragraphProps);
			}
			else
			{
				// Any nonzero item.Spacing, whatever its value, condenses the paragraph mark by a
				// fixed 20 twips; the run's own spacing comes from its font.
				if (item.Spacing != 0)
				{
					var runProperties = new ParagraphMarkRunProperties();
					var spacing = new Spacing { Val = -20 };
					runProperties.Append(spacing);
					paragraphProps.Append(runProperties);
				}

				// The properties are appended before the run because paragraph properties must be
				// the paragraph's first child.
				paragraph.Append(paragraphProps);
				paragraph.Append(item.Serialize());
			}
			return paragraph;
		}

		/// <summary>
		/// Builds an empty text-box shape and returns it together with its inner TextBoxContent, so
		/// the caller can fill the content itself; the Id is set only when tableID is positive.
		/// </summary>
		public Tuple<OpenXmlElement, TextBoxContent> TextboxContentSerialize(int tableID)
		{
			var shape = new TextBoxInfo2();

			if (tableID > 0)
			{
				shape.Id = (ushort)tableID;
			}

			TextBoxContent textbox = new TextBoxContent();
			shape.Append(textbox);
			return new Tuple<OpenXmlElement, TextBoxContent>(shape, textbox);
		}
	}
}
