using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

/// <summary>
/// Stammdaten Wartungsanlagen
/// </summary>
public partial class WartungAnlage : PhysicalAnlageBase, IAnlageMitVertraege<WartungVertraegeAnlage>
{
    /// <summary>
    /// Every collection starts as an empty HashSet, so code can iterate over it or add to it
    /// without checking for null.
    /// </summary>
    public WartungAnlage()
    {
        // Bilder is typed as IEnumerable, so callers cannot Add through the property the way they
        // can with the ICollection members.
        Bilder = new HashSet<WartungAnlagenBild>();
        Adresszuordnungen = new HashSet<WartungAdresszuordnungenWartungAnlage>();
        Sonderpreise = new HashSet<WartungSonderpreiseWartungAnlage>();
        Projekte = new HashSet<Projekt.Projekt>();
        Vertraege = new HashSet<WartungVertraegeAnlage>();
        Intervalle = new HashSet<WartungIntervalle>();
        Ebenen = new HashSet<WartungGeraeteEbenen>();
    }

    /// <summary>
    /// Wie wird geheizt? Oel etc.
    /// </summary>
    public string? Brennstoffart { get; set; }

    /// <summary>
    /// Wenn Anlage in Gruppenanlage gewandert, wird der Verweis auf den alten Hauptvertrag hier gespeichert
    /// </summary>
    public string? GruppenanlageNr { get; set; }

    /// <summary>
    /// Verweis auf Projektkeys, die an der Anlage korrigiert werden müssen, aber mit der Wartung nicht abgeschlossen werden konnten
    /// </summary>
    public string? NaechsterEinsatzInfos { get; set; }

    /// <summary>
    /// Datum, ab dem ein Wartungseinsatz ausgeführt werden muss, um terminliche Strafen zu vermeiden (Anhand des Datums wird auf der Wartungsuebersichtsseite ein Banner gesetzt)
    /// </summary>
    public int? NaechsterEinsatzAusfuehrenBei { get; set; }

    /// <summary>
    /// Bildergalerie zur Anlage
    /// </summary>
    public IEnumerable<WartungAnlagenBild> Bilder { get; set; }

    /// <summary>
    /// Sonderpreissätze der Anlage (Vertragspreis)
    /// </summary>
    public ICollection<WartungSonderpreiseWartungAnlage> Sonderpreise { get; set; }

    /// <summary>
    /// Liste an von ausgewählten Adressen für die Anlagenzuordnung
    /// </summary>
    public ICollection<WartungAdresszuordnungenWartungAnlage> Adresszuordnungen { get; set; }

    /// <summary>
    /// Written with its namespace because Projekt alone names the namespace at this point.
    /// </summary>
    public ICollection<Projekt.Projekt> Projekte { get; set; }

    public ICollection<WartungVertraegeAnlage> Vertraege { get; set; }

    public ICollection<WartungIntervalle> Intervalle { get; set; }

    public ICollection<WartungGeraeteEbenen> Ebenen { get; set; }
}
