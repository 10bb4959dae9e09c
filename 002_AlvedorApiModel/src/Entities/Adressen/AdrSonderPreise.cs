/*
 * Special price for an article and address. GueltigBis is stored as a string, not as a date.
 */
namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrSonderPreise
    {
        public string? SonderPreisKey { get; set; }
        public string? AdrNrGes { get; set; }
        public double? SonderPreis { get; set; }
        public short? VerarbKZ { get; set; }
        public string? ArtikelNr { get; set; }
        public string? GueltigBis { get; set; }
    }
}
