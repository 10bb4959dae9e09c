using Alvedor.Api.Service.Services.Favoriten.Contracts;

namespace Alvedor.Api.Service.Services.Favoriten;

/// <summary>Einstellungen der Favoriten: mit Wartungswesen V2 gibt es auch Gruppen- und Rahmenanlagen als Favoriten.</summary>
public class FavoritenSettings : IFavoritenSettings
{
    /// <summary>
    /// Stays false unless the configure callback passed at registration sets it.
    /// </summary>
    public bool WartungV2 { get; set; }
}
