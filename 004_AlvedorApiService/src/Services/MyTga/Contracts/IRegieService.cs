/*
 * Declares the public contract that loads DtoRegiePosition entries for a regienummer, either
 * generically over a RegieBase-derived T or without a type argument.
 */
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Service.Dto.MyTga;

namespace Alvedor.Api.Service.Services.MyTga.Contracts;

public interface IRegieService
{
    Task<IEnumerable<DtoRegiePosition>> LoadRegiePositionenAsync<T>(string regienummer) where T : RegieBase;

    Task<IEnumerable<DtoRegiePosition>> LoadRegiePositionenAsync(string regienummer);
}
