/*
 * Ties a WflowArten to a user given by the BenutzerId string; WflowArten.Users lists these rows.
 */
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

namespace Alvedor.Api.Model.Entities.Aktivitaetenmanagement;

public class WflowArtUsers
{
    public int ArtUserId { get; set; }
    public int? ArtId { get; set; }
    public WflowArten? Art { get; set; }
    public string BenutzerId { get; set; }
}
