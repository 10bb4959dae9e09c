/*
 * One stock quantity of an article, by LagerNr, at an optional HptlLagerorte location.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class HptlLagerArtikelQuantifikation
{
    public int Id { get; set; }
    public string? LagerNr { get; set; }
    public decimal LagerBestand { get; set; }
    public int? LagerortId { get; set; }

    public HptlLagerorte? Lagerort { get; set; }
}
