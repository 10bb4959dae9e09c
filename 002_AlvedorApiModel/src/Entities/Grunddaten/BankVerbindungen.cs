/*
 * Holds one bank account record with an int key, account fields, optional bank identifiers, and
 * audit fields for who created and who last changed it.
 */
namespace Alvedor.Api.Model.Entities.Grunddaten;
public partial class BankVerbindungen
{
    public int Id { get; set; }
    /// <summary>
    /// null! only silences the nullable warning, so a new instance still holds null here until it
    /// is set.
    /// </summary>
    public string KtoNr { get; set; } = null!;
    public string KtoBezeichnung { get; set; } = null!;
    public string? BLZ { get; set; }
    public string? BankName { get; set; }
    public string? BankOrt { get; set; }
    public string? IBAN { get; set; }
    public string? BIC { get; set; }
    public string? ErfasstDurch { get; set; }
    public DateTime? ErfasstAm { get; set; }
    public string? GeaendertDurch { get; set; }
    public DateTime? GeaendertAm { get; set; }
    public short? DefaultAbbuchKto { get; set; }
}
