namespace Alvedor.Api.Model.Values.Aktivitaet;
public enum UserArt : short
{
    Benutzer = 0,
    Geraet = 1
}
