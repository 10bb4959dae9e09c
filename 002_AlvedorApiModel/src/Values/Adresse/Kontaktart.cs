namespace Alvedor.Api.Model.Values.Adresse;

/// <summary>
/// Geschaeftlich equals EMail (2), so a switch can list only one of them.
/// </summary>
public enum Kontaktart
{
    Telefon = 0,
    Fax = 1,
    EMail = 2,
    Internet = 3,
    Mobil = 4,
    Bemerkung = 5,
    // Name der Aufrufer (004, Projektampel): die geschäftliche E-Mail-Adresse
    Geschaeftlich = EMail
}
