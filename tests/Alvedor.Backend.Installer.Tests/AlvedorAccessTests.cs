/*
 * Checks how AlvedorAccess reads two ini files: the WebLizenz switch in BnContrl.ini, and the
 * application path in Bnwinlocal.ini, along with finding that file in a folder. Each case writes
 * its ini text into a fresh TempFolder, so lines end in CRLF and the files are deleted afterwards.
 * The access object is built with a null constructor argument, and these tests pass it only paths.
 */
using System.IO;
using Xunit;

namespace Alvedor.Backend.Installer.Tests;

public class AlvedorAccessTests
{
    private readonly AlvedorAccess _access = new AlvedorAccess(null);

    /// <summary>
    /// Section and key names and the value match regardless of case. Any other value gives false,
    /// and the same key under a different section does not count.
    /// </summary>
    [Theory]
    [InlineData("[ALVEDOR]\nbnCCNeu=WebLizenz\n", true)]
    [InlineData("[alvedor]\nBNCCNEU=weblizenz\n", true)]
    [InlineData("[ALVEDOR]\nbnCCNeu=Lokal\n", false)]
    [InlineData("[Allgemein]\nbnCCNeu=WebLizenz\n", false)]
    public void WebLicenseEnabled_ReadsBnCCNeu(string ini, bool expected)
    {
        using var folder = new TempFolder();
        Assert.Equal(expected, _access.WebLicenseEnabled(folder.Write("BnContrl.ini", ini)));
    }

    [Fact]
    public void WebLicenseEnabled_MissingIni_IsOff()
    {
        // The folder "fehlt" is never created, so a file that does not exist must give false
        // rather than throw.
        Assert.False(_access.WebLicenseEnabled(Path.Combine(Path.GetTempPath(), "fehlt", "BnContrl.ini")));
    }

    /// <summary>
    /// When there is an AppPathsUNC entry, its UNC side wins over StartUp/AppPath. Entries are
    /// "drive|UNC" pairs split by ';'. The second case expects the trailing backslash dropped, and
    /// the third expects the first pair's UNC trimmed of spaces.
    /// </summary>
    [Theory]
    [InlineData("[StartUp]\nAppPath=C:\\BNWIN\n", "C:\\BNWIN")]
    [InlineData("[UNC]\nAppPathsUNC=B:\\BNWIN|\\\\SERVER\\Bnwin\\;\n[StartUp]\nAppPath=B:\\BNWIN\n", "\\\\SERVER\\Bnwin")]
    [InlineData("[UNC]\nAppPathsUNC=B:\\BNWIN| \\\\SERVER\\Daten ;C:\\X|\\\\Y\\Z;\n", "\\\\SERVER\\Daten")]
    public void GetApplicationPath_PrefersUncPath(string ini, string expected)
    {
        using var folder = new TempFolder();
        Assert.Equal(expected, _access.GetApplicationPath(folder.Write("Bnwinlocal.ini", ini)));
    }

    [Fact]
    public void GetBnwinLocalIniPath_OnlyWhereTheIniExists()
    {
        using var folder = new TempFolder();
        // Both a folder without the file and a null folder give null.
        Assert.Null(_access.GetBnwinLocalIniPath(folder.Path));
        Assert.Null(_access.GetBnwinLocalIniPath(null));

        string ini = folder.Write("Bnwinlocal.ini", "[StartUp]\nAppPath=C:\\BNWIN\n");
        Assert.Equal(ini, _access.GetBnwinLocalIniPath(folder.Path));
    }
}
