/*
 * Rebuilds the search words of one address in adrTextRecherche. It loads the address key, name
 * fields, street, place name and contact texts; deletes every existing entry for the key; splits
 * the texts into uppercased words of two or more characters; and adds one row per distinct word.
 * Removal and insert are committed by one SaveChanges. When the address does not exist, only its
 * old entries are removed.
 */
using System.Text.RegularExpressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

/// <summary>
/// Pflegt die Volltext-Recherche (adrTextRecherche) einer Adresse: ein Eintrag je Suchwort aus Name, Vorname, Zusatz, Straße, Ort und Kontakten.
/// </summary>
internal class TextRechercheService : ITextRechercheService
{
    private static readonly Regex Woerter = new(@"[\p{L}\p{N}@._-]+", RegexOptions.Compiled);
    private readonly ILogger<TextRechercheService> _logger;
    private readonly IAlvedorContext _ctx;

    public TextRechercheService(ILogger<TextRechercheService> logger, IAlvedorContext ctx)
    {
        _logger = logger;
        _ctx = ctx;
    }

    public async Task UpdateTextRechercheAsync(string adressKuerzel)
    {
        _logger.LogTrace("{Method} ({adressKuerzel})", nameof(UpdateTextRechercheAsync), adressKuerzel);

        var adresse = await _ctx.AdrAdressen
            .Where(a => a.AdrNrGes == adressKuerzel)
            .Select(a => new { a.Name, a.Vorname, a.Zusatz, a.Strasse, Ort = a.Ort.Ort, Kontakte = a.Kontakte.Select(k => k.Kontakt) })
            .FirstOrDefaultAsync();

        // The old entries are removed before the new ones are added. Because it runs even when the
        // address was not found, the entries of a deleted address disappear.
        _ctx.AdrTextRecherche.RemoveRange(await _ctx.AdrTextRecherche.Where(t => t.AdrNrGes == adressKuerzel).ToListAsync());

        if (adresse is not null)
        {
            var texte = new[] { adressKuerzel, adresse.Name, adresse.Vorname, adresse.Zusatz, adresse.Strasse, adresse.Ort }.Concat(adresse.Kontakte);
            // The address key itself is indexed too. Single-character words such as a house number
            // "5" are dropped. Distinct runs after uppercasing, so "Berg" and "BERG" give one row
            // and TextRechKey stays unique.
            var suchWoerter = texte.Where(t => !string.IsNullOrWhiteSpace(t))
                .SelectMany(t => Woerter.Matches(t).Select(m => m.Value.ToUpperInvariant()))
                .Where(w => w.Length > 1)
                .Distinct();

            _ctx.AdrTextRecherche.AddRange(suchWoerter.Select(w => new AdrTextRecherche
            {
                TextRechKey = $"{adressKuerzel}|{w}",
                AdrNrGes = adressKuerzel,
                SuchWort = w
            }));
        }

        // Commits the removal and the new rows together.
        await _ctx.SaveChangesAsync();
    }
}
