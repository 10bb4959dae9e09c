/*
 * Splits search input into feld:wert pairs and standalone terms, with quoted text allowed as
 * either value or term.
 */
using System.Text.RegularExpressions;

namespace Alvedor.Api.Service.Services.Wartungswesen.SpezialSuche;

internal static class WartungSpezialSucheBase
{
    public static readonly Regex SuchbegriffSplit = new Regex(
        @"(?<feld>[^\s]+?)\s*:\s*(""(?<wert>.+?)""|(?<wert>[^\s]+))|(""(?<begriff>.+?)""|(?<begriff>[^:\s]+))",
        RegexOptions.Compiled);
}
