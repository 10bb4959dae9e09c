/*
 * Describes an order with its kind, progress, dates and three contact blocks: delivery address,
 * supplier and commission.
 */
using System;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Service.Dto.Adressen;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Dto.LieferscheinApp;

public class DtoBestellung
{
    public string BestellNr { get; set; }
    public string Beschreibung { get; set; }
    public BestellArt? Art { get; set; }
    public string VorgangsNummer { get; set; }
    public DateTime? LieferTermin { get; set; }
    public BestellFortschritt? BestellFortschritt { get; set; }
    public string InfoUserBeiVerbuchung { get; set; }
    public string Sachbearbeiter { get; set; }
    public DtoAdresseHauptkontakte Lieferadresse { get; set; }
    public DtoAdresseHauptkontakte Lieferant { get; set; }
    public DtoAdresseHauptkontakte Kommission { get; set; }

    /// <summary>
    /// The three Kuerzel properties carry JsonIgnore, so Newtonsoft.Json neither writes nor reads
    /// them. They exist only in memory, next to the contact blocks with matching names.
    /// </summary>
    [JsonIgnore]
    public string LieferadresseKuerzel { get; set; }
    [JsonIgnore]
    public string LieferantKuerzel { get; set; }
    [JsonIgnore]
    public string KommissionKuerzel { get; set; }
}
