/*
 * Collects what is known about a caller: address, payment record, activities, open orders and open
 * appointments. All members are init-only. The three lists default to empty arrays, so they are
 * not null unless an initializer sets them to null.
 */
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Aktivitaeten;

namespace Alvedor.Api.Service.Dto.HalloPetra;

public class DtoAnruferInformationen
{
    public DtoAdresseKomplett Adresse { get; init; }
    public DtoZahlungsmoral Zahlungsmoral { get; init; }
    public IEnumerable<DtoAktivitaetSearchResult> Aktivitaeten { get; init; } = System.Array.Empty<DtoAktivitaetSearchResult>();
    public IEnumerable<DtoOffenerAuftraeg> OffeneAuftraege { get; init; } = System.Array.Empty<DtoOffenerAuftraeg>();
    public IEnumerable<DtoTerminInfo> OffeneTermine { get; init; } = System.Array.Empty<DtoTerminInfo>();
}
