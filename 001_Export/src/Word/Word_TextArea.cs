/*
 * Builds the Word drawing shape for a text area in two forms. GenerateObject makes a free text box
 * whose body is one of three things: the paragraph contents from Properties, an alternate chunk
 * placed inside text box content, or, for a linked box, a link reference with an id and a sequence
 * in place of content. GenerateTableContent makes the same kind of shape with empty text box
 * content created for TableID, and returns that content so WordTable can put its table into it.
 * Both forms give the shape the same body properties: zero insets, no rotation, overflow allowed,
 * top anchoring and no auto fit.
 */
using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.Word.DrawingShape;
using evrilix.ListLabel.Export.Word.Properties;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word
{
    public class WordTextArea : WordObject
    {
        private WordTextAreaPropeties _properties;
        public WordTextAreaPropeties Properties
        {
            get
            {
                return _properties;
            }
        }

        private bool _isTableMode;

        public bool IsTableMode
        {
            get
            {
                return _isTableMode;
            }
            set
            {
                this._isTableMode = value;
            }
        }

        /// <summary>
        /// When true, GenerateObject writes a linked text box reference in place of content, so
        /// this box shows text that continues from another box.
        /// </summary>
        private bool _linkedTextBox;

        public bool LinkedTextBox
        {
            get
            {
                return _linkedTextBox;
            }
            set
            {
                _linkedTextBox = value;
            }
        }

        /// <summary>
        /// Becomes the linked text box Id; the ushort cast keeps only the low 16 bits, so values
        /// have to stay within 0 to 65535.
        /// </summary>
        private int _parentLinkTextBox;

        public int ParentLinkTextBox
        {
            get
            {
                return _parentLinkTextBox;
            }
            set
            {
                _parentLinkTextBox = value;
            }
        }

        /// <summary>
        /// Becomes the linked text box Sequence, with the same 0 to 65535 range as
        /// ParentLinkTextBox.
        /// </summary>
        private int _linkTextBoxSequence;

        public int LinkTextBoxSequence
        {
            get
            {
                return _linkTextBoxSequence;
            }
            set
            {
                _linkTextBoxSequence = value;
            }
        }

        /// <summary>
        /// Passed to SerializeTableTextBoxObject when GenerateTableContent builds the text box for
        /// a table.
        /// </summary>
        private int _tableID;

        public int TableID
        {
            get
            {
                return _tableID;
            }
            set
            {
                this._tableID = value;
            }
        }

        public WordTextArea()
        {
            _properties = new WordTextAreaPropeties();
            this._isTableMode = false;
            this._linkedTextBox = false;
        }

        public OpenXmlElement Serialize()
        {
            return GenerateObject();
        }

        public override OpenXmlElement GenerateObject()
        {
            WordprocessingShape wordShape = new WordprocessingShape();
            NonVisualDrawingShapeProperties visualProp = new NonVisualDrawingShapeProperties();

            // With zero insets and overflow allowed in both directions, text starts at the box
            // edge and can run past it instead of being clipped.
            TextBodyProperties textBodyProperties = new
                          TextBodyProperties
            {
                Rotation = 0,
                UseParagraphSpacing = false,
                VerticalOverflow = TextVerticalOverflowValues.Overflow,
                HorizontalOverflow = TextHorizontalOverflowValues.Overflow,
                Vertical = TextVerticalValues.Horizontal,
                Wrap = DocumentFormat.OpenXml.Drawing.TextWrappingValues.Square,
                LeftInset = 0,
                TopInset = 0,
                RightInset = 0,
                BottomInset = 0,
                ColumnCount = 1,
                ColumnSpacing = 0,
                RightToLeftColumns = false,
                FromWordArt = false,
                Anchor = TextAnchoringTypeValues.Top,
                AnchorCenter = false,
                ForceAntiAlias = false,
                CompatibleLineSpacing = true,
            }
            ;

            PresetTextWrap presetTextWrap2 = new PresetTextWrap() { Preset = TextShapeValues.TextNoShape };
            AdjustValueList adjustValueList2 = new AdjustValueList();

            presetTextWrap2.Append(adjustValueList2);

            // NoAutoFit keeps the shape's size fixed no matter how much text it holds.
            NoAutoFit noAutoFit = new NoAutoFit();

            textBodyProperties.Append(presetTextWrap2);
            textBodyProperties.Append(noAutoFit);

            wordShape.Append(visualProp);
            wordShape.Append(this.Properties.Serialize());
            if (!this.LinkedTextBox)
            {
                // An alternate chunk takes the place of the paragraph contents; when one is set,
                // the paragraphs are not serialized.
                if (this.Properties.AltChunk == null)
                {
                    wordShape.Append(this.Properties.SerializeParagraphContents());
                }
                else
                {
                    Tuple<OpenXmlElement, TextBoxContent> textboxContentContainer = this.Properties.SerializeAlternateChunk();
                    // Item2 is the content inside the container Item1, so the chunk goes into the
                    // content and the container goes into the shape.
                    textboxContentContainer.Item2.Append(this.Properties.AltChunk);
                    wordShape.Append(textboxContentContainer.Item1);
                }
            }
            else
            {
                LinkedTextBox linkedTextBox = new LinkedTextBox()
                {
                    Id = (ushort)this._parentLinkTextBox,
                    Sequence = (ushort)this._linkTextBoxSequence
                };
                wordShape.Append(linkedTextBox);
            }
            // The text body properties come after the text box content within a shape, so they are
            // appended last.
            wordShape.Append(textBodyProperties);

            return wordShape;
        }

        public Tuple<WordprocessingShape, TextBoxContent> GenerateTableContent()
        {
            WordprocessingShape wordShape = new WordprocessingShape();
            NonVisualDrawingShapeProperties visualProp = new NonVisualDrawingShapeProperties();

            TextBodyProperties textBodyProperties = new
                          TextBodyProperties
            {
                Rotation = 0,
                UseParagraphSpacing = false,
                VerticalOverflow = TextVerticalOverflowValues.Overflow,
                HorizontalOverflow = TextHorizontalOverflowValues.Overflow,
                Vertical = TextVerticalValues.Horizontal,
                Wrap = DocumentFormat.OpenXml.Drawing.TextWrappingValues.Square,
                LeftInset = 0,
                TopInset = 0,
                RightInset = 0,
                BottomInset = 0,
                ColumnCount = 1,
                ColumnSpacing = 0,
                RightToLeftColumns = false,
                FromWordArt = false,
                Anchor = TextAnchoringTypeValues.Top,
                AnchorCenter = false,
                ForceAntiAlias = false,
                CompatibleLineSpacing = true,
            };

            PresetTextWrap presetTextWrap2 = new PresetTextWrap() { Preset = TextShapeValues.TextNoShape };
            AdjustValueList adjustValueList2 = new AdjustValueList();

            presetTextWrap2.Append(adjustValueList2);

            NoAutoFit noAutoFit = new NoAutoFit();

            textBodyProperties.Append(presetTextWrap2);
            textBodyProperties.Append(noAutoFit);

            wordShape.Append(visualProp);
            wordShape.Append(this.Properties.Serialize());

            // Item2 is handed back empty; content appended to it later, such as a table, appears
            // in this shape.
            Tuple<OpenXmlElement, TextBoxContent> textBoxContainer = this.Properties.SerializeTableTextBoxObject(this._tableID);
            wordShape.Append(textBoxContainer.Item1);

            wordShape.Append(textBodyProperties);

            return new Tuple<WordprocessingShape, DocumentFormat.OpenXml.Wordprocessing.TextBoxContent>(wordShape, textBoxContainer.Item2);
        }

    }
}
