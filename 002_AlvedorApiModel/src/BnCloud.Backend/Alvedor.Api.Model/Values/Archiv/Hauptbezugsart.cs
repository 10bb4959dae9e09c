namespace Alvedor.Api.Model.Values.Archiv;

public enum Hauptbezugsart
{
    Regie = 0,
    Projekt = 1,
    Wartungsanlage = 2,
    Keine = -1
}
