/*
 * Checks how DtoIndex splits an index name into its Index value and generation number, which names
 * it rejects, and how IndexHelper.IncrementIndex builds the next generation's name.
 */
using System;
using Alvedor.ElasticSearch.Library.Helper;
using Alvedor.ElasticSearch.Library.Model.Dto;
using Xunit;
using Index = Alvedor.ElasticSearch.Library.Model.Enums.Index;

namespace Alvedor.ElasticSearch.Library.Tests;

/// <summary>
/// Indexgenerationen heißen "alias_nummer" (z.B. "artikel_3"); der Alias ("artikel") zeigt auf eine davon.
/// </summary>
public class IndexNameTests
{
    /// <summary>
    /// Alias matching ignores case ("Adressen_12" and "artikel" both resolve), and a bare alias
    /// with no suffix counts as generation 0.
    /// </summary>
    [Theory]
    [InlineData("artikel", Index.Artikel, 0)]
    [InlineData("Adressen_12", Index.Adressen, 12)]
    [InlineData("aktivitaeten_3", Index.Aktivitaeten, 3)]
    public void DtoIndex_liest_Index_und_Nummer_aus_dem_Namen(string name, Index index, int nummer)
    {
        var dto = new DtoIndex { Name = name };
        Assert.Equal(index, dto.Index);
        Assert.Equal(nummer, dto.Nummer);
    }

    /// <summary>
    /// The exception only surfaces when Nummer is read. The rows cover a null name, two suffixes, a
    /// non-numeric suffix and an alias that matches no Index value.
    /// </summary>
    [Theory]
    [InlineData(null, typeof(ArgumentNullException))]
    [InlineData("archiv_1_2", typeof(ArgumentException))]
    [InlineData("archiv_neu", typeof(ArgumentException))]
    [InlineData("kunden_1", typeof(ArgumentException))]
    public void DtoIndex_mit_ungueltigem_Namen_wirft(string name, Type exceptionTyp) =>
        Assert.Throws(exceptionTyp, () => new DtoIndex { Name = name }.Nummer);

    /// <summary>
    /// The suffix is incremented as a number, so adressen_9 becomes adressen_10, and a name without
    /// a suffix starts at _1.
    /// </summary>
    [Theory]
    [InlineData("artikel", "artikel_1")]
    [InlineData("artikel_1", "artikel_2")]
    [InlineData("adressen_9", "adressen_10")]
    public void IncrementIndex_liefert_die_naechste_Generation(string name, string erwartet) =>
        Assert.Equal(erwartet, IndexHelper.IncrementIndex(name));
}
