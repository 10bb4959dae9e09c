/*
 * Describes a delivery note with its dates, addresses and delivered lines. The constructor sets
 * LieferPositionen to an empty list, so lines can be added straight away.
 */
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoLieferschein
{
    public DtoLieferschein()
    {
        LieferPositionen = new List<DtoLieferPosition>();
    }

    public string LieferscheinNummer { get; set; }
    public string BestellNummer { get; set; }
    public DateTime? Lieferscheindatum { get; set; }
    public string Bezeichnunng { get; set; }
    public string LieferadresseKuerzel { get; set; }
    public string VorgangsNummer { get; set; }
    public DateTime? LieferTermin { get; set; }
    public IList<DtoLieferPosition> LieferPositionen { get; set; }
}
