namespace Alvedor.Api.Model.Values.Montageauftrag;

/// <summary>
/// AnhangArt
/// </summary>
public enum AnhangArt : short
{
    /// <summary>
    /// An unset field is 0, which is KeineAngabe; Default and Random are aliases for it.
    /// </summary>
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
    HandymanSignature = UnterschriftMonteur,
    Monteurunterschrift = UnterschriftMonteur,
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
    // Zertifikate der Unterschriften (nur während der Bearbeitung am mob. Monteur; beim Rückmelden gelöscht, die Unterschriften selbst bleiben)
    Unterschrift_Kunde_Zertifikat = 11,
    Unterschrift_Monteur_Zertifikat = 12,
}
