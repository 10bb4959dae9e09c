namespace Alvedor.Api.Shared.Dto.Recht;

/// <summary>
/// Typ der Beschränkung.
/// Rechte besitzen nur eine Adressbeschränkung oder eine Projektbeschränkung - nie kann/soll beides angegeben reden.
/// </summary>
public enum BeschraenkungsTyp
{
    /// <summary>
    /// Projektbeschränkung
    /// </summary>
    Projekt,

    /// <summary>
    /// Adressbeschränkung
    /// </summary>
    Adresse = 2,

    /// <summary>
    /// Projektbeschränkung (Projektnummern-Muster)
    /// </summary>
    Projektnr = Projekt,

    /// <summary>
    /// Adressbeschränkung (Adress-Selekt-Muster)
    /// </summary>
    Adressnr = Adresse
}
