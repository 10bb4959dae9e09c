namespace Alvedor.Api.Model.Entities.Montageauftragsjournal;

/// <summary>
/// Bedarfsmeldung (Materialbedarf) mit ihren Positionen
/// </summary>
public class Bedarfsmeldung
{
    public int IdBedarfsmeldung { get; set; }
    public ICollection<BedarfsmeldungPositionen> Positionen { get; set; } = new HashSet<BedarfsmeldungPositionen>();
}

public class BedarfsmeldungPositionen
{
    public int IdBedarfsmeldungPositionen { get; set; }
    /// <summary>
    /// Must equal IdBedarfsmeldung of the owning Bedarfsmeldung. The navigation below is null until
    /// it is set or loaded.
    /// </summary>
    public int BedarfsmeldungId { get; set; }
    public Bedarfsmeldung Bedarfsmeldung { get; set; }
}
