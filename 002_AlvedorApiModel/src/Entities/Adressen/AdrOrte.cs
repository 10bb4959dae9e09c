/*
 * Place row with country, postal code and name. AdrAdressen references it twice, through Ort and
 * OrtPstf.
 */
using System.Collections.Generic;
using Alvedor.Api.Model.Values.Adresse;

namespace Alvedor.Api.Model.Entities.Adressen
{
    public class AdrOrte
    {
        public int OrtId { get; set; }
        public string? Land { get; set; }
        public string? PLZ { get; set; }
        public string? PLZN { get; set; }
        public string? Ort { get; set; }
        public OrtTyp? OrtTyp { get; set; }

        // Navigation properties
        public ICollection<AdrAdressen>? Adressen { get; set; }
    }
}
