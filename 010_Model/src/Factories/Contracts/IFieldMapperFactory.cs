using Alvedor.ElasticSearch.Library.Mapper.Contracts;

namespace Alvedor.ElasticSearch.Library.Factories.Contracts;

public interface IFieldMapperFactory
{
    /// <summary>Liefert den FieldMapper zum Feld-Enum <typeparamref name="TFeld"/>.</summary>
    IFieldMapper<TFeld> GetMapper<TFeld>() where TFeld : struct;
}
