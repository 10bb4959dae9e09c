namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Der Status eines Auftrags
/// </summary>
public enum Status : short
{
    //ID/Nummerierung passt nicht zu Workflow aber wird so übernommen
    Erzeugt = 10,
    Wartend = 20,
    Freigegeben = 30,
    AnMonteurAusgegeben = 40,
    AnMobMonteurAusgegeben = 41,
    InArbeit = 50,
    Rueckgemeldet = 60,
    InBearbeitung = 70,
    ZurAbrechnung = 75,
    Erledigt = 80,
    ErledigtStorniert = 90,
    // Namen der Aufrufer (004/006)
    AusgegebenMobilerMonteur = AnMobMonteurAusgegeben,
    AnMobilenMonteurAusgegeben = AnMobMonteurAusgegeben,
    Erstellt = Erzeugt,
    Erfasst = Erzeugt,
    Geschlossen = Erledigt,
    Abgeschlossen = Erledigt,
}
