namespace Alvedor.Api.Service.Extensions;

/// <summary>
/// Schreibweise von Namen (Spaltendefinitionen der Vorgangsanzeige: Eigenschaftsname → camelCase wie im JSON).
/// </summary>
public static class StringCaseExtensions
{
    /// <summary>Der Name mit kleinem Anfangsbuchstaben ("PositionNummer" → "positionNummer"); null und "" bleiben.</summary>
    public static string ToCamelCase(this string name)
        => string.IsNullOrEmpty(name) || char.IsLower(name[0]) ? name : char.ToLowerInvariant(name[0]) + name[1..];
}
