/*
 * Declares a lookup of reference strings for given stock numbers within given catalogues.
 */
namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    public interface IReferenzService
    {
        Task<IEnumerable<string>> LoadReferenzenAsync(IEnumerable<string> lagernummern, string[] kataloge);
    }
}
