/*
 * Maps between staff numbers and login abbreviations, singly or in batches, and loads staff names
 * for a list of numbers. It also checks whether staff are MobMonteurV1 users. Batch variants
 * return dictionaries or tuples instead of single values.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IPersonalHelper
    {
        Task<int> GetPersonalnummerAsync(string anmeldekuerzel);
        Task<string> GetBenutzerkuerzelAsync(int personalnummer);
        Task<Dictionary<int, string>> GetBenutzerkuerzelAsync(IEnumerable<int> personalnummern);
        Task<IEnumerable<(int personalnummer, string personalname)>> GetPersonalnamenAsync(IList<int> personalnummern);
        Task<bool> IsUserMobMonteurV1AnwenderAsync(int personalnummer);
        Task<Dictionary<int, bool>> AreUsersMobMonteurV1AnwenderAsync(IEnumerable<int> personalnummern);
        Task<Dictionary<string, int>> GetPersonalnummerAsync(IEnumerable<string> anmeldekuerzels);
    }
}
