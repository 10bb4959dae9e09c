/*
 * Counts of open and finished activities for a search.
 */
namespace Alvedor.Api.Service.Dto.Aktivitaeten;
public class DtoAktivitaetSearchResultAnzahlen
{
    public int Offen { get; set; }
    public int Erledigt { get; set; }
}
