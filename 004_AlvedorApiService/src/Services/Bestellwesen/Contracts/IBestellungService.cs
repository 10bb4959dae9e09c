/*
 * Declares purchase order operations: loading orders by filter, creating an order from given data,
 * and loading an order's positions by order number.
 */
using Alvedor.Api.Service.Dto.LieferscheinApp;

namespace Alvedor.Api.Service.Services.Bestellwesen.Contracts
{
    public interface IBestellungService
    {
        Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoFilterBestellung filter);
        Task<DtoBestellung> AddVorgangBestellung(DtoBestellungAnlegen bestellDaten);
        Task<IEnumerable<DtoBestellPosition>> LoadBestellPostionenAsync(string bestellnummer);
    }
}
