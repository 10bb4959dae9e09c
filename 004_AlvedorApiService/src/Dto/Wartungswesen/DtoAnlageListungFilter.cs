/*
 * Describes a print request for installation listings: which installations to include, and one
 * flag per section (devices, devices by print marker, appointments, measurements, orders,
 * contracts). The installation list starts empty.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    using System.Collections.Generic;

    public class DtoAnlageListungFilter
    {
        public DtoAnlageListungFilter()
        {
            this.Anlagen = new List<DtoAnlageInfo>();
        }

        public IList<DtoAnlageInfo> Anlagen { get; set; }

        public bool DruckeGeraetedaten { get; set; }

        public bool DruckeGeraetedatenMitDruckmerker { get; set; }

        public bool DruckeTermine { get; set; }

        public bool DruckeMessdaten { get; set; }

        public bool DruckeAuftraege { get; set; }

        public bool DruckeVertraege { get; set; }

        /// <summary>
        /// Defaults to -1 rather than null, like DtoGeraetEbene.Id. Being nullable, it can also be
        /// sent as null.
        /// </summary>
        public int? EbeneIdGeraete { get; set; } = -1;
    }
}
