/*
 * Lists the article catalogs named in the catalog control table, together with how many articles
 * each one has. The first step reads every row of ctx.Katalog, flattens its ten KatZ columns and
 * reduces them to a sorted list of codes that is unique regardless of case. The second step opens
 * the article database of each code through the context factory and counts that code's ArtSatzA
 * rows.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Services.Artikel.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Artikel;

/// <summary>
/// Die Artikelkataloge (Bereiche), wie die Katalogsteuerdatei sie nennt (KatZ1 … KatZ10), mit der Anzahl ihrer Artikel in der Artikeldatenbank.
/// </summary>
internal class KatalogService : IKatalogService
{
    private readonly ILogger<KatalogService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IArtikelDbContextFactory _artikelDbContextFactory;

    public KatalogService(ILogger<KatalogService> logger, IAlvedorContext ctx, IArtikelDbContextFactory artikelDbContextFactory)
    {
        _logger = logger;
        _ctx = ctx;
        _artikelDbContextFactory = artikelDbContextFactory;
    }

    /// <summary>
    /// A null filter means every catalog code is returned.
    /// </summary>
    public Task<IEnumerable<DtoKatalog>> LoadKatalogeAsync() => LoadKatalogeAsync(null);

    public async Task<IEnumerable<DtoKatalog>> LoadKatalogeAsync(IList<string> katalogKuerzel)
    {
        _logger.LogTrace("{Method} ({katalogKuerzel})", nameof(LoadKatalogeAsync), katalogKuerzel);

        var zeilen = await _ctx.Katalog
            .Select(k => new[] { k.KatZ1, k.KatZ2, k.KatZ3, k.KatZ4, k.KatZ5, k.KatZ6, k.KatZ7, k.KatZ8, k.KatZ9, k.KatZ10 })
            .ToListAsync();
        // Example: rows {"A1", " b2 ", null, …} and {"a1", …} give ["A1", "b2"], and a filter of
        // ["B2"] leaves ["b2"]. Distinct keeps the casing of the first occurrence, and the count
        // query compares Bereich with that spelling.
        var kuerzel = zeilen.SelectMany(z => z)
            .Where(k => !string.IsNullOrWhiteSpace(k))
            .Select(k => k.Trim())
            .Where(k => katalogKuerzel is null || katalogKuerzel.Count == 0 || katalogKuerzel.Contains(k, StringComparer.OrdinalIgnoreCase))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .OrderBy(k => k)
            .ToList();

        var kataloge = new List<DtoKatalog>();
        foreach (var katalog in kuerzel)
        {
            // The scope is disposed at the end of each iteration, so each catalog's context lives
            // only for its own count, and the counts run one after another.
            using var scope = _artikelDbContextFactory.GetDbContext(katalog, out var artikelDbContext);
            kataloge.Add(new DtoKatalog { Kuerzel = katalog, Anzahl = await artikelDbContext.ArtSatzA.LongCountAsync(a => a.Bereich == katalog) });
        }

        return kataloge;
    }
}
