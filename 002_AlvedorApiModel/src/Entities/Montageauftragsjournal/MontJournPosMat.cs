namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Material zu einer Montageauftragsposition
/// </summary>
public class MontJournPosMat
{
    public int Id { get; set; }
    /// <summary>
    /// Must equal MontJournPos.PosKey. Position stays null until it is set or loaded.
    /// </summary>
    public string PosKey { get; set; }
    public MontJournPos Position { get; set; }
}
