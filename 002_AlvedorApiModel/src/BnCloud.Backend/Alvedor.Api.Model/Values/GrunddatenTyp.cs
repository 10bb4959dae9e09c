namespace Alvedor.Api.Model.Values;

public enum GrunddatenTyp : short
{
    Allgemein = 0,
    MandantBezogen  = 10,
    BenutzerBezogen = 20,
}
