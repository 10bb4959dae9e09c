/*
 * Searches addresses, their contacts and their contact persons, and lists the values of one user
 * field, always within the address restrictions that the rights service builds for the current
 * user. The main search narrows the restricted addresses either by the keys that ElasticSearch
 * returns or by matching each search word against the stored search words. It then maps the first
 * hits to DTOs with a mapper configured per call. Contacts and contact persons are matched against
 * the whole trimmed term in separate queries. Every list is capped at MaximaleTreffer.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Enums.Adressen;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.ElasticSearch.Library.Model.Dto.SearchParameter;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

/// <summary>
/// Adresssuche: über ElasticSearch, wenn es für Adressen aktiv ist, sonst über die Text-Recherche (adrTextRecherche) der Datenbank.
/// Die beschränkten Adresszugriffe des Benutzers gelten in beiden Fällen.
/// </summary>
internal class AdresseSuchService : IAdresseSuchService
{
    /// <summary>
    /// Caps each result list on its own: one SearchAsync call can return up to 30 addresses, 30
    /// contacts and 30 contact persons.
    /// </summary>
    private const int MaximaleTreffer = 30;
    private readonly ILogger<AdresseSuchService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IRechtService _rechtService;
    private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;

    public AdresseSuchService(ILogger<AdresseSuchService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService, IElasticSearchServiceFactory elasticSearchServiceFactory)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _rechtService = rechtService;
        _elasticSearchServiceFactory = elasticSearchServiceFactory;
    }

    /// <summary>
    /// Delegates to the factory, so the branch taken in SearchAsync can change between calls
    /// without this service being rebuilt.
    /// </summary>
    public bool IsElasticSearchAdressenAktiv => _elasticSearchServiceFactory.IsElasticSearchAdressenAktiv;

    public async Task<DtoSearchResultAdresse> SearchAsync(string searchTerm)
    {
        _logger.LogTrace("{Method} ({searchTerm})", nameof(SearchAsync), searchTerm);

        // The words are uppercased, which matches the uppercased words that TextRechercheService
        // stores; a null or blank term yields no words and an empty result.
        var begriffe = SplitBegriffe(searchTerm);
        if (begriffe.Length == 0)
        {
            return new DtoSearchResultAdresse();
        }

        // Restriction filters are already applied here, so both branches below only narrow the
        // addresses the user may see.
        var adressen = await BeschraenkteAdressenAsync();
        List<string> kuerzel;
        if (IsElasticSearchAdressenAktiv)
        {
            // ElasticSearch gets the raw search term, not the split words, and returns address
            // keys in its own relevance order; that order is restored after loading.
            kuerzel = await SearchElasticAsync(searchTerm);
            adressen = adressen.Where(a => kuerzel.Contains(a.AdrNrGes));
        }
        else
        {
            // Jeder Begriff muss als Anfang eines Suchworts der Adresse oder als Adresskürzel vorkommen.
            foreach (var begriff in begriffe)
            {
                // Each pass adds one more Where, so the words are AND-combined. For "MÜL BERLIN",
                // an address needs a search word starting with MÜL and one starting with BERLIN,
                // unless a word equals its full key.
                adressen = adressen.Where(a => a.AdrNrGes == begriff || _ctx.AdrTextRecherche.Any(t => t.AdrNrGes == a.AdrNrGes && t.SuchWort.StartsWith(begriff)));
            }
            // A null kuerzel tells the code below to keep the name ordering instead of the
            // ElasticSearch order.
            kuerzel = null;
        }

        // The contact and contact-person maps map their Adresse member explicitly, so the result
        // items carry the address that owns them.
        var mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapAdresse<DtoAdresseDetails>();
            cfg.MapAdresse<DtoAdresse>();
            cfg.CreateMap<AdrKontakte, DtoSearchResultKontakt>().ForMember(k => k.Adresse, o => o.MapFrom(k => k.Adresse));
            cfg.CreateMap<AdrAnsprechpartner, DtoSearchResultAnsprechpartner>().ForMember(k => k.Adresse, o => o.MapFrom(k => k.Adresse));
        });

        // Sorting by name and then by key before Take makes the chosen 30 rows the same on every
        // call, including for addresses with equal names.
        var gefunden = await adressen.OrderBy(a => a.Name).ThenBy(a => a.AdrNrGes).Take(MaximaleTreffer).ProjectTo<DtoAdresseDetails>(mapper).ToListAsync();
        if (kuerzel is not null)
        {
            // Reorders the loaded hits by their position in the ElasticSearch list. IndexOf never
            // returns -1 here, because the query above kept only keys from that list.
            gefunden = gefunden.OrderBy(a => kuerzel.IndexOf(a.AdrNrGes)).ToList();
        }

        // A fresh restricted query is built for the two subqueries below; it checks again with the
        // rights service.
        var erlaubteAdressen = await BeschraenkteAdressenAsync();
        // Contacts and contact persons are matched against the whole trimmed term, not against the
        // split words, and without uppercasing.
        var term = searchTerm.Trim();
        var kontakte = await _ctx.AdrKontakte
            .Where(k => erlaubteAdressen.Any(a => a.AdrNrGes == k.AdrNrGes))
            .Where(k => k.Kontakt.Contains(term) || k.KontaktName.Contains(term))
            .Take(MaximaleTreffer)
            .ProjectTo<DtoSearchResultKontakt>(mapper)
            .ToListAsync();
        // The concatenated "Vorname Nachname" lets a term such as "Anna Berg" match a person whose
        // first and last name are stored separately.
        var ansprechpartner = await _ctx.AdrAnsprechpartner
            .Where(p => erlaubteAdressen.Any(a => a.AdrNrGes == p.AdrNrGes))
            .Where(p => p.Nachname.Contains(term) || p.Vorname.Contains(term) || (p.Vorname + " " + p.Nachname).Contains(term))
            .Take(MaximaleTreffer)
            .ProjectTo<DtoSearchResultAnsprechpartner>(mapper)
            .ToListAsync();

        return new DtoSearchResultAdresse { Adressen = gefunden, Kontakte = kontakte, Ansprechpartner = ansprechpartner };
    }

    /// <summary>
    /// Finds contacts of permitted addresses by text or phone digits and groups them by address; a
    /// null or empty list of contact kinds means all kinds.
    /// </summary>
    public async Task<IEnumerable<DtoKontaktSearchResult>> SearchAsync(IEnumerable<Kontaktart> kontaktarten, string searchterm)
    {
        _logger.LogTrace("{Method} ({kontaktarten}, {searchterm})", nameof(SearchAsync), kontaktarten, searchterm);

        if (string.IsNullOrWhiteSpace(searchterm))
        {
            return [];
        }

        // The cast to Kontaktart? lets the list be compared with the entity's Kontaktart inside
        // the query; a null argument becomes an empty list, which disables the kind filter.
        var arten = kontaktarten?.Cast<Kontaktart?>().ToList() ?? [];
        var term = searchterm.Trim();
        // Keeps only digits for the comparison with TelNrN. For example, "+49 (30) 1234" becomes
        // "49301234"; a term without digits skips the phone match.
        var telNr = new string(term.Where(char.IsDigit).ToArray());
        var erlaubteAdressen = await BeschraenkteAdressenAsync();

        // The cap of 30 applies to contacts before grouping, so the number of addresses in the
        // result is at most the number of distinct keys among those contacts.
        var kontakte = await _ctx.AdrKontakte
            .Where(k => erlaubteAdressen.Any(a => a.AdrNrGes == k.AdrNrGes))
            .Where(k => arten.Count == 0 || arten.Contains(k.Kontaktart))
            .Where(k => k.Kontakt.Contains(term) || (telNr.Length > 0 && k.TelNrN.Contains(telNr)))
            .Take(MaximaleTreffer)
            .Select(k => new { k.AdrNrGes, k.Kontaktart, k.Kontakt, k.KontaktName, k.KontaktId })
            .ToListAsync();

        var kuerzel = kontakte.Select(k => k.AdrNrGes).Distinct().ToList();
        var mapper = _mapperConfigurationFactory.Create(cfg => cfg.MapAdresse<DtoAdresse>());
        // Addresses are loaded without the restriction filters, because the contacts were already
        // limited to permitted addresses; their order is the database's.
        var adressen = await _ctx.AdrAdressen.Where(a => kuerzel.Contains(a.AdrNrGes)).ProjectTo<DtoAdresse>(mapper).ToListAsync();

        return adressen.Select(a => new DtoKontaktSearchResult
        {
            Adresse = a,
            Kontakte = kontakte.Where(k => k.AdrNrGes == a.AdrNrGes)
                .Select(k => new DtoKontaktBase { Kontaktart = k.Kontaktart, Kontakt = k.Kontakt, KontaktName = k.KontaktName, KontaktId = k.KontaktId })
                .ToList()
        }).ToList();
    }

    public async Task<IEnumerable<string>> SearchBenutzerfeldAsync(Benutzerfeld benutzerfeld, string searchTerms)
    {
        _logger.LogTrace("{Method} ({benutzerfeld}, {searchTerms})", nameof(SearchBenutzerfeldAsync), benutzerfeld, searchTerms);

        // A null term becomes empty, so StartsWith matches every non-empty value and the method
        // returns the first 30 distinct values in sorted order.
        var term = searchTerms?.Trim() ?? string.Empty;
        var erlaubteAdressen = await BeschraenkteAdressenAsync();
        var werte = benutzerfeld switch
        {
            Benutzerfeld.Benutzerfeld1 => erlaubteAdressen.Select(a => a.BenutzerFeld1),
            Benutzerfeld.Benutzerfeld2 => erlaubteAdressen.Select(a => a.BenutzerFeld2),
            Benutzerfeld.Benutzerfeld3 => erlaubteAdressen.Select(a => a.BenutzerFeld3),
            Benutzerfeld.Benutzerfeld4 => erlaubteAdressen.Select(a => a.BenutzerFeld4),
            Benutzerfeld.Benutzerfeld5 => erlaubteAdressen.Select(a => a.BenutzerFeld5),
            _ => throw new AlvedorArgumentException($"Unbekanntes Benutzerfeld {benutzerfeld}.", nameof(benutzerfeld))
        };

        // Null and empty values are dropped before Distinct, so the list never holds a blank
        // entry.
        return await werte.Where(w => w != null && w != "" && w.StartsWith(term)).Distinct().OrderBy(w => w).Take(MaximaleTreffer).ToListAsync();
    }

    /// <summary>
    /// Each restriction expression is added with its own Where, so an address must satisfy all of
    /// them; a null list from the rights service means no restriction.
    /// </summary>
    private async Task<IQueryable<AdrAdressen>> BeschraenkteAdressenAsync()
    {
        IQueryable<AdrAdressen> query = _ctx.AdrAdressen;
        var beschraenkungen = await _rechtService.ErzeugeBeschraenkterAdresszugriffAsync();
        return beschraenkungen is null ? query : beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
    }

    private async Task<List<string>> SearchElasticAsync(string searchTerm)
    {
        // The search service is created per call, outside the try, so errors from creating it are
        // not wrapped.
        var searchService = await _elasticSearchServiceFactory.CreateSearchServiceAsync();
        try
        {
            var result = await searchService.SearchAsync(new DtoSearchParameterAdresse { Suchbegriff = searchTerm, Count = MaximaleTreffer });
            return result.Treffer.Select(t => t.Ergebnis.AdrNrGes).ToList();
        }
        catch (Exception e)
        {
            // Wraps any search failure in the application's exception type and keeps the original
            // as the inner exception.
            throw new AlvedorInvalidOperationException(e.Message, e);
        }
    }

    /// <summary>
    /// Splits only on spaces and drops empty parts, so " müller  berlin " becomes ["MÜLLER",
    /// "BERLIN"]; tabs stay inside a word.
    /// </summary>
    private static string[] SplitBegriffe(string searchTerm)
        => (searchTerm ?? string.Empty).ToUpperInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
}
