/*
 * Flat detail view of one archive entry. It holds header data, folder, the main Vorgang and two
 * references, three address numbers, five user fields, creation and change audit, revisions and
 * further relations.
 */
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Archiv;

/// <summary>
/// Ein Archiveintrag mit allen Bezügen, Benutzerfeldern und den Revisionen der angefragten Datei.
/// </summary>
public class DtoArchivEintragDetails
{
    public int HeaderId { get; set; }
    public string Betreff { get; set; }
    public string Bemerkung { get; set; }
    public string DokumentTyp { get; set; }
    public int? OrdnerId { get; set; }
    public Bezugsart? HVorgangsArt { get; set; }
    public string HVorgangsNr { get; set; }
    /// <summary>
    /// Unlike HVorgangsArt and the HBezugsArt fields, this one is not nullable, so an entry without
    /// it reports the enum's zero value. DtoArchivBezug declares its HVorgangsArtWartung as
    /// nullable.
    /// </summary>
    public Anlagenart HVorgangsArtWartung { get; set; }
    public Bezugsart? HBezugsArt1 { get; set; }
    public string HBezugsNr1 { get; set; }
    public Bezugsart? HBezugsArt2 { get; set; }
    public string HBezugsNr2 { get; set; }
    public string HAdrNrGes1 { get; set; }
    public string HAdrNrGes2 { get; set; }
    public string HAdrNrGes3 { get; set; }
    public string Benutzerfeld1 { get; set; }
    public string Benutzerfeld2 { get; set; }
    public string Benutzerfeld3 { get; set; }
    public string Benutzerfeld4 { get; set; }
    public string Benutzerfeld5 { get; set; }
    public string ErstelltVon { get; set; }
    public DateTime? ErstelltAm { get; set; }
    public string GeaendertVon { get; set; }
    public DateTime? GeaendertAm { get; set; }

    /// <summary>
    /// Revisionen and WeitereBezuege start as empty collections, not null.
    /// </summary>
    public IEnumerable<DtoArchivEintragFile> Revisionen { get; set; } = [];

    public IEnumerable<DtoArchivRelation> WeitereBezuege { get; set; } = [];
}
