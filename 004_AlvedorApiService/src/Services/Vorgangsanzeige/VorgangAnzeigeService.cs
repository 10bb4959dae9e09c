/*
 * Answers the display requests for a Vorgang by passing each one to a specialised service:
 * Projekt, Regie or Wartung, chosen by ErgebnisArt, or the service for a given sub-list. GetSetup
 * gathers column definitions and every status lookup into one setup object for the client.
 * LoadPositionenAsync checks the Warenpositionen permission before it dispatches.
 * LoadAnzahlenAsync merges the per-kind counts with an archive header count and an activity search
 * count. The class holds no state besides the injected services and two constants that name an ini
 * setting, and any ErgebnisArt outside the three handled kinds raises AlvedorArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Details;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Filter;
using Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Model.Values.Eingangsrechnungsbuch;
using Alvedor.Api.Model.Values.Journal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Projekt;
using RechnungArt = Alvedor.Api.Service.Enums.Vorgangsanzeige.RechnungArt;
using Alvedor.Api.Model.Values.Bestelldaten;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values.Archiv;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige;

/// <summary>
/// Routes each call to one injected service and adds no caching, so every call reaches the
/// underlying services again.
/// </summary>
internal class VorgangAnzeigeService : IVorgangAnzeigeService
{
    private readonly Microsoft.Extensions.Logging.ILogger<VorgangAnzeigeService> _logger;
    private readonly IVorgangAnzeigeProjektService _vorgangAnzeigeProjektService;
    private readonly IVorgangAnzeigeRegieService _vorgangAnzeigeRegieService;
    private readonly IVorgangAnzeigeWartungService _vorgangAnzeigeWartungService;
    private readonly IProjektService _projektService;
    private readonly IRegieService _regieService;
    private readonly IAktivitaetenverwaltungService _aktivitaetenverwaltungService;
    private readonly IVorgangAnzeigeTableService _vorgangAnzeigeTableService;
    private readonly IVorgangAnzeigeRechnungService _vorgangAnzeigeRechnungService;
    private readonly IVorgangAnzeigeAngebotService _vorgangAnzeigeAngebotService;
    private readonly IVorgangAnzeigeEingangsrechnungService _vorgangAnzeigeEingangsrechnungService;
    private readonly IVorgangAnzeigeBestellungService _vorgangAnzeigeBestellungService;
    private readonly IVorgangAnzeigeMontageauftragService _vorgangAnzeigeMontageauftragService;
    private readonly IArchivService _archivService;
    private readonly IAktivitaetenverwaltungSucheService _aktivitaetenverwaltungSucheService;
    /// <summary>
    /// The ini helper and the configuration are used only by LoadAnzahlenAsync, to read the Wartung
    /// feature flag from the BnContrl ini file.
    /// </summary>
    private readonly IIniHelper _iniHelper;
    private readonly IBnSettingsConfiguration _configuration;
    private readonly IRechtService _rechtService;

    /// <summary>
    /// RegionAlvedor is the ini section and ValueWartungV2 is the key whose value must be exactly
    /// "1" for Wartung counts to be loaded.
    /// </summary>
    private const string RegionAlvedor = "ALVEDOR";
    private const string ValueWartungV2 = "WartungV2";

    public VorgangAnzeigeService(
        Microsoft.Extensions.Logging.ILogger<VorgangAnzeigeService> logger,
        IVorgangAnzeigeProjektService vorgangAnzeigeProjektService,
        IVorgangAnzeigeRegieService vorgangAnzeigeRegieService,
        IVorgangAnzeigeWartungService vorgangAnzeigeWartungService,
        IProjektService projektService,
        IRegieService regieService,
        IAktivitaetenverwaltungService aktivitaetenverwaltungService,
        IVorgangAnzeigeTableService vorgangAnzeigeTableService,
        IVorgangAnzeigeRechnungService vorgangAnzeigeRechnungService,
        IVorgangAnzeigeAngebotService vorgangAnzeigeAngebotService,
        IVorgangAnzeigeEingangsrechnungService vorgangAnzeigeEingangsrechnungService,
        IVorgangAnzeigeBestellungService vorgangAnzeigeBestellungService,
        IVorgangAnzeigeMontageauftragService vorgangAnzeigeMontageauftragService,
        IArchivService archivService,
        IAktivitaetenverwaltungSucheService aktivitaetenverwaltungSucheService,
        IIniHelper iniHelper,
        IBnSettingsConfiguration configuration,
        IRechtService rechtService)
    {
        _logger = logger;
        _vorgangAnzeigeProjektService = vorgangAnzeigeProjektService;
        _vorgangAnzeigeRegieService = vorgangAnzeigeRegieService;
        _vorgangAnzeigeWartungService = vorgangAnzeigeWartungService;
        _projektService = projektService;
        _regieService = regieService;
        _aktivitaetenverwaltungService = aktivitaetenverwaltungService;
        _vorgangAnzeigeTableService = vorgangAnzeigeTableService;
        _vorgangAnzeigeRechnungService = vorgangAnzeigeRechnungService;
        _vorgangAnzeigeAngebotService = vorgangAnzeigeAngebotService;
        _vorgangAnzeigeEingangsrechnungService = vorgangAnzeigeEingangsrechnungService;
        _vorgangAnzeigeBestellungService = vorgangAnzeigeBestellungService;
        _vorgangAnzeigeMontageauftragService = vorgangAnzeigeMontageauftragService;
        _archivService = archivService;
        _aktivitaetenverwaltungSucheService = aktivitaetenverwaltungSucheService;
        _iniHelper = iniHelper;
        _configuration = configuration;
        _rechtService = rechtService;
    }

    /// <summary>
    /// Calls every lookup service on each invocation, and the two static lookup properties build
    /// new dictionaries each time, so repeated calls return fresh, independent objects.
    /// </summary>
    public DtoVorgangAnzeigeSetup GetSetup()
    {
        _logger.LogTrace("{Method} ()", nameof(GetSetup));

        // Lookups is filled by a nested initializer without "new", which sets properties on the
        // instance the DTO already holds, so DtoVorgangAnzeigeSetup must create a non-null Lookups
        // in its constructor or this line throws NullReferenceException.
        var result = new DtoVorgangAnzeigeSetup
        {
            ColumnDefinitions = _vorgangAnzeigeTableService.LoadColumnDefinitions(),
            Lookups =
            {
                ProjektStatus = _projektService.GetHauptstatusLookup().AsSetupLookup(),
                RegieStatus = _regieService.GetHauptstatusLookup().AsSetupLookup(),
                Anlageart = AnlageartLookup.AsSetupLookup(),
                AktivitaetVorgangsart = _aktivitaetenverwaltungService.GetAktivitaetVorgangsartLookup().AsSetupLookup(),
                EingangsrechnungStatus = _vorgangAnzeigeEingangsrechnungService.GetEingangsrechnungStatus().AsSetupLookup(),
                BestellFortschritt = _vorgangAnzeigeBestellungService.GetBestellFortschrittStatus().AsSetupLookup(),
                MontageauftragStatus = _vorgangAnzeigeMontageauftragService.GetMontageauftragStatus().AsSetupLookup(),
                NachtragStatus = _projektService.GetNachtragStatusLookup().AsSetupLookup(),
                Herkunft = _vorgangAnzeigeWartungService.GetHerkunftLookup().AsSetupLookup(),
                ErzeugungArt = _vorgangAnzeigeWartungService.GetHerkunftArtLookup().AsSetupLookup(),
                RechnungArt = _vorgangAnzeigeRechnungService.GetRechnungArtLookup().AsSetupLookup(),
                ZahlungStatus = _vorgangAnzeigeRechnungService.GetZahlungStatusLookup().AsSetupLookup(),
                MahnungStatus = _vorgangAnzeigeRechnungService.GetMahnungStatusLookup().AsSetupLookup(),
                PositionKennzeichen = PositionKennzeichenLookup.AsSetupLookup()
            }
        };

        return result;
    }

    /// <summary>
    /// The method is not async and returns the chosen service's task as is, so an unknown art
    /// throws straight from the call instead of producing a faulted task.
    /// </summary>
    public Task<IEnumerable<DtoAdresseDetailsRolle>> LoadAdressenAsync(ErgebnisArt art, string vorgangNr)
    {
        _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAdressenAsync), art, vorgangNr);

        return art switch
        {
            ErgebnisArt.Projekt => _vorgangAnzeigeProjektService.LoadAdressenAsync(vorgangNr),
            ErgebnisArt.Regie => _vorgangAnzeigeRegieService.LoadAdressenAsync(vorgangNr),
            ErgebnisArt.Wartung => _vorgangAnzeigeWartungService.LoadAdressenAsync(vorgangNr),
            _ => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art))
        };
    }

    /// <summary>
    /// Unlike the other dispatchers this method is async, so the exception for an unknown Art is
    /// stored in the returned task and surfaces when it is awaited.
    /// </summary>
    public async Task<IEnumerable<DtoVorgangPosition>> LoadPositionenAsync(DtoVorgangFilter filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadPositionenAsync), filter);

        // A permission level below Lesen returns an empty array before the switch runs, so without
        // the right even an undefined filter.Art yields no positions instead of an exception.
        var positionenDisabled = (await _rechtService.LoadRechtByIdAsync(Recht.Recht_Warenpositionen)).Level < RechtLevel.Lesen;
        
        if (positionenDisabled)
            return Array.Empty<DtoVorgangPosition>();
        
        return filter.Art switch
        {
            ErgebnisArt.Projekt => await _vorgangAnzeigeProjektService.LoadPositionenAsync(filter),
            ErgebnisArt.Regie => await _vorgangAnzeigeRegieService.LoadPositionenAsync(filter),
            ErgebnisArt.Wartung => await _vorgangAnzeigeWartungService.LoadPositionenAsync(filter),
            _ => throw new AlvedorArgumentException($"Die Art \"{filter.Art}\" ist nicht definiert.", nameof(filter.Art))
        };
    }

    /// <summary>
    /// Dispatches the same way as LoadAdressenAsync, so an unknown art throws synchronously at the
    /// call site.
    /// </summary>
    public Task<DtoDetailsBase> LoadDetailsAsync(ErgebnisArt art, string vorgangNr)
    {
        _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadDetailsAsync), art, vorgangNr);

        return art switch
        {
            ErgebnisArt.Projekt => _vorgangAnzeigeProjektService.LoadDetailsAsync(vorgangNr),
            ErgebnisArt.Regie => _vorgangAnzeigeRegieService.LoadDetailsAsync(vorgangNr),
            ErgebnisArt.Wartung => _vorgangAnzeigeWartungService.LoadDetailsAsync(vorgangNr),
            _ => throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art))
        };
    }

    /// <summary>
    /// Each branch takes the kind-specific counts first and then sets ArchivEintraege, using the
    /// Bezugsart that matches the kind; Wartung maps to Bezugsart.Wartungsauftrag.
    /// </summary>
    public async Task<DtoVorgangAnzahlen> LoadAnzahlenAsync(ErgebnisArt art, string vorgangNr)
    {
        _logger.LogTrace("{Method} ({art}, {vorgangNr})", nameof(LoadAnzahlenAsync), art, vorgangNr);
        
        DtoVorgangAnzahlen anzahlen;
        switch (art)
        {
            case ErgebnisArt.Projekt:
                anzahlen = await _vorgangAnzeigeProjektService.LoadAnzahlenAsync(vorgangNr);
                anzahlen.ArchivEintraege = await _archivService.CountHeaderAsync(Bezugsart.Projekt, vorgangNr);
                break;
            case ErgebnisArt.Regie:
                anzahlen = await _vorgangAnzeigeRegieService.LoadAnzahlenAsync(vorgangNr);
                anzahlen.ArchivEintraege = await _archivService.CountHeaderAsync(Bezugsart.Regie, vorgangNr);
                break;
            case ErgebnisArt.Wartung:
                // The flag is read from the ini file on every call and compared as a string, so
                // only "1" enables it; "true" or " 1" leave it off.
                var showWartungenNew = _iniHelper.GetIniValue(_configuration.BnContrlIniFilePath, RegionAlvedor, ValueWartungV2) == "1";
                // With the flag off, a fresh DtoVorgangAnzahlen keeps its default counts, but the
                // archive and activity counts below are still filled in.
                anzahlen = showWartungenNew ?
                    await _vorgangAnzeigeWartungService.LoadAnzahlenAsync(vorgangNr)
                    : new DtoVorgangAnzahlen();
                anzahlen.ArchivEintraege = await _archivService.CountHeaderAsync(Bezugsart.Wartungsauftrag, vorgangNr);
                break;
            default:
                throw new AlvedorArgumentException($"Die Art \"{art}\" ist nicht definiert.", nameof(art));
        }

        // The activity count runs after the switch, so an undefined art throws before any search
        // happens; the search term prefixes the number, e.g. vorgangNr "4711" becomes "vnr:4711",
        // whatever the art.
        var resultAktivitaet = await _aktivitaetenverwaltungSucheService.CountAsync(new DtoSucheBase
        {
            Suchbegriff = "vnr:" + vorgangNr
        });
        
        // Overwrites any Aktivitaeten value from the kind-specific service with open plus done
        // activities, e.g. 3 open and 5 done give 8.
        anzahlen.Aktivitaeten = resultAktivitaet.Offen + resultAktivitaet.Erledigt;

        return anzahlen;
    }

    /// <summary>
    /// Passes the filter through unchanged, with no permission check and no dispatch on art; the
    /// same holds for the sub-list loaders below.
    /// </summary>
    public Task<IEnumerable<DtoRechnung>> LoadRechnungenAsync(DtoVorgangFilterRechnung filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadRechnungenAsync), filter);

        return _vorgangAnzeigeRechnungService.LoadRechnungenAsync(filter);
    }

    public Task<IEnumerable<DtoAngebot>> LoadAngeboteAsync(DtoVorgangFilterAngebot filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadAngeboteAsync), filter);

        return _vorgangAnzeigeAngebotService.LoadAngeboteAsync(filter);
    }

    public Task<IEnumerable<DtoEingangsrechnung>> LoadEingangsrechnungenAsync(DtoVorgangFilterEingangsrechnung filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadEingangsrechnungenAsync), filter);

        return _vorgangAnzeigeEingangsrechnungService.LoadEingangsrechnungenAsync(filter);
    }

    public Task<IEnumerable<DtoBestellung>> LoadBestellungenAsync(DtoVorgangFilterBestellung filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadBestellungenAsync), filter);

        return _vorgangAnzeigeBestellungService.LoadBestellungenAsync(filter);
    }

    public Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftraegeAsync(DtoVorgangFilterMontageauftrag filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadMontageauftraegeAsync), filter);

        return _vorgangAnzeigeMontageauftragService.LoadMontageauftraegeAsync(filter);
    }

    /// <summary>
    /// Regie orders for a project come from the project service, whatever the filter describes.
    /// </summary>
    public Task<IEnumerable<DtoRegieZuProjekt>> LoadRegieauftraegeAsync(DtoVorgangFilterRegieZuProjekt filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadRegieauftraegeAsync), filter);

        return _vorgangAnzeigeProjektService.LoadRegieauftraegeAsync(filter);
    }

    /// <summary>
    /// Nachtraege are loaded only through the project service.
    /// </summary>
    public Task<IEnumerable<DtoNachtrag>> LoadNachtraegeAsync(DtoVorgangFilterNachtrag filter)
    {
        _logger.LogTrace("{Method} ({filter})", nameof(LoadNachtraegeAsync), filter);

        return _vorgangAnzeigeProjektService.LoadNachtraegeAsync(filter);
    }

    /// <summary>
    /// The expression-bodied property creates a new dictionary on every access; the strings are the
    /// display texts sent to the client for each Anlagenart.
    /// </summary>
    private static Dictionary<Anlagenart, string> AnlageartLookup => new()
    {
        { Anlagenart.Anlage, "Anlage" },
        { Anlagenart.Gruppenanlage, "Gruppenanlage" },
        { Anlagenart.Rahmenanlage, "Rahmenanlage" }
    };
    
    /// <summary>
    /// Also rebuilt on every access; the two Eventual entries use display texts with spaces that
    /// differ from their enum names.
    /// </summary>
    private static Dictionary<PosPositionKennzeichen, string> PositionKennzeichenLookup => new()
    {
        { PosPositionKennzeichen.Normal, "Normal" },
        { PosPositionKennzeichen.Alternativ, "Alternativ" },
        { PosPositionKennzeichen.Garantie, "Garantie" },
        { PosPositionKennzeichen.Kulanz, "Kulanz" },
        { PosPositionKennzeichen.Unterposition, "Unterposition" },
        { PosPositionKennzeichen.Dummy, "Dummy" },
        { PosPositionKennzeichen.EventualMitPreis, "Eventual mit Preis" },
        { PosPositionKennzeichen.EventualOhnePreis, "Eventual ohne Preis" }
    };
}
