/*
 * Models the Wartung preview. DtoWartungVorschau describes one Anlage with its attributes and a
 * sequence of per-month figures. Each DtoWartungVorschauMonat holds Betrag, the Offen, Erledigt
 * and Geplant counts and Planstunden for one Monat and Jahr. The Termin and Auftrag classes are
 * internal and carry schedule and order data usable only inside this assembly.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Service.Dto.Wartungswesen.Vorschau;

public class DtoWartungVorschau
{
    public string AnlageNr { get; set; }
    public string Bezeichnung { get; set; }
    public string AdresskuerzelAnlage { get; set; }
    public string AdresskuerzelRechnung { get; set; }
    public string Brennstoffart { get; set; }
    public string Monteur { get; set; }
    public int AbteilungNr { get; set; }
    public string Selekt { get; set; }
    /// <summary>
    /// Not initialized, so it stays null until a caller assigns the months.
    /// </summary>
    public IEnumerable<DtoWartungVorschauMonat> Monate { get; set; }
}

internal class DtoWartungVorschauTermin
{
    /// <summary>
    /// The collection expression makes this an empty sequence by default.
    /// </summary>
    public IEnumerable<string> Positionen { get; set; } = [];

    public int? MonatKw { get; set; }

    // Jahr des Wartungstermins
    public int? WartungsJahr { get; set; }

    // Intervall
    public int? Interval { get; set; }

    // Kw/Monat
    public IntervallArt? IntervallArt { get; set; }

    public bool VertragspositionenVorhanden { get; set; }
    public decimal Planstunden { get; set; }
}

internal class DtoWartungVorschauAuftrag
{
    public RegieHauptStatus? AuftragStatus { get; set; }
    public Herkunft? Herkunft { get; set; }
    public DateTime? AusfuehrungDatum { get; set; }
    /// <summary>
    /// Betrag is a double here, while the month Betrag is a decimal, so assigning it there needs an
    /// explicit conversion.
    /// </summary>
    public double? Betrag { get; set; }
    public decimal? PlanStunden { get; set; }
}

public class DtoWartungVorschauMonat
{
    /// <summary>
    /// JsonIgnore keeps AnlageNr out of the JSON; each month is nested under a DtoWartungVorschau
    /// that already carries AnlageNr.
    /// </summary>
    [JsonIgnore]
    public string AnlageNr { get; set; }
    public int Monat { get; set; }
    public int Jahr { get; set; }
    public decimal Betrag { get; set; }
    public int Offen { get; set; }
    public int Erledigt { get; set; }
    public int Geplant { get; set; }
    public decimal Planstunden { get; set; }
}
