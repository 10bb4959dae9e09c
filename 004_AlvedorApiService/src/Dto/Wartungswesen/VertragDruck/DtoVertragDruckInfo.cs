/*
 * Collects everything needed to print one Vertrag. This covers four addresses, dates, amounts,
 * increase settings, positions, Anlage and Vertrag texts, ten Anlage user fields, ten info strings
 * and the Geraete. VertragId and the four address Kuerzel carry JsonIgnore, so Newtonsoft.Json
 * skips them when serializing and deserializing; only the DtoAdresseKomplett objects next to them
 * appear in the JSON.
 */
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;

public class DtoVertragDruckInfo
{
    /// <summary>
    /// Because JsonIgnore applies in both directions, this value never reaches the JSON and stays
    /// null after deserialization.
    /// </summary>
    [JsonIgnore]
    public int? VertragId { get; set; }

    /// <summary>
    /// Each Kuerzel is paired with the DtoAdresseKomplett declared right after it; the Kuerzel
    /// stays in memory only.
    /// </summary>
    [JsonIgnore]
    public string AdresseEmpfaengerKuerzel { get; set; }

    public DtoAdresseKomplett AdresseEmpfaenger { get; set; }

    [JsonIgnore]
    public string AdresseAnlageKuerzel { get; set; }

    public DtoAdresseKomplett AdresseAnlage { get; set; }

    [JsonIgnore]
    public string AdresseRechnungKuerzel { get; set; }

    public DtoAdresseKomplett AdresseRechnung { get; set; }

    [JsonIgnore]
    public string AdressePaechterKuerzel { get; set; }

    public DtoAdresseKomplett AdressePaechter { get; set; }
    public string AnlageNummer { get; set; }
    public Anlagenart Art { get; set; }
    public DateTime? Vertragsdatum { get; set; }
    public DateTime? VertragsBeginn { get; set; }
    public DateTime? VertragsEnde { get; set; }
    public DateTime? KuendigungsDatum { get; set; }
    public string KuendigungsGrund { get; set; }
    public decimal? Betrag { get; set; }
    /// <summary>
    /// Rechnungszyklus and DruckenMonat are strings here, while DtoVertrag holds the cycle and
    /// month as nullable ints.
    /// </summary>
    public string Rechnungszyklus { get; set; }
    public string DruckenMonat { get; set; }
    public DateTime? DatumLetzteRechnung { get; set; }
    public bool VertragInclMaterial { get; set; }
    public bool VertragInclLohn { get; set; }
    public int? Erhoehungsart { get; set; }
    public int? ErhoehungIntervall { get; set; }
    public decimal? ErhoehungWert { get; set; }
    public DateTime? NaechsteErhoehung { get; set; }
    public string Selekt { get; set; }

    /// <summary>
    /// Starts as an empty list, so positions can be added at once; assigning null replaces the list
    /// and then breaks any later Add.
    /// </summary>
    public IList<DtoVertragDruckInfoPosition> Positionen { get; set; } = new List<DtoVertragDruckInfoPosition>();

    // Anlage
    public string AnlagenSelekt { get; set; }
    public string AnlagenBrennstoffart { get; set; }

    // Vertrag
    public string VertragBetreff { get; set; }
    public string VertragBeschreibung { get; set; }
    public string VertragNummer { get; set; }

    // Infos
    public string AnlageBenutzerfeld1 { get; set; }
    public string AnlageBenutzerfeld2 { get; set; }
    public string AnlageBenutzerfeld3 { get; set; }
    public string AnlageBenutzerfeld4 { get; set; }
    public string AnlageBenutzerfeld5 { get; set; }
    public string AnlageBenutzerfeld6 { get; set; }
    public string AnlageBenutzerfeld7 { get; set; }
    public string AnlageBenutzerfeld8 { get; set; }
    public string AnlageBenutzerfeld9 { get; set; }
    public string AnlageBenutzerfeld10 { get; set; }
    public string AnlageRufname { get; set; }
    public string AnlageOrt { get; set; }
    public string Info1 { get; set; }
    public string Info2 { get; set; }
    public string Info3 { get; set; }
    public string Info4 { get; set; }
    public string Info5 { get; set; }
    public string Info6 { get; set; }
    public string Info7 { get; set; }
    public string Info8 { get; set; }
    public string Info9 { get; set; }
    public string Info10 { get; set; }
    public string BenutzerId { get; set; }
    public string DatumsOrt { get; set; }
    public string VertragsText { get; set; }
    /// <summary>
    /// Like Positionen, it starts as an empty list, so an unfilled Vertrag prints with no Geraete
    /// instead of failing on null.
    /// </summary>
    public IList<DtoGeraet> Geraete { get; set; } = new List<DtoGeraet>();
}
