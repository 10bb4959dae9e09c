using System;

namespace Alvedor.Api.Model.Entities.Wartung;

public partial class WartGridGeraeteDaten
{
    /// <summary>
    /// key
    /// </summary>
    public string Id { get; set; } = null!;

    /// <summary>
    /// Aus waertungsgridmasken.name
    /// </summary>
    public string KeyGridMaske { get; set; } = null!;

    /// <summary>
    /// json mit den gridinhalten
    /// </summary>
    public string? Geraetedaten { get; set; }

    /// <summary>
    /// Bauteil
    /// </summary>
    public string? Bauteil { get; set; }

    /// <summary>
    /// Hersteller
    /// </summary>
    public string? Hersteller { get; set; }

    /// <summary>
    /// Typ
    /// </summary>
    public string? Type { get; set; }

    /// <summary>
    /// Serienr
    /// </summary>
    public string? SerienNr { get; set; }

    /// <summary>
    /// Baujahr
    /// </summary>
    public string? Baujahr { get; set; }

    /// <summary>
    /// KB Text Impulsbuchung bei Gridzeile drucken?
    /// </summary>
    public string? TextNr { get; set; }

    /// <summary>
    /// ArtNr Impulsbuchung bei gridzeile drucken?
    /// </summary>
    public string? ArtikelNummer { get; set; }

    /// <summary>
    /// Text beim Gerätedrucken angeben?
    /// </summary>
    public string? InfoText { get; set; }

    /// <summary>
    /// A plain bool, unlike the nullable field in WartGeraete, so a new instance starts as false.
    /// Copying from a bool? source needs an explicit choice for null, or the copy fails to compile.
    /// </summary>
    public bool GeraetDrucken { get; set; }

    /// <summary>
    /// Leaves Id and KeyGridMaske null although they are declared non-nullable.
    /// </summary>
    public WartGridGeraeteDaten()
    {
    }

}
