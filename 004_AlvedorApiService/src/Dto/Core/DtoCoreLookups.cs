/*
 * Groups six lookup tables, each mapping an integer code to its display text. None is initialised,
 * so every dictionary is null until it is assigned.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Core;

public class DtoCoreLookups
{
    public IDictionary<int, string> ProjektHauptstatus { get; set; }
    public IDictionary<int, string> AktivitaetZustaendigkeiten { get; set; }
    public IDictionary<int, string> AktivitaetStatus { get; set; }
    public IDictionary<int, string> ArchivBezugsarten { get; set; }
    public IDictionary<int, string> RegieHauptstatus { get; set; }
    public IDictionary<int, string> WartAuftragStatus { get; set; }
}
