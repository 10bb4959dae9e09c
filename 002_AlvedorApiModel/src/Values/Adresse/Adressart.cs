namespace Alvedor.Api.Model.Values.Adresse;

/// <summary>
/// Debitor and Kreditor are aliases with the same stored values, so ToString may return either
/// name.
/// </summary>
public enum Adressart : short
{
    Kunde = 0,
    Lieferant = 1,
    Intressent = 2, //da stand im VB Interessent falsch geschrieben ^^
    Sonstiges = 3,
    // Andere Namen, wie die Debit-/Kreditnummernvergabe sie verwendet
    Debitor = Kunde,
    Kreditor = Lieferant
}
