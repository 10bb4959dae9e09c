/*
 * Maps article search fields to German display labels and to lowercase names derived from the enum
 * member names.
 */
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Mapper;

public class FieldMapperArtikel : FieldMapper<ArtikelFelder>
{
    /// <summary>
    /// Built anew on each read. Several labels group or rename document fields: Benutzer stands for
    /// the user fields shown as "Benutzerfelder", Kurztext for both short texts, and Bereich is
    /// shown as "Katalog".
    /// </summary>
    public override IDictionary<ArtikelFelder, string> FelderLookup => new Dictionary<ArtikelFelder, string>
    {
        {ArtikelFelder.Alle, AlleText},
        {ArtikelFelder.Artikelnummer, "Artikelnummer"},
        {ArtikelFelder.AlternativNr, "AlternativNr"},
        {ArtikelFelder.AnbindNr, "AnbindNr"},
        {ArtikelFelder.Benutzer, "Benutzerfelder"},
        {ArtikelFelder.Bereich, "Katalog"},
        {ArtikelFelder.EanNr, "EanNr"},
        {ArtikelFelder.Herstnummer, "HerstellerNr"},
        {ArtikelFelder.Hersttype, "HerstellerType"},
        {ArtikelFelder.Hauptwarengruppe, "Hauptwarengruppe"},
        {ArtikelFelder.Katalogseite, "Katalogseite"},
        {ArtikelFelder.Kurztext, "Kurztext 1/2"},
        {ArtikelFelder.LieferantenId, "LieferantenId"},
        {ArtikelFelder.Matchcode, "Matchcode"},
        {ArtikelFelder.Revnummer, "RevNr"},
        {ArtikelFelder.Schluessel, "Schlüssel"},
        {ArtikelFelder.Warengruppe, "Warengruppe"},
        {ArtikelFelder.ZolltarifNr, "ZolltarifNr"},
    };

    /// <summary>
    /// Lowercases with the current culture, e.g. AnbindNr gives "anbindnr", the same as
    /// DtoArtikel's Anbindnr property lowercased.
    /// </summary>
    public override string Name(ArtikelFelder feld) => feld.ToString().ToLower();
}
