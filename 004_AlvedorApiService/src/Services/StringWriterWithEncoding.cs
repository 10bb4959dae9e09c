using System.IO;
using System.Text;

namespace Alvedor.Api.Service.Services
{
    /// <summary>
    /// Custom StringWriter. 
    /// Da <see cref="XmlWriter"/> das Encoding anhand des <see cref="StringWriter.Encoding"/> abfragt und in den XML-Header reinschreibt.
    /// StringWriter hardcoded aber UTF-16 obwohl wir es überschreiben wollen per <see cref="System.Xml.XmlWriterSettings"/> und <see cref="XmlWriter.Create(TextWriter, System.Xml.XmlWriterSettings)"/>
    /// </summary>
    public class StringWriterWithEncoding : StringWriter
    {
        /// <summary>
        /// Stays null with the parameterless constructor or a null argument; Encoding then falls
        /// back to the StringWriter default, which is UTF-16.
        /// </summary>
        private readonly Encoding _encoding;

        public StringWriterWithEncoding()
        {
        }

        public StringWriterWithEncoding(Encoding encoding)
        {
            _encoding = encoding;
        }

        /// <inheritdoc cref="StringWriter.Encoding"/>
        public override Encoding Encoding => _encoding ?? base.Encoding;
    }
}
