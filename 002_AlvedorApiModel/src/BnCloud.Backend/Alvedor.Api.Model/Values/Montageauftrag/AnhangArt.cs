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
    Aufmass = 8,
    // Namen der Aufrufer (004, mob. Monteur)
    Default = KeineAngabe,
    Random = KeineAngabe,
    CustomerSignature = UnterschriftKunde,
    Kundenunterschrift = UnterschriftKunde,
    Unterschrift_Kunde_Zertifikat = UnterschriftKunde,
    HandymanSignature = UnterschriftMonteur,
    Monteurunterschrift = UnterschriftMonteur,
    Unterschrift_Monteur_Zertifikat = UnterschriftMonteur,
    ConstructionSitePicture = Baustellenbild,
    Note = Notiz,
    AnyAttachment = SonstigerAnhang,
    MontageReport = Montagebericht,
    DailyReport = Tagesbericht,
    Measurement = Aufmass,
    Montageberichte = Montagebericht,
    Kunde = UnterschriftKunde,
    Monteur = UnterschriftMonteur,
    // nur am Desktop zu öffnende Anhänge, nicht an den mob. Monteur übertragen
    Normal = 9,
    Openable = 10,
}
