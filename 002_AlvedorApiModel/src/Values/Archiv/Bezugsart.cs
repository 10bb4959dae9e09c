namespace Alvedor.Api.Model.Values.Archiv;

/// <summary>
/// Bezugsart
/// </summary>
public enum Bezugsart
{
    //Keine Notwendigkeit -1 (negativ) zu über geben... ist bei manchen Programmteilen jedoch so y.y
    Regie = 0,
    Projekt = 1,
    Wartungsanlage = 2,
    Wartungsauftrag = 3,
    Adresse = 4,
    Aktivitaet = 20,
    Geraet = 21,
    Artikel = 23,
    Personal = 24,
    AufmassPosition = 25,
    Seriennummer = 30,

    Vorlage = 40,

    /// <summary>
    /// Keine is not the default: an unset field is 0, which is Regie.
    /// </summary>
    Keine = -1, //Bezugsart == None

    /// <summary>
    /// Document kinds are negative and step by 10. The values -101, -111, -112, -135 and -165 fill
    /// the gaps, so every value stays distinct.
    /// </summary>
    Angebot = -100,
    Rechnung = -110,
    Lieferschein = -120,
    Gutschrift = -130,
    Eingangsrechnung = -135,
    Auftragsbestaetigung = -140,
    Montageauftrag = -150,
    Leistungsverzeichnis = -160,
    AnlageLeistungsverzeichnis = -165,
    Mahnung = -170,
    Bestellung = -180,
    Wartungsvertrag=-190,
    Kassenbeleg = -200,
    Preisspiegel = -210,
    Arbeitszeitberichte=-220,
    FiBuUebergabe = -230,

    // Bezüge der Archiv-Bezugsuche, die keinen der Werte oben haben (eigene Werte, weil die Suche sie unterscheidet)
    ProjektAbschnitt = 26,
    RahmenanlageGruppe = 27,
    RahmenanlageTeileinheit = 28,
    SonstigesAngebot = -101,
    Rechnung_TeilRechnung = -111,
    Rechnung_Regie = -112,

    // Namen der Aufrufer (004, Archiv-Bezugsuche) für Werte oben
    NichtZugeordnet = Keine,
    LeerOderSonstiges = Keine,
    Undefiniert = Keine,
    Kunde = Adresse,
    AdrStamm = Adresse,
    Wartungsanlagen = Wartungsanlage,
    WartungAnlage = Wartungsanlage,
    Rahmenanlage = Wartungsanlage,
    WartungsAuftrag = Wartungsauftrag,
    Wartungsbuch = Wartungsvertrag,
    Aumassposition = AufmassPosition,
    Leistungsverzeichnisanlage = AnlageLeistungsverzeichnis,
    VerkaufsangebotWartungAngebot = Angebot,
    Rechnung_Rechnung = Rechnung,
    // Namen der Aufrufer (004, Vorgangssuche) für Werte oben
    WartungVertrag = Wartungsvertrag,
    KundenwartungVertrag = Wartungsvertrag,
    AlvedorWartungVertrag = Wartungsvertrag,
    Anlage = Wartungsanlage,
    RahmenAnlage = Wartungsanlage,
    AktivitaetenAnlagen = Wartungsanlage,
    WartungsAnlagenNr = Wartungsanlage,
    ProjektArchiv = Projekt,
    ProjektNr = Projekt,
    Adressen = Adresse,
    GWGeraet = Geraet,
}
