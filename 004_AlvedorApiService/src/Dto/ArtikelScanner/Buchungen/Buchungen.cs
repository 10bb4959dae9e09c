using System.Xml.Serialization;

namespace Alvedor.Api.Service.Dto.ArtikelScanner.Buchungen;

/// <summary>
/// Auftrag an den Buchungsautomaten (als XML in BuchungsAutomatXml abgelegt): eine Folge von Lagerbuchungen.
/// </summary>
[XmlRoot("Buchungen")]
public class Buchungen
{
    /// <summary>
    /// XmlSerializer names each item's element after its runtime type. Only these three types may
    /// go into Items, and any other type makes serialization fail.
    /// </summary>
    [XmlElement("BuchungHauptlagerAufVorgang", typeof(BuchungHauptlagerAufVorgangType))]
    [XmlElement("UmBuchungHauptlagerNebenlager", typeof(UmBuchungHauptlagerNebenlagerType))]
    [XmlElement("Inventur", typeof(InventurType))]
    public object[] Items { get; set; } = [];
}

/// <summary>Gemeinsame Angaben jeder Lagerbuchung.</summary>
public abstract class BuchungType
{
    public string BenutzerKuerzel { get; set; }

    /// <summary>Lagernummer des Artikels.</summary>
    public string BuchungsNr { get; set; }

    /// <summary>
    /// For InventurType this is the counted stock, not a change in quantity.
    /// </summary>
    public decimal Buchungsmenge { get; set; }
}

/// <summary>Entnahme aus einem Hauptlager auf einen Vorgang.</summary>
public class BuchungHauptlagerAufVorgangType : BuchungType
{
    public string Lager { get; set; }

    public string VorgangsNr { get; set; }

    public string BelegNr { get; set; }
}

/// <summary>Umbuchung zwischen zwei Lägern.</summary>
public class UmBuchungHauptlagerNebenlagerType : BuchungType
{
    public string VonLager { get; set; }

    public string AufLager { get; set; }
}

/// <summary>Inventurbestand eines Artikels in einem Lager.</summary>
public class InventurType : BuchungType
{
    public string Lager { get; set; }
}
