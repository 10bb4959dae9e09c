/*
 * One payment against an invoice, found by RechNr or the Rechnung navigation, with the amount, the
 * deductions, the bank and statement reference, and audit fields.
 */
namespace Alvedor.Api.Model.Entities.Journal;
public partial class RechZahlungen
{
    public int Id { get; set; }
    public string? RechNr { get; set; }
    public Rechnung? Rechnung { get; set; }
    public DateTime? ZahlDatum { get; set; }
    public double? ZahlBetrag { get; set; }
    public double? Skonto { get; set; }
    public double? AbzugSonst { get; set; }
    public string? AbzugBem { get; set; }
    /// <summary>
    /// An int?, the same type as BankVerbindungen.Id, so null leaves the payment without a bank.
    /// </summary>
    public int? BankId { get; set; }
    public string? KtoAuszugsNr { get; set; }
    public string? ErfasstDurch { get; set; }
    public DateTime? ErfasstAm { get; set; }
    public string? GeaendertDurch { get; set; }
    public DateTime? GeaendertAm { get; set; }
    public string? Bemerkung { get; set; }
    public short? AbzugKennung { get; set; }
}
