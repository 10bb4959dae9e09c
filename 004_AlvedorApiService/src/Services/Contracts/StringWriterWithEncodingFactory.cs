/*
 * Factory for StringWriter instances; the encoding argument is optional and defaults to null.
 */
using System.Text;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IStringWriterWithEncodingFactory
    {
        StringWriter GetStringWriter(Encoding encoding = null);
    }
}
