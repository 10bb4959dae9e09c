/*
 * Reads, writes and deletes maintenance orders stored in RegieWartung through the injected
 * database context, and answers count, sum and date questions about open orders. Every method that
 * queries RegieWartung first asks the rights service for the Regie right: Anzeigen for reads,
 * Schreiben for saves and Vollzugriff for deletes. List reads project entities to DtoAuftrag in
 * the query itself, using a mapper configuration built on each call by MapWartungAuftraege. Saves
 * copy the DTO field by field onto an entity and return its ProjNr. For normal orders that number
 * comes from the Nummernkreis service; for collective orders it is built from the user's short
 * name and the clock time, and that user's earlier collective orders are removed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using AutoMapper;
using AutoMapper.QueryableExtensions;

using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;

using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen;

internal class WartungAuftragService : IWartungAuftragService
{
    #region Fields

    /// <summary>
    /// Composite format for collective order numbers, where {0} is the user's Anmeldekuerzel and
    /// {1} is the time as HHmm, so user "AB" at 14:05 gets "|AB|W1405". Formatting it with an empty
    /// second argument gives the prefix "|AB|W" that DeleteObsoleteSammelauftraegeAsync matches
    /// with StartsWith, so both uses must stay in step.
    /// </summary>
    private const string SammelauftragsnummerPattern = "|{0}|W{1}";
    private readonly ILogger<WartungAuftragService> _logger;
    /// <summary>
    /// One context shared by all methods. SaveChangesAsync on it flushes everything it still
    /// tracks, which is why the cleanup helper detaches its stubs when its save fails.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;
    private readonly INummernkreisService _nummernkreisService;
    private readonly IRechtService _rechtService;
    private readonly ITerminService _terminService;
    private readonly IMontageAuftragHelperService _auftragHelperService;

    #endregion

    #region Constructor

    public WartungAuftragService(ILogger<WartungAuftragService> logger,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IBenutzerContext benutzerContext,
        INummernkreisService nummernkreisService,
        IRechtService rechtService,
        ITerminService terminService,
        IMontageAuftragHelperService auftragHelperService)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
        _nummernkreisService = nummernkreisService;
        _rechtService = rechtService;
        _terminService = terminService;
        _auftragHelperService = auftragHelperService;
    }

    #endregion

    #region IWartungAuftragService members

    /// <summary>
    /// Returns the orders of one Anlagennummer whatever their Anlagenart, leaving out those whose
    /// Herkunft is Vertrag, with the newest ProjAnlage first. ProjectTo turns the mapping into the
    /// query's select, so only mapped columns are read.
    /// </summary>
    public async Task<IEnumerable<DtoAuftrag>> LoadAuftraegeAsync(string anlagenNr)
    {
        _logger.LogTrace("{Method}({anlagenNr})", nameof(LoadAuftraegeAsync), anlagenNr);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        var configurationProvider = _mapperConfigurationFactory.Create(cfg => cfg.MapWartungAuftraege());

        var queryable = _ctx.RegieWartung
            .Where(w => w.Anlagennummer == anlagenNr);

        return await queryable
            .Where(w => w.Herkunft != Herkunft.Vertrag)
            .OrderByDescending(w => w.ProjAnlage)
            .ProjectTo<DtoAuftrag>(configurationProvider)
            .ToListAsync();
    }

    public async Task<IEnumerable<DtoAuftrag>> LoadAnlagenAuftraegeAsync(IList<DtoAnlageInfo> anlagen)
    {
        _logger.LogTrace("{Method}({anlagen})", nameof(LoadAnlagenAuftraegeAsync), anlagen);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        var configurationProvider = _mapperConfigurationFactory.Create(cfg => cfg.MapWartungAuftraege());

        // An order matches only when its number is listed for the same Anlagenart as the order
        // itself. This keeps an Anlage and a Gruppenanlage that share a number apart: if the list
        // holds Anlage "100" only, an order for Gruppenanlage "100" is not returned.
        var ctx = _ctx.RegieWartung
            .Where(w => (anlagen.GetAnlagen(Anlagenart.Anlage).Contains(w.Anlagennummer) && w.Anlagenart == Anlagenart.Anlage) ||
                        (anlagen.GetAnlagen(Anlagenart.Gruppenanlage).Contains(w.Anlagennummer) && w.Anlagenart == Anlagenart.Gruppenanlage));

        return await ctx
            .Where(w => w.Herkunft != Herkunft.Vertrag)
            .OrderByDescending(w => w.ProjAnlage)
            .ProjectTo<DtoAuftrag>(configurationProvider)
            .ToListAsync();
    }

    /// <summary>
    /// Builds two separate queries with the same filters, one joined to the Anlage table and one to
    /// the Gruppenanlage table, because each kind keeps its Selekt value in its own table.
    /// </summary>
    public async Task<IEnumerable<DtoAuftrag>> LoadAuftraegeByStatusAsync(RegieHauptStatus status, string selekt, string adressKuerzel)
    {
        _logger.LogTrace("{Method}({status}, {selekt}, {adressKuerzel})", nameof(LoadAuftraegeByStatusAsync), status, selekt, adressKuerzel);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        var configurationProvider = _mapperConfigurationFactory.Create(cfg => cfg.MapWartungAuftraege());

        // The inner join drops orders with no matching Anlage row, and it carries that row's
        // Selekt value along for the WhereAnlageSelekt filter.
        var ctx = _ctx.RegieWartung
            .Join(
                _ctx.WartungAnlagen,
                regie => regie.Anlagennummer,
                anlage => anlage.AnlagenNr,
                (regie, anlage) => new RegieWartungAnlageSelekt { Regie = regie, Selekt = anlage.Selekt })
            .Where(w => w.Regie.AuftragStatus == status)
            .Where(w => w.Regie.Herkunft != Herkunft.Vertrag);

        var auftraege = await ctx
            .Where(w => string.IsNullOrEmpty(adressKuerzel) || w.Regie.ProjAdr == adressKuerzel)
            .Where(w => w.Regie.Anlagenart == Anlagenart.Anlage)
            .WhereAnlageSelekt(selekt)
            .Select(w => w.Regie)
            .OrderBy(r => r.Anlagennummer)
            .ThenByDescending(r => r.ProjAnlage)
            .ProjectTo<DtoAuftrag>(configurationProvider)
            .ToListAsync();

        // Same query against WartungGruppenanlagen. Its Anlagenart filter below keeps Anlage
        // orders out when their number happens to match a Gruppenanlage row.
        var ctxGa = _ctx.RegieWartung
            .Join(
                _ctx.WartungGruppenanlagen,
                regie => regie.Anlagennummer,
                anlage => anlage.AnlagenNr,
                (regie, anlage) => new RegieWartungAnlageSelekt { Regie = regie, Selekt = anlage.Selekt })
            .Where(w => w.Regie.AuftragStatus == status)
            .Where(w => w.Regie.Herkunft != Herkunft.Vertrag);

        var geAuftraege = await ctxGa
            .Where(w => string.IsNullOrEmpty(adressKuerzel) || w.Regie.ProjAdr == adressKuerzel)
            .Where(w => w.Regie.Anlagenart == Anlagenart.Gruppenanlage)
            .WhereAnlageSelekt(selekt)
            .Select(w => w.Regie)
            .OrderBy(r => r.Anlagennummer)
            .ThenByDescending(r => r.ProjAnlage)
            .ProjectTo<DtoAuftrag>(configurationProvider)
            .ToListAsync();

        // Returns all Anlage orders first, then all Gruppenanlage orders, each part sorted by
        // Anlagennummer and then newest first. The joined sequence is not sorted again.
        return auftraege.Concat(geAuftraege);
    }

    /// <summary>
    /// Inserts a new order or updates an existing one and returns its number. koArt, rohstPr and
    /// verarbVoreinst apply only on insert, where null becomes an empty string; on update they are
    /// ignored.
    /// </summary>
    public async Task<string> SaveAuftragAsync(DtoAuftrag auftrag, bool useTransaction = true, string koArt = null, string rohstPr = null,
        string verarbVoreinst = null)
    {
        _logger.LogTrace("{Method} ({auftrag}, {useTransaction})", nameof(SaveAuftragAsync), auftrag, useTransaction);
        if (auftrag == null)
        {
            throw new AlvedorArgumentException("Der Auftrag darf nicht null sein.", nameof(auftrag));
        }

        if (string.IsNullOrEmpty(auftrag.AnlagenNummer))
        {
            throw new AlvedorArgumentException("Die Anlagennummer muss gefüllt sein.", nameof(DtoAuftrag.AnlagenNummer));
        }

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Schreiben);

        // The lookup runs before any transaction is opened here.
        var entity = await _ctx.RegieWartung.FirstOrDefaultAsync(a => a.ProjNr == auftrag.Wartungsauftragsnummer);
        // When useTransaction is false, this method opens no transaction and commits nothing
        // itself.
        var transaction = useTransaction ? _ctx.OpenSerializableTransaction() : null;

        // An empty number always creates a new order. A non-empty number that finds no row also
        // creates one, and that new order gets a freshly drawn number: for example, a supplied "X"
        // that matches no row is discarded in favour of the next number from the Nummernkreis.
        if (entity == null || string.IsNullOrEmpty(auftrag.Wartungsauftragsnummer))
        {
            entity = new RegieWartung
            {
                ProjNr = await _nummernkreisService.GetNextVorgangsNummerAsync(VorgangsArt.WartungsauftragWwNeu),
                CreateDate = DateTime.Now,
                ProjAnlage = DateTime.Now,
                CreateUser = _benutzerContext.Anmeldekuerzel,
                AuftragStatus = RegieHauptStatus.Offen,
                AAuftragStatus = (int)RegieHauptStatus.Offen,
                BAuftragStatus = (int)RegieNebenStatus.NichtAbgeschlossen,
                KoArt = koArt ?? string.Empty,
                RohstPr = rohstPr ?? string.Empty,
                VerarbVoreinst = verarbVoreinst ?? string.Empty
            };
            _ctx.RegieWartung.Add(entity);
        }
        else
        {
            entity.ProjNr = auftrag.Wartungsauftragsnummer;
            entity.EditDate = DateTime.Now;
            entity.EditUser = _benutzerContext.Anmeldekuerzel;
            // StatusKey is copied from the DTO only on update. The three status fields are never
            // touched on update, so they keep their stored values.
            entity.StatusKey = auftrag.StatusKey;
        }

        // From here on both branches share the same assignments, so the DTO overwrites every
        // listed field, nulls included. Wartung is forced to true whatever was stored before.
        entity.Wartung = true;
        entity.ProjBezeichnung = auftrag.ProjBezeichnung;
        entity.KategorieId = auftrag.Kategorie;
        entity.SachBearb = auftrag.Sachbearbeiter;
        entity.ZuProjNr = auftrag.ZuProjNr;
        entity.Anlagennummer = auftrag.AnlagenNummer;
        entity.Abteilungsnummer = auftrag.Abteilungsnummer;
        entity.Auftraggeber = auftrag.Auftraggeber;
        entity.ExterneAuftragsnr = auftrag.ExterneAuftragsnr;
        entity.Info1 = auftrag.Info1;
        entity.Info2 = auftrag.Info2;
        entity.Info3 = auftrag.Info3;
        entity.Qualifikation = auftrag.Qualifikation;
        entity.RechnungNr = auftrag.RechnungsNr;
        entity.RechnungGedruckt = auftrag.RechnungGedruckt;
        entity.ProjAdr = auftrag.RechnungsAdresse;
        entity.BauHrAdr = auftrag.LieferAdresse;
        entity.RechAdr = auftrag.KommissionsAdresse;
        entity.Anlagenart = auftrag.Anlagenart;
        entity.Herkunft = auftrag.Herkunft;
        entity.Herkunftsart = auftrag.Herkunftsart;
        entity.HerkunftId = auftrag.HerkunftId;
        entity.HerkunftInfos = auftrag.HerkunftInfos;
        entity.PlanStunden = auftrag.PlanStunden;
        entity.EbeneId = auftrag.EbeneId;
        entity.Benutzerfeld1 = auftrag.Benutzerfeld1;
        entity.Benutzerfeld2 = auftrag.Benutzerfeld2;
        entity.Benutzerfeld3 = auftrag.Benutzerfeld3;
        entity.Benutzerfeld4 = auftrag.Benutzerfeld4;
        entity.Benutzerfeld5 = auftrag.Benutzerfeld5;
        entity.InfoFuerMonteur = auftrag.InfoFuerMonteur;
        entity.Detailbeschreibung = auftrag.Detailbeschreibung;
        entity.NachUnternehmerLeistungstext = auftrag.NachUnternehmerLeistungstext;
        entity.Nachunternehmer = auftrag.Nachunternehmer;
        entity.Kondition = auftrag.Kondition;
        entity.Sammelrechnungsnummer = auftrag.Sammelrechnungsnummer;
        entity.Preiskennzeichen = auftrag.Preiskennzeichen;
        entity.NachUnternehmerKonditionstext = auftrag.NachUnternehmerKonditionstext;
        entity.NachunternehmerAdrKuerzel = auftrag.NachunternehmerAdrKuerzel;
        entity.IntervallAusfuehrungDatum = auftrag.IntervallAusfuehrungDatum;
        entity.LieferAdresseAnsprechpartnerId = auftrag.LieferAdressAnsprechpartnerId;
        entity.RechnungAdresseAnsprechpartnerId = auftrag.RechnungAdressAnsprechpartnerId;
        entity.KommissionAdresseAnsprechpartnerId = auftrag.KommissionAdressAnsprechpartnerId;

        // A single save writes the insert or the update.
        await _ctx.SaveChangesAsync();

        if (useTransaction)
        {
            // The commit makes the change durable together with the number drawn inside the same
            // transaction.
            transaction?.Commit();
            transaction?.Dispose();
        }

        // Returns the newly drawn number for inserts, or the supplied number unchanged for
        // updates.
        return entity.ProjNr;
    }

    /// <summary>
    /// Deletes one order and then its appointments, both inside one serializable transaction.
    /// </summary>
    public async Task DeleteAuftragAsync(string auftragNr)
    {
        _logger.LogTrace("{Method} ({auftragNr})", nameof(DeleteAuftragAsync), auftragNr);

        // A null or empty number is a silent no-op, and no rights check runs.
        if (string.IsNullOrEmpty(auftragNr))
        {
            return;
        }

        // Deletion is refused while a Montageauftrag is still linked; this check runs before the
        // rights check.
        if (await _auftragHelperService.CheckMontageauftragMitAuftragVerknuepftAsync(auftragNr))
        {
            throw new AlvedorInvalidOperationException($"Der Auftrag mit der Nummer {auftragNr} ist noch mit einem Montageauftrag verknüpft und kann nicht gelöscht werden.");
        }

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Vollzugriff);

        var entity = await _ctx.RegieWartung.FirstOrDefaultAsync(a => a.ProjNr == auftragNr);

        // Because of the using block, any exception other than DbUpdateException leaves the block
        // without a commit. That includes the not-found exception below. Disposing an uncommitted
        // EF Core transaction rolls it back.
        using var transaction = _ctx.OpenSerializableTransaction();
        try
        {
            if (entity != null)
            {
                _ctx.RegieWartung.Remove(entity);
                await _ctx.SaveChangesAsync();
            }
            else
            {
                // Thrown inside the try block, but the DbUpdateException handler does not catch
                // it, so it reaches the caller unwrapped.
                throw new AlvedorDataException($"Auftrag mit der Auftragsnummer {auftragNr} konnte nicht gefunden werden.");
            }

            // The appointments are removed after the order row and in the same transaction, so
            // both deletions commit or neither does.
            await _terminService.DeleteTermineWartungAuftragAsync(auftragNr);
        }
        catch (DbUpdateException e)
        {
            // Rolls back explicitly, then rethrows with a readable message and the original
            // exception as the inner exception.
            transaction.Rollback();
            throw new AlvedorInvalidOperationException($"Auftrag mit der Nummer {auftragNr} kann nicht gelöscht werden.", e);
        }

        // Reached only when the row removal and the appointment deletion both succeeded.
        transaction.Commit();
    }

    /// <summary>
    /// Deletes the order that was created for a contract. It is found by HerkunftId together with
    /// Herkunft Vertrag, and only the first match is removed. No transaction is opened here.
    /// </summary>
    public async Task DeleteAuftragVertragAsync(int vertragId)
    {
        _logger.LogTrace("{Method} ({vertragId})", nameof(DeleteAuftragVertragAsync), vertragId);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Vollzugriff);

        // The Herkunft condition spares manual or interval orders whose HerkunftId happens to
        // equal vertragId.
        var entity = await _ctx.RegieWartung.FirstOrDefaultAsync(a => a.HerkunftId == vertragId && a.Herkunft == Herkunft.Vertrag);

        try
        {
            if (entity != null)
            {
                _ctx.RegieWartung.Remove(entity);
                await _ctx.SaveChangesAsync();
            }
            else
            {
                // Not caught by the DbUpdateException handler, so it reaches the caller as
                // AlvedorDataException.
                throw new AlvedorDataException($"Auftrag mit der VertragId {vertragId} konnte nicht gefunden werden.");
            }
        }
        catch (DbUpdateException e)
        {
            throw new AlvedorInvalidOperationException($"Auftrag mit der VertragId {vertragId} kann nicht gelöscht werden.", e);
        }
    }

    /// <summary>
    /// Reads the Auftragsnummer stored on a contract, or returns null when no contract has that Id.
    /// No rights check runs here.
    /// </summary>
    public Task<string> LoadAuftragNrByVertragIdAsync(int vertragId)
    {
        _logger.LogTrace("{Method} ({vertragId})", nameof(LoadAuftragNrByVertragIdAsync), vertragId);

        return _ctx.WartungVertraege.Where(w => w.Id == vertragId).Select(w => w.Auftragsnummer).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Same lookup as above, but for the contract's VertragsNr.
    /// </summary>
    public Task<string> LoadVertragNrByVertragIdAsync(int vertragId)
    {
        _logger.LogTrace("{Method} ({vertragId})", nameof(LoadVertragNrByVertragIdAsync), vertragId);

        return _ctx.WartungVertraege.Where(w => w.Id == vertragId).Select(w => w.VertragsNr).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Unlike the other list reads, this one does not leave out Vertrag orders. Contains becomes an
    /// IN condition, so an empty input yields an empty list and duplicate numbers do not duplicate
    /// rows.
    /// </summary>
    public async Task<IEnumerable<DtoAuftrag>> LoadAuftraegeByAuftragsnummernAsync(IEnumerable<string> auftragsnummern)
    {
        _logger.LogTrace("{Method} ({auftragsNummern})", nameof(LoadAuftraegeByAuftragsnummernAsync), auftragsnummern);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        var configurationProvider = _mapperConfigurationFactory.Create(cfg => cfg.MapWartungAuftraege());

        return await _ctx.RegieWartung
            .Where(r => auftragsnummern.Contains(r.ProjNr))
            .OrderByDescending(r => r.ProjAnlage)
            .ProjectTo<DtoAuftrag>(configurationProvider)
            .ToListAsync();
    }

    /// <summary>
    /// Returns the distinct Anlagennummern of open orders of one Anlagenart. Manuell orders always
    /// count and Intervall orders only when nurManuelle is false; any other Herkunft, Vertrag
    /// included, never counts. For example, with nurManuelle true an open Intervall order is
    /// skipped.
    /// </summary>
    public async Task<IEnumerable<string>> LoadOffeneAuftraegeAnlagennummerAsync(Anlagenart anlagenart, bool terminiert, bool nurManuelle)
    {
        _logger.LogTrace("{Method} ({anlagenart}, {terminiert}, {nurManuelle})", nameof(LoadOffeneAuftraegeAnlagennummerAsync), anlagenart, terminiert, nurManuelle);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        // Whether an order is open and how terminiert restricts it are decided by the query
        // extensions; this method only passes the flag on.
        return await _ctx.RegieWartung
            .Where(r => r.Herkunft == Herkunft.Manuell || (!nurManuelle && r.Herkunft == Herkunft.Intervall))
            .WhereOffeneWartauftraege()
            .Where(r => r.Anlagenart == anlagenart)
            .WhereTerminiert(terminiert)
            .Select(r => r.Anlagennummer)
            .Distinct()
            .ToListAsync();
    }

    /// <summary>
    /// Counts orders, not Anlagen, across both Anlagenarten: two open orders for one Anlage count
    /// as 2.
    /// </summary>
    public async Task<int> LoadOffeneAuftraegeAnzahlAsync(bool terminiert, bool nurManuelle)
    {
        _logger.LogTrace("{Method} ({terminiert}, {nurManuelle})", nameof(LoadOffeneAuftraegeAnzahlAsync), terminiert, nurManuelle);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        return await _ctx.RegieWartung
            .Where(r => r.Herkunft == Herkunft.Manuell || (!nurManuelle && r.Herkunft == Herkunft.Intervall))
            .WhereOffeneWartauftraege()
            .WhereTerminiert(terminiert)
            .CountAsync();
    }

    /// <summary>
    /// Counts distinct pairs of Anlagennummer and Anlagenart among open manual orders, with no
    /// terminiert filter. The same number used as both Anlage and Gruppenanlage counts twice.
    /// </summary>
    public async Task<int> LoadOffeneManuelleAuftraegeAnlagenAnzahlAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadOffeneManuelleAuftraegeAnlagenAnzahlAsync));

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        return await _ctx.RegieWartung
            .Where(r => r.Herkunft == Herkunft.Manuell)
            .WhereOffeneWartauftraege()
            .Select(r => new { r.Anlagennummer, r.Anlagenart })
            .Distinct()
            .CountAsync();
    }

    /// <summary>
    /// Sorts ascending by ProjAnlage and takes the first, which is the earliest creation time among
    /// the matching open orders.
    /// </summary>
    public async Task<DateTime?> LoadDatumAeltesterAuftragAsync(bool terminiert, bool nurManuelle)
    {
        _logger.LogTrace("{Method} ({terminiert}, {nurManuelle})", nameof(LoadDatumAeltesterAuftragAsync), terminiert, nurManuelle);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        return await _ctx.RegieWartung
            .Where(r => r.Herkunft == Herkunft.Manuell || (!nurManuelle && r.Herkunft == Herkunft.Intervall))
            .WhereOffeneWartauftraege()
            .WhereTerminiert(terminiert)
            .OrderBy(r => r.ProjAnlage)
            .Select(r => r.ProjAnlage)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Orders without PlanStunden count as 0: values 2.5, null and 4 sum to 6.5.
    /// </summary>
    public async Task<decimal> LoadOffeneAuftraegePlanstundenAsync(bool terminiert, bool nurManuelle)
    {
        _logger.LogTrace("{Method} ({terminiert}, {nurManuelle})", nameof(LoadOffeneAuftraegePlanstundenAsync), terminiert, nurManuelle);

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Anzeigen);

        return await _ctx.RegieWartung
            .Where(r => r.Herkunft == Herkunft.Manuell || (!nurManuelle && r.Herkunft == Herkunft.Intervall))
            .WhereOffeneWartauftraege()
            .WhereTerminiert(terminiert)
            .SumAsync(r => r.PlanStunden.GetValueOrDefault());
    }

    /// <summary>
    /// Creates a collective order. Unlike SaveAuftragAsync, it never updates, it does not draw from
    /// the Nummernkreis, and it opens no transaction.
    /// </summary>
    public async Task<string> CreateSammelauftragAsync(DtoAuftrag auftrag)
    {
        _logger.LogTrace("{Method} ({auftrag})", nameof(CreateSammelauftragAsync), auftrag);
        if (auftrag == null)
        {
            throw new AlvedorArgumentException("Der Auftrag darf nicht null sein.", nameof(auftrag));
        }

        if (string.IsNullOrEmpty(auftrag.AnlagenNummer))
        {
            throw new AlvedorArgumentException("Die Anlagennummer muss gefüllt sein.", nameof(DtoAuftrag.AnlagenNummer));
        }

        // The number must be empty because it is generated below from the user and the time.
        if (!string.IsNullOrEmpty(auftrag.Wartungsauftragsnummer))
        {
            throw new AlvedorArgumentException("Der zu erstellende Sammelauftrag darf keine AuftragsNr enthalten. Diese wird automatisch bei der Anlage vergeben.");
        }

        await _rechtService.EnsureZugriffAsync(Recht.Regie, RechtLevel.Schreiben);


        // Removes this user's earlier collective orders first; they share the prefix the new
        // number will have.
        try
        {
            await DeleteObsoleteSammelauftraegeAsync();
        }
        catch
        {
            // Fehler bei der Aufräumung verstecken, da dies auf das eigentliche Erstellen des Sammelauftrags keinen Einfluss hat.
        }

        // The field list repeats the assignments in SaveAuftragAsync and has to be kept in step
        // with it.
        var entity = new RegieWartung
        {
            ProjNr = string.Format(SammelauftragsnummerPattern, _benutzerContext.Anmeldekuerzel, DateTime.Now.ToString("HHmm")),
            CreateDate = DateTime.Now,
            ProjAnlage = DateTime.Now,
            CreateUser = _benutzerContext.Anmeldekuerzel,
            AuftragStatus = RegieHauptStatus.Offen,
            AAuftragStatus = (int)RegieHauptStatus.Offen,
            BAuftragStatus = (int)RegieNebenStatus.NichtAbgeschlossen,
            Wartung = true,
            ProjBezeichnung = auftrag.ProjBezeichnung,
            KategorieId = auftrag.Kategorie,
            SachBearb = auftrag.Sachbearbeiter,
            ZuProjNr = auftrag.ZuProjNr,
            Anlagennummer = auftrag.AnlagenNummer,
            Abteilungsnummer = auftrag.Abteilungsnummer,
            Auftraggeber = auftrag.Auftraggeber,
            ExterneAuftragsnr = auftrag.ExterneAuftragsnr,
            Info1 = auftrag.Info1,
            Info2 = auftrag.Info2,
            Info3 = auftrag.Info3,
            Qualifikation = auftrag.Qualifikation,
            RechnungNr = auftrag.RechnungsNr,
            RechnungGedruckt = auftrag.RechnungGedruckt,
            ProjAdr = auftrag.RechnungsAdresse,
            BauHrAdr = auftrag.LieferAdresse,
            RechAdr = auftrag.KommissionsAdresse,
            Anlagenart = auftrag.Anlagenart,
            Herkunft = auftrag.Herkunft,
            Herkunftsart = auftrag.Herkunftsart,
            HerkunftId = auftrag.HerkunftId,
            HerkunftInfos = auftrag.HerkunftInfos,
            PlanStunden = auftrag.PlanStunden,
            EbeneId = auftrag.EbeneId,
            Benutzerfeld1 = auftrag.Benutzerfeld1,
            Benutzerfeld2 = auftrag.Benutzerfeld2,
            Benutzerfeld3 = auftrag.Benutzerfeld3,
            Benutzerfeld4 = auftrag.Benutzerfeld4,
            Benutzerfeld5 = auftrag.Benutzerfeld5,
            InfoFuerMonteur = auftrag.InfoFuerMonteur,
            Detailbeschreibung = auftrag.Detailbeschreibung,
            NachUnternehmerLeistungstext = auftrag.NachUnternehmerLeistungstext,
            Nachunternehmer = auftrag.Nachunternehmer,
            Kondition = auftrag.Kondition,
            Sammelrechnungsnummer = auftrag.Sammelrechnungsnummer,
            Preiskennzeichen = auftrag.Preiskennzeichen,
            NachUnternehmerKonditionstext = auftrag.NachUnternehmerKonditionstext,
            NachunternehmerAdrKuerzel = auftrag.NachunternehmerAdrKuerzel,
            IntervallAusfuehrungDatum = auftrag.IntervallAusfuehrungDatum,
            LieferAdresseAnsprechpartnerId = auftrag.LieferAdressAnsprechpartnerId,
            RechnungAdresseAnsprechpartnerId = auftrag.RechnungAdressAnsprechpartnerId,
            KommissionAdresseAnsprechpartnerId = auftrag.KommissionAdressAnsprechpartnerId
        };
        _ctx.RegieWartung.Add(entity);

        await _ctx.SaveChangesAsync();

        // Returns the generated number so the caller can refer to the new order.
        return entity.ProjNr;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Nicht mehr notwendige Sammelaufträge löschen
    /// </summary>
    private async Task DeleteObsoleteSammelauftraegeAsync()
    {
        // Matches by prefix only, so it removes every collective order of the current user,
        // whatever its time part.
        _logger.LogTrace("{Method} ()", nameof(DeleteObsoleteSammelauftraegeAsync));

        // Passing an empty string for the time part turns the pattern into the prefix "|AB|W" for
        // user "AB".
        var sammelauftragsnummerPattern = string.Format(SammelauftragsnummerPattern, _benutzerContext.Anmeldekuerzel, string.Empty);

        // Reads only ProjNr and builds stub entities from it. Removing these stubs works only if
        // ProjNr identifies the row.
        var obsoleteAuftraege = await _ctx.RegieWartung
            .Where(p => p.ProjNr.StartsWith(sammelauftragsnummerPattern))
            .Select(r => new RegieWartung { ProjNr = r.ProjNr })
            .ToListAsync();

        if (obsoleteAuftraege.Any())
        {
            // RemoveRange starts tracking the stubs as Deleted on the shared context.
            _ctx.RegieWartung.RemoveRange(obsoleteAuftraege);
            try
            {
                await _ctx.SaveChangesAsync();
            }
            catch
            {
                foreach (var obsoleterAuftrag in obsoleteAuftraege)
                {
                    // Detaching makes the shared context forget the stubs. Without this, the later
                    // SaveChangesAsync in CreateSammelauftragAsync would retry these deletions and
                    // fail the creation as well.
                    _ctx.RegieWartung.Entry(obsoleterAuftrag).State = EntityState.Detached;
                }

                // Rethrows to CreateSammelauftragAsync, which swallows the error.
                throw;
            }
        }
    }

    #endregion
}
