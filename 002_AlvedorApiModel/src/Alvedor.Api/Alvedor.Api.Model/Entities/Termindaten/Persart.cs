namespace Alvedor.Api.Model.Entities.Termindaten;

public enum Persart
{
    Benutzer = 0,
    PersonalNummer = 1,
    Geraet = 2,
}
