/*
 * Declares the public contract that loads DtoArbeitszeit entries without taking any parameters.
 */
using Alvedor.Api.Service.Dto.Odv;

namespace Alvedor.Api.Service.Services.Odv.Contracts;

public interface IOdvArbeitszeitService
{
    Task<IEnumerable<DtoArbeitszeit>> LoadRegelarbeitszeitAsync();
}
