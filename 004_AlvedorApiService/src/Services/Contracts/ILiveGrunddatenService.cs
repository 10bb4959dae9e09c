/*
 * Mirrors part of the base data contract without user or tenant arguments: loading user-scoped
 * data raw or typed, loading and saving tenant-scoped data, and loading general data.
 */
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Contracts
{
	public interface ILiveGrunddatenService
	{
		Task<DtoGrunddaten> LoadBenutzerbezogenAsync(string grdnummer);
		Task<DtoGrunddatenTransfer<T>> LoadBenutzerbezogenAsync<T>(string grdnummer)
			where T : class, new();
		Task<DtoGrunddaten> LoadMandantenBezogenAsync(string grdnummer);
		Task<long> SaveMandantenBezogenAsync(DtoGrunddaten grunddaten);
		/// <summary>Allgemeine (nicht benutzer-/mandantenbezogene) Grunddaten; implementiert von GrunddatenService, der Basisklasse.</summary>
		Task<IEnumerable<DtoGrunddaten>> LoadAllgemeinAsync(params string[] grdnummern);
	}
}
