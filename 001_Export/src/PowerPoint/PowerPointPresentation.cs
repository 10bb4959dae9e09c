/*
 * Wraps one presentation document written to a save path and routes each export object onto that
 * document's current slide. The first AddNewSlide call creates the presentation with the given
 * page size. Later calls only add a slide with an animation value, so the width and height passed
 * to them are ignored. Each Insert method rejects null and then hands the object to the current
 * slide. SavePresentation closes the document to finish the output.
 */
using System;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Presentation;
using evrilix.ListLabel.Export.PowerPoint;
using DocumentFormat.OpenXml.Packaging;

namespace evrilix.ListLabel.Export.PowerPoint
{
    public class PowerPointPresentation : IDisposable
    {
        private OpenXMLPresentationDocument _document;
        private bool _disposed;

        public string FilePath
        {
            get { return Document.Path; }
        }

        private OpenXMLPresentationDocument Document
        {
            get
            {
                return _document;
            }
            set
            {
                _document = value;
            }
        }

        public PowerPointPresentation(string savePath)
        {
            Document = new OpenXMLPresentationDocument(savePath);
        }

        /// <summary>
        /// Saving and closing are a single step here, performed through ClosePresentation.
        /// </summary>
        public void SavePresentation()
        {
            Document.ClosePresentation();
        }

        public void AddNewSlide(double pageWidth, double pageHeight, int animation)
        {
            if (!Document.IsInitialized)
                Document.CreatePresentation(pageWidth,pageHeight,animation);
            else
                Document.AddNewSlide(animation);
        }

        /// <summary>
        /// Returns the part of the slide currently being filled; image serialization needs a slide
        /// part to attach its image data to.
        /// </summary>
        public SlidePart GetSlidePart()
        {
            return Document.CurrentSlidePart;
        }

        /// <summary>
        /// A null argument throws before the current slide is touched, so nothing is appended.
        /// </summary>
        public void InsertShape(PowerPointShape shape)
        {
            if (shape == null)
            {
                throw new ArgumentNullException("Shape is invalid");
            }
            Document.CurrentSlide.InsertShape(shape);
        }

        public void InsertTextArea(PowerPointTextBox textArea)
        {
            if (textArea == null)
            {
                throw new ArgumentNullException("Textbox is invalid");
            }
            Document.CurrentSlide.InsertTextarea(textArea);
        }

        public void InsertLine(PowerPointLine line)
        {
            if (line == null)
            {
                throw new ArgumentNullException("Line is invalid");
            }
            Document.CurrentSlide.InsertLine(line);
        }

        public void InsertImage(PowerPointImage image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("Image is invalid");
            }
            Document.CurrentSlide.InsertImage(image);
        }

        public void InsertTable(PowerPointTable table)
        {
            if (table == null)
            {
                throw new ArgumentNullException("Image is invalid");
            }
            Document.CurrentSlide.InsertTable(table);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. The document is released only when
        /// disposing is true, which is the case for the public Dispose.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    if (Document != null)
                    {
                        Document.Dispose();
                    }
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
