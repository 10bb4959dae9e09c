using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Dto.ArtikelScanner;

/// <summary>Die Hauptläger zur Auswahl und das zuletzt gewählte Lager des Benutzers.</summary>
public class DtoArtikelScannerSetup
{
    public IEnumerable<DtoOptionItem<int>> Laeger { get; set; } = [];

    /// <summary>
    /// Null when the user has not chosen a Lager yet.
    /// </summary>
    public int? AktuellesLager { get; set; }
}
