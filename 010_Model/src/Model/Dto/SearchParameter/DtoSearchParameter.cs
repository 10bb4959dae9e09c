/*
 * Generic search request shared by all indexes, tying result document type, field enum and
 * restriction type together. It holds term, optional field, restriction, fixed index and paging.
 */
using System;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;

public abstract class DtoSearchParameter<TResult, TFeld, TCondition>
    where TResult : DtoDocument
    where TFeld : struct
{
    /// <summary>
    /// Result count used unless Count is set.
    /// </summary>
    private const int DefaultMaxResultSize = 250;

    /// <summary>
    /// The index is fixed per subclass through this constructor and cannot change later.
    /// </summary>
    protected DtoSearchParameter(Index index)
    {
        Index = index;
    }

    public string Suchbegriff { get; set; } = null;
    /// <summary>
    /// Nullable so no field can be given.
    /// </summary>
    public TFeld? Feld { get; set; }
    public TCondition Einschraenkung { get; set; }
    public Index Index { get; }

    public int Count { get; set; } = DefaultMaxResultSize;
    public int Offset { get; set; } = 0;
}
