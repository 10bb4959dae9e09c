namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Vorgangsart
/// </summary>
public enum Vorgangsart : byte
{
    Regie = 0,
    Projekt = 1,
    Wartungsauftrag = 2,
    //Wird Montgageauftrag
    MobilerMonteur = 3,
    Sonstiges = 9,
    NichtZugewiesen = 99,

    // Namen der Diskriminator-Konfigurationen (IWartungV1/IWartungV2) und der Aufrufer
    Wartung = Wartungsauftrag,
    WartungAuftrag = Wartungsauftrag,
    WartungAuftragV2 = NichtZugewiesen,
    None = Sonstiges,
    // Namen der Aufrufer (004/006)
    Angebotsprojekt = Projekt,
    Regieauftrag = Regie,
    Unbekannt = NichtZugewiesen,
    WartungAnlage = Wartungsauftrag,
}
