namespace Alvedor.Api.Model.Values;

/// <summary>
/// An unset value 0 means Projekt. WartungAuftragV2 shares -1 with NichtZugewiesen, and Anwesend,
/// Montage and MonteurDeviceLogin all store 99, so stored rows cannot tell them apart.
/// </summary>
public enum ArbeitszeitVorgangsart : short
{
    Projekt = 0,
    Regie = 1,
    Wartungsanlage = 2, 
    Wartungsauftrag = 3,
    Sonstiges = 9,

    Montageauftrag=99,
    
    NichtZugewiesen = -1,

    // Namen der Diskriminator-Konfigurationen (IWartungV1/IWartungV2): die aktive Wartungsversion bekommt den Code 3,
    // die andere den Platzhalter -1.
    WartungAnlage = Wartungsanlage,
    WartungAuftragV1 = Wartungsauftrag,
    WartungAuftragV2 = NichtZugewiesen,
    Keine = Sonstiges,
    // Namen der Aufrufer (004/006)
    Wartung = Wartungsauftrag,
    SonstigeZuschlaege = Sonstiges,
    // Namen der Aufrufer (004): Zeitmeldungen des mob. Monteurs zum Montageauftrag
    Anwesend = Montageauftrag,
    Montage = Montageauftrag,
    MonteurDeviceLogin = Montageauftrag,
}
