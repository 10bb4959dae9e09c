/*
 * Extends the appointment base type with an address number and a subject, both init-only.
 */
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Dto.HalloPetra;

public class DtoTerminInfo : DtoTerminBase
{
	public string AdrNrGes { get; init; }
	public string Betreff { get; init; }
}
