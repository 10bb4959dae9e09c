using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Wartungswesen;

public partial class RaumbuchVerzeichnisStrukturWartung
{
    public RaumbuchVerzeichnisStrukturWartung()
    {
        // Starts empty, so devices can be added before anything is loaded. Assigning a new set
        // through the setter replaces this one.
        Geraete = new HashSet<WartungGeraete>();
    }

    /// <summary>
    /// Lfd. nr.
    /// </summary>
    public int IdVz { get; set; }

    public string MaskeVorgangsnummer { get; set; } = null!;

    /// <summary>
    /// id des übergeordneten elements
    /// </summary>
    public int? ParentId { get; set; }

    /// <summary>
    /// key des übergeordneten objekts
    /// </summary>
    public string RaumbuchKey { get; set; } = null!;

    /// <summary>
    /// Gesamt? Key des übergeordneten objekts
    /// </summary>
    public string? RaumbuchKeyGes { get; set; }

    /// <summary>
    /// veraltet. Aus der verzeichnis kann der Name aus tblkname gelesen werden
    /// </summary>
    public string? RaumbuchBez { get; set; }

    /// <summary>
    /// Bild des Knotens im TreeView
    /// </summary>
    public byte[]? Picture { get; set; }
    
    /// <summary>
    /// HashSet compares WartungGeraete by reference unless that type overrides equality.
    /// </summary>
    public ICollection<WartungGeraete> Geraete { get; set; }
}
