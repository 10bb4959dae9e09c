/*
 * Describes one search index by name, document count, alias role, health and size. It derives the
 * index kind and number from the name on every read of Index or Nummer.
 */
using System;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto;

public class DtoIndex
{
    public string Name { get; set; }
    public long Count { get; set; }
    public bool AliasTarget { get; set; }
    public IndexHealth Health { get; set; }
    public string Size { get; set; }
    /// <summary>
    /// Both properties reparse Name on each access and throw if Name is invalid.
    /// </summary>
    public Index Index => ParseIndexName().IndexName;
    public int Nummer => ParseIndexName().Nummer;

    private (Index IndexName, int Nummer) ParseIndexName()
    {
        // Empty, null or whitespace names throw ArgumentNullException.
        if (string.IsNullOrWhiteSpace(Name))
            throw new ArgumentNullException(nameof(Name), "Der IndexName darf nicht leer oder NULL sein.");

        // A name without an underscore is parsed case-insensitively as an Index member with number
        // 0, e.g. "artikel" gives (Artikel, 0).
        if (Name.Contains("_") == false)
            return (IndexName: (Index)Enum.Parse(typeof(Index), Name, true), Nummer: 0);

        // With an underscore, exactly two parts are required, e.g. "Archiv_3" gives (Archiv, 3),
        // while "Archiv_3_1" throws.
        var splitIndexName = Name.Split(new[] { '_' });
        if (splitIndexName.Length != 2)
            throw new ArgumentException($"Der Indexname muss genau ein Leerzeichen als Trenner enthalten", nameof(Name));

        var indexName = splitIndexName[0];

        // A non-numeric suffix such as in "Archiv_x" throws ArgumentException.
        if (!int.TryParse(splitIndexName[1], out int nummer))
            throw new ArgumentException("Der Indexname muss mit einer gültigen Zahl enden.", nameof(Name));

        return (IndexName: (Index)Enum.Parse(typeof(Index), indexName, true), Nummer: nummer);
    }

}
