/*
 * Names the article fields as enum members, numbered from 0 in declaration order.
 */
namespace Alvedor.ElasticSearch.Library.Model.Enums
{
    public enum ArtikelFelder
    {
        /// <summary>
        /// Alle is value 0, so it is also the default field.
        /// </summary>
        Alle,
        AlternativNr,
        AnbindNr,
        Artikelnummer,
        Benutzer,
        Bereich,
        EanNr,
        Herstnummer,
        Hersttype,
        Hauptwarengruppe,
        Katalogseite,
        Kurztext,
        LieferantenId,
        Matchcode,
        Revnummer,
        Schluessel,
        Warengruppe,
        ZolltarifNr
    }
}
