/*
 * Answers site-warehouse questions for projects and assembly orders: it lists a project's
 * bookings, lists receipts for an order, and reports whether receipts or commission-storage
 * receipts exist. The single-order methods read the order's process number and kind from MontJourn
 * and map Regie or Wartung processes to an owning project. They check access and then filter
 * BstLagerBeleg by that project, and for Regie or Wartung also by BelegNr equal to the process
 * number. The batch method fills one DTO per order in three steps (Projekt, then Regie, then
 * Wartung) before setting flags from two grouped queries, and it returns any exception as a single
 * "Error" entry.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using IdentityModel;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Baustellenlager;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Baustellenlager.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Shared.Exceptions;
using LinqKit;
using Projekt = Alvedor.Api.Model.Entities.Projekt.Projekt;


namespace Alvedor.Api.Service.Services.Baustellenlager;

internal class BaustellenlagerService : IBaustellenlagerService
{
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<BaustellenlagerService> _logger;
    private readonly IProjektService _projektService;
    private readonly IRegieService _regieService;
    private readonly IRechtService _rechtService;

    public BaustellenlagerService(ILogger<BaustellenlagerService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory, IProjektService projektService, IRegieService regieService, IRechtService rechtService)
    {
        _ctx = ctx;
        _logger = logger;
        _mapperConfigurationFactory = mapperConfigurationFactory;

        _projektService = projektService;
        _regieService = regieService;
        _rechtService = rechtService;
    }       
   
    /// <summary>
    /// Returns every booking of one project once project access has been checked, mapped through
    /// the MapBuchung configuration. Sorting happens after ProjectTo, so it uses the DTO properties
    /// PosKey and then ArtNr.
    /// </summary>
    public async Task<IEnumerable<DtoBaustellenlagerBuchung>> LoadBaustellenlagerBuchungenAsync(string projektnummer)
    {
        _logger.LogTrace("{Method} ({projektnummer})", nameof(LoadBaustellenlagerBuchungenAsync), projektnummer);

        await _projektService.EnsureProjektZugriffAsync(projektnummer);

        var cfg = _mapperConfigurationFactory.Create(m => m.CreateMap<BstLagerBuchung, DtoBaustellenlagerBuchung>().MapBuchung());
        return await _ctx.BstLagerBuchung
            .Where(b => b.ProjNr == projektnummer)
            .ProjectTo<DtoBaustellenlagerBuchung>(cfg)
            .OrderBy(p => p.PosKey)
            .ThenBy(p => p.ArtNr)
            .ToListAsync();
    }

    public async Task<IEnumerable<DtoBaustellenlagerBeleg>> LoadBaustellenlagerBelegeZuMontageauftragAsync(string montageauftragnummer, int count)
    {
        _logger.LogTrace("{Method} ({projektnummer}, {count})", nameof(LoadBaustellenlagerBelegeZuMontageauftragAsync), montageauftragnummer, count);

        // Throws if the order has no process or its kind is not Projekt, Regie or Wartung.
        var (vorgangsnummer, vorgangsart) = await GetVorgangsnummerZuMontageauftragsnummerAsync(montageauftragnummer);

        // For Regie or Wartung, GetProjektnummerAsync already checks access to the process itself,
        // so such orders need both process access and project access.
        var projektnummer = await GetProjektnummerAsync(vorgangsnummer, vorgangsart);
        await EnsureZugriffAsync(projektnummer, Vorgangsart.Projekt);

        var cfg = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.CreateMap<BstLagerBeleg, DtoBaustellenlagerBeleg>()
                .ForMember(d => d.ProjektNummer, opt => opt.MapFrom(e => e.ProjNr))
                .ForMember(d => d.BelegNummer, opt => opt.MapFrom(e => e.BelegNr))
                .ForMember(d => d.BelegBezeichnung, opt => opt.MapFrom(e => e.BelegBez))
                .ForMember(d => d.LieferantAdressKuerzel, opt => opt.MapFrom(e => e.LieferantAdr));
            cfg.CreateMap<BstLagerBuchung, DtoBaustellenlagerBuchung>().MapBuchung();
        });

        var query = _ctx.BstLagerBeleg.Where(b => b.ProjNr == projektnummer);
        // For Projekt orders every receipt of the project is returned. Regie and Wartung orders
        // share a container project, so only the receipt numbered like the process belongs to
        // them.
        if (vorgangsart == Vorgangsart.Regie || vorgangsart == Vorgangsart.Wartung)
            query = query.Where(b => b.BelegNr == vorgangsnummer);

        // Descending ProjektBeleg order with Take(count) yields the newest count receipts,
        // assuming higher values are newer.
        return await query
            .ProjectTo<DtoBaustellenlagerBeleg>(cfg)
            .OrderByDescending(p => p.ProjektBeleg)
            .Take(count)
            .ToListAsync();
    }

    /// <summary>
    /// Resolves the order and checks access exactly like
    /// LoadBaustellenlagerBelegeZuMontageauftragAsync, but only asks whether any matching receipt
    /// exists.
    /// </summary>
    public async Task<bool> BaustellenlagerBelegeVorhandenAsync(string montageauftragnummer)
    {
        _logger.LogTrace("{Method} ({montageauftragnummer})", nameof(BaustellenlagerBelegeVorhandenAsync), montageauftragnummer);

        var (vorgangsnummer, vorgangsart) = await GetVorgangsnummerZuMontageauftragsnummerAsync(montageauftragnummer);

        var projektnummer = await GetProjektnummerAsync(vorgangsnummer, vorgangsart);
        await EnsureZugriffAsync(projektnummer, Vorgangsart.Projekt);

        var query = _ctx.BstLagerBeleg.Where(b => b.ProjNr == projektnummer);
        if (vorgangsart == Vorgangsart.Regie || vorgangsart == Vorgangsart.Wartung)
            query = query.Where(b => b.BelegNr == vorgangsnummer);

       return await query.AnyAsync();
    }

    /// <summary>
    /// Result per order number. The flags are set on ContainerProjekt only for orders whose process
    /// resolved and passed the access checks; the others keep their initial values.
    /// </summary>
    public async Task<Dictionary<string, DtoResultBase>> BaustellenlagerKommissionslagerBelegeVorhandenAsync(IEnumerable<string> montageauftragnummern)
    {
        _logger.LogTrace("{Method} ({montageauftragnummern})", nameof(BaustellenlagerKommissionslagerBelegeVorhandenAsync), montageauftragnummern);

        try
        {
            // One DTO per input number, duplicates included. A duplicate makes the final
            // ToDictionary throw, and that ends in the "Error" result.
            var montageauftraege = montageauftragnummern.ToList().Select(m => new DtoMontageauftragBaustellenlager { Montageauftragsnummer = m }).ToList();
            var vorgangsNummern = await GetVorgangsnummernZuMontageauftragsnummernAsync(montageauftragnummern.ToList());
            // Must run before the first receipt query, because that loop only matches orders whose
            // ContainerProjekt this call has set.
            await ProjektnummernLadenAsync(vorgangsNummern, montageauftraege);

            // Uses every process number, including Regie and Wartung numbers. The results are
            // applied only to orders that already carry a matching ContainerProjekt.
            var projektNummern = vorgangsNummern.Values.Select(x => x.Vorgangsnummer);
            var query = _ctx.BstLagerBeleg.Where(b => projektNummern.Contains(b.ProjNr));

            // Die Walkaround-Anwendung bracht nur zu wissen, ob das Projekt ein Baustellenlager hat.
            // Hierfür werden alle Zugänge zum Baustellenlager - offene (ohne Abschlussdatum) und fertige (mit Abschlussdatum) berücksichtigt.
            var baustellenlagerBelege = await query
                .GroupBy(p => p.ProjNr, b => new { b.ProjNr, kommissionslager = string.IsNullOrEmpty(b.Bezeichnung1) ? 0 : 1 })
                .Select(g => new { ProjNr = g.Key, kommissionslager = g.Max(d => d.kommissionslager) }).ToListAsync();

            // Per project, kommissionslager is the maximum of 0/1 flags, so one receipt with a
            // non-empty Bezeichnung1 is enough. Example: receipts with Bezeichnung1 "" and "A"
            // give max 1, so KommissionslagerVorhanden becomes true.
            foreach (var baustellenlagerBeleg in baustellenlagerBelege)
            {
                foreach (var m in montageauftraege.Where(m => m.ContainerProjekt?.ProjektNr == baustellenlagerBeleg.ProjNr))
                {
                    if (m.ContainerProjekt != null)
                    {
                        m.ContainerProjekt.BaustellenlagerVorhanden = true;
                        m.ContainerProjekt.KommissionslagerVorhanden = baustellenlagerBeleg.kommissionslager == 1;
                    }
                };
            }

            // Regie must run before Wartung only in the sense that both write to the same DTO
            // list. Each pass touches orders of its own kind plus any order whose Vorgang number
            // matches a ZuProjNr key.
            await ProjektnummernZuVorgangLadenAsync<Regie>(vorgangsNummern, montageauftraege, Vorgangsart.Regie, Regie.XRE);
            await ProjektnummernZuVorgangLadenAsync<RegieWartung>(vorgangsNummern, montageauftraege, Vorgangsart.Wartung, Regie.XWA);

            // Hier werden sowohl Belege (Regie/Wartung über Vorgangsnummer) als auch Belege für Projektvorgänge (über d.h. Projektauftrag) 
            // in die Where-Klausel aufgenommen. 
            var projektnummern = montageauftraege.Select(m => new { Nummer = m.Vorgang?.Nummer, ProjektNr = m.ContainerProjekt?.ProjektNr }).Where(p => p.ProjektNr != null).ToList();
            // Builds a fresh query ORing one (ProjNr, BelegNr) pair per resolved order. A Projekt
            // order P1 contributes ProjNr == P1 && BelegNr == P1. A Regie order R7 with container
            // P9 contributes ProjNr == P9 && BelegNr == R7.
            query = _ctx.BstLagerBeleg.AsQueryable();
            var predicate = PredicateBuilder.New<BstLagerBeleg>();
            predicate = projektnummern.Aggregate(predicate, (current, p) => current.Or(f => f.ProjNr == p.ProjektNr && f.BelegNr == p.Nummer));
            query = query.Where(predicate);

            // Wenn kein Beleg im Lager bewegt worden ist, so gibt es ein Kommissionslager.
            var kommissionslagerVorhanden = await query.GroupBy(b => new { b.ProjNr, b.BelegNr },
                b => new { b.ProjNr, b.BelegNr, kommissionslager = string.IsNullOrEmpty(b.Bezeichnung1) ? 0 : 1 })
                .Select(g => new { g.Key.ProjNr, g.Key.BelegNr, kommissionslager = g.Max(d => d.kommissionslager) })
                .ToListAsync();

            // This second pass overwrites the first pass's values for matching orders, so an order
            // can end with KommissionslagerVorhanden false even when its project as a whole had a
            // labelled receipt.
            foreach (var kommissionslagerBeleg in kommissionslagerVorhanden)
            {
                foreach (var m in montageauftraege.Where(m => m.ContainerProjekt?.ProjektNr == kommissionslagerBeleg.ProjNr && m.Vorgang?.Nummer == kommissionslagerBeleg.BelegNr))
                {
                    if (m.ContainerProjekt != null)
                    {
                        m.ContainerProjekt.BaustellenlagerVorhanden = true;
                        m.ContainerProjekt.KommissionslagerVorhanden = kommissionslagerBeleg.kommissionslager == 1;
                    }
                };
            }


            // Order numbers that were not found or were denied still appear here, with whatever
            // their DTO holds.
            return montageauftraege.ToDictionary(m => m.Montageauftragsnummer, m => m.Result);
        }
        catch (Exception ex)
        {
            // Any failure, including duplicate keys or a missing category project, becomes a
            // single entry keyed "Error" instead of one entry per order.
            return new Dictionary<string, DtoResultBase> { { "Error", new DtoResultFailure(ex.Message) } };
        }
    }

    /// <summary>
    /// Handles orders of kind Projekt: it keeps only the project numbers that pass the access
    /// filters and sets Vorgang and ContainerProjekt, both pointing to that project. Denied orders
    /// keep a null ContainerProjekt, so none of the later receipt queries match them.
    /// </summary>
    private async Task ProjektnummernLadenAsync(Dictionary<string, (string Vorgangsnummer, Vorgangsart Vorgangsart)> vorgangsNummern, List<DtoMontageauftragBaustellenlager> montageauftraege)
    {
        _logger.LogTrace("{Method} ({vorgangsNummern}, {montageauftraege})", nameof(ProjektnummernLadenAsync), vorgangsNummern, montageauftraege);

        var vorgangsNummernProjekt = vorgangsNummern
            .Where(v => v.Value.Vorgangsart == Vorgangsart.Projekt)
            .Select(v => new { Montageauftragsnummer = v.Key, Vorgangsnummer = v.Value.Vorgangsnummer }).Distinct().ToList();
        var projektNummern = vorgangsNummernProjekt.Select(v => v.Vorgangsnummer).ToList();
        var projektNummernZugriffErlaubt = await ZugriffAufProjektePruefenAsync(projektNummern);

        // Mit Liste projektNummernZugriffErlaubt ist hier sichergestellt, dass für die verbleibende Liste montageauftragnummern der Zugriff auf die Projekt/Montage-Vorgänge erlaubt ist.
        foreach (var projektNummerZugriffErlaubt in vorgangsNummernProjekt.Where(v => projektNummernZugriffErlaubt.Contains(v.Vorgangsnummer)).ToList())
        {
            foreach (var m in montageauftraege.Where(m => m.Montageauftragsnummer == projektNummerZugriffErlaubt.Montageauftragsnummer).ToList())
            {
                m.Vorgang = new DtoVorgang
                {
                    Art = Vorgangsart.Projekt,
                    Nummer = projektNummerZugriffErlaubt.Vorgangsnummer
                };
                m.ContainerProjekt = new DtoBaustellenlagerContainerProjekt { ProjektNr = projektNummerZugriffErlaubt.Vorgangsnummer };

                // Die Berechtigung für Montageaufträge (Projekt, Regie, Wartung, ...) zu einem Projekt wird hier nicht mehr berücksichtigt, da kein spezielles 
                // Rechesystem für Baustellenlager implementiert worden ist. Aus diesem Grund gibt es gewisse Unterschiede zwischen dem Montagejournal
                // (Auflisten und Anlegen von Montageaufträgen - beruht auf Projektzugriff, hauptsächlich MJournBau) und dem Baustellenlager (Ausbau bzw. Einbau).
                // Das zugrunde liegen Rechtesystem ist für das Freischalten jeden einzelnen Montageauftrag zu verwaltungsaufwendig.
            }
        }
    }

    /// <summary>
    /// Handles one kind (Regie or Wartung) for the entity type T. It keeps process numbers visible
    /// under the address restrictions, assigns Vorgang and the category project as a fallback
    /// container, and then replaces the container with ZuProjNr wherever the target project is
    /// accessible.
    /// </summary>
    private async Task ProjektnummernZuVorgangLadenAsync<T>(Dictionary<string, (string, Vorgangsart)> vorgangsNummern
        , List<DtoMontageauftragBaustellenlager> montageauftraege, Vorgangsart vorgangsArt, string kategorie) where T : RegieBase
    {
        _logger.LogTrace("{Method} ({vorgangsNummern}, {montageauftraege}, {vorgangsArt}, {kategorie})", nameof(ProjektnummernZuVorgangLadenAsync), vorgangsNummern, montageauftraege, vorgangsArt, kategorie);

        var vorgangsNummernProjekt = vorgangsNummern.Where(v => v.Value.Item2 == vorgangsArt)
            .Select(v => new { Montageauftragsnummer = v.Key, Vorgangsnummer = v.Value.Item1 }).Distinct().ToList();

        // The fallback container is any project of the given category in Montage status. No
        // ordering is applied, so with several matches it is not fixed which one is used. If none
        // exists, orders get no container from this step.
        var projektnummer = await _ctx.Projekt.Where(p => p.Kategorie.KategorieKey == kategorie &&
                                                          p.AuftragStatus == ProjektHauptstatus.Montage)
            .Select(p => p.ProjNr).FirstOrDefaultAsync();

        var query = _ctx.Set<T>().AsQueryable();
        // A null result means no restriction; otherwise each restriction is applied as an
        // additional Where.
        var beschraenkungen = await _rechtService.ErzeugeBeschraenkterRegieAdresszugriffAsync<T>();
        if (beschraenkungen != null)
        {
            query = beschraenkungen.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        var nummern = vorgangsNummernProjekt.Select(v => v.Vorgangsnummer).ToList();
        // Only process numbers that survive the restrictions come back. Unknown or hidden
        // processes therefore get no Vorgang.
        var vorgang = await query.Where(r => nummern.Contains(r.ProjNr)).Select(r => r.ProjNr).ToListAsync();

        // Mit Liste projektNummernZugriffErlaubt ist hier sichergestellt, dass für die verbleibende Liste montageauftragnummern der Zugriff auf die Projekt/Montage-Vorgänge erlaubt ist.
        var projektNummernZugriffErlaubt = vorgangsNummernProjekt.Where(v => vorgang.Contains(v.Vorgangsnummer)).ToList();

        foreach (var vorgangNummerZugriffErlaubt in projektNummernZugriffErlaubt)
        {
            foreach (var m in montageauftraege.Where(m => m.Montageauftragsnummer == vorgangNummerZugriffErlaubt.Montageauftragsnummer).ToList())
            {
                m.Vorgang = new DtoVorgang
                {
                    Art = vorgangsArt,
                    Nummer = vorgangNummerZugriffErlaubt.Vorgangsnummer
                };
                if (!string.IsNullOrEmpty(projektnummer))
                    m.ContainerProjekt = new DtoBaustellenlagerContainerProjekt { ProjektNr = projektnummer };
            }
        }

        // ++Alle Baustellenlager-Projekte
        Dictionary<string, string> zuProjNrs;
        // For Wartung every maintenance order with a ZuProjNr is loaded, while for Regie only the
        // visible processes are loaded. In both cases ToDictionaryAsync throws on a repeated key.
        if (vorgangsArt == Vorgangsart.Wartung)
        {
            zuProjNrs = await _ctx.WartAuftraege
                .Where(w => w.ZuProjNr != null)
                .ToDictionaryAsync(w => w.AuftragsNr, w => w.ZuProjNr);
        }
        else
        {
            zuProjNrs = await _ctx.Regie
                .Where(p => p.ZuProjNr != null)
                .Where(r => vorgang.Contains(r.ProjNr))
                .ToDictionaryAsync(r => r.ProjNr, r => r.ZuProjNr);
        }

        // The target projects go through the same project and address filters as direct Projekt
        // orders.
        var zuProjNrsZugriffErlaubt = await ZugriffAufProjektePruefenAsync(zuProjNrs.Values.ToList());

        foreach (var projektNummerZugriffErlaubt in zuProjNrs.Where(p => zuProjNrsZugriffErlaubt.Contains(p.Value)).ToList())
        {
            // Matches on the Vorgang number assigned above, so orders without a Vorgang are never
            // given a ZuProjNr container.
            montageauftraege.Where(m => m.Vorgang?.Nummer == projektNummerZugriffErlaubt.Key).ToList()
                .ForEach(m => m.ContainerProjekt = new DtoBaustellenlagerContainerProjekt { ProjektNr = zuProjNrs[projektNummerZugriffErlaubt.Key] });
        }
    }

    /// <summary>
    /// Returns the subset of the given project numbers that are visible under the general project
    /// restriction and every address restriction. An empty input yields an empty list.
    /// </summary>
    private async Task<List<string>> ZugriffAufProjektePruefenAsync(List<string> projektNummern)
    {
        _logger.LogTrace("{Method} ({projektNummern})", nameof(ZugriffAufProjektePruefenAsync), projektNummern);

        var query = _ctx.Projekt.AsQueryable();
        var einschraenkung = await _rechtService.ErzeugeBeschraenkterProjektzugriffAsync();
        if (einschraenkung != null)
        {
            query = query.Where(einschraenkung);
        }
        var projektadressEinschraenkung = await _rechtService.ErzeugeBeschraenkterProjektAdresszugriffAsync();
        if (projektadressEinschraenkung != null)
        {
            query = projektadressEinschraenkung.Aggregate(query, (current, beschraenkung) => current.Where(beschraenkung));
        }

        return await query.Where(p => projektNummern.Contains(p.ProjNr)).Select(projekt => projekt.ProjNr).ToListAsync();
    }

    /// <summary>
    /// Same resolution, access checks and receipt filter as BaustellenlagerBelegeVorhandenAsync,
    /// but only receipts with a non-empty Bezeichnung1 count.
    /// </summary>
    public async Task<bool> KommissionslagerVorhandenAsync(string montageauftragnummer)
    {
        _logger.LogTrace("{Method} ({projektnummer})", nameof(KommissionslagerVorhandenAsync), montageauftragnummer);

        var (vorgangsnummer, vorgangsart) = await GetVorgangsnummerZuMontageauftragsnummerAsync(montageauftragnummer);

        var projektnummer = await GetProjektnummerAsync(vorgangsnummer, vorgangsart);
        await EnsureZugriffAsync(projektnummer, Vorgangsart.Projekt);

        var query = _ctx.BstLagerBeleg.Where(b => b.ProjNr == projektnummer && !string.IsNullOrEmpty(b.Bezeichnung1));
        if (vorgangsart == Vorgangsart.Regie || vorgangsart == Vorgangsart.Wartung)
            query = query.Where(b => b.BelegNr == vorgangsnummer);

        return await query.AnyAsync();
    }

    /// <summary>
    /// Projekt numbers are returned unchanged. Regie or Wartung processes are first access-checked
    /// and then resolved to their ZuProjNr. If that is empty, the category project (XRE for Regie,
    /// XWA otherwise) in Montage status is used. If neither exists, an AlvedorDataException is
    /// thrown.
    /// </summary>
    private async Task<string> GetProjektnummerAsync(string vorgangsnummer, Model.Values.Montageauftrag.Vorgangsart vorgangsart)
    {
        _logger.LogTrace("{Method} ({vorgangsnummer}, {vorgangsart})", nameof(GetProjektnummerAsync), vorgangsnummer, vorgangsart);

        if (vorgangsart == Vorgangsart.Regie || vorgangsart == Vorgangsart.Wartung)
        {
            // The process check runs before any lookup, so an inaccessible process fails before
            // its project is even resolved.
            await EnsureZugriffAsync(vorgangsnummer, vorgangsart);
            var zuProjNrs = vorgangsart == Vorgangsart.Wartung
                ? await _ctx.WartAuftraege.Where(w => w.AuftragsNr == vorgangsnummer).Select(w => w.ZuProjNr).FirstOrDefaultAsync()
                : await _ctx.Regie.Where(r => r.ProjNr == vorgangsnummer).Select(r => r.ZuProjNr).FirstOrDefaultAsync();
            if (!string.IsNullOrEmpty(zuProjNrs))
                return zuProjNrs;

            var kategorie = vorgangsart == Vorgangsart.Regie ? Regie.XRE : Regie.XWA;
            return await _ctx.Projekt.Where(projekt => projekt.Kategorie.KategorieKey == kategorie &&
                                                       projekt.AuftragStatus == ProjektHauptstatus.Montage).Select(projekt => projekt.ProjNr).FirstOrDefaultAsync() ??
                   throw new AlvedorDataException("XRE/XWA-Projekt zu Montageauftrag " + vorgangsnummer + " nicht gefunden.");
        }

        return vorgangsnummer;
    }

    private async Task EnsureZugriffAsync(string vorgangsnummer, Model.Values.Montageauftrag.Vorgangsart vorgangsart)
    {
        _logger.LogTrace("{Method} ({vorgangsnummer}, {vorgangsart})", nameof(EnsureZugriffAsync), vorgangsnummer, vorgangsart);

        // Kinds other than these three do nothing here.
        // GetVorgangsnummerZuMontageauftragsnummerAsync already rejects them before this point.
        switch (vorgangsart)
        {
            case Vorgangsart.Projekt:
                await _projektService.EnsureProjektZugriffAsync(vorgangsnummer);
                break;
            case Vorgangsart.Regie:
                await _regieService.EnsureRegieZugriffAsync<Regie>(vorgangsnummer);
                break;
            case Vorgangsart.Wartung:
                await _regieService.EnsureRegieZugriffAsync<RegieWartung>(vorgangsnummer);
                break;
        }
    }

    /// <summary>
    /// Returns the process number and kind of the first MontJourn row for the order number.
    /// </summary>
    private async Task<(string, Vorgangsart)> GetVorgangsnummerZuMontageauftragsnummerAsync(string montageauftragnummer)
    {
        _logger.LogTrace("{Method} ({montageauftragnummer})", nameof(GetVorgangsnummerZuMontageauftragsnummerAsync), montageauftragnummer);

        var result = await _ctx.MontJourn
            .Where(m => m.Montageauftragsnummer == montageauftragnummer)
            .Select(m => new KeyValuePair<string, Vorgangsart>(m.VorgangsNr, m.Vorgangsart)).FirstOrDefaultAsync();

        // With no matching row, FirstOrDefaultAsync returns the default pair with a null Key, and
        // the empty check below turns that into an AlvedorDataException.
        var vorgangsnummer = result.Key;
        var vorgangsart = result.Value;

        if (string.IsNullOrEmpty(vorgangsnummer))
            throw new AlvedorDataException("Vorgang zu Montageauftrag " + montageauftragnummer + " nicht gefunden.");

        if (vorgangsart != Vorgangsart.Projekt && vorgangsart != Vorgangsart.Regie && vorgangsart != Vorgangsart.Wartung)
            throw new AlvedorArgumentException("Ungültige Vorgangsart " + vorgangsart.ToString() + ". Erlaubte Vorgangsarten sind Projekt, Regie und Wartungsauftrag.");

        return (vorgangsnummer, vorgangsart);
    }

    /// <summary>
    /// Returns process number and kind per order number. Numbers without a MontJourn row are simply
    /// absent, and repeated order numbers in MontJourn make ToDictionaryAsync throw.
    /// </summary>
    private Task<Dictionary<string, (string Vorgangsnummer, Vorgangsart Vorgangsart)>> GetVorgangsnummernZuMontageauftragsnummernAsync(IEnumerable<string> montageauftragnummern)
    {
        _logger.LogTrace("{Method} ({montageauftragnummern})", nameof(GetVorgangsnummernZuMontageauftragsnummernAsync), montageauftragnummern);

        return _ctx.MontJourn
            .Where(m => montageauftragnummern.Contains(m.Montageauftragsnummer))
            .ToDictionaryAsync(m => m.Montageauftragsnummer, m => (m.VorgangsNr, m.Vorgangsart));
    }
}
