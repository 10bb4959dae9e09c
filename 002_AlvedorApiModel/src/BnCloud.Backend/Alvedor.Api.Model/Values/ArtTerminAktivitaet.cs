namespace Alvedor.Api.Model.Values;

public enum ArtTerminAktivitaet
{
    Keine = 0,
    Intern = 1,
    Extern = 2,
}
