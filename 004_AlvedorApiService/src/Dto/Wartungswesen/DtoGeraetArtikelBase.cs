/*
 * Shared article fields for device and device-template articles.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using Alvedor.Api.Model.Values.Wartungswesen;

    public class DtoGeraetArtikelBase
    {
        public int Id { get; set; }

        public GeraeteArtikelart Artikelart { get; set; }

        public string Artikelnummer { get; set; }

        public string Kurztext1 { get; set; }

        public string Kurztext2 { get; set; }

        public string Mengeneinheit { get; set; }

        /// <summary>
        /// Decimal here, while DtoGeraetBase.Menge is an int, so article quantities can be
        /// fractional but device counts cannot.
        /// </summary>
        public decimal Menge { get; set; }
    }
}
