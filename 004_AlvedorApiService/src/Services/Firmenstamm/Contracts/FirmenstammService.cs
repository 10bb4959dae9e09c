/*
 * Declares loading DtoEigenerBenutzer and DtoEigeneFirma, both from the Dto.Druck namespace.
 */
using Alvedor.Api.Service.Dto.Druck;

namespace Alvedor.Api.Service.Services.Firmenstamm.Contracts
{
    public interface IFirmenstammService
    {
        Task<DtoEigenerBenutzer> LoadEigenerBenutzerAsync();
        Task<DtoEigeneFirma> LoadEigeneFirmaAsync();
    }
}
