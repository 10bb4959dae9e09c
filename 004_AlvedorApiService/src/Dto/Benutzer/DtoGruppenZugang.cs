/*
 * Links one user to one group. Neither reference is initialised, so either can be null.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Core;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.Benutzer;

public class DtoGruppenZugang
{
    public DtoBenutzer Benutzer { get; set; }
    public DtoBenutzergruppe Gruppe { get; set; }
}
