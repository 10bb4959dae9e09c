/*
 * Base for the per-index field mappers: each subclass gives its field enum a display-label lookup
 * and a name function, and can reuse the shared all-fields label.
 */
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Mapper.Contracts;

namespace Alvedor.ElasticSearch.Library.Mapper;

public abstract class FieldMapper<TFeld> : IFieldMapper<TFeld>
    where TFeld : struct
{
    protected const string AlleText = "-alle-";

    public abstract IDictionary<TFeld, string> FelderLookup { get; }

    public abstract string Name(TFeld feld);
}
