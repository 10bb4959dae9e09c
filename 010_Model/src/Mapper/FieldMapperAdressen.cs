/*
 * Maps address search fields to German display labels for selection and to lowercase names taken
 * from the enum member names.
 */
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Mapper;

public class FieldMapperAdressen : FieldMapper<AdressenFelder>
{
    /// <summary>
    /// The getter builds a new dictionary on every access, so a caller's changes to the returned
    /// map are not kept, and repeated reads allocate again.
    /// </summary>
    public override IDictionary<AdressenFelder, string> FelderLookup => new Dictionary<AdressenFelder, string>
    {
        { AdressenFelder.Alle, AlleText },
        { AdressenFelder.AdrNrGes, "Adress-Kürzel" },
        { AdressenFelder.Name, "Name" },
        { AdressenFelder.Vorname, "Vorname" },
        { AdressenFelder.Zusatz, "Zusatz" },
        { AdressenFelder.Anrede, "Anrede" },
        { AdressenFelder.Strasse, "Straße" },
        { AdressenFelder.Plz, "PLZ" },
        { AdressenFelder.Ort, "Ort" },
        { AdressenFelder.Land, "Land" },
        { AdressenFelder.Kontakte, "Kontakte (Tel.Nr/E-Mail)" },
        { AdressenFelder.Hinweis, "Hinweis" },
        { AdressenFelder.Selekt1, "Selekt 1" },
        { AdressenFelder.Selekt2, "Selekt 2" },
    };

    /// <summary>
    /// Lowercases the enum member name with the current culture, e.g. AdressenFelder.AdrNrGes gives
    /// "adrnrges" and Selekt2 gives "selekt2".
    /// </summary>
    public override string Name(AdressenFelder feld) => feld.ToString().ToLower();
}
