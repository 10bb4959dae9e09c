/*
 * Declares the public contract that loads DtoPersonalbewertung entries without taking any
 * parameters.
 */
using Alvedor.Api.Service.Dto.Odv;

namespace Alvedor.Api.Service.Services.Odv.Contracts;

public interface IOdvPersonalbewertungService
{
    Task<IEnumerable<DtoPersonalbewertung>> LoadPersonalbewertungenAsync();
}
