/*
 * Maps a local vertical-alignment choice onto a Word table-cell vertical alignment element, or
 * onto no element when nothing was chosen.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace evrilix.ListLabel.Export.Word.Properties
{
    public sealed class WordPropertyCellVerticalAlignment : IWordProperty
    {
        public enum AlignmentValues
        {
            /// <summary>
            /// None is the default set by the constructor and means that no alignment element is
            /// produced.
            /// </summary>
            None,
            Top,
            Center,
            Bottom
        }

        public AlignmentValues AlignmentValue { get; set; }

        /// <summary>
        /// Initializes an instance of WordPropertyCellVerticalAlignment
        /// </summary>
        public WordPropertyCellVerticalAlignment()
        {
            this.AlignmentValue = AlignmentValues.None;
        }

        /// <summary>
        /// Serializes the WordPropertyCellVerticalAlignment as an open xml element
        /// </summary>
        /// <returns>An open xml element</returns>
        public OpenXmlElement Serialize()
        {
            // Returning null for None lets callers leave the alignment out entirely, so any caller
            // must check for null before appending the result.
            if (this.AlignmentValue != AlignmentValues.None)
            {
                TableCellVerticalAlignment vAl = new TableCellVerticalAlignment();
                // Each remaining enum member maps one-to-one to the Open XML value of the same
                // name, for example Center becomes TableVerticalAlignmentValues.Center.
                switch (this.AlignmentValue)
                {
                    case AlignmentValues.Top:
                        vAl.Val = TableVerticalAlignmentValues.Top;
                        break;
                    case AlignmentValues.Center:
                        vAl.Val = TableVerticalAlignmentValues.Center;
                        break;
                    case AlignmentValues.Bottom:
                        vAl.Val = TableVerticalAlignmentValues.Bottom;
                        break;
                }
                return vAl;
            }
            else
            {
                return null;
            }
        }
    }
}
