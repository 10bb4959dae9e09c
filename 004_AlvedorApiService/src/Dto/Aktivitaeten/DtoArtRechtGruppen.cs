/*
 * Internal per-type map from group id to right level. The dictionary is created empty and is
 * get-only, so callers fill it but cannot replace it.
 */
using Alvedor.Api.Shared.Dto.Recht;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

internal class DtoArtRechtGruppen
{
    public int ArtId { get; set; }

    public Dictionary<int, RechtLevel> GruppenRechte { get; } = [];
}
