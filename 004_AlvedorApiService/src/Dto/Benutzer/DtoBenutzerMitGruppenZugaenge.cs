/*
 * Extends the basic user with its group memberships, which default to an empty array rather than
 * null.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Service.Dto.Core;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Benutzer;

public class DtoBenutzerMitGruppenZugaenge: DtoBenutzer
{
    public IEnumerable<DtoGruppenZugang> GruppenZugaenge { get; set; } = Array.Empty<DtoGruppenZugang>();
}
