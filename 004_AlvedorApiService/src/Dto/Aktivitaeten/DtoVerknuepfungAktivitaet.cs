/*
 * Tree node of linked activities. ParentId points upward, and Children holds the nested nodes and
 * starts as an empty list, so leaves need no null check.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Aktivitaeten;

public class DtoVerknuepfungAktivitaet
{
    public int ParentId { get; set; }

    public int AktivitaetenId { get; set; }

    public string Betreff { get; set; }

    public int ArtId { get; set; }

    public DateTime? DatumErfasst { get; set; }

    public IEnumerable<DtoVerknuepfungAktivitaet> Children { get; set; } = new List<DtoVerknuepfungAktivitaet>();
}
