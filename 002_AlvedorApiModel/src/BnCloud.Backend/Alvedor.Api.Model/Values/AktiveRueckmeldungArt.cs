namespace Alvedor.Api.Model.Values;

public enum AktiveRueckmeldungArt
{
    Nie = 0,
    BeiAenderung = 1,
    BeiErledigt = 2,
    Immer = 3
}
