using Alvedor.Api.Model.Values.Montageauftrag;

namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Lagerbuchung zu einer Montageauftragsposition (Tabelle MontJournPosLager)
/// </summary>
public class MontJournPosLager
{
    public int Id { get; set; }
    /// <summary>
    /// Finds its position only through the PosKey and PosProj text, with no navigation, so renaming
    /// either one breaks the link.
    /// </summary>
    public string PosKey { get; set; }
    public string PosProj { get; set; }
    public MontJournPosLagerBuchungsArt? BuchungsArt { get; set; }
    public double? BuchungsMenge { get; set; }
    public string Bemerkung { get; set; }
    public int? BstLagerBuchungId { get; set; }
    public string BstLagerProjektBeleg { get; set; }
    public short? BstLagerBuchungUebertragen { get; set; }
}
