/*
 * Key values of one activity: id, subject, process link, current owner, privacy, deadline, reply
 * kind and appointment data. Alongside them are VorherigerEigentuemer and the Bisherig fields for
 * type, address, contact person, priority and status.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;
public class DtoAktivitaetProperties
{
    public string AktuellerEigentuemer { get; set; }
    public string VorherigerEigentuemer { get; set; }
    public AktivitaetVorgangsart Vorgang { get; set; }
    public string VorgangsNr { get; set; }
    public string VorgangsNr2 { get; set; }
    public bool IsTerminaktivitaet { get; set; }
    /// <summary>
    /// Nullable, so an activity without an appointment carries null here.
    /// </summary>
    public int? TerminId { get; set; }
    public int? BisherigeArt { get; set; }
    public string BisherigeAdresse { get; set; }
    public long? BisherigerAnsprechpartner { get; set; }
    /// <summary>
    /// Typed as the WflowPrioritaeten entity rather than an id or an enum, unlike the other
    /// Bisherig fields.
    /// </summary>
    public WflowPrioritaeten BisherigePrioritaet { get; set; }
    public AktivitaetStatus? BisherigerStatus { get; set; }
    public bool? Privat { get; set; }
    public DateTime? DatumZuErledigenBis { get; set; }
    public AktiveRueckmeldungArt? AktiveRueckmeldungArt { get; set; }
    public DateTime? TerminVon { get; set; }
    public DateTime? TerminBis { get; set; }
    public int AktivitaetId { get; set; }
    public string Betreff { get; set; }
}
