/*
 * Describes a type of activity. It holds a name, two colours, a default Betreff, a label for each
 * of the twenty Benutzerfeld slots, formats for the first ten, and checklist and archive settings.
 * Through its collections a type reaches the activities of that type, its group and user
 * assignments, and the automatic activities that use it. Rechte is a plain string that nothing in
 * this class interprets.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Aktivitaet;

namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowArten
{
    /// <summary>
    /// All four collections start as empty HashSets, so rows can be added to a new type straight
    /// away.
    /// </summary>
    public WflowArten()
    {
        Aktivitaeten = new HashSet<WflowAktivitaeten>();
        Gruppen = new HashSet<WflowArtGruppen>();
        Users = new HashSet<WflowArtUsers>();
        AutoAktivitaeten = new HashSet<WflowAutoAktivitaeten>();
    }

    #region eigene Felder

    public int ArtId { get; set; }
    public string? Art { get; set; }
    public int? HintergrundFarbe { get; set; }
    public int? TextFarbe { get; set; }
    public string? Betreff { get; set; }
    public ArtTerminAktivitaet? TerminAktivitaet { get; set; }
    /// <summary>
    /// Numbered like the Benutzerfeld1 to Benutzerfeld20 slots on WflowAktivitaeten and
    /// WflowAutoAktivitaeten; there are twenty labels but only ten formats.
    /// </summary>
    public string? Benutzerfeld1Bezeichnung { get; set; }
    public string? Benutzerfeld2Bezeichnung { get; set; }
    public string? Benutzerfeld3Bezeichnung { get; set; }
    public string? Benutzerfeld4Bezeichnung { get; set; }
    public string? Benutzerfeld5Bezeichnung { get; set; }
    public string? Benutzerfeld6Bezeichnung { get; set; }
    public string? Benutzerfeld7Bezeichnung { get; set; }
    public string? Benutzerfeld8Bezeichnung { get; set; }
    public string? Benutzerfeld9Bezeichnung { get; set; }
    public string? Benutzerfeld10Bezeichnung { get; set; }
    public string? Benutzerfeld11Bezeichnung { get; set; }
    public string? Benutzerfeld12Bezeichnung { get; set; }
    public string? Benutzerfeld13Bezeichnung { get; set; }
    public string? Benutzerfeld14Bezeichnung { get; set; }
    public string? Benutzerfeld15Bezeichnung { get; set; }
    public string? Benutzerfeld16Bezeichnung { get; set; }
    public string? Benutzerfeld17Bezeichnung { get; set; }
    public string? Benutzerfeld18Bezeichnung { get; set; }
    public string? Benutzerfeld19Bezeichnung { get; set; }
    public string? Benutzerfeld20Bezeichnung { get; set; }
    public string? FormularPfad { get; set; }
    /// <summary>
    /// A bool? here but an int? on WflowAktivitaeten, so moving a value between them needs a
    /// conversion.
    /// </summary>
    public bool? CheckListe { get; set; }
    public short? AutoArchivierung { get; set; }
    public long? ArchivOrdnerId { get; set; }
    /// <summary>
    /// Formats exist only for slots 1 to 10, which are text slots on WflowAktivitaeten; the flag
    /// slots 11 to 20 have labels but no format.
    /// </summary>
    public BenutzerFeldFormat? BenutzerFeld1Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld2Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld3Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld4Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld5Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld6Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld7Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld8Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld9Format { get; set; }
    public BenutzerFeldFormat? BenutzerFeld10Format { get; set; }

    #endregion

    public string? Rechte { get; set; }

    /// <summary>
    /// Holds WflowAktivitaeten, which refer back through ArtId and Art. AutoAktivitaeten holds
    /// WflowAutoAktivitaeten in the same way.
    /// </summary>
    public ICollection<WflowAktivitaeten> Aktivitaeten { get; set; }
    public ICollection<WflowArtGruppen> Gruppen { get; set; }
    public ICollection<WflowArtUsers> Users { get; set; }
    public ICollection<WflowAutoAktivitaeten> AutoAktivitaeten { get; set; }
}
