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
}
