namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// AnhangArt
/// </summary>
public enum AnhangArt : short
{
    KeineAngabe = 0,
    UnterschriftKunde = 1,
    UnterschriftMonteur = 2,
    Baustellenbild = 3,
    Notiz = 4,
    SonstigerAnhang = 5,
    Montagebericht = 6,
    Tagesbericht = 7,
    Aufmass = 8
}
