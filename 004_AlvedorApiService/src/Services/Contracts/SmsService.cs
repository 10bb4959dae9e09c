/*
 * Declares sending a DtoSms and loading the current Guthaben as an int.
 */
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface ISmsService
    {
        Task SendSmsAsync(DtoSms sms);
        Task<int> LoadAktuellesGuthabenAsync();
    }
}
