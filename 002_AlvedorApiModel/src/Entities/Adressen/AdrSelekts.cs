/*
 * Selection value tagged with a SelektIndex. AdrAdressen refers to it through both Selekt1 and
 * Selekt2.
 */
using System.Collections.Generic;
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrSelekts
    {
        public int SelektId { get; set; }
        public SelektIndex? SelektIndex { get; set; }
        public string? Selekt { get; set; }

        // Navigation property
        public ICollection<AdrAdressen>? Adressen { get; set; }
    }
}
