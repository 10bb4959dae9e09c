namespace Alvedor.Api.Model.Entities;

/// <summary>
/// Generische Schnittstelle für Entitaeten mit Bezeichnung
/// </summary>
public interface INameable
{
    /// <summary>
    /// The explicit public modifier is redundant on an interface member; the property stays
    /// abstract.
    /// </summary>
    public string Bezeichnung { get; set; }
}
