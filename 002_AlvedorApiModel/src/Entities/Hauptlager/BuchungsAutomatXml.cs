/*
 * Holds one XML payload for a Mandant, with its origin, its creator and its processing status.
 */
using Alvedor.Api.Model.Values.Buchungsautomat;
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class BuchungsAutomatXml
{
    public int Id { get; set; }
    public string Xml { get; set; } = null!;
    /// <summary>
    /// Non-nullable, so an unset value is DateTime.MinValue, and VerarbeitungStatus likewise starts
    /// at 0.
    /// </summary>
    public DateTime ErstelltAm { get; set; }
    public string? ErstelltDurch { get; set; }
    public int VerarbeitungStatus { get; set; }
    public BuchungsautomatHerkunft Herkunft { get; set; }
    public string Mandant { get; set; } = null!;
}
