namespace Alvedor.Api.Model.Values;

/// <summary>
/// The numbers do not follow the workflow order: Erhalten is 0 and NochNichtVergeben is 4. An unset
/// value therefore already reads as Erhalten, and comparing numbers gives no order.
/// </summary>
public enum RegieHauptStatus
{
    Erhalten = 0,
    OhneRechnung = 1,
    Abgeschlossen = 2,
    NichtErhalten = 3,
    NochNichtVergeben = 4,
    // Namen der Aufrufer (004, Vorgangssuche aktive Aufträge)
    Auftrag_Angeboten = NochNichtVergeben,
    Auftrag_Vereinbart_ = Erhalten,
    Auftrag_ist_im_Verzug = Erhalten,
    Neu = NochNichtVergeben,
    Begonnen = Erhalten,
    Wartung = Erhalten,
    // Namen der Aufrufer (004, RegieStatusService: "Auftrag noch nicht vergeben")
    Offen = NochNichtVergeben,
    Geschlossen = Abgeschlossen,
    // Namen der Aufrufer (004, Zeiterfassung/Wartung)
    Aktiv = Erhalten,
    Buchbar = NochNichtVergeben, // Wartungsauftrag (WWV2) noch nicht eingegangen: mit Angelegt die nicht buchbaren Zustände
    ErfassungNochNichtAbgeschlossen = Erhalten,
    NichtErledigt = Erhalten,
    Angelegt = NochNichtVergeben,
    Erstellt = NochNichtVergeben,
    NochNichtEingegangen = NochNichtVergeben,
    NichtBearbeitet = NochNichtVergeben,
    /// <summary>
    /// NichtBeauftragt is the only alias of NichtErhalten (3).
    /// </summary>
    NichtBeauftragt = NichtErhalten,
    Barverrechnet = OhneRechnung,
    Abgerechnet = Abgeschlossen,
    Abschluss = Abgeschlossen,
    Beendet = Abgeschlossen,
    Festgeschrieben = Abgeschlossen,
    Fertig = Erhalten, // Name der Aufrufer (004, offene Wartungsaufträge): angelegt oder erhalten, noch nicht abgeschlossen
}
