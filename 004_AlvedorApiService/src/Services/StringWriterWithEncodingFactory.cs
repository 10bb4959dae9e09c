using System.Text;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services;

/// <summary>
/// StringWriter, die die gewünschte Kodierung angeben (z. B. für die XML-Deklaration); ohne Angabe UTF-8.
/// </summary>
internal class StringWriterWithEncodingFactory : IStringWriterWithEncodingFactory
{
    /// <summary>
    /// Each call returns a new writer, which the caller disposes. A null encoding means UTF-8.
    /// </summary>
    public StringWriter GetStringWriter(Encoding encoding = null) => new StringWriterWithEncoding(encoding ?? Encoding.UTF8);
}
