namespace Alvedor.ElasticSearch.Library.Mapper.Contracts;

/// <summary>
/// Bildet die Feld-Enums einer Suche auf die Feldnamen der Elastic-Dokumente ab.
/// </summary>
public interface IFieldMapper<TFeld>
    where TFeld : struct
{
    /// <summary>Name des Feldes im Elastic-Dokument.</summary>
    string Name(TFeld feld);
}
