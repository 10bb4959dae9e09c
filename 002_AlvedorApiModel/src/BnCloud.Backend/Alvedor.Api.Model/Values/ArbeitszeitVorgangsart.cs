namespace Alvedor.Api.Model.Values;

public enum ArbeitszeitVorgangsart : short
{
    Projekt = 0,
    Regie = 1,
    Wartungsanlage = 2, 
    Wartungsauftrag = 3,
    Sonstiges = 9,

    Montageauftrag=99,
    
    NichtZugewiesen = -1,
}
