/*
 * Core activity DTO holding the Vorgang reference, address and contact, type, status, dates,
 * owner, the privacy flag, and the lists of users and info entries.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

/// <summary>
/// Grunddaten einer Aktivität (WflowAktivitaeten), wie sie angelegt und angezeigt wird.
/// </summary>
public class DtoAktivitaetBase
{
    public int AktivitaetenId { get; set; }

    public AktivitaetVorgangsart? Vorgang { get; set; }

    public string VorgangsNr { get; set; }

    public string VorgangsNr2 { get; set; }

    public string AdrNrGes { get; set; }

    public long? AnsprechpartnerId { get; set; }

    public int? ArtId { get; set; }

    public string Betreff { get; set; }

    public AktivitaetStatus? Status { get; set; }

    public DateTime? DatumWiedervorlage { get; set; }

    public DateTime? DatumZuErledigenBis { get; set; }

    public string EigentuemerId { get; set; }

    public bool? Privat { get; set; }

    public Anlagenart? Anlagenart { get; set; }

    /// <summary>
    /// Users and Infos start as empty arrays, so they are not null on a fresh object. These arrays
    /// have a fixed size, so the lists are replaced rather than added to.
    /// </summary>
    public IEnumerable<DtoUser> Users { get; set; } = Array.Empty<DtoUser>();

    public IEnumerable<DtoInfoEintrag> Infos { get; set; } = Array.Empty<DtoInfoEintrag>();
}
