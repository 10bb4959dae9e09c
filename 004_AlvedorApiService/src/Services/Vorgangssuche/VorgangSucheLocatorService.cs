/*
 * Sends process-search requests to one of the registered search services and describes the
 * available filters to clients. A subclass decides for each request which IVorgangSucheService
 * handles it. CountAsync and SearchAsync only trace the request and hand it unchanged to that
 * service. GetSetup combines the filter keys each service declares with fixed German labels for
 * those keys and for the lookup categories.
 */
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche;

internal abstract class VorgangSucheLocatorService(ILogger<VorgangSucheLocatorService> logger, IEnumerable<IVorgangSucheService> services) : IVorgangSucheLocatorService
{
    /// <summary>
    /// Called on every count and search, and its result is used right away, so returning null would
    /// throw there.
    /// </summary>
    protected abstract IVorgangSucheService ErmittleZustaendigerService(DtoVorgangSucheBase suche);
 
    /// <summary>
    /// All injected services, kept for subclasses to choose from and for GetSetup.
    /// </summary>
    protected readonly IEnumerable<IVorgangSucheService> Services = services;
    
    public Task<DtoVorgangSucheErgebnisKategorie> CountAsync(DtoVorgangSucheAnzahl suche)
    {
        logger.LogTrace("{Method} ({@suche})", nameof(CountAsync), suche);
        return ErmittleZustaendigerService(suche).CountAsync(suche);
    }

    public Task<IEnumerable<DtoVorgangSucheErgebnisBase>> SearchAsync(DtoVorgangSuche suche)
    {
        logger.LogTrace("{Method} ({@suche})", nameof(SearchAsync), suche);
        return ErmittleZustaendigerService(suche).SearchAsync(suche);
    }

    /// <summary>
    /// Every LookupType except Kontakt gets an entry holding the filter keys of the first service
    /// whose Type list contains it. If no service handles a type, its entry is an empty array
    /// rather than missing. When two services claim the same type, the one enumerated first wins.
    /// </summary>
    public DtoVorgangSucheSetup GetSetup()
        => new()
        {
            FilterTypes = Enum.GetValues(typeof(LookupType))
                .Cast<LookupType>()
                .Where(l => l != LookupType.Kontakt /* deprecated */)
                .ToDictionary(l => (int)l, l => Services.FirstOrDefault(s => s.Type.Any(t => t == l))?.FilterType ?? []),
            FilterTypeDescriptions = GetFilterbezeichnungen(),
            LookupTypes = GetLookupbezeichnungen()
        };

    /// <summary>
    /// Labels are looked up by filter key, so a key a service offers that is not listed here gets
    /// no label in the setup.
    /// </summary>
    private Dictionary<string, string> GetFilterbezeichnungen()
        => new()
        {
            { "abt", "Abteilungsnummer" },
            { "adr", "Adresskürzel" },
            { "adrges", "Adresskürzel (gesamt)" },
            { "aid", "AktivitätenId" },
            { "angnr", "Angebotsnummer" },
            { "bnr", "Bestellnummer" },
            { "betr", "Betreff" },
            { "gernr", "Gerätenummer" },
            { "kat", "Kategorie" },
            { "name", "Name" },
            { "ort", "Ort" },
            { "persnr", "Personalnummer" },
            { "plz", "Postleitzahl" },
            { "pnr", "Projektnummer" },
            { "rnr", "Regienummer" },
            { "rechnr", "Rechnungsnummer" },
            { "sb", "Sachbearbeiter" },
            { "wanr", "Wartungsauftragsnummer" },
            { "vnr", "Vorgangsnummer" },
            { "wnr", "Wartungsanlage" },
            { "inf", "Infotext" },
            { "art", "Aktivitätenart" },
        };

    /// <summary>
    /// Display names for the lookup categories, keyed by number and returned as LookupTypes in the
    /// setup.
    /// </summary>
    private Dictionary<int, string> GetLookupbezeichnungen() =>
        new()
        {
            { 1, "Projekte" },
            { 2, "Regie" },
            { 3, "Wartungsanlagen" },
            { 4, "Wartungsaufträge" },
            { 5, "Adressen" },
            { 6, "Aktivitäten" },
            { 7, "Geräte" },
            { 8, "Personal" },
            { 9, "Arbeitszeitberichte" },
            { 10, "Kassenbelege" },
            { 11, "Wartungsverträge" },
            { 12, "Bestellungen" },
            { 13, "Bestellpositionen" },
            { 14, "Mahnungen" },
            { 15, "Montageaufträge" },
            { 16, "Eingangsrechnungen" },
            { 17, "Rechungen" },
            { 18, "Gutschriften" },
            { 19, "Angebote" },
            { 20, "Wartungsgruppenanlagen" },
            { 21, "Wartungsrahmenanlagen" }
        };
}
