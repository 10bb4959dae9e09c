namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Logbuch des mobilen Monteurs zu einem Montageauftrag (Tabelle MontJournMobLog)
/// </summary>
public class MontJournMobLog
{
    public int Id { get; set; }
    public int MontJournId { get; set; }
    public MontJourn MontJourn { get; set; }
    public DateTime? Zeitpunkt { get; set; }
    public string Benutzer { get; set; }
    public string LogEintrag { get; set; }
    /// <summary>
    /// Kept as short, not as the MobStatus enum used on MontJourn. Cast before comparing the two.
    /// </summary>
    public short? LogMOBStatusVorher { get; set; }
    public short? LogMOBStatusNachher { get; set; }
}
