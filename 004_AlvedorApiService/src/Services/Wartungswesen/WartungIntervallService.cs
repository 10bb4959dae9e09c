/*
 * Reads and writes maintenance intervals (WartungIntervalle) and the rows attached to them, such
 * as block articles, info texts, device links and contract positions, through the EF Core context
 * ctx. Every operation first checks a right through rechtService. Read paths project entities to
 * DTOs with an AutoMapper configuration built for each call. They then fill in the DTOs in memory:
 * appointment DTOs come from terminService, linked intervals share a LinkId, and contract-position
 * fields are copied from RegiePos rows. Write paths either load and update a tracked entity or
 * attach a stub that holds only the key and change single columns. Intervals are linked by giving
 * them a common LinkId, and the next due date is moved forward by a month interval or an ISO-week
 * interval.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using System;
using System.Data.SqlClient;
using System.Globalization;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.Termin.Contracts;
using System.Linq.Expressions;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Termin;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
    /// <summary>
    /// Each public method checks a right through rechtService before it reads or writes rows. Reads
    /// need AllowRead, saves and link changes need AllowWrite, and deletions need AllowDelete.
    /// SaveIntervallErhoehungAsync is the one case where the check can be skipped: when no new due
    /// date can be computed, it returns before checking and writes nothing. Creation and change
    /// stamps use benutzerContext.Anmeldekuerzel and the local DateTime.Now.
    /// </summary>
    internal class WartungIntervallService(
        ILogger<WartungIntervallService> logger,
        IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IRechtService rechtService,
        IBenutzerContext benutzerContext,
        ITerminService terminService) : Contracts.IWartungIntervallService
    {
        /// <summary>
        /// Turns a week interval into days when a calendar-week due date is moved forward; for
        /// example, an interval of 4 adds 28 days.
        /// </summary>
        private const int TageProWoche = 7;

        /// <summary>
        /// Returns each distinct Selekt value across all intervals once, sorted ascending. It
        /// checks Recht.WartungIntervall rather than the Wartungsintervalle right that the other
        /// methods use.
        /// </summary>
        public async Task<IEnumerable<string>> LoadIntervallSelektsAsync()
        {
            logger.LogTrace("{Method} ()", nameof(LoadIntervallSelektsAsync));

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervall, RechtLevel.AllowRead);

            // Distinct and OrderBy are translated to SQL, so only the unique values are
            // transferred from the database.
            return await ctx.WartungIntervalle
                .TagWith(nameof(LoadAnlagenIntervalleAsync))
                .Select(w => w.Selekt)
                .Distinct()
                .OrderBy(s => s)
                .ToListAsync();
        }

        /// <summary>
        /// Loads all intervals of one Anlage with the newest Id first, then sets each DTO's Termin
        /// and refreshes its contract positions from RegiePos. An unknown anlagenNr gives an empty
        /// list, and both enrichment steps return at once when their input is empty.
        /// </summary>
        public async Task<IEnumerable<DtoIntervall>> LoadIntervalleAsync(string anlagenNr)
        {
            logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadIntervalleAsync), anlagenNr);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            // The configuration is built on every call. ProjectTo turns the mapping into the SQL
            // select, so every type the projection reaches needs a map here.
            IConfigurationProvider mapper = mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);
                cfg.MapWartungGeraete();
                cfg.MapWartungIntervalle();
                cfg.MapTermin<DtoTermin>();
                cfg.MapTerminTeilnehmer();
            });

            // ProjectTo selects only the mapped columns and yields DTOs, not entities, so the
            // context does not track the results.
            var intervalle = await ctx.WartungIntervalle
                .Where(w => w.AnlagenNummer == anlagenNr)
                .OrderByDescending(w => w.Id)
                .ProjectTo<DtoIntervall>(mapper)
                .ToListAsync();

            // This must run after ToListAsync, because it sets Termin in place on the DTO
            // instances loaded above.
            await GetTerminForIntervalleAsync(intervalle);

            // The positions of all intervals are gathered into one list, so
            // PatchVertragsPositionenAsync needs a single RegiePos query for the whole result
            // instead of one query per interval.
            var allVertragsPositionen = intervalle
                .Where(intervall => intervall.IntervalleVertragsPostionen.Count > 0)
                .SelectMany(intervall => intervall.IntervalleVertragsPostionen)
                .ToList();
            await PatchVertragsPositionenAsync(allVertragsPositionen);

            return intervalle;
        }
        /// <summary>
        /// Works like LoadIntervalleAsync but for several Anlagen at once. anlagenNr.Contains
        /// becomes an SQL IN list, so an empty list yields no intervals.
        /// </summary>
        public async Task<IEnumerable<DtoIntervall>> LoadAnlagenIntervalleAsync(IList<string> anlagenNr)
        {
            logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadAnlagenIntervalleAsync), anlagenNr);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            IConfigurationProvider mapper = mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);
                cfg.MapWartungGeraete();
                cfg.MapWartungIntervalle();
                cfg.MapTermin<DtoTermin>();
                cfg.MapTerminTeilnehmer();
            });

            var intervalle = await ctx.WartungIntervalle
                .Where(w => anlagenNr.Contains(w.AnlagenNummer))
                .OrderByDescending(w => w.Id)
                .ProjectTo<DtoIntervall>(mapper)
                .ToListAsync();

            // Termine auslesen. viele Intervalle können aber auch gar keinen Termin hinterlegt haben -> daher spezielle Abfrage
            await GetTerminForIntervalleAsync(intervalle);

            var allVertragsPositionen = intervalle
                .Where(intervall => intervall.IntervalleVertragsPostionen.Count > 0)
                .SelectMany(intervall => intervall.IntervalleVertragsPostionen)
                .ToList();
            await PatchVertragsPositionenAsync(allVertragsPositionen);

            return intervalle;
        }

        /// <summary>
        /// Returns the block articles of one interval in ascending Id order, using a map that
        /// matches members by name. An unknown intervallId gives an empty list.
        /// </summary>
        public async Task<IEnumerable<DtoBlockartikel>> LoadIntervallBlockartikelAsync(int intervallId)
        {
            logger.LogTrace("{Method} ({intervallId})", nameof(LoadIntervallBlockartikelAsync), intervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            IConfigurationProvider mapper = mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<WartungBlockartikel, DtoBlockartikel>();
            });

            return await ctx.WartungBlockartikel
                .Where(w => w.IntervallId == intervallId)
                .OrderBy(w => w.Id)
                .ProjectTo<DtoBlockartikel>(mapper)
                .ToListAsync();
        }

        /// <summary>
        /// Counts intervals whose next due date is set and falls on or before faelligkeit, then
        /// narrows the set with WhereTerminiert using the terminiert flag. For example, three due
        /// intervals on two Anlagen give 3 here and 2 in LoadFaelligeIntervalleAnlagenAnzahlAsync.
        /// </summary>
        public async Task<int> LoadFaelligeIntervalleAnzahlAsync(bool terminiert, DateTime faelligkeit)
        {
            logger.LogTrace("{Method} ({terminiert}, {faelligkeit})", nameof(LoadFaelligeIntervalleAnzahlAsync), terminiert, faelligkeit);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            // Rows without a due date are excluded explicitly. The due-date statistics below use
            // the same filter pair, so their results describe the same set of intervals.
            return await ctx.WartungIntervalle
                .Where(i => i.NaechsteWartungFaelligAm <= faelligkeit)
                .Where(i => i.NaechsteWartungFaelligAm != null)
                .WhereTerminiert(terminiert)
                .CountAsync();
        }

        /// <summary>
        /// Counts distinct Anlagennummern among the due intervals, so an Anlage with several due
        /// intervals is counted once.
        /// </summary>
        public async Task<int> LoadFaelligeIntervalleAnlagenAnzahlAsync(bool terminiert, DateTime faelligkeit)
        {
            logger.LogTrace("{Method} ({terminiert}, {faelligkeit})", nameof(LoadFaelligeIntervalleAnlagenAnzahlAsync), terminiert, faelligkeit);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            return await ctx.WartungIntervalle
                .Where(i => i.NaechsteWartungFaelligAm <= faelligkeit)
                .Where(i => i.NaechsteWartungFaelligAm != null)
                .WhereTerminiert(terminiert)
                .Select(i => i.AnlagenNummer)
                .Distinct()
                .CountAsync();
        }

        /// <summary>
        /// Returns the earliest due date in the filtered set, or null when no interval is due.
        /// Ordering by the date and taking the first row lets the database find the minimum.
        /// </summary>
        public async Task<DateTime?> LoadDatumAeltestesFaelligesIntervallAsync(bool terminiert, DateTime faelligkeit)
        {
            logger.LogTrace("{Method} ({terminiert}, {faelligkeit})", nameof(LoadDatumAeltestesFaelligesIntervallAsync), terminiert, faelligkeit);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            return await ctx.WartungIntervalle
                .Where(i => i.NaechsteWartungFaelligAm <= faelligkeit)
                .Where(i => i.NaechsteWartungFaelligAm != null)
                .WhereTerminiert(terminiert)
                .OrderBy(i => i.NaechsteWartungFaelligAm)
                .Select(i => i.NaechsteWartungFaelligAm)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Adds up Planstunden over the same due set that the counts above use, giving the planned
        /// hours up to faelligkeit.
        /// </summary>
        public async Task<decimal> LoadFaelligeIntervallePlanstundenAsync(bool terminiert, DateTime faelligkeit)
        {
            logger.LogTrace("{Method} ({terminiert}, {faelligkeit})", nameof(LoadFaelligeIntervallePlanstundenAsync), terminiert, faelligkeit);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            return await ctx.WartungIntervalle
                .Where(w => w.NaechsteWartungFaelligAm <= faelligkeit)
                .Where(i => i.NaechsteWartungFaelligAm != null)
                .WhereTerminiert(terminiert)
                .SumAsync(i => i.Planstunden);
        }

        /// <summary>
        /// Returns each Anlagennummer that has at least one due interval once. No OrderBy follows
        /// Distinct, so the order of the list is left to the database.
        /// </summary>
        public async Task<IEnumerable<string>> LoadFaelligeIntervalleAnlagennummerAsync(bool terminiert, DateTime faelligkeit)
        {
            logger.LogTrace("{Method} ({terminiert}, {faelligkeit})", nameof(LoadFaelligeIntervalleAnlagennummerAsync), terminiert, faelligkeit);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            return await ctx.WartungIntervalle
                .Where(w => w.NaechsteWartungFaelligAm <= faelligkeit)
                .Where(i => i.NaechsteWartungFaelligAm != null)
                .WhereTerminiert(terminiert)
                .Select(w => w.AnlagenNummer)
                .Distinct()
                .ToListAsync();
        }

        /// <summary>
        /// Selects intervals whose due date lies between startdatum and enddatum, with both ends
        /// included; rows without a due date never match. The access check is done in the shared
        /// helper.
        /// </summary>
        public async Task<IEnumerable<DtoIntervallDruck>> LoadFaelligeIntervalleZeitraumAsync(DateTime startdatum, DateTime enddatum)
        {
            logger.LogTrace("{Method}({startdatum},{enddatum})", nameof(LoadFaelligeIntervalleZeitraumAsync), startdatum, enddatum);

            // The filter is built as an expression tree rather than a delegate, so the helper's
            // Where can translate it to SQL.
            var filter = (Expression<Func<WartungIntervalle, bool>>) (w =>
                w.NaechsteWartungFaelligAm <= enddatum && w.NaechsteWartungFaelligAm >= startdatum);
            return await LoadFaelligeIntervalleZeitraumIdsAsync(filter);
        }

        /// <summary>
        /// Loads print DTOs for the given interval ids; ids with no row are simply absent from the
        /// result.
        /// </summary>
        public async Task<IEnumerable<DtoIntervallDruck>> LoadFaelligeIntervalleIdsAsync(IList<int> intervallId)
        {
            logger.LogTrace("{Method}({intervallId})", nameof(LoadFaelligeIntervalleIdsAsync), intervallId);

            var filter = (Expression<Func<WartungIntervalle, bool>>) (w =>
                intervallId.Contains(w.Id));
            return await LoadFaelligeIntervalleZeitraumIdsAsync(filter);
        }

        /// <summary>
        /// Shared loader for the two print queries. It checks read rights, projects matching
        /// intervals to DtoIntervallDruck, fills Verknuepfte with linked intervals that share the
        /// due date, and refreshes the contract positions of both the main and the linked DTOs. The
        /// mapper is passed on so the linked intervals are projected with the same configuration.
        /// </summary>
        private async Task<IEnumerable<DtoIntervallDruck>> LoadFaelligeIntervalleZeitraumIdsAsync(Expression<Func<WartungIntervalle, bool>> filter)
        {
            logger.LogTrace("{Method} ({filter})", nameof(LoadFaelligeIntervalleZeitraumIdsAsync), filter);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            IConfigurationProvider mapper = mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);
                cfg.MapWartungGeraete();
                cfg.MapWartungIntervalleDruck();
            });

            var intervalle = await ctx.WartungIntervalle
                .Where(filter)
                .OrderByDescending(w => w.Id)
                .ProjectTo<DtoIntervallDruck>(mapper)
                .ToListAsync();

            // This must run before GetAllVertragsPositionen, because that method reads the
            // Verknuepfte sets filled here.
            await PatchVerknuepfteIntervalleAsync(intervalle, mapper);

            var allVertragsPositionen = GetAllVertragsPositionen(intervalle);
            await PatchVertragsPositionenAsync(allVertragsPositionen);

            return intervalle;
        }

        /// <summary>
        /// Loads one interval for printing along with all intervals that share its LinkId.
        /// FirstAsync throws InvalidOperationException when intervallId has no row, so an unknown
        /// id ends in an exception rather than a null result.
        /// </summary>
        public async Task<DtoIntervallDruck> LoadIntervallAsync(int intervallId)
        {
            logger.LogTrace("{Method} ({intervallId})", nameof(LoadIntervallAsync), intervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            IConfigurationProvider mapper = mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>(false);
                cfg.MapWartungGeraete();
                cfg.MapWartungIntervalleDruck();
            });

            var einzelIntervall = await ctx.WartungIntervalle
                .Where(w => w.Id == intervallId)
                .ProjectTo<DtoIntervallDruck>(mapper)
                .FirstAsync();

            // The LinkId != null condition stops an unlinked interval from matching other unlinked
            // ones, so this query returns nothing when there is no link. When the interval is
            // linked, the list also contains the interval itself as a second, separately projected
            // DTO.
            var verknuepfteIntervalle = await ctx.WartungIntervalle
                .Where(w => w.LinkId != null && w.LinkId == einzelIntervall.LinkId)
                .OrderByDescending(w => w.Id)
                .ProjectTo<DtoIntervallDruck>(mapper)
                .ToListAsync();

            var allVertragsPositionen = einzelIntervall.IntervalleVertragsPostionen.ToList();

            // Verknuepfte keeps only partners with the same LinkId, a different Id and the same
            // due date, so a linked interval that falls due on another date is left out of the
            // print.
            einzelIntervall.Verknuepfte = verknuepfteIntervalle
                .Where(i => i.LinkId == einzelIntervall.LinkId && i.Id != einzelIntervall.Id && i.NaechsteWartungFaelligAm == einzelIntervall.NaechsteWartungFaelligAm);

            // Positions are collected from every interval with this LinkId, whatever its due date,
            // including the separate copy of the interval itself. The copies are distinct objects,
            // so each one needs its own patch; the Verknuepfte entries are the same instances as
            // in this list, so they are patched too.
            foreach (var intervall in verknuepfteIntervalle)
            {
                allVertragsPositionen.AddRange(intervall.IntervalleVertragsPostionen);
            }

            await PatchVertragsPositionenAsync(allVertragsPositionen);

            return einzelIntervall;
        }

        /// <summary>
        /// Returns the devices of the given intervals as one flat list. A device attached to two of
        /// the intervals appears twice, and intervals without devices add nothing.
        /// </summary>
        public async Task<IEnumerable<DtoGeraet>> LoadIntervalleGeraeteAsync(IList<int> intervallId)
        {
            logger.LogTrace("{Method} ({intervallId})", nameof(LoadIntervalleGeraeteAsync), intervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowRead);

            IConfigurationProvider mapper = mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<WartungIntervalle, DtoIntervall>();
                cfg.MapAdresse<DtoAdresse>(false);
                cfg.MapWartungGeraete();
                cfg.MapWartungIntervalle();
            });

            var listIntervall = await ctx.WartungIntervalle
                .Where(w => intervallId.Contains(w.Id))
                .OrderByDescending(w => w.Id)
                .ProjectTo<DtoIntervall>(mapper)
                .ToListAsync();

            return listIntervall
                .Where(dtoIntervall => dtoIntervall.IntervalleGeraete.Any())
                .SelectMany(dtoIntervall => dtoIntervall.IntervalleGeraete, (dtoIntervall, dtoIntervalleGeraete) => dtoIntervalleGeraete.Geraet)
                .ToList();
        }

        /// <summary>
        /// Creates an interval when Id is null; otherwise it updates the existing row. Either way
        /// it copies the DTO's fields onto the entity and returns the stored Id. An Id with no
        /// matching row makes FirstAsync throw InvalidOperationException before anything is
        /// written.
        /// </summary>
        public async Task<int> SaveIntervallAsync(DtoIntervall wartungsintervall)
        {
            logger.LogTrace("{Method} ({wartungsintervall})", nameof(SaveIntervallAsync), wartungsintervall);

            if (wartungsintervall == null)
            {
                throw new AlvedorArgumentException("Wartungsintervall darf nicht null sein.", nameof(wartungsintervall));
            }

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            WartungIntervalle entity;

            // New rows get creation stamps; updated rows get change stamps and keep the creation
            // stamps they already have.
            if (!wartungsintervall.Id.HasValue)
            {
                entity = new WartungIntervalle
                {
                    ErfasstDatum = DateTime.Now,
                    ErfasstUser = benutzerContext.Anmeldekuerzel
                };
                ctx.WartungIntervalle.Add(entity);
            }
            else
            {
                entity = await ctx.WartungIntervalle
                    .FirstAsync(a => a.Id == wartungsintervall.Id);
                entity.GeaendertDatum = DateTime.Now;
                entity.GeaendertUser = benutzerContext.Anmeldekuerzel;
            }

            // Every field listed below is overwritten, including with null. Entity fields not
            // assigned here, such as VertragsId, keep their stored value on update.
            entity.Benutzerfeld1 = wartungsintervall.Benutzerfeld1;
            entity.Benutzerfeld2 = wartungsintervall.Benutzerfeld2;
            entity.Benutzerfeld3 = wartungsintervall.Benutzerfeld3;
            entity.Benutzerfeld4 = wartungsintervall.Benutzerfeld4;
            entity.Benutzerfeld5 = wartungsintervall.Benutzerfeld5;
            entity.Benutzerfeld6 = wartungsintervall.Benutzerfeld6;
            entity.Benutzerfeld7 = wartungsintervall.Benutzerfeld7;
            entity.Benutzerfeld8 = wartungsintervall.Benutzerfeld8;
            entity.Benutzerfeld9 = wartungsintervall.Benutzerfeld9;
            entity.Benutzerfeld10 = wartungsintervall.Benutzerfeld10;
            entity.Benutzerfeld11 = wartungsintervall.Benutzerfeld11;
            entity.Benutzerfeld12 = wartungsintervall.Benutzerfeld12;
            entity.Benutzerfeld13 = wartungsintervall.Benutzerfeld13;
            entity.Benutzerfeld14 = wartungsintervall.Benutzerfeld14;
            entity.Benutzerfeld15 = wartungsintervall.Benutzerfeld15;
            entity.Benutzerfeld16 = wartungsintervall.Benutzerfeld16;
            entity.Benutzerfeld17 = wartungsintervall.Benutzerfeld17;
            entity.Benutzerfeld18 = wartungsintervall.Benutzerfeld18;
            entity.Benutzerfeld19 = wartungsintervall.Benutzerfeld19;
            entity.Benutzerfeld20 = wartungsintervall.Benutzerfeld20;
            entity.AnlagenNummer = wartungsintervall.AnlagenNummer;
            entity.EbeneId = wartungsintervall.EbeneId;
            entity.GruppeId = wartungsintervall.GruppeId;
            entity.LinkId = wartungsintervall.LinkId;
            entity.MontStrgTermine = wartungsintervall.MontStrgTermine;
            entity.HauptMonteur = wartungsintervall.HauptMonteur;
            entity.Infotext = wartungsintervall.Infotext;
            entity.Kategorie = wartungsintervall.Kategorie;
            entity.Planstunden = wartungsintervall.Planstunden;
            entity.Qualifikation = wartungsintervall.Qualifikation;
            entity.Selekt = wartungsintervall.Selekt;
            entity.IntervallArt = wartungsintervall.IntervallArt;
            entity.Interval = wartungsintervall.Interval;
            entity.WartungsJahr = wartungsintervall.WartungsJahr;
            entity.MonatKw = wartungsintervall.MonatKw;
            entity.NaechsteWartungFaelligAm = wartungsintervall.NaechsteWartungFaelligAm;
            entity.NachunternehmerAdrKuerzel = wartungsintervall.NachunternehmerAdrKuerzel;
            entity.NachUnternehmerLeistungstext = wartungsintervall.NachUnternehmerLeistungstext;
            entity.NachUnternehmerKonditionstext = wartungsintervall.NachUnternehmerKonditionstext;
            entity.InfoFuerMonteur = wartungsintervall.InfoFuerMonteur;
            entity.Detailbeschreibung = wartungsintervall.Detailbeschreibung;

            // SaveChangesAsync fills in the database-generated key of a new entity, so entity.Id
            // is valid for the return only after this call.
            await ctx.SaveChangesAsync();

            return entity.Id;
        }

        /// <summary>
        /// Points an interval at an appointment by writing only MontStrgTermine. The stub entity
        /// carries just the key and Attach tracks it as unchanged. Assigning the column after
        /// Attach is what marks that one column as modified, so no other column is written.
        /// </summary>
        public async Task SaveTerminIdForIntervallIdAsync(int intervallId, int terminId)
        {
            logger.LogTrace("{Method} ({intervallId}, {terminId})", nameof(SaveTerminIdForIntervallIdAsync), intervallId, terminId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            try
            {
                var wartungsintervall = new WartungIntervalle { Id = intervallId };
                ctx.Attach(wartungsintervall);

                wartungsintervall.MontStrgTermine = terminId;

                // If intervallId has no row, the UPDATE affects zero rows. EF Core reports this as
                // DbUpdateConcurrencyException, which derives from DbUpdateException, so it is
                // wrapped below.
                await ctx.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"Wartungsintervall MontStrgTermine mit der IntervallId {intervallId} konnte nicht geaendert werden.", e);
            }
        }

        /// <summary>
        /// Removes the appointment link of an interval by writing null to MontStrgTermine through a
        /// key-only stub.
        /// </summary>
        public async Task DeleteTerminverknuepfungForIntervallAsync(int intervallId)
        {
            logger.LogTrace("{Method} ({intervallId})", nameof(DeleteTerminverknuepfungForIntervallAsync), intervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            try
            {
                var wartungsintervall = new WartungIntervalle { Id = intervallId };
                var entry = ctx.Attach(wartungsintervall);

                wartungsintervall.MontStrgTermine = null;
                // The stub's MontStrgTermine is already null when it is attached, so assigning
                // null is not seen as a change. Setting IsModified explicitly forces the column
                // into the UPDATE.
                entry.Property(e => e.MontStrgTermine).IsModified = true;

                await ctx.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"Verknüpfung des Termins mit der IntervallId {intervallId} konnte nicht aufgehoben werden.", e);
            }
        }

        /// <summary>
        /// Moves an interval's next due date forward by its interval length and stores the new
        /// date, year, and month or week number. The argument must carry an Id. When
        /// ErhoeheAktuelleWartungsFaelligkeit returns null, for example for Stunden intervals or
        /// missing fields, the method returns before the access check and writes nothing.
        /// </summary>
        public async Task SaveIntervallErhoehungAsync(DtoIntervallDruck intervallDruck)
        {
            logger.LogTrace("{Method} ({intervallDruck})", nameof(SaveIntervallErhoehungAsync), intervallDruck);

            if (intervallDruck?.Id is null)
            {
                throw new AlvedorArgumentException("Wartungsintervall Objekt oder Id darf nicht null sein.", nameof(intervallDruck));
            }

            // The arguments are matched by position. The interval length goes to the parameter
            // named wartungsintervallMonatKw, the month of the current due date goes to
            // startmonat, and MonatKw goes to kalenderWoche.
            var neuNachsteFaelligeWartungAm = ErhoeheAktuelleWartungsFaelligkeit(
                intervallDruck.IntervallArt,
                intervallDruck.WartungsJahr,
                intervallDruck.Intervall,
                intervallDruck.NaechsteWartungFaelligAm?.Month,
                intervallDruck.MonatKw);

            if (neuNachsteFaelligeWartungAm is null)
            {
                return;
            }

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            try
            {
                // Only the columns assigned after Attach are written, so the other values in the
                // DTO are not saved here.
                var wartungsintervall = new WartungIntervalle { Id = intervallDruck.Id.Value };
                ctx.Attach(wartungsintervall);

                wartungsintervall.NaechsteWartungFaelligAm = neuNachsteFaelligeWartungAm;
                // WartungsJahr starts as the calendar year of the new date and is overwritten
                // below for calendar-week intervals.
                wartungsintervall.WartungsJahr = neuNachsteFaelligeWartungAm.Value.Year;

                switch (intervallDruck.IntervallArt)
                {
                    case Model.Values.Wartungswesen.IntervallArt.Monate:
                        wartungsintervall.MonatKw = neuNachsteFaelligeWartungAm.Value.Month;
                        break;
                    case Model.Values.Wartungswesen.IntervallArt.Kalenderwochen:
                        // Near New Year the ISO year can differ from the calendar year. A Monday
                        // in the last days of December can belong to week 1 of the next ISO year,
                        // so the week and the year are both taken from ISOWeek to keep them
                        // consistent.
                        wartungsintervall.MonatKw =
                            GetKalenderwoche(neuNachsteFaelligeWartungAm.Value);
                        wartungsintervall.WartungsJahr = ISOWeek.GetYear(neuNachsteFaelligeWartungAm.Value);
                        break;
                }

                await ctx.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"Die naechste faellige Wartung fuer das Intervall mit der Id {intervallDruck.Id} konnte nicht gesetzt werden.", e);
            }
        }

        /// <summary>
        /// Returns the ISO 8601 week number, 1 to 53. In this scheme weeks start on Monday and week
        /// 1 contains the year's first Thursday.
        /// </summary>
        private static int GetKalenderwoche(DateTime datum)
        {
            return ISOWeek.GetWeekOfYear(datum);
        }

        /// <summary>
        /// Deletes one interval by Id. A missing Id raises AlvedorDataException, and a delete that
        /// the database rejects is wrapped as AlvedorInvalidOperationException.
        /// </summary>
        public async Task DeleteIntervallAsync(int id)
        {
            logger.LogTrace("{Method} ({id})", nameof(DeleteIntervallAsync), id);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowDelete);

            var intervall = await ctx.WartungIntervalle
                .FirstOrDefaultAsync(a => a.Id == id);

            try
            {
                if (intervall is not null)
                {
                    ctx.WartungIntervalle.Remove(intervall);
                    await ctx.SaveChangesAsync();
                    return;
                }

                throw new AlvedorDataException($"Intervall mit der id {id} konnte nicht gefunden werden.");
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"WartungsIntervall {id} kann nicht gelöscht werden.", e);
            }
        }

        /// <summary>
        /// Creates or updates a block article the same way SaveIntervallAsync does: a null Id
        /// inserts a row with creation stamps, and otherwise the row is loaded, stamped as changed
        /// and overwritten. IntervallId is copied as well, so an update can move the article to
        /// another interval.
        /// </summary>
        public async Task<int> SaveBlockartikelAsync(DtoBlockartikel blockartikel)
        {
            logger.LogTrace("{Method} ({blockartikel})", nameof(SaveBlockartikelAsync), blockartikel);

            if (blockartikel == null)
            {
                throw new AlvedorArgumentException("Blockartikel darf nicht null sein.", nameof(blockartikel));
            }

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            WartungBlockartikel entity;

            if (!blockartikel.Id.HasValue)
            {
                entity = new WartungBlockartikel
                {
                    ErfasstDatum = DateTime.Now,
                    ErfasstUser = benutzerContext.Anmeldekuerzel
                };
                ctx.WartungBlockartikel.Add(entity);
            }
            else
            {
                entity = await ctx.WartungBlockartikel
                    .FirstAsync(a => a.Id == blockartikel.Id);
                entity.GeaendertDatum = DateTime.Now;
                entity.GeaendertUser = benutzerContext.Anmeldekuerzel;
            }

            entity.IntervallId = blockartikel.IntervallId;
            entity.Menge = blockartikel.Menge;
            entity.Schluessel = blockartikel.Schluessel;
            entity.Kurztext1 = blockartikel.Kurztext1;
            entity.Kurztext2 = blockartikel.Kurztext2;
            entity.Mengeneinheit = blockartikel.Mengeneinheit;
            entity.KostenArt = blockartikel.Kostenart;

            await ctx.SaveChangesAsync();

            return entity.Id;
        }

        /// <summary>
        /// Deletes one block article by Id, handling a missing row and a database failure in the
        /// same way as DeleteIntervallAsync.
        /// </summary>
        public async Task DeleteBlockartikelAsync(int id)
        {
            logger.LogTrace("{Method} ({id})", nameof(DeleteBlockartikelAsync), id);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowDelete);

            var blockartikel = await ctx.WartungBlockartikel
                .FirstOrDefaultAsync(a => a.Id == id);

            try
            {
                if (blockartikel is not null)
                {
                    ctx.WartungBlockartikel.Remove(blockartikel);
                    await ctx.SaveChangesAsync();
                    return;
                }

                throw new AlvedorDataException($"Blockartikel mit der id {id} konnte nicht gefunden werden.");
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"WartungsBlockartikel {id} kann nicht gelöscht werden.", e);
            }
        }

        /// <summary>
        /// Creates or updates an interval info text. IntervallId is set only when the row is
        /// created; an update changes only TextKey, so an existing text keeps its interval. No
        /// audit stamps are written.
        /// </summary>
        public async Task<int> SaveInfotextAsync(DtoIntervallInfotext infotext)
        {
            logger.LogTrace("{Method} ({infotext})", nameof(SaveInfotextAsync), infotext);

            if (infotext == null)
            {
                throw new AlvedorArgumentException("Infotext darf nicht null sein.", nameof(infotext));
            }

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            WartungIntervalleInfotexte entity;

            if (!infotext.Id.HasValue)
            {
                entity = new WartungIntervalleInfotexte
                {
                    IntervallId = infotext.IntervallId
                };
                ctx.WartungIntervalleInfotexte.Add(entity);
            }
            else
            {
                entity = await ctx.WartungIntervalleInfotexte
                    .FirstAsync(a => a.Id == infotext.Id);
            }

            entity.TextKey = infotext.TextKey;

            await ctx.SaveChangesAsync();

            return entity.Id;
        }

        /// <summary>
        /// Deletes an info text. Unlike the other delete methods, it logs a warning before raising
        /// the not-found exception and before wrapping a database failure.
        /// </summary>
        public async Task DeleteInfotextAsync(int id)
        {
            logger.LogTrace("{Method} ({id})", nameof(DeleteInfotextAsync), id);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowDelete);

            var infotext = await ctx.WartungIntervalleInfotexte
                .FirstOrDefaultAsync(a => a.Id == id);

            try
            {
                if (infotext is null)
                {
                    logger.LogWarning("Beim Löschen von Infotexten wurde der Infotext mit der Id {id} nicht gefunden.",
                        id);
                    throw new AlvedorDataException($"Infotext mit der id {id} konnte nicht gefunden werden.");
                }

                ctx.WartungIntervalleInfotexte.Remove(infotext);

                await ctx.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                logger.LogWarning(e, "Beim Löschen von Infotexten konnte der Infotext ({id}) nicht gelöscht werden: {message}",
                    id, e.Message);
                throw new AlvedorInvalidOperationException($"Infotext {id} kann nicht gelöscht werden.", e);
            }
        }

        /// <summary>
        /// Links a device to an interval and returns the Id of the link row. An existing pair is
        /// looked up first and reused, so a repeated call with the same ids returns the same Id
        /// rather than adding a row. For an existing row, the assignments write the same values
        /// again.
        /// </summary>
        public async Task<int> SaveIntervallGeraetAsync(int intervallId, int geraeteId)
        {
            logger.LogTrace("{Method} ({intevallId}, {geraeteId})", nameof(SaveIntervallGeraetAsync), intervallId, geraeteId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            var entity = await ctx.WartungIntervalleGeraete
                .Where(a => a.IntervallId == intervallId)
                .Where(a => a.GeraeteId == geraeteId)
                .FirstOrDefaultAsync();

            // The insert or update and its SaveChangesAsync run inside a serializable transaction,
            // which is committed only after the save succeeds.
            using (var transaction = ctx.OpenSerializableTransaction())
            {
                if (entity is null)
                {
                    entity = new WartungIntervalleGeraete()
                    {
                        IntervallId = intervallId,
                        GeraeteId = geraeteId
                    };

                    ctx.WartungIntervalleGeraete.Add(entity);
                }
                else
                {
                    entity.IntervallId = intervallId;
                    entity.GeraeteId = geraeteId;
                }

                await ctx.SaveChangesAsync();

                transaction.Commit();

                return entity.Id;
            }
        }

        /// <summary>
        /// Deletes one device link. The argument is compared with the link row's own Id, not with
        /// its IntervallId column. A missing row raises AlvedorDataException.
        /// </summary>
        public async Task DeleteIntervallGeraetAsync(int intervallId)
        {
            logger.LogTrace("{Method} ({intervallId})", nameof(DeleteIntervallGeraetAsync), intervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowDelete);

            var intervallGeraet = await ctx.WartungIntervalleGeraete
                .FirstOrDefaultAsync(a => a.Id == intervallId);

            try
            {
                if (intervallGeraet is not null)
                {
                    ctx.WartungIntervalleGeraete.Remove(intervallGeraet);
                    await ctx.SaveChangesAsync();
                    return;
                }

                throw new AlvedorDataException($"IntervallGerät mit der id {intervallId} konnte nicht gefunden werden.");
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"WartungsIntervallGeraet mit der id: {intervallId} kann nicht gelöscht werden.", e);
            }
        }

        /// <summary>
        /// Deletes the link for one interval-device pair. If several rows held the same pair, only
        /// the first one found is removed.
        /// </summary>
        public async Task DeleteIntervallGeraetAsync(int intervallId, int geraeteId)
        {
            logger.LogTrace("{Method} ({FkintervallId}, {FkgeraeteId})", nameof(DeleteIntervallGeraetAsync), intervallId,
                geraeteId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowDelete);

            var intervallGeraet = await ctx.WartungIntervalleGeraete
                .Where(a =>  a.GeraeteId == geraeteId && a.IntervallId == intervallId)
                 .FirstOrDefaultAsync();

            try
            {
                if (intervallGeraet is not null)
                {
                    ctx.WartungIntervalleGeraete.Remove(intervallGeraet);
                    await ctx.SaveChangesAsync();
                    return;
                }

                throw new AlvedorDataException($"IntervallGerät mit der geraeteId {geraeteId} konnte nicht gefunden werden.");
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"WartungsIntervallGeraet mit der geraeteId: {geraeteId} kann nicht gelöscht werden.", e);
            }
        }

        /*
        * MergeIntervalleAsync     (Verknüpfen)
        * SeparateIntervalleAsync  (Entverknuepfen)
        */
        public async Task<int?> MergeIntervalleAsync(int primaryIntervallId, int secondaryIntervallId)
        {
            // Links two intervals by giving both the same LinkId and returns that id. If both
            // already have different LinkIds, the merge is rejected. If both share one, that id is
            // returned without writing. If only one is linked, the other joins its group. If
            // neither is linked, a new id is created.
            logger.LogTrace(
                "{Method} ({primaryIntervallId}, {secondaryIntervallId})",
                nameof(MergeIntervalleAsync),
                primaryIntervallId,
                secondaryIntervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            // Only Id and LinkId are read, and both intervals must exist before any linking
            // decision is made.
            var intervallIds = await ctx.WartungIntervalle
                .Where(a => a.Id == primaryIntervallId)
                .Select(intervall => new { intervallId = intervall.Id, linkId = intervall.LinkId })
                .FirstOrDefaultAsync();

            var intervallIds1 = await ctx.WartungIntervalle
                .Where(a => a.Id == secondaryIntervallId)
                .Select(intervall => new { intervallId = intervall.Id, linkId = intervall.LinkId })
                .FirstOrDefaultAsync();

            if (intervallIds is null)
                throw new AlvedorDataException($"Gewähltes Intervall mit der Id \"{primaryIntervallId}\" exisitert nicht.");

            if (intervallIds1 is null)
                throw new AlvedorDataException($"Gewähltes Intervall mit der Id \"{secondaryIntervallId}\" exisitert nicht.");

            if (intervallIds.linkId != null && intervallIds1.linkId != null)
            {
                if (intervallIds.linkId != intervallIds1.linkId)
                    throw new AlvedorInvalidOperationException("Das Wartungsintervall ist bereits mit einem anderen Intervall verknüpft.");

                return intervallIds.linkId;
            }

            // With exactly one side linked, linkId takes that side's value. For example, an
            // unlinked primary and a secondary linked to 42 give 42, and only the primary is
            // written below.
            int? linkId = null;

            if (intervallIds.linkId != null)
            {
                linkId = intervallIds.linkId;
            }

            if (intervallIds1.linkId != null)
            {
                linkId = intervallIds1.linkId;
            }

            var resInt = linkId ?? 0;

            // When neither side is linked, the new LinkId is the hash code of a fresh Guid, an int
            // that can be negative. resInt only mirrors linkId.
            if (linkId is null)
            {
                resInt = Guid.NewGuid().GetHashCode();
                linkId = resInt;
            }

            // Only intervals whose current LinkId differs from the chosen one are attached and
            // changed, so a member already in the group is not rewritten. Both updates are saved
            // together and committed in one transaction.
            using (var transaction = ctx.OpenSerializableTransaction())
            {
                if (intervallIds.linkId != linkId)
                {
                    var pIntervall =  new WartungIntervalle
                    {
                        Id = primaryIntervallId
                    };

                    ctx.Attach(pIntervall);
                    pIntervall.LinkId = linkId;
                }

                if (intervallIds1.linkId != linkId)
                {
                    var sIntervall = new WartungIntervalle
                    {
                        Id = secondaryIntervallId
                    };

                    ctx.Attach(sIntervall);
                    sIntervall.LinkId = linkId;
                }

                await ctx.SaveChangesAsync();
                transaction.Commit();
                return linkId;
            }
        }

        /// <summary>
        /// Removes one interval from its link group by clearing its LinkId. The other members keep
        /// the shared id, so in a group of two the remaining interval still carries it.
        /// </summary>
        public async Task SeparateIntervalleAsync(int intervallId)
        {
            logger.LogTrace(
                "{Method} ({FkIntervallId})",
                nameof(SeparateIntervalleAsync),
                intervallId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            try
            {
                var wartungsintervall = new WartungIntervalle { Id = intervallId };
                var entry = ctx.Attach(wartungsintervall);

                wartungsintervall.LinkId = null;
                // As in DeleteTerminverknuepfungForIntervallAsync, the stub's LinkId is already
                // null, so the flag is needed to write the null. An id with no row ends in a
                // DbUpdateException, which is wrapped below.
                entry.Property(intervalle => intervalle.LinkId).IsModified = true;

                await ctx.SaveChangesAsync();
            }
            catch (DbUpdateException e)
            {
                throw new AlvedorInvalidOperationException($"Wartungsintervall LinkId mit der IntervallId {intervallId} konnte nicht gelöscht werden.", e);
            }
        }

        /// <summary>
        /// Detaches an interval from a contract in two independent steps. First it clears
        /// VertragsId if the interval belongs to vertragId; then it deletes a matching
        /// contract-position row. Each step saves on its own and is skipped when nothing matches,
        /// so ids that match nothing finish without error, and a failure in the second step leaves
        /// the first change saved.
        /// </summary>
        public async Task SeparateIntervallVertragAsync(int intervallId, int vertragId)
        {
            logger.LogTrace(
                "{Method} ({intervallId}, {fkVertragsNr})",
                nameof(SeparateIntervalleAsync),
                intervallId,
                vertragId);

            await rechtService.EnsureZugriffAsync(Recht.WartungIntervallWartungsintervalle, RechtLevel.AllowWrite);

            // The VertragsId condition leaves an interval tied to a different contract unchanged.
            var intervall = await ctx.WartungIntervalle
                .Where(a => a.VertragsId == vertragId && a.Id == intervallId)
                .FirstOrDefaultAsync();

            if (intervall is not null)
            {
                try
                {
                    intervall.VertragsId = null;
                    await ctx.SaveChangesAsync();
                }
                catch (DbUpdateException e)
                {
                    throw new AlvedorInvalidOperationException($"FkVertragId nit der FkIntervallId {intervall.Id} konnte nicht entfernt werden.", e);
                }
            }

            // Only the first matching position row is removed; if several rows share this interval
            // and contract, the others remain.
            var text = await ctx.WartungIntervallVertragsPositionen
                .Where(a => a.IntervallId == intervallId)
                .Where(a => a.VertragsId == vertragId)
                .FirstOrDefaultAsync();

            if (text is not null)
            {
                try
                {
                    ctx.WartungIntervallVertragsPositionen.Remove(text);
                    await ctx.SaveChangesAsync();
                }
                catch (DbUpdateException e)
                {
                    throw new AlvedorInvalidOperationException($"IntervallVertragsPosition mit der id {text.Id} konnte nicht gelöscht werden.", e);
                }
            }
        }

        #region private Methodenbereich

        /// <summary>
        /// Collects the contract positions of the given print DTOs and of every DTO in their
        /// Verknuepfte sets into one list. Linked DTOs are separate objects from the main ones even
        /// when they describe the same interval, so their positions are added as well and patched
        /// individually.
        /// </summary>
        private List<DtoIntervallVertragsposition> GetAllVertragsPositionen(List<DtoIntervallDruck> intervalle)
        {
            logger.LogTrace("{Method} ({DtoIntervallDrucks})", nameof(GetAllVertragsPositionen), intervalle);

            var ret = intervalle
                .Where(intervall => intervall.IntervalleVertragsPostionen.Count > 0)
                .SelectMany(intervall => intervall.IntervalleVertragsPostionen)
                .ToList();
            // Verknuepfte must already be set on every item, which PatchVerknuepfteIntervalleAsync
            // does. An interval found in several Verknuepfte sets adds its positions more than
            // once; PatchVertragsPositionenAsync only assigns fields, so repeated entries just
            // receive the same values again.
            foreach (var intervall in intervalle
                .SelectMany(
                    intervall => intervall.Verknuepfte,
                    (intervall, dtoIntervallDruck) => new {intervall, dtoIntervallDruck})
                .Where(a => a.dtoIntervallDruck.IntervalleVertragsPostionen.Any())
                .Select(a => a.dtoIntervallDruck))
            {
                ret.AddRange(intervall.IntervalleVertragsPostionen);
            }

            return ret;
        }

        /// <summary>
        /// Loads, in one query, every interval whose LinkId occurs among the given DTOs. Each DTO
        /// then receives the partners with the same LinkId, a different Id and the same due date.
        /// For example, if A and B share link 7 and fall due together while C has link 7 but a
        /// later date, A's set holds only B. Unlinked DTOs get an empty set, because no loaded row
        /// has a null LinkId.
        /// </summary>
        private async Task PatchVerknuepfteIntervalleAsync(List<DtoIntervallDruck> intervalle, IConfigurationProvider mapper)
        {
            logger.LogTrace("{Method} ({DtoIntervallDrucks}, {IConfigurationProvider})", nameof(PatchVerknuepfteIntervalleAsync), intervalle, mapper);

            // Repeated LinkIds only repeat values in the SQL IN list and do not change the result.
            var linkIds = intervalle
                .Where(intervall => intervall.LinkId.HasValue)
                .Select(intervall => intervall.LinkId)
                .ToList();
            var verknuepfteIntervalle = await ctx.WartungIntervalle
                .Where(w => linkIds.Contains(w.LinkId))
                .OrderByDescending(w => w.Id)
                .ProjectTo<DtoIntervallDruck>(mapper)
                .ToListAsync();
            foreach (var intervall in intervalle)
            {
                intervall.Verknuepfte = verknuepfteIntervalle
                    .Where(i => 
                            i.LinkId == intervall.LinkId 
                            && i.Id != intervall.Id 
                            && i.NaechsteWartungFaelligAm == intervall.NaechsteWartungFaelligAm);
            }
        }

        /// <summary>
        /// Sets Termin on each DTO from one batched terminService call, using the MontStrgTermine
        /// ids. If no appointments come back, the DTOs are left untouched. Otherwise a DTO whose id
        /// matches no returned appointment gets null.
        /// </summary>
        private async Task GetTerminForIntervalleAsync(List<DtoIntervall> intervalle)
        {
            logger.LogTrace("{Method} ({dtoIntervalls})", nameof(GetTerminForIntervalleAsync), intervalle);

            if (!intervalle.Any())
            {
                return;
            }

            var terminIds = new List<int>();

            foreach (var intervall in intervalle)
            {
                if (intervall.MontStrgTermine.HasValue)
                {
                    terminIds.Add(intervall.MontStrgTermine.Value);
                }
            }

            // Intervals that point at the same appointment end up sharing the same DTO instance
            // from this list.
            var termine = (await terminService.LoadTermineByIdsAsync(terminIds)).ToList();
            
            if (!termine.Any())
            {
                return;
            }

            foreach (var dtoIntervall in intervalle.Where(dtoIntervall => dtoIntervall.MontStrgTermine.HasValue))
            {
                dtoIntervall.Termin = termine.FirstOrDefault(t => t.TerminId == dtoIntervall.MontStrgTermine);
            }
        }

        /// <summary>
        /// Computes the next due date, or returns null. It returns null when any input is missing,
        /// for Stunden intervals, and for any kind the switch does not handle. All five inputs are
        /// required whatever the kind, so a month interval without MonatKw also gives null.
        /// </summary>
        private DateTime? ErhoeheAktuelleWartungsFaelligkeit(
            Model.Values.Wartungswesen.IntervallArt? wartungsintervallIntervallArt,
            int? wartungsintervallWartungsJahr,
            int? wartungsintervallMonatKw,
            int? startmonat,
            int? kalenderWoche)
        {
            if (wartungsintervallWartungsJahr is null
                || wartungsintervallMonatKw is null
                || startmonat is null
                || wartungsintervallIntervallArt is null
                || kalenderWoche is null
                || wartungsintervallIntervallArt == Model.Values.Wartungswesen.IntervallArt.Stunden)
            {
                return null;
            }

            switch (wartungsintervallIntervallArt)
            {
                case Model.Values.Wartungswesen.IntervallArt.Monate:
                    // Month case: start at the first day of the current due month in WartungsJahr
                    // and add the interval in months, so the result always falls on the 1st. For
                    // example, month 11 with an interval of 3 gives the 1st of month 2 in the
                    // following year.
                    DateTime faelligesDatum = new DateTime(wartungsintervallWartungsJahr.Value, startmonat.Value, 1);
                    faelligesDatum = faelligesDatum.AddMonths(wartungsintervallMonatKw.Value);
                    return faelligesDatum;
                case Model.Values.Wartungswesen.IntervallArt.Kalenderwochen:

                    // Week case: take the Monday of ISO week kalenderWoche in ISO year
                    // WartungsJahr and add the interval times seven days. For example, week 50
                    // with an interval of 4 in a year of 52 weeks gives the Monday of week 2 of
                    // the next year.
                    var januarFirstMonday = ISOWeek.ToDateTime(wartungsintervallWartungsJahr.Value, kalenderWoche.Value, DayOfWeek.Monday);
                    var tempMonth = januarFirstMonday;
                    // The result is nullable only because its input is; the guard above ensures it
                    // has a value here.
                    int? wochentage = wartungsintervallMonatKw * TageProWoche;

                    return tempMonth.AddDays(wochentage.Value);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Overwrites the article fields of contract-position DTOs with the current values of the
        /// RegiePos row that has the same key, using one query for all keys. Positions without a
        /// matching row keep their values, and a row's values go to every position that shares its
        /// key.
        /// </summary>
        private async Task PatchVertragsPositionenAsync(IList<DtoIntervallVertragsposition> vertragPositionen)
        {
            logger.LogTrace("{Method} ({vertragPositionen})", nameof(PatchVertragsPositionenAsync), vertragPositionen);

            if (!vertragPositionen.Any())
            {
                return;
            }
            
            var posKeys = vertragPositionen.Select(i => i.Poskey).ToList();
            // Only the seven columns needed for the copy are selected, and posKeys becomes an SQL
            // IN list.
            var artikelPositionen = await ctx.RegiePos
                .Where(r => posKeys.Contains(r.PosKey))
                .Select(p => new
                {
                    p.PosKey,
                    p.PosArtNr,
                    p.PosText1,
                    p.PosText2,
                    p.PosMenge,
                    p.PosEinh,
                    p.PosKoArt
                })
                .ToListAsync();

            foreach (var position in artikelPositionen)
            {
                foreach (var vertragsPosition in vertragPositionen.Where(v => v.Poskey == position.PosKey))
                {
                    vertragsPosition.Schluessel = position.PosArtNr;
                    vertragsPosition.Kurztext1 = position.PosText1;
                    vertragsPosition.Kurztext2 = position.PosText2;
                    // Menge and Kostenart are replaced only when the source has a value, so a null
                    // in RegiePos keeps the DTO's value. The article number, text and unit fields
                    // are overwritten even with null.
                    if (position.PosMenge.HasValue) {
                        vertragsPosition.Menge = (decimal)position.PosMenge.Value;
                    }
                    vertragsPosition.Mengeneinheit = position.PosEinh;
                    if (position.PosKoArt.HasValue) {
                        vertragsPosition.Kostenart = (decimal)position.PosKoArt.Value;
                    }
                }
            }
        }

        #endregion
    }
}
