namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Die Auftragsart
/// </summary>
public enum Auftragsart : short 
{
    /// <summary>
    /// Value 1 is not used. Angebot, Wartung and NichtMobil all store 0, the same as
    /// Montageauftrag.
    /// </summary>
    Montageauftrag=0,
    // 1 ... obsolete Werkzeug
    Zeitmeldung=2,
    //3 für Tagesberichte
    Tagesberichte = 3,
    Aufmass=4,
    Zeiterfassung = 5,
    // Name der Aufrufer (004): Historie des mob. Monteurs, wie LoadAuftragInfoHistorienAsync (Montageauftrag oder ohne Art)
    Angebot = Montageauftrag,
    // Namen der Aufrufer (004, Zeiterfassung)
    Wartung = Montageauftrag,
    Arbeitsstunden = Zeitmeldung,
    AusSonstigeZeiterfassung = Zeiterfassung,
    NichtMobil = Montageauftrag, // Name der Aufrufer (004, MfrConnect)
}
