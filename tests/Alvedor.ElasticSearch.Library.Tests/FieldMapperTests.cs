/*
 * Checks FieldMapperFactory's mappers for the four field enums. Name must give the lowercase
 * document field name. A reflection test walks every value of each enum: each must be in
 * FelderLookup, and each except "Alle" must be a prefix of some lowercased property of its
 * document type, as the "feldname*" search needs. Asking for a mapper of a type without one must
 * throw an ArgumentException that names the type.
 */
using System;
using System.Linq;
using Alvedor.ElasticSearch.Library.Factories;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Enums;
using Xunit;

namespace Alvedor.ElasticSearch.Library.Tests;

/// <summary>
/// Die Query-Services holen den Feldnamen über FieldMapperFactory.GetMapper&lt;TFeld&gt;().Name(feld)
/// und suchen dann in "feldname*".
/// </summary>
public class FieldMapperTests
{
    private readonly FieldMapperFactory _factory = new();

    /// <summary>
    /// Each example expects the enum name lowercased, digits kept, e.g. Selekt2 gives "selekt2".
    /// </summary>
    [Theory]
    [InlineData(AdressenFelder.AdrNrGes, "adrnrges")]
    [InlineData(AdressenFelder.Strasse, "strasse")]
    [InlineData(AdressenFelder.Selekt2, "selekt2")]
    public void Adressen_feld_wird_auf_Dokumentfeld_abgebildet(AdressenFelder feld, string erwartet) =>
        Assert.Equal(erwartet, _factory.GetMapper<AdressenFelder>().Name(feld));

    [Theory]
    [InlineData(AktivitaetFelder.AktivitaetenId, "aktivitaetenid")]
    [InlineData(AktivitaetFelder.InfoEintraege, "infoeintraege")]
    [InlineData(AktivitaetFelder.VorgangsNr2, "vorgangsnr2")]
    public void Aktivitaeten_feld_wird_auf_Dokumentfeld_abgebildet(AktivitaetFelder feld, string erwartet) =>
        Assert.Equal(erwartet, _factory.GetMapper<AktivitaetFelder>().Name(feld));

    [Theory]
    [InlineData(ArchivFelder.ArchivFilesRevisionId, "archivfilesrevisionid")]
    [InlineData(ArchivFelder.HAdrNrGes3, "hadrnrges3")]
    [InlineData(ArchivFelder.DokumentTyp, "dokumenttyp")]
    public void Archiv_feld_wird_auf_Dokumentfeld_abgebildet(ArchivFelder feld, string erwartet) =>
        Assert.Equal(erwartet, _factory.GetMapper<ArchivFelder>().Name(feld));

    [Theory]
    [InlineData(ArtikelFelder.EanNr, "eannr")]
    [InlineData(ArtikelFelder.Kurztext, "kurztext")]
    [InlineData(ArtikelFelder.ZolltarifNr, "zolltarifnr")]
    public void Artikel_feld_wird_auf_Dokumentfeld_abgebildet(ArtikelFelder feld, string erwartet) =>
        Assert.Equal(erwartet, _factory.GetMapper<ArtikelFelder>().Name(feld));

    /// <summary>
    /// Jedes Feld (außer "Alle") trifft mit "feldname*" mindestens ein Feld seines Dokuments
    /// (z.B. Kurztext → kurztext1/kurztext2), und jedes Feld hat einen Anzeigenamen.
    /// </summary>
    [Theory]
    [InlineData(typeof(AdressenFelder), typeof(DtoAdresse))]
    [InlineData(typeof(AktivitaetFelder), typeof(DtoAktivitaet))]
    [InlineData(typeof(ArchivFelder), typeof(DtoArchiv))]
    [InlineData(typeof(ArtikelFelder), typeof(DtoArtikel))]
    public void Jedes_Feld_trifft_ein_Dokumentfeld_und_hat_einen_Anzeigenamen(Type feldTyp, Type dokumentTyp)
    {
        // The enum type is only known at run time from InlineData, so GetMapper is closed over it
        // with MakeGenericMethod and invoked by reflection.
        var mapper = typeof(FieldMapperFactory).GetMethod(nameof(FieldMapperFactory.GetMapper))!
            .MakeGenericMethod(feldTyp).Invoke(_factory, null)!;
        var name = mapper.GetType().GetMethod("Name")!;
        // FelderLookup is read as a non-generic IDictionary, so Contains is checked with the boxed
        // enum value.
        var lookup = (System.Collections.IDictionary)mapper.GetType().GetProperty("FelderLookup")!.GetValue(mapper)!;
        var dokumentFelder = dokumentTyp.GetProperties().Select(p => p.Name.ToLower()).ToList();

        foreach (var feld in Enum.GetValues(feldTyp))
        {
            Assert.True(lookup.Contains(feld), $"{feldTyp.Name}.{feld} fehlt in FelderLookup");
            // "Alle" must still be in the lookup but has no document field, so its prefix check is
            // skipped.
            if (feld.ToString() == "Alle")
                continue;
            var feldname = (string)name.Invoke(mapper, new[] { feld })!;
            // StartsWith mirrors the wildcard search: "kurztext" is satisfied by a property such
            // as kurztext1.
            Assert.Contains(dokumentFelder, f => f.StartsWith(feldname));
        }
    }

    [Fact]
    public void Unbekannter_Feldtyp_wirft()
    {
        // IndexHealth comes from the same enums namespace but is not one of the four field types,
        // and the message must name it.
        var ex = Assert.Throws<ArgumentException>(() => _factory.GetMapper<IndexHealth>());
        Assert.Contains(nameof(IndexHealth), ex.Message);
    }
}
