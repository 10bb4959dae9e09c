/*
 * Loads, creates and updates appointments (MontStrgTermine) and their participants (MontStrgPers)
 * through the EF Core context, projecting entities to DTOs with AutoMapper configurations built on
 * each call. The date-range queries return only appointments in which the current user from
 * IBenutzerContext takes part, either by login abbreviation as Firma or by personnel number as
 * Mitarbeiter. Changing an owner resolves both identifiers through the personal service, rewrites
 * each matching participant row, then reloads the appointment. Status and participant updates
 * attach a key-only stub instead of loading the row, so the save writes only the properties
 * assigned afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.Termine;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services
{
    internal class TerminService : Contracts.ITerminService
    {
        private readonly IAlvedorContext _ctx;
        private readonly ILogger<TerminService> _logger;
        private readonly Contracts.IPersonalService _personalService;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IBenutzerContext _benutzerContext;

        public TerminService(IAlvedorContext ctx, ILogger<TerminService> logger, Contracts.IPersonalService personalService, IMapperConfigurationFactory mapperConfigurationFactory, IBenutzerContext benutzerContext)
        {
            _ctx = ctx;
            _logger = logger;
            _personalService = personalService;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _benutzerContext = benutzerContext;
        }

        /// <summary>
        /// Replaces every participant entry that refers to the old owner with the new owner and
        /// returns the appointment as reloaded after the changes. An empty new owner is rejected
        /// with an exception before any lookup or write.
        /// </summary>
        public async Task<DtoMontStrgTermin> SaveNeuerEigentuemerAsync(int terminid, string alterEigentuemer, string neuerEigentuemer)
        {
            _logger.LogTrace("{Method} ({terminid}, {alterEigentuemer}, {alterEigentuemer})", nameof(SaveNeuerEigentuemerAsync), terminid, alterEigentuemer, neuerEigentuemer);

            if (neuerEigentuemer == "")
            {
                _logger.LogError("Ein leerer neuer Eigentümer darf nicht gespeichert werden");
                throw new Exception("Ein leerer neuer Eigentümer darf nicht gespeichert werden");
            }

            var personalNrList = new List<string>
            {
                alterEigentuemer,
                neuerEigentuemer,
            };

            // The result is looked up by the raw identifiers passed in, so both the old and the
            // new owner can be resolved from this single call.
            var personalen = await _personalService.LoadKorrPersonalnummernZuBenutzernAsync(personalNrList).ConfigureAwait(false);
            var termin = await LoadTerminByIdAsync(terminid).ConfigureAwait(false);

            if (termin.MontStrgPers.Count > 0)
            {
                foreach (var teilnehmer in termin.MontStrgPers)
                {
                    personalen.TryGetValue(alterEigentuemer, out DtoPersonal alterEigentuemerPersonal);

                    // A row matches when its PersNr equals the old owner as given or the personnel
                    // number resolved for it; for example, old owner "MK" resolved to 1234 matches
                    // rows holding "MK" or "1234".
                    if (teilnehmer.PersNr != alterEigentuemer && teilnehmer.PersNr != alterEigentuemerPersonal?.PersonalNr.ToString())
                    {
                        continue;
                    }

                    personalen.TryGetValue(neuerEigentuemer, out DtoPersonal neuerEigentuemerPersonal);

                    // The resolved personnel number is preferred and the raw value is the
                    // fallback; keeping the row's Id makes the save update the existing entry
                    // instead of inserting a new one.
                    var personal = new DtoMontStrgPers
                    {
                        PersNr = neuerEigentuemerPersonal?.PersonalNr.ToString() ?? neuerEigentuemer,
                        TerminId = terminid,
                        Id = teilnehmer.Id,
                    };
                    // A numeric identifier counts as an employee and anything else as a company,
                    // so "1234" gives Mitarbeiter and "ABC" gives Firma.
                    personal.PersArt = int.TryParse(personal.PersNr.Trim(), out _) ? Persart.Mitarbeiter : Persart.Firma;

                    // Each matching row is written with its own SaveChanges call.
                    await SaveTeilnehmerAsync(personal).ConfigureAwait(false);
                }

                // Reloading makes the returned DTO show the rewritten participants; with no
                // participants, the first load is returned unchanged.
                return await LoadTerminByIdAsync(terminid).ConfigureAwait(false);
            }

            return termin;
        }

        public async Task<IEnumerable<DtoMontStrgTermin>> LoadTermine(DateTime von, DateTime bis)
        {
            _logger.LogTrace("{Method} ({von} ({bis})", nameof(LoadTermine), von, bis);

            // Both bounds are moved to midnight so whole days are compared: von and bis on the
            // same day become that day at 00:00 and the next day at 00:00.
            von = von.Date;
            bis = bis.Date.AddDays(1);

            var mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                cfg.MapTermin();
            });

            // The appointment overlaps the range when it starts before the exclusive upper bound
            // and ends at or after the lower bound. ProjectTo moves the DTO mapping into the
            // database query.
            var query = _ctx.MontStrgTermine.Where(p => p.TerminVon < bis && p.TerminBis >= von)
                .Where(p => p.MontStrgPers.Any(a => (a.PersNr == _benutzerContext.Anmeldekuerzel && a.PersArt == Persart.Firma) || (a.PersNr == _benutzerContext.Personalnummer.ToString() && a.PersArt == Persart.Mitarbeiter))).ProjectTo<DtoMontStrgTermin>(mapperConfiguration);

            return await query.ToListAsync().ConfigureAwait(false);
        }

        public async Task<IEnumerable<DtoMontStrgTermin>> LoadTermineVorgaenge(DateTime von, DateTime bis)
        {
            _logger.LogTrace("{Method} ({von} ({bis})", nameof(LoadTermineVorgaenge), von, bis);

            // The lower bound is moved one day earlier. The upper bound works out to bis.Date, so
            // appointments that start on the bis day itself fall outside the range.
            von = von.Date.AddDays(-1);
            bis = bis.Date.AddDays(-1).AddDays(1);

            // Only the appointment mapping is configured here, unlike LoadTermine, which also maps
            // participants.
            var mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTermin();
            });

            var query = _ctx.MontStrgTermine.Where(p => p.TerminVon < bis && p.TerminBis >= von)
                .Where(p => p.MontStrgPers.Any(a => (a.PersNr == _benutzerContext.Anmeldekuerzel && a.PersArt == Persart.Firma) || (a.PersNr == _benutzerContext.Personalnummer.ToString() && a.PersArt == Persart.Mitarbeiter))).ProjectTo<DtoMontStrgTermin>(mapperConfiguration);

            return await query.ToListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Inserts a new appointment with status Offen and returns its TerminId as the context
        /// holds it after the save. termin.Adresse must be set, because its AdrNrGes is read.
        /// </summary>
        public async Task<int> AddTermin(DtoMontStrgTermin termin)
        {
            string newType;

            // Projekt, Regie and Wartungsauftrag map to their own type strings, and every other
            // Vorgangsart is stored as Sonstige.
            switch (termin.Vorgangsart)
            {
                case Vorgangsart.Projekt:
                    newType = MontStrgTermine.MontStrgTermineTyp.Projekt;
                    break;

                case Vorgangsart.Regie:
                    newType = MontStrgTermine.MontStrgTermineTyp.Regie;
                    break;

                case Vorgangsart.Wartungsauftrag:
                    newType = MontStrgTermine.MontStrgTermineTyp.Wartung;
                    break;

                default:
                    newType = MontStrgTermine.MontStrgTermineTyp.Sonstige;
                    break;
            }

            var newTermin = new Model.Entities.Termindaten.MontStrgTermine
            {
                TerminVon = termin.TerminVon,
                TerminBis = termin.TerminBis,
                AdresseKuerzel = termin.Adresse.AdrNrGes,
                TypNr = termin.Vorgangsnr,
                Typ = newType,
                Status = MontStrgTermine.MontStrgTermineStatus.Offen,
                Art = MontStrgTermine.MontStrgTermineArt.NichtDefiniert,
                TerminArt = MontStrgTermine.MontStrgTermineTerminart.Normal,
                Kurzbezeichnung = termin.Betreff,
                BStatus = 0,
                BTyp = 0,
                TerminSerieId = 0,
                CreateUser = _benutzerContext.Anmeldekuerzel,
                CreateDate = DateTime.Now,
            };

            await _ctx.MontStrgTermine.AddAsync(newTermin).ConfigureAwait(false);
            await _ctx.SaveChangesAsync().ConfigureAwait(false);

            return newTermin.TerminId;
        }

        /// <summary>
        /// Inserts a participant row without an Id and saves it at once, separately from the
        /// appointment insert.
        /// </summary>
        public async Task AddTerminTeilnehmer(DtoMontStrgPers personal)
        {
            var query = new MontStrgPers
            {
                TerminId = personal.TerminId,
                PersArt = personal.PersArt,
                PersNr = personal.PersNr,
            };

            await _ctx.MontStrgPers.AddAsync(query).ConfigureAwait(false);
            await _ctx.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null when no appointment has this id. The mapping includes participants, which
        /// SaveNeuerEigentuemerAsync relies on.
        /// </summary>
        private Task<DtoMontStrgTermin> LoadTerminByIdAsync(int terminId)
        {
            _logger.LogTrace("{Method} ({terminId})", nameof(LoadTerminByIdAsync), terminId);

            var mapperConfiguration = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTermin();
                cfg.MapTerminTeilnehmer();
            });

            var query = _ctx.MontStrgTermine.Where(p => p.TerminId == terminId).ProjectTo<DtoMontStrgTermin>(mapperConfiguration);

            return query.FirstOrDefaultAsync();
        }

        private async Task SaveTeilnehmerAsync(DtoMontStrgPers dto)
        {
            _logger.LogTrace("{Method} ({DtoMontStrgPers})", nameof(SaveTeilnehmerAsync), dto);

            var s = new MontStrgPers
            {
                Id = dto.Id,
            };

            _ctx.MontStrgTermine.AsTracking();
            // Attaching the key-only stub marks it Unchanged. Each property that the following
            // assignments change becomes Modified, so SaveChanges issues an UPDATE of just those
            // columns.
            _ctx.Attach(s);

            s.Id = dto.Id;
            s.PersNr = dto.PersNr;
            s.TerminId = dto.TerminId;
            s.PersArt = dto.PersArt;

            await _ctx.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// A null or non-positive id returns without any database access.
        /// </summary>
        public async Task SaveStatusAsync(int? terminId, Contracts.TerminStatus terminStatus)
        {
            _logger.LogTrace("{Method} ({terminId}, {terminStatus})", nameof(SaveStatusAsync), terminId, terminStatus);

            if (terminId == null || terminId <= 0)
            {
                return;
            }

            var s = new MontStrgTermine
            {
                TerminId = terminId.Value,
            };

            _ctx.MontStrgTermine.AsTracking();
            _ctx.Attach(s);

            s.TerminId = terminId.Value;
            // Offen is stored as "1" and any other status as "4". BStatus is also reset to 0 in
            // the same update.
            s.Status = terminStatus == Contracts.TerminStatus.Offen ? "1" : "4";
            s.BStatus = 0;

            await _ctx.SaveChangesAsync().ConfigureAwait(false);
        }
    }
}
