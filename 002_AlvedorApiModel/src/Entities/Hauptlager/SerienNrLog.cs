/*
 * One booking event for a SerienNr, linked by SerienNrId and SerienNummer, with its booking reason
 * and kind, its process number and its creator.
 */
namespace Alvedor.Api.Model.Entities.Hauptlager;
public partial class SerienNrLog
{
    public int Id { get; set; }
    public int? SerienNrId { get; set; }
    public SerienNr? SerienNummer { get; set; }
    public short? BuchungsGrund { get; set; }
    public string? BuchungsArt { get; set; }
    public string? VorgangsNr { get; set; }
    public DateTime? AnlageAm { get; set; }
    public string? AnlageDurch { get; set; }
    public string? BezugsId { get; set; }
    public string? AdressKey { get; set; }
}
