/*
 * Counts open invoices and sums their amount. The total is nullable, while the count reads 0 when
 * unset.
 */
namespace Alvedor.Api.Service.Dto.HalloPetra;

public class DtoZahlungsmoral
{
    public int AnzahlOffeneRechnungen 
    { get; set; }

    public decimal? GesamtbetragOffenerRechnungen 
    { get; set; }
}
