namespace Alvedor.ElasticSearch.Library.Helper;

internal static class IndexHelper
{
    /// <summary>
    /// Liefert den Namen der nächsten Index-Generation: "artikel" → "artikel_1", "artikel_4" → "artikel_5".
    /// </summary>
    internal static string IncrementIndex(string indexName)
    {
        var trenner = indexName.LastIndexOf('_');
        return trenner < 0
            ? $"{indexName}_1"
            : $"{indexName[..trenner]}_{GetNummer(indexName) + 1}";
    }

    /// <summary>
    /// Liefert die Generationsnummer eines Indexnamens ("adressen_12" → 12), ohne Nummer 0.
    /// </summary>
    internal static int GetNummer(string indexName)
    {
        var trenner = indexName.LastIndexOf('_');
        return trenner >= 0 && int.TryParse(indexName[(trenner + 1)..], out var nummer) ? nummer : 0;
    }
}
