/*
 * One text paragraph, made of content, a font and an integer alignment code, turned into a
 * DrawingML paragraph by Serializable. Its paragraph properties always carry the alignment and a
 * line spacing taken from the font size. A run holding the font's run properties and the text is
 * added only when Content is non-empty.
 */
using System;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;

namespace evrilix.ListLabel.Export.PowerPoint.Properties
{
    public class PowerPointTextParagraph
    {
        public PowerPointPropertyFont PropertyFont { get; set; }

        
        public string Content
        {

            get;
            set;
       
            
        }

        public int TextAlignment
        {
            get; set;
    
        }

        public PowerPointTextParagraph()
        {
            this.PropertyFont = new PowerPointPropertyFont();
        }


        public DocumentFormat.OpenXml.Drawing.Paragraph Serializable()
        {
            DocumentFormat.OpenXml.Drawing.Paragraph o = new DocumentFormat.OpenXml.Drawing.Paragraph();


            TextAlignmentTypeValues talign;
            // 1 is left, 2 center and 3 right; 0, the default, and any other value fall back to
            // left.
            switch (TextAlignment)
            {
                case 1:
                    talign = TextAlignmentTypeValues.Left;
                    break;
                case 2:
                    talign = TextAlignmentTypeValues.Center;
                    break;
                case 3:
                    talign = TextAlignmentTypeValues.Right;
                    break;
                default:
                    talign = TextAlignmentTypeValues.Left;
                    break;
            }


            DocumentFormat.OpenXml.Drawing.ParagraphProperties p = new DocumentFormat.OpenXml.Drawing.ParagraphProperties() { Alignment = talign };
            LineSpacing l = new LineSpacing();
            // The points spacing is in hundredths of a point and equals FontSize, so the default
            // 360 gives 3.6 pt, the same as the text size.
            SpacingPoints s = new SpacingPoints()
            {
                Val = Convert.ToInt32(this.PropertyFont.FontSize)
            };
            l.Append(s);
            p.Append(l);
            o.Append(p);

            // Null or empty content gives a paragraph with properties only;
            // PowerPointPropertyParagraphs then adds the end-paragraph properties.
            if (!string.IsNullOrEmpty(Content))
            {

                Run r = new Run();
                RunProperties  rp = this.PropertyFont.CreatePowerPointFont();



                Text t = new Text();
                t.Text = Content;

                // The run properties go before the text, as the run schema requires.
                r.Append(rp);
                r.AppendChild(t);

                o.Append(r);
            }


            

            return o;
        }
    }
}
