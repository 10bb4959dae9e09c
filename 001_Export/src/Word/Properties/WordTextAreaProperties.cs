/*
 * Extends the rectangle properties with text content, font, page and container settings for a text
 * area. It also exposes the paragraph collection's serializers for inline paragraphs and text-box
 * content.
 */
using System;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using evrilix.ListLabel.Export.Word.Properties;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public sealed class WordTextAreaPropeties : WordRectProperties
    {
        private AltChunk _altChunk;

        public string Content { get; set; }

        public uint PageNumber { get; set; }

        public bool LinkMode { get; set; }

        public bool FloatingTableMode { get; set; }

        public WordPropertyFont PropertyFont { get; set; }

        public string ReportContainerId { get; set; }

        public AltChunk AltChunk
        {
            get
            {
                return _altChunk;
            }
            set
            {
                _altChunk = value;
            }
        }


        /// <summary>
        /// Defaults to link mode off and floating table mode on, with a fresh font description.
        /// </summary>
        public WordTextAreaPropeties()
        {
            LinkMode = false;
            FloatingTableMode = true;
            PropertyFont = new WordPropertyFont();
        }
        /// <summary>
        /// Shape properties serialize exactly as for a rectangle.
        /// </summary>
        public override OpenXmlElement Serialize()
        {
            return base.Serialize();
        }

        public List<OpenXmlElement> SerializeParagraphContents()
        {
            return Paragraphs.Serialize();
        }

        /// <summary>
        /// Uses id 0 for text-box content; SerializeTableTextBoxObject passes a caller-supplied
        /// table id to the same routine.
        /// </summary>
        public Tuple<OpenXmlElement, TextBoxContent> SerializeAlternateChunk()
        {
            return Paragraphs.TextboxContentSerialize(0);
        }

        public Tuple<OpenXmlElement, TextBoxContent> SerializeTableTextBoxObject(int tableID)
        {
            return Paragraphs.TextboxContentSerialize(tableID);
        }
    }
}
