/*
 * Internal helper that returns a delivery address and consignment text from order data, order
 * settings and the company address.
 */
using Alvedor.Api.Service.Dto.LieferscheinApp;

namespace Alvedor.Api.Service.Services.Bestellwesen.Contracts
{
	internal interface IBestellungAdressHelperService
	{

		Task<(string lieferadresse, string Kommission)> GetLieferKommissionAdresseAsync(DtoVorgangDaten vorgangDaten, DtoEinstellungen bestellSettings, string firmenAdresse);
	}
}
