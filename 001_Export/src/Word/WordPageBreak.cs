using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word
{
    /// <summary>
    /// Represents a page break in a Wordprocessing text run
    /// </summary>
    public class WordPageBreak : WordObject
    {
        /// <summary>
        /// Initializes an instance of WordPageBreak
        /// </summary>
        public WordPageBreak()
        {
        }

        /// <summary>
        /// Serializes the page break as an OpenXml element
        /// </summary>
        /// <returns>An OpenXml element</returns>
        public OpenXmlElement Serialize()
        {
            // The break is wrapped in its own run so that it can be appended straight to a
            // paragraph. FinishDocument looks for it as the last run.
            return new Run(new Break { Type = BreakValues.Page });
        }

        public override OpenXmlElement GenerateObject()
        {
            // Only Serialize is supported for a page break.
            throw new NotImplementedException("Not supported by WordPageBreak");
        }
    }
}
