/*
 * Declares registering a PDF component by sending a key assignment request and receiving its
 * response.
 */
using Alvedor.Api.Service.Dto.PdfComponentRegistration;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IPdfComponentRegistrationService
    {
        Task<DtoAssignKeyResponse> RegisterPdfComponentAsync(DtoAssignKeyRequest request);
    }
}
