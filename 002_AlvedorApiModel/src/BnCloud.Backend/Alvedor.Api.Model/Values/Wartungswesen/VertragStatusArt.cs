namespace Alvedor.Api.Model.Values.Wartungswesen;

public enum VertragStatusArt : short
{
    DynamischZuBerechnen = -1,
    [Obsolete]
    Vertragsentwurf = 0,
    [Obsolete]
    Vertragsangebot = 1,
    AngebotAbgelehnt = 2,
    [Obsolete]
    VertragAktiv = 3,
    [Obsolete]
    VertragGekuendigt =4,
    [Obsolete]
    VertragBeendet = 5,
    [Obsolete]
    Ersatzangebot = 6
}
