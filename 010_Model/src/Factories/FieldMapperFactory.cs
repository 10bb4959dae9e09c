/*
 * Hands out the field mapper for a field enum type from a static table keyed by the enum's Type,
 * holding one shared mapper per type. The stored object is cast to IFieldMapper<TFeld>, and a type
 * without an entry raises ArgumentException.
 */
using System;
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Factories.Contracts;
using Alvedor.ElasticSearch.Library.Mapper;
using Alvedor.ElasticSearch.Library.Mapper.Contracts;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Factories;

public class FieldMapperFactory : IFieldMapperFactory
{
    /// <summary>
    /// Static, so every factory instance returns the same mapper objects; the table is only read
    /// after the static initializer has run.
    /// </summary>
    private static readonly Dictionary<Type, object> Mappers = new()
    {
        { typeof(AdressenFelder), new FieldMapperAdressen() },
        { typeof(AktivitaetFelder), new FieldMapperAktivitaeten() },
        { typeof(ArchivFelder), new FieldMapperArchiv() },
        { typeof(ArtikelFelder), new FieldMapperArtikel() },
    };

    public IFieldMapper<TFeld> GetMapper<TFeld>() where TFeld : struct =>
        Mappers.TryGetValue(typeof(TFeld), out var mapper)
            ? (IFieldMapper<TFeld>)mapper
            : throw new ArgumentException($"Für den Feldtyp '{typeof(TFeld).Name}' existiert kein FieldMapper.");
}
