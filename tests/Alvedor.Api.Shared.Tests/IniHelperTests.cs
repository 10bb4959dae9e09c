/*
 * Writes INI text to a temporary file in Latin-1 and reads single values back through IIniHelper.
 * The cases cover letter case, duplicate sections, quoting, values that contain '=' or ';', and
 * lookups that find nothing.
 */
using System.IO;
using System.Text;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Contracts;
using Xunit;

namespace Alvedor.Api.Shared.Tests;

/// <summary>
/// bnContrl.ini wird als ISO-8859-1 gelesen; Sektionen und Schlüssel ohne Groß-/Kleinschreibung,
/// der erste Treffer gilt, fehlt etwas, kommt "".
/// </summary>
public class IniHelperTests
{
    /// <summary>
    /// [ALVEDOR] and [alvedor] are the same section when case is ignored. WartungV2 appears in both
    /// of them, Pfad only in the second.
    /// </summary>
    private const string BnContrlIni = """
        ; bnContrl.ini
        [Allgemein]
        LicServer = lic.example:8080
        [ALVEDOR]
        WartungV2=1
        Firma="Müller & Söhne"
        =OhneName
        [alvedor]
        WartungV2=0
        Pfad=SQL:Server=db;Database=bn
        """;

    [Theory]
    [InlineData("Allgemein", "LicServer", "lic.example:8080")]
    [InlineData("ALLGEMEIN", "licserver", "lic.example:8080")]
    [InlineData("ALVEDOR", "WartungV2", "1")]
    [InlineData("alvedor", "Firma", "Müller & Söhne")]
    [InlineData("Alvedor", "Pfad", "SQL:Server=db;Database=bn")]
    [InlineData("ALVEDOR", "LicServer", "")]
    [InlineData("Fehlt", "WartungV2", "")]
    [InlineData("ALVEDOR", "", "")]
    public void Liest_Wert_aus_bnContrl_ini(string section, string key, string erwartet)
    {
        Assert.Equal(erwartet, Lies(BnContrlIni, section, key));
    }

    [Fact]
    public void Leere_Datei_liefert_leeren_Text()
    {
        Assert.Equal("", Lies("; nur Kommentar", "Allgemein", "LicServer"));
    }

    private static string Lies(string inhalt, string section, string key)
    {
        // GetTempFileName creates an empty file, which is then overwritten. The finally block
        // deletes it even when reading throws.
        var pfad = Path.GetTempFileName();
        try
        {
            File.WriteAllText(pfad, inhalt, Encoding.Latin1);
            IIniHelper iniHelper = new IniHelper();
            return iniHelper.GetIniValue(pfad, section, key);
        }
        finally
        {
            File.Delete(pfad);
        }
    }
}
