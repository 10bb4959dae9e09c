namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// CR LF is first reduced to LF, so it is not doubled. A lone CR also becomes CR LF.
/// </summary>
internal static class LineEndingExtensions
{
    /// <summary>Vereinheitlicht Zeilenumbrüche auf CR LF, wie die Windows-Clients sie speichern.</summary>
    public static string NormalizeLineEndings(this string text)
        => text?.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n");
}
