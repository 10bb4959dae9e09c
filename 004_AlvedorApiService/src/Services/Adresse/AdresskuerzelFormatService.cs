using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

/// <summary>
/// Prüft und bereinigt den alphanumerischen Teil eines neuen Adresskürzels (AdrNrA); der numerische Teil (AdrNrN) wird angehängt.
/// </summary>
internal class AdresskuerzelFormatService : IAdresskuerzelFormatService
{
    private readonly ILogger<AdresskuerzelFormatService> _logger;

    public AdresskuerzelFormatService(ILogger<AdresskuerzelFormatService> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Rules: not blank, only char.IsLetterOrDigit characters (so inner spaces fail), and the last
    /// character must not be a digit. "MEIER" passes; "MEIER1" and "ME IER" throw
    /// AlvedorDataException.
    /// </summary>
    public void ValidateNewAdresskuerzel(string newAdresskuerzel)
    {
        _logger.LogTrace("{Method} ({adresskuerzel})", nameof(ValidateNewAdresskuerzel), newAdresskuerzel);

        if (string.IsNullOrWhiteSpace(newAdresskuerzel))
        {
            throw new AlvedorDataException("Das Adresskürzel darf nicht leer sein.");
        }

        if (!newAdresskuerzel.All(char.IsLetterOrDigit))
        {
            throw new AlvedorDataException($"Das Adresskürzel '{newAdresskuerzel}' darf nur Buchstaben und Ziffern enthalten.");
        }

        // Der numerische Teil wird angehängt: endet der alphanumerische Teil auf eine Ziffer, wäre das Kürzel nicht mehr eindeutig zu trennen.
        if (char.IsDigit(newAdresskuerzel[^1]))
        {
            throw new AlvedorDataException($"Das Adresskürzel '{newAdresskuerzel}' darf nicht auf eine Ziffer enden.");
        }
    }

    /// <summary>
    /// Removes one leading and one trailing "[*]", then any asterisks and whitespace at both ends,
    /// then upper-cases. For example " [*]meier* " gives "MEIER". The result is not validated here.
    /// </summary>
    public string GetCleanedAdressKuerzel(string newAdresskuerzel)
    {
        _logger.LogTrace("{Method} ({adresskuerzel})", nameof(GetCleanedAdressKuerzel), newAdresskuerzel);

        var kuerzel = (newAdresskuerzel ?? string.Empty).Trim();
        if (kuerzel.StartsWith("[*]")) kuerzel = kuerzel[3..];
        if (kuerzel.EndsWith("[*]")) kuerzel = kuerzel[..^3];

        return kuerzel.Trim('*').Trim().ToUpperInvariant();
    }
}
