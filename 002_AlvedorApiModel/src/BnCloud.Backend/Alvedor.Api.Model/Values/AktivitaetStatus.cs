namespace Alvedor.Api.Model.Values;

public enum AktivitaetStatus : short
{
    Offen = 100,
    InArbeit = 200,
    Zurueckgestellt = 210,
    Erledigt = 300
}
