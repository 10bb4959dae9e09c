
namespace Alvedor.Api.Model.Entities.Wartungswesen;

/// <summary>
/// Derives from AnlageBase, unlike WartungGruppenanlage, which uses PhysicalAnlageBase; its
/// IAnlageMitVertraege type argument matches the Vertraege element type.
/// </summary>
public class WartungRahmenanlage : AnlageBase, IAnlageMitVertraege<WartungVertraegeRahmenanlage>
{
    /// <summary>
    /// Starts all four collections as empty HashSets, so none is null after construction.
    /// </summary>
    public WartungRahmenanlage()
    {
        Gruppenanlagen = new HashSet<WartungGruppenanlage>();
        Adresszuordnungen = new HashSet<WartungAdresszuordnungenRahmenanlage>();
        Sonderpreise = new HashSet<WartungSonderpreiseRahmenanlage>();
        Vertraege = new HashSet<WartungVertraegeRahmenanlage>();
    }

    /// <summary>
    /// Each WartungGruppenanlage here also carries its own RahmenanlageNr text, set separately.
    /// </summary>
    public ICollection<WartungGruppenanlage> Gruppenanlagen { get; set; }
    public ICollection<WartungSonderpreiseRahmenanlage> Sonderpreise { get; set; }
    public ICollection<WartungAdresszuordnungenRahmenanlage> Adresszuordnungen { get; set; }
    public ICollection<WartungVertraegeRahmenanlage> Vertraege { get; set; }
}
