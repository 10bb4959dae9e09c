/*
 * Holds the paragraphs of a text body and serializes them. Serialize gives a presentation TextBody
 * with zero insets and a text direction taken from Rotation; TableSerialize gives a DrawingML
 * TextBody with default body properties, the form used inside table cells. In both, each paragraph
 * is followed by its own copy of shared end-of-paragraph run properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using A = DocumentFormat.OpenXml.Drawing;
using P = DocumentFormat.OpenXml.Presentation;
using DocumentFormat.OpenXml;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointPropertyParagraphs
    {

        /// <summary>
        /// False until the first AddParagraph call, which then discards the placeholder paragraph
        /// added by the constructor.
        /// </summary>
        bool _initialized;
        public int Rotation;
   
        private List<PowerPointTextParagraph> paragraphList { get; set; }

        /// <summary>
        /// A single empty paragraph is kept so that a body serialized with no added paragraphs
        /// still holds one paragraph.
        /// </summary>
        public PowerPointPropertyParagraphs()
        {
           
            this.paragraphList = new List<PowerPointTextParagraph>();
            this.paragraphList.Add(new PowerPointTextParagraph());
        }

        /// <summary>
        /// The first call clears the placeholder; later calls append in order, duplicates included.
        /// </summary>
        public void AddParagraph(PowerPointTextParagraph paragraph)
        {
            if (! _initialized )
            {
                this.paragraphList.Clear();
                _initialized = true;
            }

            this.paragraphList.Add(paragraph);
        }

        public OpenXmlCompositeElement Serialize()
        {

           

            P.TextBody textBody1 = new P.TextBody();
            A.BodyProperties bodyProperties1 = new A.BodyProperties() { LeftInset = 0, TopInset = 0, RightInset = 0, BottomInset = 0 };
            // Only 90, 180 and 270 set a direction, mapped to vert270, horz and vert; any other
            // value, such as 45 or -90, leaves Vertical unset.
            if (this.Rotation != 0)
            {
                switch (this.Rotation)
                {
                    case 90:
                        bodyProperties1.Vertical = A.TextVerticalValues.Vertical270;
                        break;
                    case 180:
                        bodyProperties1.Vertical =A.TextVerticalValues.Horizontal;
                        break;
                    case 270:
                        bodyProperties1.Vertical = A.TextVerticalValues.Vertical;
                        break;

                }
            }

            A.ListStyle listStyle1 = new A.ListStyle();

            textBody1.Append(bodyProperties1);
            textBody1.Append(listStyle1);


            if (paragraphList.Count > 0)
            {

                // Size 100 means 1 pt; a deep clone is appended per paragraph because one element
                // can have only one parent.
                A.EndParagraphRunProperties ep = new A.EndParagraphRunProperties()
                {
                    Language = "de-DE",
                    FontSize = 100,
                    Bold = false,
                    Italic = false,
                    Underline = A.TextUnderlineValues.None,
                    Dirty = false
                };



                foreach (PowerPointTextParagraph tp in paragraphList)
                {
                    // Serializable builds a new paragraph on each call, so serializing twice
                    // yields separate trees.
                    A.Paragraph p = tp.Serializable();
                    p.Append(ep.CloneNode(true));
                    textBody1.Append(p);
                }

            }
            return textBody1;
        }

        public OpenXmlCompositeElement TableSerialize()
        {

            A.TextBody textBody1 = new A.TextBody();
            // Unlike Serialize, no insets are zeroed and Rotation is ignored here.
            A.BodyProperties bodyProperties1 = new A.BodyProperties();
            A.ListStyle listStyle1 = new A.ListStyle();

            textBody1.Append(bodyProperties1);
            textBody1.Append(listStyle1);


            if (paragraphList.Count > 0)
            {

                A.EndParagraphRunProperties ep = new A.EndParagraphRunProperties()
                {
                    Language = "de-DE",
                    FontSize = 100,
                    Bold = false,
                    Italic = false,
                    Underline = A.TextUnderlineValues.None,
                    Dirty = false
                };



                foreach (PowerPointTextParagraph tp in paragraphList)
                {
                    A.Paragraph p = tp.Serializable();
                    p.Append(ep.CloneNode(true));
                    textBody1.Append(p);
                }

            }
            return textBody1;
        }
    }
}
