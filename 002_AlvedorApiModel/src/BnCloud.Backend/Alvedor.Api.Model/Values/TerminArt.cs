namespace Alvedor.Api.Model.Values;

public enum TerminArt
{
    Normal = 0,
    Fix = 1,
    Terminaktivitaet = 2,
}
