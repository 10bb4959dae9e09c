namespace Alvedor.Api.Model.Entities.Personal;

/// <summary>
/// Tätigkeit (Tabelle Taetigkeiten) für die Zeiterfassung, mit den erlaubten Lohnarten
/// </summary>
public class Taetigkeit
{
    public int Id { get; set; }
    public string Bezeichnung { get; set; }
    /// <summary>
    /// Not nullable, so a new Taetigkeit has Kostenart 0 until it is set.
    /// </summary>
    public int Kostenart { get; set; }
    public ICollection<TaetigkeitenLohnarten> TaetigkeitenLohnarten { get; set; } = new HashSet<TaetigkeitenLohnarten>();
}

/// <summary>
/// Zuordnung Tätigkeit ↔ Lohnart (Tabelle TaetigkeitenLohnarten)
/// </summary>
public class TaetigkeitenLohnarten
{
    public int Id { get; set; }
    /// <summary>
    /// TaetigkeitId and LohnartId must equal the Ids of the linked rows.
    /// </summary>
    public int TaetigkeitId { get; set; }
    public Taetigkeit Taetigkeit { get; set; }
    public int LohnartId { get; set; }
    public LohnArten LohnArt { get; set; }
}
