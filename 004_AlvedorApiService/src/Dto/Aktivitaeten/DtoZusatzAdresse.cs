/*
 * Extra address attached by AdressId, with the address data and a remark.
 */
namespace Alvedor.Api.Service.Dto.Aktivitaeten;

public class DtoZusatzAdresse
{
    public int AdressId { get; set; }
    public DtoAktivitaetAdresse Adresse { get; set; }
    public string Bemerkung { get; set; }
}
