using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Contracts
{
	public interface IMandantHelper 
	{
		/// <summary>
		/// Returns a HashSet, so duplicate DtoMandant entries collapse according to their equality.
		/// </summary>
		Task<HashSet<DtoMandant>> GetFuerBenutzerZulaessigeMandantenAsync(string anmeldekuerzel);
		/// <summary>
		/// Prüft, ob überhaupt irgendine Firma (im aktiven Wirtschaftsjahr) in den Grunddaten angelegt wurde.
		/// </summary>
		/// <returns></returns>
		Task<bool> GetAnyFirmenAsync();
	}
}
