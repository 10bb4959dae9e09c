/*
 * Internal row pairing an activity type with an Anmeldekurzel and its right level.
 */
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

internal class DtoArtRecht
{
    public int ArtId { get; set; }
    public string Anmeldekurzel { get; set; }
    public RechtLevel Level { get; set; }
}
