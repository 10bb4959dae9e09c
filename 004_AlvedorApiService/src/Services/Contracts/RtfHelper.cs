/*
 * Declares a synchronous conversion of an RTF string into plain text.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRtfHelper
    {
        string ConvertRtfToPlainText(string rtf);
    }
}
