/*
 * Declares base data storage keyed by a number string, scoped per user and tenant, per tenant, or
 * general: loading raw or typed, saving with a long result, id lookup and deletion.
 */
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IGrunddatenService
    {
		Task<DtoGrunddaten> LoadBenutzerbezogenAsync(string grdnummer, string user, string mandant);
		/// <summary>
		/// T must be a class with a parameterless constructor, so an instance can be created with
		/// new T().
		/// </summary>
		Task<DtoGrunddatenTransfer<T>> LoadBenutzerbezogenAsync<T>(string grdnummer, string user, string mandant)
			where T : class, new();
		Task<long> SaveAsync(DtoGrunddaten grunddaten);

		Task<long> LoadIdByGrdSchluesselAsync(string grdnummer, string mandant);
		Task<long> LoadIdByGrdSchluesselAsync(string grdnummer, string user, string mandant);
		Task<int> DeleteByGrdSchluesselAsync(string grdnummer, string user, string mandant);
		Task<DtoGrunddaten> LoadMandantenBezogenAsync(string grdnummer, string mandant);

		Task<IEnumerable<DtoGrunddaten>> LoadAllgemeinAsync(params string[] grdnummern);
	}
}
