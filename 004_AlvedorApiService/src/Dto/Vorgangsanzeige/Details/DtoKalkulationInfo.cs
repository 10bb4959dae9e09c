/*
 * Purchase and sale pair whose markup and factor are computed on every read.
 */
using System;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public class DtoKalkulationInfo
    {
        public decimal Einkauf { get; set; }

        public decimal Verkauf { get; set; }

        public decimal Zuschlag => Verkauf - Einkauf;

        public decimal Faktor
        {
            get
            {
                // Guards the division by zero; e.g. Einkauf 3 and Verkauf 2 give 0.6667 after
                // rounding to four places, while Einkauf 0 gives 0.
                if (Einkauf != 0m)
                {                
                    return Math.Round(Verkauf/Einkauf,4, MidpointRounding.AwayFromZero);
                }
                else
                {
                    return 0m;
                }
            }
        }
    }
    #endregion
}
