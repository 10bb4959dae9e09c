/*
 * Returns the tenants permitted for a login abbreviation as a sequence.
 */
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Contracts
{
	public interface IMandantService
	{
		Task<IEnumerable<DtoMandant>> GetFuerBenutzerZulaessigeMandantenAsync(string anmeldekuerzel);
	
	}
}
