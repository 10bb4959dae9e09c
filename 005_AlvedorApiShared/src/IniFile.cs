/*
 * Declares a contract for looking up a named value within a section of the file at a given path.
 */
using Alvedor.Api.Shared;

namespace Alvedor.Api.Shared
{
    public interface IIniHelper
    {
        string GetIniValue(string path, string section, string valueName);
    }
}
