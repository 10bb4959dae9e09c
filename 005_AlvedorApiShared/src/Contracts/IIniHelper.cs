/*
 * Contract for reading one named value from an INI file section.
 */
namespace Alvedor.Api.Shared.Contracts;

public interface IIniHelper
{
    public string GetIniValue(string path, string section, string valueName);
}
