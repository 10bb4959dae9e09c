using System.Linq.Expressions;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

/// <summary>
/// Holds one expression per archive reference field for an entity type. Fields a service leaves
/// unset fall back to LeerOderSonstiges or an empty string. HauptBezug1Nummer, HauptBezug2Nummer
/// and Hauptadresse1 to 3 have no default and stay null.
/// </summary>
internal class ArchivBezugEntityMapping<TEntity>
{
    /// <summary>
    /// Der Ausdruck für die Hauptvorgangsart.
    /// </summary>
    public Expression<Func<TEntity, Hauptbezugsart>> HauptVorgangArt { get; set; } = _ => Hauptbezugsart.LeerOderSonstiges;

    /// <summary>
    /// Der Ausdruck für die Hauptvorgangsnummer.
    /// </summary>
    public Expression<Func<TEntity, string>> HauptVorgangNummer { get; set; } = _ => string.Empty;

    /// <summary>
    /// Der Ausdruck für den ersten Bezug.
    /// </summary>
    public Expression<Func<TEntity, Bezugsart>> HauptBezug1Art { get; set; } = _ => Bezugsart.LeerOderSonstiges;

    /// <summary>
    /// Der Ausdruck für den ersten Bezug.
    /// </summary>
    public Expression<Func<TEntity, string>> HauptBezug1Nummer { get; set; }

    /// <summary>
    /// Der Ausdruck für den zweiten Bezug.
    /// </summary>
    public Expression<Func<TEntity, Bezugsart>> HauptBezug2Art { get; set; } = _ => Bezugsart.LeerOderSonstiges;

    /// <summary>
    /// Der Ausdruck für den zweite Bezug.
    /// </summary>
    public Expression<Func<TEntity, string>> HauptBezug2Nummer { get; set; }

    /// <summary>
    /// Unless set, this yields Anlagenart.Reinigung for every entity, never null, despite the
    /// nullable type.
    /// </summary>
    public Expression<Func<TEntity, Anlagenart?>> HVorgangsArtWartung { get; set; } = _ => Anlagenart.Reinigung;

    /// <summary>
    /// Der Ausdruck für die Hauptadresse.
    /// </summary>
    public Expression<Func<TEntity, string>> Hauptadresse1 { get; set; }

    /// <summary>
    /// Der Ausdruck für die zweite Hauptadresse.
    /// </summary>
    public Expression<Func<TEntity, string>> Hauptadresse2 { get; set; }

    /// <summary>
    /// Der Ausdruck für die dritte Hauptadresse.
    /// </summary>
    public Expression<Func<TEntity, string>> Hauptadresse3 { get; set; }
}
