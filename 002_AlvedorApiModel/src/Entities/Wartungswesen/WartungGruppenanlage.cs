
namespace Alvedor.Api.Model.Entities.Wartungswesen;

/// <summary>
/// Derives from PhysicalAnlageBase, and its IAnlageMitVertraege type argument
/// WartungVertraegeGruppenanlage is the same element type as Vertraege.
/// </summary>
public class WartungGruppenanlage : PhysicalAnlageBase, IAnlageMitVertraege<WartungVertraegeGruppenanlage>
{
    /// <summary>
    /// Starts all five collections as empty HashSets, so none is null right after construction.
    /// </summary>
    public WartungGruppenanlage()
    {
        WartungAnlagen = new HashSet<WartungAnlage>();
        Bilder = new HashSet<WartungGruppenanlagenBild>();
        Sonderpreise = new HashSet<WartungSonderpreiseGruppenanlage>();
        Adresszuordnungen = new HashSet<WartungAdresszuordnungenGruppenanlage>();
        Vertraege = new HashSet<WartungVertraegeGruppenanlage>();
    }

    /// <summary>
    /// Plain text; nothing here ties it to a WartungRahmenanlage object.
    /// </summary>
    public string? RahmenanlageNr { get; set; }
    public ICollection<WartungAnlage> WartungAnlagen { get; set; }
    public ICollection<WartungGruppenanlagenBild> Bilder { get; set; }
    public ICollection<WartungAdresszuordnungenGruppenanlage> Adresszuordnungen { get; set; }
    public ICollection<WartungSonderpreiseGruppenanlage> Sonderpreise { get; set; }
    public ICollection<WartungVertraegeGruppenanlage> Vertraege { get; set; }
}
