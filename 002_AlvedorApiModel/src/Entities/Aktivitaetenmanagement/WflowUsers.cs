/*
 * Assigns a user, by BenutzerId string, to an activity. Each row has nullable Ok and TerminAnlegen
 * flags, its own DatumWiederVorlage and a UserArt value.
 */
using Alvedor.Api.Model.Values.Aktivitaet;

namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowUsers
{
    public int UserId { get; set; }
    public string BenutzerId { get; set; }
    public int? AktivitaetenId { get; set; }
    public WflowAktivitaeten? Aktivitaet { get; set; }
    public bool? Ok { get; set; }
    public bool? TerminAnlegen { get; set; }
    public DateTime? DatumWiederVorlage { get; set; }
    public UserArt? Art { get; set; }
}
