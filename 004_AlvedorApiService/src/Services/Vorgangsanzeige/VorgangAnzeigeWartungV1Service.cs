/*
 * Serves maintenance orders and maintenance installations to the process display, filtering each
 * read by the caller's rights and address-access restrictions. LoadAdressenAsync and ValidateAsync
 * both read orders through GetDefaultQueryAsync, which narrows the order table to the requested
 * numbers and applies every restriction from the rights service before the query runs.
 * ValidateAnlagenAsync applies the same narrowing to installations. Positions, counts, details,
 * group and frame validation and the position column definitions all throw
 * AlvedorInvalidOperationException, whose messages say these functions exist only for the new
 * maintenance system. The two lookup methods return empty dictionaries.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.ColumnDefinitions.Container;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// V1-Wartungsdienst für die Vorgangsanzeige.
/// </summary>
internal class VorgangAnzeigeWartungV1Service : IVorgangAnzeigeWartungService
{
    private readonly ILogger<VorgangAnzeigeWartungV1Service> _logger;
    /// <summary>
    /// Holds the database context for both order and installation queries; those queries run only
    /// when ToListAsync or FirstOrDefaultAsync is called.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IRechtService _rechtService;
    private readonly IAdresseService _adresseService;
    private readonly IVorgangAnzeigeHelperService _vorgangAnzeigeHelperService;

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="logger">Logger</param>
    /// <param name="ctx">Db-Context</param>
    /// <param name="rechtService">Rechte-Service</param>
    /// <param name="adresseService">Adressen-Service</param>
    /// <param name="vorgangAnzeigeHelperService">Vorgangsanzeige-Hilfsdienst</param>
    public VorgangAnzeigeWartungV1Service(ILogger<VorgangAnzeigeWartungV1Service> logger, IAlvedorContext ctx, IRechtService rechtService, 
        IAdresseService adresseService, IVorgangAnzeigeHelperService vorgangAnzeigeHelperService)
    {
        _logger = logger;
        _ctx = ctx;
        _rechtService = rechtService;
        _adresseService = adresseService;
        _vorgangAnzeigeHelperService = vorgangAnzeigeHelperService;
    }

    /// <summary>
    /// Ermittelt betroffenen Adressen.
    /// </summary>
    /// <param name="vorgangNr">VorgangNr</param>
    /// <returns>Adressen</returns>
    public async Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(string vorgangNr)
    {
        _logger.LogTrace("{Method} ({vorgangNr})", nameof(LoadAdressenAsync), vorgangNr);

        // The display right is checked before any query is built. The Validate methods instead
        // read the right level themselves and answer with an empty list.
        await _rechtService.EnsureZugriffAsync(Recht.WartungsauftragAnzeige, RechtLevel.Darstellen);
        
        // The single number goes through the restricted query, so an order the user may not see is
        // treated like one that does not exist and ends in the exception below.
        var query = await GetDefaultQueryAsync(new[] { vorgangNr });
        // The projection reads only the seven address numbers of the order's installation;
        // FirstOrDefaultAsync yields null when no permitted order matches.
        var result = await query.Select(w => new
        {
            Anlage = w.Anlage.AnlagenAdr,
            Eigentuemer = w.Anlage.EigentuemerAdr,
            Mieter = w.Anlage.MieterAdr,
            Hausverwalter = w.Anlage.HausverwalterAdr,
            Hausmeister = w.Anlage.HausmeisterAdr,
            Paechter = w.Anlage.PaechterAdr,
            Rechnung = w.Anlage.RechnungsAdr
        }).FirstOrDefaultAsync();

        if (result == null)
        {
            throw new AlvedorDataException($"Es wurde kein Wartungsauftrag \"{vorgangNr}\" gefunden.");
        }

        var adressNummern = new List<string>();
        adressNummern.AddRange(new[] { result.Anlage, result.Eigentuemer, result.Mieter, result.Hausverwalter, result.Hausmeister, result.Paechter, result.Rechnung });
        // Drops null or empty numbers and duplicates so each address is requested once; if owner
        // and invoice are both "A1" and tenant is empty, "A1" is sent once.
        adressNummern = adressNummern.Where(a => !string.IsNullOrEmpty(a)).Distinct().ToList();

        if (!adressNummern.Any())
        {
            // When all seven numbers are empty, the address service is not called at all.
            return Array.Empty<DtoAdresseDetailsRolle>();
        }

        var adressen = (await _adresseService.LoadAdressenDetailsAsync(adressNummern)).ToList();

        // Each role is looked up separately in the loaded details, so an address shared by two
        // roles appears once per role, in the fixed order Anlage to Rechnung. GetAdresse results
        // that are null are removed by the Where, which only runs when the caller enumerates the
        // result.
        var adressenMitRollen = new List<DtoAdresseDetailsRolle>
        {
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Anlage, "Anlage"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Eigentuemer, "Eigentümer"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Mieter, "Mieter"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Hausverwalter, "Hausverwalter"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Hausmeister, "Hausmeister"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Paechter, "Pächter"),
            _vorgangAnzeigeHelperService.GetAdresse(adressen, result.Rechnung, "Rechnung")
        }.Where(a => a != null).Select(a => a!);

        return adressenMitRollen;

    }

    /// <summary>
    /// Entfernt die Vorgangsnummern, die zum Zugriff notwendig sind.
    /// </summary>
    /// <param name="wartungauftragNummern">Vorgangsnummern</param>
    /// <returns>Ergebnis</returns>
    public async Task<IEnumerable<string>> ValidateAsync(IEnumerable<string> wartungauftragNummern)
    {
        _logger.LogTrace("{Method} ({wartungauftragNummern})", nameof(ValidateAsync), wartungauftragNummern);

        // An insufficient level does not raise an error here; the caller simply gets no permitted
        // numbers. The check relies on RechtLevel values being ordered, with anything below
        // Darstellen rejected.
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.WartungsauftragAnzeige);
        if (recht.Level < RechtLevel.Darstellen)
        {
            return Array.Empty<string>();
        }

        // Returns only those input numbers that exist as orders and pass every address
        // restriction. Numbers that are unknown or filtered out are omitted without notice.
        return await (await GetDefaultQueryAsync(wartungauftragNummern)).Select(w => w.AuftragsNr).ToListAsync();
    }

    /// <summary>
    /// Entfernt die Anlagen-Nummern, die zum Zugriff notwendig sind.
    /// </summary>
    /// <param name="anlagenNummern">Anlagen-Nummern</param>
    /// <returns>Ergebnis</returns>
    public async Task<IEnumerable<string>> ValidateAnlagenAsync(IEnumerable<string> anlagenNummern)
    {
        _logger.LogTrace("{Method} ({anlagenNummern})", nameof(ValidateAnlagenAsync), anlagenNummern);

        // Installations are checked against the right WartungsavisationAnzeige, not the order
        // display right used above.
        var recht = await _rechtService.LoadRechtByIdAsync(Recht.WartungsavisationAnzeige);
        if (recht.Level < RechtLevel.Darstellen)
        {
            return Array.Empty<string>();
        }

        // Mirrors GetDefaultQueryAsync on the installation table, using the installation-specific
        // restrictions.
        var query = _ctx.WartAnlagen.Where(a => anlagenNummern.Contains(a.AnlagenNr));
        var beschraenkungen = await _rechtService.ErzeugeBeschraenkterWartAnlageAdresszugriffAsync();

        if (beschraenkungen != null)
        {
            // Aggregate adds each restriction as another Where, so a row must satisfy all of them.
            // A null result leaves the query unrestricted, and so does an empty collection.
            query = beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return await query.Select(w => w.AnlagenNr).ToListAsync();
    }

    /// <summary>
    /// Entfernt die Anlagen-Nummern, die zum Zugriff notwendig sind.
    /// </summary>
    /// <param name="anlagenNummern">Anlagen-Nummern</param>
    /// <returns>Ergebnis</returns>
    public Task<IEnumerable<string>> ValidateGruppenAnlagenAsync(IEnumerable<string> anlagenNummern)
    {
        _logger.LogTrace("{Method} ({anlagenNummern})", nameof(ValidateGruppenAnlagenAsync), anlagenNummern);

        // Always throws; the trace entry above is still written, so calls stay visible in the log.
        throw new AlvedorInvalidOperationException("Diese Funktion steht nur für das neue Wartungswesen zur Verfügung."); 
    }

    /// <summary>
    /// Entfernt die Anlagen-Nummern, die zum Zugriff notwendig sind.
    /// </summary>
    /// <param name="anlagenNummern">Anlagen-Nummern</param>
    /// <returns>Ergebnis</returns>
    public Task<IEnumerable<string>> ValidateRahmenAnlagenAsync(IEnumerable<string> anlagenNummern)
    {
        _logger.LogTrace("{Method} ({anlagenNummern})", nameof(ValidateRahmenAnlagenAsync), anlagenNummern);

        throw new AlvedorInvalidOperationException("Diese Funktion steht nur für das neue Wartungswesen zur Verfügung.");
    }

    /// <summary>
    /// Ermittelt die Positionen des betroffenen Vorganges.
    /// </summary>
    /// <param name="filter">Filter</param>
    /// <returns>Positionen</returns>
    public Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadPositionenAsync), filter);

        // Always throws, whatever the filter.
        throw new AlvedorInvalidOperationException("Die Positionsanzeige steht nur für das neue Wartungswesen zur Verfügung.");
    }

    /// <summary>
    /// Ermittelt die Spaltendefinitionen der Positionsanzeige.
    /// </summary>
    public DtoColumnDefinitionsContainerBase PositionColumnDefinitionsContainer
    {
        get
        {
            // Reading this property always throws, so code handling this service must not read the
            // column definitions.
            throw new AlvedorInvalidOperationException("Die Positionsanzeige steht nur für das neue Wartungswesen zur Verfügung.");
        }
    }

    /// <summary>
    /// Ermittelt die Anzahlen.
    /// </summary>
    /// <param name="vorgangNr">VorgangNr</param>
    /// <returns>Anzahlen</returns>
    public Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(string vorgangNr)
    {
        // Always throws; unlike the other throwing members, no trace entry is written first.
        throw new AlvedorInvalidOperationException("Die Anzeige der Anzahlen steht nur für das neue Wartungswesen zur Verfügung.");
    }

    /// <summary>
    /// Ermittelt die Details.
    /// </summary>
    /// <param name="vorgangNr">VorgangNr</param>
    /// <returns>Details</returns>
    public Task<DtoDetailsBase> LoadDetailsAsync(string vorgangNr)
    {
        throw new AlvedorInvalidOperationException("Die Anzeige der Details steht nur für das neue Wartungswesen zur Verfügung.");
    }

    /// <summary>
    /// Liefert als Schlüssel-Wert-Paare die Schlüssel. 
    /// </summary>
    public IDictionary<Herkunft, string> GetHerkunftLookup()
    {
        // Returns a new, empty dictionary on each call, so this service offers no origin names. A
        // lookup by key on it finds nothing.
        return new Dictionary<Herkunft, string>();
    }

    /// <summary>
    /// Liefert als Schlüssel-Wert-Paare die Schlüssel. 
    /// </summary>
    public IDictionary<HerkunftArt, string> GetHerkunftArtLookup()
    {
        return new Dictionary<HerkunftArt, string>();
    }

    /// <summary>
    /// Returns the restricted query unexecuted; callers add their own projection and run it, which
    /// ensures every order read in this class passes the address restrictions.
    /// </summary>
    private async Task<IQueryable<WartAuftraege>> GetDefaultQueryAsync(IEnumerable<string> wartungauftragNummern)
    {
        _logger.LogTrace("{Method} ({regieNummern})", nameof(GetDefaultQueryAsync), wartungauftragNummern);

        // Contains on the captured sequence becomes an IN list in the SQL; an empty input
        // therefore matches no rows.
        var query = _ctx.WartAuftraege.Where(a => wartungauftragNummern.Contains(a.AuftragsNr));
        var beschraenkungen = await _rechtService.ErzeugeBeschraenkterWartAuftragAdresszugriffAsync();

        if (beschraenkungen != null)
        {
            // Same chaining as for installations: every order restriction must hold, and a null
            // collection means no restriction.
            query = beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return query;
    }
}
