/*
 * Describes a user group and its memberships. Each DtoGruppenZugang refers back to both a user and
 * a group, so a graph of these objects can contain cycles.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Benutzer;

public class DtoBenutzergruppe
{
    public int Id { get; set; }
    public string Gruppenname { get; set; }
    public string Beschreibung { get; set; }
    public IEnumerable<DtoGruppenZugang> GruppenZugaenge { get; set; } = Array.Empty<DtoGruppenZugang>();
}
