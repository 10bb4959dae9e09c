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

    Keine = -1, //Bezugsart == None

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
    FiBuUebergabe = -230
}
