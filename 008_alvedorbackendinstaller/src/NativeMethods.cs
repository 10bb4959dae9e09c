using System.IO;
using Alvedor.Api.Shared;

namespace Alvedor.Backend.Installer;

/// <summary>
/// Lesen von ini-Dateien (bnContrl.ini, Bnwinlocal.ini) über den IniHelper des Backends.
/// </summary>
internal static class NativeMethods
{
    /// <summary>Der Wert von <paramref name="key"/> in <paramref name="section"/>; "" wenn Datei, Abschnitt oder Schlüssel fehlen (wie GetPrivateProfileString).</summary>
    public static string GetIniValue(string section, string key, string path)
    {
        // The existence check makes a missing file return "" before IniHelper is called.
        return File.Exists(path) ? new IniHelper().GetIniValue(path, section, key) : string.Empty;
    }
}
