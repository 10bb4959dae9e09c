namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Vorgangsart
/// </summary>
public enum Vorgangsart : byte
{
    /// <summary>
    /// An unset value is 0, which is Regie. Angebot, Auftrag and Regieauftrag store 0 as well.
    /// </summary>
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
    /// <summary>
    /// WartungAuftragV2 and Unbekannt share 99 with NichtZugewiesen, so stored rows cannot tell
    /// them apart.
    /// </summary>
    WartungAuftragV2 = NichtZugewiesen,
    None = Sonstiges,
    // Namen der Aufrufer (004/006)
    Angebotsprojekt = Projekt,
    Regieauftrag = Regie,
    Unbekannt = NichtZugewiesen,
    WartungAnlage = Wartungsauftrag,
    Zeiterfassung = MobilerMonteur, // Name der Aufrufer (004): am mob. Monteur angelegter Auftrag
    // Namen der Aufrufer (004, Montageauftrag anlegen): Angebot/Rahmenauftrag liegen in Regie, Serviceauftrag im Projekt
    Angebot = Regie,
    Rahmenauftrag = Wartungsauftrag,
    Serviceauftrag = Projekt,
    // Namen der Aufrufer (004, Archiv-Bezugsuche Montageauftrag): geplant zum Projekt, Auftrag (Regie), Wartungswesen-Anlage
    GToP = Projekt,
    Auftrag = Regie,
    WartungswesenAnlage = Wartungsauftrag,
}
