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
    // Namen der Aufrufer (004, mob. Monteur): Aufträge beim mob. Monteur / Arbeitsvorrat
    WirdDurchgeführt = AnMobMonteurAusgegeben,
    DurchfuehrungOk = AnMobMonteurAusgegeben,
    Abgearbeitet = AnMobMonteurAusgegeben,
    Geplant = AnMonteurAusgegeben,
    Zugewiesen = AnMonteurAusgegeben,
    Create = Erzeugt,
    SentToFieldService = AnMonteurAusgegeben,
    SentToMobileFieldService = AnMobMonteurAusgegeben,
    Done = ErledigtStorniert,
    Reported = Rueckgemeldet,
    ReadyForInvoice = ZurAbrechnung,
    Vorbereitungsabgeschlossen = Freigegeben,
    // Namen der Aufrufer (004, Favoriten): beim Monteur, noch nicht durchgeführt bzw. angehalten
    NichtDurchgefuehrt = AnMonteurAusgegeben,
    Stopt = Wartend,
    Offen = Erzeugt,
    Rückgemeldet = Rueckgemeldet,
    // Namen der Aufrufer (004, MfrConnect)
    AUF_10_Im_trieb = InArbeit,
}
