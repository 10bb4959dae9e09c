/*
 * Declares a setup call and a lookup of caller information by phone number. A separate telephone
 * number contract covers DIN 5008 checks, normalisation and candidate match strings.
 */
using Alvedor.Api.Service.Dto.HalloPetra;

namespace Alvedor.Api.Service.Services.HalloPetra.Contracts
{
    public interface IHalloPetraService
    {
        Task<DtoSetup> GetSetupAsync();
        Task<IEnumerable<DtoAnruferInformationen>> LoadAnruferInformationAsync(string telefonnummer);
    }

    public interface ITelefonnummerService
    {
        bool IsDin5008Konform(string telefonnummer);
        string NormalizeTelefonnummer(string telefonnummer);
        IEnumerable<string> GetPotentielleTelefonummerMatches(string telefonnummer);
    }
}
