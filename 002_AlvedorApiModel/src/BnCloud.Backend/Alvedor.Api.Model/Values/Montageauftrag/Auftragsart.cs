namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// Die Auftragsart
/// </summary>
public enum Auftragsart : short 
{
    Montageauftrag=0,
    // 1 ... obsolete Werkzeug
    Zeitmeldung=2,
    //3 für Tagesberichte
    Tagesberichte = 3,
    Aufmass=4,
    Zeiterfassung = 5
}
