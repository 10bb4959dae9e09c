namespace Alvedor.Api.Model.Values.Termindaten;

public enum MontStrgEinstellungArt : byte
{
    Terminart = 0,
    Status = 1
}
