/*
 * Maps activity search fields to German display labels and to lowercase names derived from the
 * enum member names, in the same way as the other field mappers.
 */
using System.Collections.Generic;
using Alvedor.ElasticSearch.Library.Model.Enums;

namespace Alvedor.ElasticSearch.Library.Mapper;

public class FieldMapperAktivitaeten : FieldMapper<AktivitaetFelder>
{
    /// <summary>
    /// A fresh dictionary is built on each read. Only Benutzerfeld1 to Benutzerfeld10 have labels;
    /// the boolean Benutzerfeld11 to Benutzerfeld20 on DtoAktivitaet have no entry here. The
    /// all-fields entry uses the shared "-alle-" label.
    /// </summary>
    public override IDictionary<AktivitaetFelder, string> FelderLookup => new Dictionary<AktivitaetFelder, string>
    {
        { AktivitaetFelder.Alle, AlleText },
        { AktivitaetFelder.AktivitaetenId, "Aktivitaeten-Id" },
        { AktivitaetFelder.AdrNrGes, "Adress-Kürzel" },
        { AktivitaetFelder.Benutzerfeld1, "Benutzerfeld 1" },
        { AktivitaetFelder.Benutzerfeld2, "Benutzerfeld 2" },
        { AktivitaetFelder.Benutzerfeld3, "Benutzerfeld 3" },
        { AktivitaetFelder.Benutzerfeld4, "Benutzerfeld 4" },
        { AktivitaetFelder.Benutzerfeld5, "Benutzerfeld 5" },
        { AktivitaetFelder.Benutzerfeld6, "Benutzerfeld 6" },
        { AktivitaetFelder.Benutzerfeld7, "Benutzerfeld 7" },
        { AktivitaetFelder.Benutzerfeld8, "Benutzerfeld 8" },
        { AktivitaetFelder.Benutzerfeld9, "Benutzerfeld 9" },
        { AktivitaetFelder.Benutzerfeld10, "Benutzerfeld 10" },
        { AktivitaetFelder.Betreff, "Betreff" },
        { AktivitaetFelder.Selekt, "Selekt" },
        { AktivitaetFelder.InfoEintraege, "Info-Einträge" },
        { AktivitaetFelder.VorgangsNr, "VorgangsNr" },
        { AktivitaetFelder.VorgangsNr2, "VorgangsNr 2" },
    };

    /// <summary>
    /// Lowercases the enum member name with the current culture, e.g. Benutzerfeld10 gives
    /// "benutzerfeld10" and VorgangsNr2 gives "vorgangsnr2".
    /// </summary>
    public override string Name(AktivitaetFelder feld) => feld.ToString().ToLower();
}
