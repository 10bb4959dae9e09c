/*
 * Serves appointments (Termine) from the database context: it loads them for a user or staff
 * member, loads holidays, publishes one under a GUID and renders it as iCalendar text, manages
 * participants, finds overlaps, saves and deletes, and builds setup data from Grunddaten settings.
 * Reads are projected with AutoMapper ProjectTo, using a mapper configuration built for each call.
 * Most writes attach a stub entity that carries only the key, so just the assigned columns are
 * updated. Changes first pass EnsureSchreibenTermin or EnsureLoeschenTermin, which combine a
 * creator check, a participant check and rights checks. A participant is identified by PersArt:
 * Person with a login abbreviation, or Mitarbeiter with a personnel number held as a string.
 */
using System.Drawing;
using System.Linq.Expressions;
using System.Text;
using System.Transactions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Termindaten;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Termin
{
    /// <summary>
    /// Holds no per-call state besides the injected services and the fixed lookup tables below, so
    /// each method works on its own from the current user in _benutzerContext.
    /// </summary>
    internal class TerminService : ITerminService
    {
        private readonly IAlvedorContext _ctx;
        private readonly ILogger<TerminService> _logger;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        private readonly IBenutzerContext _benutzerContext;
        private readonly ITerminRechtService _terminRechtService;
        private readonly IRechtService _rechtService;
        private readonly IGrunddatenService _grunddatenService;
        private readonly IPersonalHelper _personalHelper;

        private const int BStatusDefault = 0;
        private const int BTypDefault = 0;
        private const int TerminSerieIdDefault = 0;
        /// <summary>
        /// Upper bound on the number of conflicting appointments GetTerminUeberschneidungenAsync
        /// returns.
        /// </summary>
        private const int MaximaleTerminUeberschneidungen = 25;
        /// <summary>
        /// Grunddaten key of the colour list read by GetFesteTerminTypen, first for the tenant and
        /// then in general.
        /// </summary>
        private const string FarbenKey = "MONTKAT001";
        /// <summary>
        /// Number of characters skipped after an index marker such as "[2]" in the colour list,
        /// which is three characters long for a one-digit index.
        /// </summary>
        private const int FarbenKeyAbZeichen = 3;
        private const int MinusEins = -1;
        /// <summary>
        /// Grunddaten keys read by LoadEinstellungenAsync. KernarbeitszeitTagesansichtKey is
        /// suffixed with the user's login abbreviation to give a per-user entry.
        /// </summary>
        private const string PruefeTerminueberschneidungKey = "MONT601";
        private const string DefaultStatusKey = "MONTST";
        private const string AutomatischeErinnerungUndZeitKey = "MONT602";
        private const string KernarbeitszeitTagesansichtKey = "MONTDA";
        /// <summary>
        /// Stored reminder values that LoadEinstellungenAsync recognises. Any other non-empty value
        /// falls back to 15 minutes.
        /// </summary>
        private const string Minuten15 = "15";
        private const string Minuten30 = "30";
        private const string Minuten60 = "60";
        private const string Minuten120 = "120";
        private const string MeldungNurEigensAngelegteTermineAenderbar = "Sie dürfen nur selbst angelegte Termine verändern.";

        /// <summary>
        /// Display text for each fixed status. GetFesteTerminStatus uses it forward, and
        /// LoadEinstellungenAsync uses it in reverse to turn a stored text back into a
        /// TerminStatus.
        /// </summary>
        private readonly IDictionary<TerminStatus, string> _terminstatus = new Dictionary<TerminStatus, string>
        {
            { TerminStatus.Geplant, "geplant" },
            { TerminStatus.Offen, "offen" },
            { TerminStatus.InArbeit, "in Arbeit" },
            { TerminStatus.Unterbrochen, "unterbrochen" },
            { TerminStatus.Erledigt, "erledigt" },
            { TerminStatus.Abgesagt, "abgesagt" },
            { TerminStatus.NichtDefiniert, "nicht definiert" }
        };

        /// <summary>
        /// Display text for each fixed appointment type, in the order GetFesteTerminTypen emits
        /// them.
        /// </summary>
        private readonly IDictionary<TerminTyp, string> _termintypen = new Dictionary<TerminTyp, string>
        {
            { TerminTyp.Projekt, "Projekt" },
            { TerminTyp.Regie, "Regie" },
            { TerminTyp.Wartung, "Wartung" },
            { TerminTyp.Urlaub, "Urlaub" },
            { TerminTyp.Krankheit, "krank" },
            { TerminTyp.Schule, "Schule" },
            { TerminTyp.Telefonat, "Telefonat" },
            { TerminTyp.Sonstiges, "sonstiges" },
            { TerminTyp.NichtDefiniert, "nicht definiert" }
        };

        /// <summary>
        /// Position of each type inside the colour list stored under FarbenKey. Sonstiges and
        /// NichtDefiniert share index 8, so they get the same colour.
        /// </summary>
        private readonly IDictionary<TerminTyp, int> _termintypenGrunddatenIndex = new Dictionary<TerminTyp, int>
        {
            { TerminTyp.Projekt, 2 },
            { TerminTyp.Regie, 3 },
            { TerminTyp.Wartung, 4 },
            { TerminTyp.Urlaub, 5 },
            { TerminTyp.Krankheit, 6 },
            { TerminTyp.Schule, 7 },
            { TerminTyp.Telefonat, 9 },
            { TerminTyp.Sonstiges, 8 },
            { TerminTyp.NichtDefiniert, 8 }
        };

        public TerminService(
            IAlvedorContext ctx,
            ILogger<TerminService> logger,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IBenutzerContext benutzerContext,
            ITerminRechtService terminRechtService,
            IRechtService rechtService,
            IGrunddatenService grunddatenService,
            IPersonalHelper personalHelper)
        {
            _ctx = ctx;
            _logger = logger;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _benutzerContext = benutzerContext;
            _terminRechtService = terminRechtService;
            _rechtService = rechtService;
            _grunddatenService = grunddatenService;
            _personalHelper = personalHelper;
        }

        /// <summary>
        /// Uses the caller's own login with Persart.Person, so the rights check in LoadTermineAsync
        /// is not triggered for the user's own calendar.
        /// </summary>
        public Task<IEnumerable<DtoTermin>> LoadEigeneTermineAsync(DateTime von, DateTime bis, bool mitHauptkontakten)
        {
            _logger.LogTrace("{Method} ({von}, {bis}, {hauptkontakteladen})", nameof(LoadEigeneTermineAsync), von, bis, mitHauptkontakten);

            return LoadTermineAsync(_benutzerContext.Anmeldekuerzel, Persart.Person, von, bis, mitHauptkontakten);
        }

        /// <summary>
        /// Loads the appointments of one participant in a day range, including those stored under
        /// the participant's corresponding other identity (login versus personnel number).
        /// </summary>
        public async Task<IEnumerable<DtoTermin>> LoadTermineAsync(string teilnehmer, Persart persart, DateTime von, DateTime bis, bool mitHauptkontakten)
        {
            _logger.LogTrace("{Method} ({teilnehmer}, {persart}, {von}, {bis}, {hauptkontakteladen})", nameof(LoadTermineAsync), teilnehmer, persart, von, bis, mitHauptkontakten);

            // Reading another user's calendar by login needs read access on the user appointment
            // right.
            if (persart == Persart.Person && teilnehmer != _benutzerContext.Anmeldekuerzel)
            {
                await _rechtService.EnsureZugriffAsync(Recht.TerminBenutzerZugriffsrecht, RechtLevel.Lesen);
            }

            // For Mitarbeiter and the other non-Person kinds, the participant is compared with the
            // caller's personnel number as a string. Any other number needs read access on the
            // staff appointment right.
            if (persart != Persart.Person)
            {
                if (teilnehmer != _benutzerContext.Personalnummer.ToString())
                {
                    await _rechtService.EnsureZugriffAsync(Recht.TerminMitarbeiterZugriffsrecht, RechtLevel.Lesen);
                }
            }

            // Widens the range to whole days. bis becomes midnight after its day, so a von at
            // 14:30 and a bis at 09:00 on the same day cover that whole day up to the next
            // midnight.
            von = von.Date;
            bis = bis.Date.AddDays(1);

            // Resolves the counterpart identity. When its PersNr is empty, the participant filter
            // below is told not to include a corresponding participant.
            var terminTeilnehmerKorrespondierend = await GetTeilnehmerKorrespondierendAsync(teilnehmer, persart);

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                // Passes the caller's login and personnel number into the appointment mapping,
                // together with the flag for loading main contacts.
                cfg.MapTermin<DtoTermin>(_benutzerContext.Anmeldekuerzel, _benutzerContext.Personalnummer.ToString(), mitHauptkontakten);
            });

            var data = await _ctx.MontStrgTermine
                .WhereIstTerminVonBisInnerhalb(von, bis)
                .WhereIstTerminTeilnehmerUndKorrespondierend(!string.IsNullOrEmpty(terminTeilnehmerKorrespondierend.PersNr), teilnehmer, persart, terminTeilnehmerKorrespondierend.PersNr, terminTeilnehmerKorrespondierend.PersArt)
                .OrderByTermine()
                .ProjectTo<DtoTermin>(profile)
                .ToListAsync();

            return data;
        }

        public async Task<IEnumerable<DtoTermin>> LoadFeiertageAsync(DateTime von, DateTime bis)
        {
            _logger.LogTrace("{Method} ({von}, {bis})", nameof(LoadFeiertageAsync), von, bis);

            von = von.Date;
            bis = bis.Date.AddDays(1);

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapFeiertageTermin();
            });

            // Overlap test against the widened range: a holiday qualifies when it starts before
            // the exclusive end and ends on or after the start.
            var data = await _ctx.FeierTage
                .Where(f => f.VonUhrzeit < bis && f.BisUhrzeit >= von)
                .OrderBy(f => f.VonUhrzeit)
                .ProjectTo<DtoTermin>(profile)
                .ToListAsync();

            return data;
        }

        /// <summary>
        /// Returns the appointment's publish GUID, creating and storing one on first call. Later
        /// calls return the same GUID.
        /// </summary>
        public async Task<Guid> PublishTerminAsync(DtoValue<int> terminId)
        {
            _logger.LogTrace("{Method} ({terminId})", nameof(PublishTerminAsync), terminId.Value);

            // Existence is checked before rights, so an unknown id gives AlvedorDataException
            // rather than UnauthorizedAccessException.
            var termin = await _ctx.MontStrgTermine
                .Where(t => t.TerminId == terminId.Value)
                .Select(t => new
                {
                    t.TerminId,
                    t.PublishGuid
                })
                .FirstOrDefaultAsync() ?? throw new AlvedorDataException($"Der Termin mit der TerminId {terminId.Value} konnte nicht gefunden werden.");

            if (!await _terminRechtService.AllowTerminLesenPersonalBenutzerAsync())
            {
                throw new UnauthorizedAccessException("Kein Lesezugriff auf den Termin");
            }

            // An already published appointment keeps its GUID, so links handed out earlier stay
            // valid.
            if (termin.PublishGuid != null)
            {
                return (Guid)termin.PublishGuid;
            }

            // A stub with only the key is attached and then given the GUID. Change tracking then
            // writes just the PublishGuid column without loading the full row.
            var dbTermine = new MontStrgTermine
            {
                TerminId = termin.TerminId
            };
            _ctx.MontStrgTermine.Attach(dbTermine);
            dbTermine.PublishGuid = Guid.NewGuid();
            await _ctx.SaveChangesAsync();
            return (Guid)dbTermine.PublishGuid;
        }

        /// <summary>
        /// Builds a single-event iCalendar document for the appointment whose publish GUID matches,
        /// and throws AlvedorDataException when none matches.
        /// </summary>
        public async Task<string> LoadICalAsync(Guid guid)
        {
            _logger.LogTrace("{Method} ({guid})", nameof(LoadICalAsync), guid);

            var termin = await _ctx.MontStrgTermine
                .FirstOrDefaultAsync(t => t.PublishGuid == guid);

            if (termin == null)
            {
                throw new AlvedorDataException("Die TerminId exisitert nicht.");
            }

            var calString = new StringBuilder();

            calString.AppendLine("BEGIN:VCALENDAR");
            calString.AppendLine("PRODID:-//ALVEDOR Informationssysteme GmbH//bnApp//DE");
            calString.AppendLine("VERSION:2.0");
            calString.AppendLine("METHOD:PUBLISH");

            calString.AppendLine("BEGIN:VEVENT");
            calString.AppendLine("DTSTART:" + termin.TerminVon.ToICalFormat());
            calString.AppendLine("DTEND:" + termin.TerminBis.ToICalFormat());
            // DTSTAMP is the server's current local time at rendering, so it differs on every
            // call.
            calString.AppendLine("DTSTAMP:" + ((DateTime?)DateTime.Now).ToICalFormat());
            // UID is the publish GUID, so repeated downloads of the same appointment carry the
            // same event identity.
            calString.AppendLine("UID:" + guid);
            calString.AppendLine("CREATED:" + termin.CreateDate.ToICalFormat());
            // The HTML description property is written empty. Only the plain-text DESCRIPTION
            // carries the appointment text.
            calString.AppendLine("X-ALT-DESC;FMTTYPE=text/html:" + string.Empty);
            calString.AppendLine("DESCRIPTION:" + EscapeICalText(termin.Beschreibung));
            // Falls back to CreateDate when the appointment was never edited.
            calString.AppendLine("LAST-MODIFIED:" + ((DateTime?)termin.EditDate ?? termin.CreateDate).ToICalFormat());
            // LOCATION is empty when no address abbreviation is set. Otherwise it is street,
            // postal code and city joined by spaces, trimmed so that missing parts leave no outer
            // blanks, and then escaped.
            calString.AppendLine("LOCATION:" + EscapeICalText((string.IsNullOrEmpty(termin.AdresseKuerzel) ? string.Empty : termin.Adresse?.Strasse + " " + termin.Adresse?.OrtPstf.PLZ + " " + termin.Adresse?.OrtPstf.Ort).Trim()));
            // SEQUENCE, STATUS and TRANSP are fixed values and do not reflect the stored status.
            calString.AppendLine("SEQUENCE:0");
            calString.AppendLine("STATUS:CONFIRMED");
            calString.AppendLine("SUMMARY:" + EscapeICalText(termin.Kurzbezeichnung));
            calString.AppendLine("TRANSP:OPAQUE");
            calString.AppendLine("END:VEVENT");

            calString.AppendLine("END:VCALENDAR");

            return calString.ToString();
        }

        /// <summary>
        /// Adds one participant row to an existing appointment after the creator check.
        /// </summary>
        public async Task AddTeilnehmerAsync(DtoTerminTeilnehmer terminTeilnehmer)
        {
            _logger.LogTrace("{Method} ({personal})", nameof(AddTeilnehmerAsync), terminTeilnehmer);

            // A missing TerminId becomes -1. LoadTerminErstellerAsync finds no row for it and
            // returns the caller as creator, and the rights check below is skipped for a null id
            // anyway.
            string ersteller = await LoadTerminErstellerAsync(terminTeilnehmer.TerminId ?? -1);

            if (terminTeilnehmer.TerminId != null && !await _terminRechtService.IsTerminAendernAllowedAsync(ersteller))
            {
                throw new UnauthorizedAccessException(MeldungNurEigensAngelegteTermineAenderbar);
            }

            // The appointment is projected to DtoTermin so that its current participants and
            // Privat flag can be inspected.
            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                cfg.MapTermin<DtoTermin>();
            });

            var dtoTermin = await _ctx.MontStrgTermine
                .Where(p => p.TerminId == terminTeilnehmer.TerminId)
                .ProjectTo<DtoTermin>(profile)
                .FirstOrDefaultAsync();

            if (dtoTermin == null)
            {
                throw new AlvedorInvalidOperationException($"Der Termin mit der Id: {terminTeilnehmer.TerminId} zum Teilnehmer konnte nicht gefunden werden!");
            }

            // A private appointment may have just one participant, so adding to a private
            // appointment that already has any participant is refused.
            if (dtoTermin.Privat && dtoTermin.MontStrgPers.Any())
            {
                throw new AlvedorInvalidOperationException("Es handelt sich um einen Privat-Termin. Private Termine dürfen nur einen Teilnehmer haben!");
            }

            // The participant is inserted as given. The participant rules of EnsureSchreibenTermin
            // are not applied on this path.
            MontStrgPers dbTeilnehmer = new MontStrgPers
            {
                TerminId = terminTeilnehmer.TerminId,
                PersArt = terminTeilnehmer.PersArt,
                PersNr = terminTeilnehmer.PersNr
            };

            _ctx.MontStrgPers.Add(dbTeilnehmer);

            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Removes every participant row matching appointment, PersArt and PersNr, so duplicate
        /// rows are removed together.
        /// </summary>
        public async Task RemoveTeilnehmerAsync(DtoTerminTeilnehmer terminTeilnehmer)
        {
            _logger.LogTrace("{Method} ({terminTeilnehmer})", nameof(RemoveTeilnehmerAsync), terminTeilnehmer);

            // A missing TerminId becomes 0 here. The creator lookup then finds no row and treats
            // the caller as creator.
            string ersteller = await LoadTerminErstellerAsync(terminTeilnehmer.TerminId ?? 0);

            if (terminTeilnehmer.TerminId != null && !await _terminRechtService.IsTerminAendernAllowedAsync(ersteller))
            {
                throw new UnauthorizedAccessException(MeldungNurEigensAngelegteTermineAenderbar);
            }

            var dtoTerminTeilnehmer = await _ctx.MontStrgPers
                .Where(p => p.TerminId == terminTeilnehmer.TerminId)
                .Where(p => p.PersArt == terminTeilnehmer.PersArt)
                .Where(p => p.PersNr == terminTeilnehmer.PersNr)
                .ToListAsync();

            // Rows are deleted one at a time through the context's DeleteAsync, not in one batch.
            foreach (var teilnehmer in dtoTerminTeilnehmer)
            {
                await _ctx.DeleteAsync(teilnehmer);
            }
        }

        /// <summary>
        /// True when at least one participant row matches appointment, PersArt and PersNr exactly.
        /// </summary>
        public Task<bool> TerminContainsTeilnehmerAsync(DtoTerminTeilnehmer terminTeilnehmer)
        {
            _logger.LogTrace("{Method} ({terminTeilnehmer})", nameof(TerminContainsTeilnehmerAsync), terminTeilnehmer);

            return _ctx.MontStrgPers
                .Where(p => p.TerminId == terminTeilnehmer.TerminId)
                .Where(p => p.PersArt == terminTeilnehmer.PersArt)
                .Where(p => p.PersNr == terminTeilnehmer.PersNr)
                .AnyAsync();
        }

        /// <summary>
        /// Finds open appointments that overlap the given time span, share at least one participant
        /// with it and are not the appointment itself.
        /// </summary>
        public async Task<IEnumerable<DtoTermin>> GetTerminUeberschneidungenAsync(DtoTermin termin)
        {
            _logger.LogTrace("{Method} ({termin})", nameof(GetTerminUeberschneidungenAsync), termin);

            // Without both bounds there is no span to compare, so an empty result is returned
            // instead of querying.
            if (termin.TerminVon == null || termin.TerminBis == null)
            {
                return new HashSet<DtoTermin>();
            }

            DateTime terminVon = (DateTime)termin.TerminVon;
            DateTime terminBis = (DateTime)termin.TerminBis;

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                cfg.MapTermin<DtoTermin>(_benutzerContext.Anmeldekuerzel, _benutzerContext.Personalnummer.ToString());
            });

            // One minute in ticks is passed as the extra argument of the range filter, and
            // appointments that are not open, or that have the same TerminId, are excluded.
            IQueryable<MontStrgTermine> dataBase = _ctx.MontStrgTermine
                .WhereIstTerminVonBisInnerhalb(terminVon, terminBis, TimeSpan.TicksPerMinute)
                .WhereTerminNochOffen()
                .Where(t => t.TerminId != termin.TerminId);

            // ORs one condition per participant on PersNr and PersArt. LinqKit's
            // PredicateBuilder.New starts as false, so a DTO without participants matches nothing.
            var predicateTeilnehmer = PredicateBuilder.New<MontStrgTermine>();
            foreach (var teilnehmer in termin.MontStrgPers)
            {
                predicateTeilnehmer = predicateTeilnehmer.Or(p => p.MontStrgPers.Any(b => b.PersNr == teilnehmer.PersNr && b.PersArt == teilnehmer.PersArt));
            }

            // The result is capped at MaximaleTerminUeberschneidungen (25) rows before it is
            // ordered and projected.
            var data = await dataBase
                         .Where(predicateTeilnehmer)
                         .Take(MaximaleTerminUeberschneidungen)
                         .OrderByTermine(true)
                         .ProjectTo<DtoTermin>(profile)
                         .ToListAsync();

            return data;
        }

        /// <summary>
        /// Gathers everything the client needs to set up its calendar. The four loads run one after
        /// another on the same context.
        /// </summary>
        public async Task<DtoTerminSetup> GetSetupAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(GetSetupAsync));

            DtoTerminSetup setup = new DtoTerminSetup
            {
                Einstellungen = await LoadEinstellungenAsync(),
                TerminStatus = await LoadTerminStatusAsync(),
                TerminTypen = await LoadTerminTypAsync(),
                NurSelbstErstellteTermineAenderbar = (await _rechtService.LoadRechtByIdAsync(Recht.TerminNurSelbstErstellteDatenAenderbarZugriffsrecht)).Level == RechtLevel.Schreiben,
            };

            return setup;
        }

        /// <summary>
        /// Lists maintenance-type appointments linked to one maintenance order number, after a read
        /// check on the staff right.
        /// </summary>
        public async Task<IEnumerable<DtoTermin>> LoadTermineWartungAuftragAsync(string auftragNr)
        {
            _logger.LogTrace("{Method} ({auftragNr})", nameof(LoadTermineWartungAuftragAsync), auftragNr);

            await _rechtService.EnsureZugriffAsync(Recht.TerminMitarbeiterZugriffsrecht, RechtLevel.Lesen);

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                cfg.MapTermin<DtoTermin>();
            });

            var dbQuery = _ctx.MontStrgTermine
                .Where(p => p.Typ == TerminTyp.Wartung)
                .Where(p => p.WartTerminNr == auftragNr)
                .OrderByTermine(true);

            return await dbQuery.ProjectTo<DtoTermin>(profile).ToListAsync();
        }
        /// <summary>
        /// Wraps LoadTermineByIdsAsync for a single id, inheriting its rights check, and turns an
        /// empty result into AlvedorDataException.
        /// </summary>
        public async Task<DtoTermin> LoadTerminByIdAsync(int terminId)
        {
            _logger.LogTrace("{Method} ({terminId})", nameof(LoadTerminByIdAsync), terminId);

            var result = (await LoadTermineByIdsAsync(new[] { terminId })).FirstOrDefault();

            if (result == null)
            {
                throw new AlvedorDataException($@"Termin-Id ""{terminId}"" nicht gefunden.");
            }

            return result;
        }

        /// <summary>
        /// Requires staff read access for any lookup by id, even when the caller owns the
        /// appointments. Ids that do not exist are silently absent from the result.
        /// </summary>
        public async Task<IEnumerable<DtoTermin>> LoadTermineByIdsAsync(IEnumerable<int> terminIds)
        {
            _logger.LogTrace("{Method} ({terminIds})", nameof(LoadTermineByIdsAsync), terminIds);

            await _rechtService.EnsureZugriffAsync(Recht.TerminMitarbeiterZugriffsrecht, RechtLevel.Lesen);

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                cfg.MapTermin<DtoTermin>(_benutzerContext.Anmeldekuerzel, _benutzerContext.Personalnummer.ToString());
            });

            var dbQuery = _ctx.MontStrgTermine
                .Where(p => terminIds.Contains(p.TerminId));

            return await dbQuery.ProjectTo<DtoTermin>(profile).ToListAsync();
        }

        /// <summary>
        /// Inserts or updates an appointment and then synchronises its participants. It returns the
        /// stored TerminId, which is new when an insert happened.
        /// </summary>
        public async Task<int> SaveTerminAsync(DtoTermin termin, bool createInternalTransaction, bool ignoreCreateUserCheck = false)
        {
            _logger.LogTrace("{Method} ({termin}, {createInternalTransaction}, {ignoreForeignCreateUserCheck})", nameof(SaveTerminAsync), termin, createInternalTransaction, ignoreCreateUserCheck);

            if (termin == null)
            {
                throw new AlvedorArgumentException("Der übergebene Termin darf nicht null sein.");
            }

            // Private appointments may carry at most one participant. For series appointments the
            // DTO flag decides here, not the database.
            if (termin.Privat && termin.MontStrgPers.Count() > 1)
            {
                throw new AlvedorInvalidOperationException("Es handelt sich um einen Privat-Termin. Private Termine dürfen nur einen Teilnehmer haben!");
            }

            if (termin.Serientermin)
            {
                throw new AlvedorInvalidOperationException("Es handelt sich um einen Serientermin. Dieser kann nur in der Hauptanwendung geändert werden!");
            }

            // Rights are checked against the participants of the incoming DTO.
            // ignoreCreateUserCheck lets the caller bypass the creator comparison.
            await EnsureSchreibenTermin(termin.TerminId, termin.MontStrgPers, false, ignoreCreateUserCheck);

            // Decides between insert and update: a TerminId with no stored row, for example 0,
            // leads to an insert.
            var dataBaseTermin = await _ctx.MontStrgTermine
                .Where(t => t.TerminId == termin.TerminId)
                .Select(t => new
                {
                    t.TerminId,
                    t.IdSerie,
                    t.Typ,
                    t.Weiterverarbeitet,
                    t.Kurzbezeichnung,
                })
                .FirstOrDefaultAsync();

            bool istTerminVorhanden = dataBaseTermin != null;

            // Stored vacation or sickness entries are locked once processed (Weiterverarbeitet
            // above 0) or once the subject contains "##genehmigt" in any letter case.
            if (dataBaseTermin?.Typ is TerminTyp.Urlaub or TerminTyp.Krankheit)
            {
                if (dataBaseTermin.Weiterverarbeitet > 0 || (!string.IsNullOrEmpty(dataBaseTermin.Kurzbezeichnung) && dataBaseTermin.Kurzbezeichnung.Contains("##genehmigt", StringComparison.CurrentCultureIgnoreCase)))
                {
                    throw new AlvedorInvalidOperationException("Es handelt sich um einen genehmigten oder gebuchten Termin vom Typ Urlaub oder Krankheit. Dieser kann nicht geändert werden.");
                }
            }

            var dbTermin = new MontStrgTermine();
            EntityEntry<MontStrgTermine>? entryMontStrgTermine = null;

            // Update path: the stub is attached as unchanged, so only properties whose assigned
            // value differs from the stub's default are detected as modified.
            if (istTerminVorhanden)
            {
                dbTermin.TerminId = termin.TerminId;
                entryMontStrgTermine = _ctx.MontStrgTermine.Attach(dbTermin);
                dbTermin.EditDate = DateTime.Now;
                dbTermin.EditUser = _benutzerContext.Anmeldekuerzel;
            }
            else
            {
                _ctx.MontStrgTermine.Add(dbTermin);
                dbTermin.CreateDate = DateTime.Now;
                dbTermin.CreateUser = _benutzerContext.Anmeldekuerzel;
                dbTermin.StatusId = 1; // offen
            }

            CommittableTransaction? transaction = null;

            // When requested, the saves of the appointment and its participants are followed by
            // one Commit on a serializable transaction.
            if (createInternalTransaction)
            {
                transaction = _ctx.OpenSerializableTransaction();
            }

            dbTermin.TerminVon = termin.TerminVon;
            dbTermin.TerminBis = termin.TerminBis;
            dbTermin.AdresseKuerzel = termin.Adresse?.AdrNrGes;
            dbTermin.TypNr = termin.Vorgangsnr;
            dbTermin.WartTerminNr = termin.WartTerminNr;
            dbTermin.TypId = termin.TypId;
            dbTermin.StatusId = termin.StatusId;
            dbTermin.Private = termin.Privat;
            dbTermin.WV = termin.Erinnerung;

            // These columns may legitimately be set to false or null. Such values equal the stub
            // defaults and would not be detected, so they are marked modified explicitly to make
            // clearing them reach the database.
            if (entryMontStrgTermine != null)
            {
                entryMontStrgTermine.Property(t => t.Private).IsModified = true;
                entryMontStrgTermine.Property(t => t.WV).IsModified = true;
                entryMontStrgTermine.Property(t => t.Beschreibung).IsModified = true;
                entryMontStrgTermine.Property(t => t.AdresseKuerzel).IsModified = true;
                entryMontStrgTermine.Property(t => t.WVDatum).IsModified = true;
            }

            // Art is set to NichtDefiniert on every save. A missing TerminArt becomes
            // TerminArt.Termin, and the DTO's Betreff, Erinnerung and ErinnerungAm go to
            // Kurzbezeichnung, WV and WVDatum.
            dbTermin.Art = MontStrgTermine.MontStrgTermineArt.NichtDefiniert;
            dbTermin.TerminArt = termin.TerminArt ?? TerminArt.Termin;
            dbTermin.Kurzbezeichnung = termin.Betreff;
            dbTermin.Beschreibung = termin.Beschreibung;
            dbTermin.WVDatum = termin.ErinnerungAm;
            dbTermin.Anlagenart = termin.Anlagenart;
            dbTermin.Herkunftsart = termin.Herkunftsart;
            dbTermin.HerkunftId = termin.HerkunftId;

            // Saved before the participants so that a new appointment has its generated TerminId
            // for the participant rows.
            await _ctx.SaveChangesAsync();

            // An empty participant list leaves the stored participants untouched instead of
            // deleting them all, because synchronising is skipped.
            if (termin.MontStrgPers.Any())
            {
                await SaveTerminTeilnehmerAsync(dbTermin.TerminId, termin.MontStrgPers);
            }

            transaction?.Commit();
            transaction?.Dispose();

            return dbTermin.TerminId;
        }

        /// <summary>
        /// Moves an appointment to a new start and end. Only the four marked columns are written,
        /// without loading the row.
        /// </summary>
        public Task SaveTerminAsync(int terminId, DateTime von, DateTime bis)
        {
            _logger.LogTrace("{Method} ({terminId}, {von}, {bis})", nameof(SaveTerminAsync), terminId, von, bis);

            var dbTermin = new MontStrgTermine
            {
                TerminId = terminId
            };

            // EF Core reports zero affected rows for a TerminId with no stored row as a
            // DbUpdateConcurrencyException from SaveChangesAsync.
            EntityEntry<MontStrgTermine> entryMontStrgTermine = _ctx.MontStrgTermine.Attach(dbTermin);
            dbTermin.EditDate = DateTime.Now;
            dbTermin.EditUser = _benutzerContext.Anmeldekuerzel;
            dbTermin.TerminVon = von;
            dbTermin.TerminBis = bis;

            entryMontStrgTermine.Property(t => t.EditDate).IsModified = true;
            entryMontStrgTermine.Property(t => t.EditUser).IsModified = true;
            entryMontStrgTermine.Property(t => t.TerminVon).IsModified = true;
            entryMontStrgTermine.Property(t => t.TerminBis).IsModified = true;

            return _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Replaces only the subject and the edit stamp of an appointment.
        /// </summary>
        public Task SaveTerminBetreffAsync(int terminId, string betreff)
        {
            _logger.LogTrace("{Method} ({aktivitaet}, {betreff})", nameof(SaveTerminBetreffAsync), terminId, betreff);

            var dbTermin = new MontStrgTermine
            {
                TerminId = terminId
            };

            EntityEntry<MontStrgTermine> entryMontStrgTermine = _ctx.MontStrgTermine.Attach(dbTermin);
            dbTermin.EditDate = DateTime.Now;
            dbTermin.EditUser = _benutzerContext.Anmeldekuerzel;
            dbTermin.Kurzbezeichnung = betreff;

            entryMontStrgTermine.Property(t => t.EditDate).IsModified = true;
            entryMontStrgTermine.Property(t => t.EditUser).IsModified = true;
            // Marked explicitly so that a null subject is still written; it would equal the stub's
            // default and go undetected otherwise.
            entryMontStrgTermine.Property(t => t.Kurzbezeichnung).IsModified = true;

            return _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes one appointment after the delete rights check, refusing series appointments and
        /// locked vacation or sickness entries.
        /// </summary>
        public async Task DeleteTerminAsync(int terminId)
        {
            _logger.LogTrace("{Method} ({terminId})", nameof(DeleteTerminAsync), terminId);

            // Rights are checked before existence. An unknown id yields the caller as creator in
            // the check and then fails below with AlvedorDataException.
            await EnsureLoeschenTermin(terminId);

            var termin = await _ctx.MontStrgTermine
                .Where(t => t.TerminId == terminId)
                .Select(t => new
                {
                    t.TerminId,
                    t.IdSerie,
                    t.Typ,
                    t.Weiterverarbeitet,
                    t.Kurzbezeichnung,
                })
                .FirstOrDefaultAsync() ?? throw new AlvedorDataException($"Der Termin mit der TerminId {terminId} konnte nicht gefunden werden.");

            // Series membership is read from the stored IdSerie here, unlike SaveTerminAsync,
            // which uses the DTO flag.
            if (termin.IdSerie > 0)
            {
                throw new AlvedorInvalidOperationException("Es handelt sich um einen Serientermin. Dieser kann nur in der Hauptanwendung geändert werden!");
            }

            // Same lock as in SaveTerminAsync, except that processing counts only when
            // Weiterverarbeitet is exactly 1.
            if (termin.Typ is TerminTyp.Urlaub or TerminTyp.Krankheit)
            {
                if (termin.Weiterverarbeitet == 1 || (!string.IsNullOrEmpty(termin.Kurzbezeichnung) && termin.Kurzbezeichnung.Contains("##genehmigt", StringComparison.CurrentCultureIgnoreCase)))
                {
                    throw new AlvedorInvalidOperationException("Es handelt sich um einen genehmigten oder gebuchten Termin vom Typ Urlaub oder Krankheit. Dieser kann nicht geändert werden.");
                }
            }

            // Deleted through a key-only stub, so the row is not loaded again.
            await _ctx.DeleteAsync(
            new MontStrgTermine()
            {
                TerminId = terminId
            });
        }

        /// <summary>
        /// Removes all appointments of a maintenance order in one SaveChanges call, and does
        /// nothing when there are none.
        /// </summary>
        public async Task DeleteTermineWartungAuftragAsync(string auftragNr)
        {
            _logger.LogTrace("{Method} ({auftragNr})", nameof(DeleteTermineWartungAuftragAsync), auftragNr);

            var dtoTerminIds = await _ctx.MontStrgTermine
                .Where(t => t.WartTerminNr == auftragNr)
                .Select(t => t.TerminId)
                .ToListAsync();

            if (!dtoTerminIds.Any())
            {
                return;
            }

            _ctx.MontStrgTermine.RemoveRange(dtoTerminIds.Select(i => new MontStrgTermine()
            {
                TerminId = i
            }));
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Deletes several appointments inside one serializable transaction. Rights and rule
        /// violations abort the whole batch, while missing rows are logged and skipped.
        /// </summary>
        public async Task DeleteTerminAsync(IEnumerable<int> terminIds)
        {
            _logger.LogTrace("{Method} ({terminIds})", nameof(DeleteTerminAsync), terminIds);

            var transaction = _ctx.OpenSerializableTransaction();

            try
            {
                foreach (var terminId in terminIds)
                {
                    try
                    {
                        await DeleteTerminAsync(terminId);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        // A refused deletion rolls back everything deleted so far in the batch and
                        // rethrows with the offending id in the message.
                        transaction.Rollback();
                        throw new UnauthorizedAccessException($"Der Termin mit Id \"{terminId}\" kann nicht gelöscht werden.\nDie Stapelverarbeitung wird abgebrochen.", e);
                    }
                    catch (AlvedorDataException e)
                    {
                        // Not-found appointments do not stop the batch; the remaining ids are
                        // still processed.
                        _logger.LogWarning(e, "Der Termin mit der TerminId {terminId} konnte nicht gefunden werden.", terminId);
                    }
                    catch (AlvedorInvalidOperationException e)
                    {
                        // Any AlvedorInvalidOperationException, whether from a series appointment
                        // or a locked entry, rolls back the batch and is rethrown with the id.
                        transaction.Rollback();
                        throw new AlvedorInvalidOperationException($"Bei Termin mit Id \"{terminId}\" handelt sich um einen Serientermin.\nDieser kann nur in der Hauptanwendung geändert werden!", e);
                    }
                    catch (DbUpdateException e)
                    {
                        // Database update failures for one id are logged and the loop continues
                        // with the next id.
                        _logger.LogWarning(e, "Der Termin mit der TerminId {terminId} konnte nicht gefunden werden.", terminId);
                    }
                }

                // Commit is reached only when no exception left the loop. The finally block
                // disposes the transaction on every path.
                transaction.Commit();
            }
            finally
            {
                transaction?.Dispose();
            }
        }

        /// <summary>
        /// Sets the status column of one appointment after the write check. The enum value is
        /// stored as StatusId.
        /// </summary>
        public async Task SaveStatusAsync(int? terminId, TerminStatus terminStatus)
        {
            _logger.LogTrace("{Method} ({terminId}, {terminStatus})", nameof(SaveStatusAsync), terminId, terminStatus);

            // Null, zero and negative ids are rejected before any database access.
            if (terminId == null || terminId <= 0)
            {
                throw new AlvedorArgumentException($"Die angegebene TerminId {terminId} ist nicht richtig gefüllt.");
            }

            // The stored participants are passed with teilnehmerunveraendert set, so the
            // participant check uses this list instead of loading it a second time.
            var teilnehmer = (await LoadTerminTeilnehmerByIdAsync(terminId.Value)).ToList();

            await EnsureSchreibenTermin(terminId.Value, teilnehmer, true);

            var dbTermin = new MontStrgTermine
            {
                TerminId = terminId.Value
            };
            _ = _ctx.MontStrgTermine.AsTracking();

            // The key-only stub is attached and StatusId is assigned, so only the status column is
            // written.
            _ctx.Attach(dbTermin);
            dbTermin.TerminId = terminId.Value;
            dbTermin.StatusId = (int)terminStatus;

            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Finds the newest guarantee-origin maintenance order of a plant and returns the first of
        /// its appointments in OrderByTermine(true) order, or null.
        /// </summary>
        public async Task<DtoTermin> LoadLastWartungAuftragTerminIntervallAsync(string anlagenNr)
        {
            _logger.LogTrace("{Method}({anlagenNr})", nameof(LoadLastWartungAuftragTerminIntervallAsync), anlagenNr);

            await _rechtService.EnsureZugriffAsync(Recht.TerminMitarbeiterZugriffsrecht, RechtLevel.Lesen);

            // ProjNr is ordered descending as stored, which for text values is a
            // character-by-character comparison.
            var regieNr = await _ctx.RegieWartung.Where(w => w.Anlagennummer == anlagenNr).Where(w => w.Herkunft == Herkunft.AusGarantie).OrderByDescending(w => w.ProjNr).Select(r => r.ProjNr).FirstOrDefaultAsync();

            if (string.IsNullOrEmpty(regieNr))
            {
                return null;
            }

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
                cfg.MapTermin<DtoTermin>();
            });

            var result = await _ctx.MontStrgTermine.Where(p => p.WartTerminNr == regieNr)
                .OrderByTermine(true)
                .ProjectTo<DtoTermin>(profile)
                .FirstOrDefaultAsync();

            return result;
        }

        /// <summary>
        /// Reads the appointment settings from Grunddaten in a single call: three general keys plus
        /// the caller's own working-hours entry.
        /// </summary>
        public async Task<DtoTerminEinstellungen> LoadEinstellungenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadEinstellungenAsync));

            var grunddaten = (await _grunddatenService.LoadAllgemeinAsync(new[] { DefaultStatusKey, PruefeTerminueberschneidungKey, AutomatischeErinnerungUndZeitKey, KernarbeitszeitTagesansichtKey + _benutzerContext.Anmeldekuerzel })).ToList();

            var einstellungen = new DtoTerminEinstellungen
            {
                PruefeTerminueberschneidung = grunddaten.FirstOrDefault(g => g.GrdNummer == PruefeTerminueberschneidungKey)?.GrdInhalt != "1"
            };

            var defaultStatus = grunddaten.FirstOrDefault(g => g.GrdNummer == DefaultStatusKey)?.GrdInhalt;

            if (defaultStatus != null)
            {
                // Reverse lookup by display text. A text that matches no entry gives the default
                // key of the returned pair, i.e. the enum's default value.
                einstellungen.DefaultStatus = _terminstatus.FirstOrDefault(a => a.Value == defaultStatus).Key;
            }

            var automatischeErinnerungUndZeit = grunddaten.FirstOrDefault(g => g.GrdNummer == AutomatischeErinnerungUndZeitKey)?.GrdInhalt;

            // Any non-empty value switches the automatic reminder on. Only "15", "30", "60" and
            // "120" pick their own length, and everything else gives 15 minutes.
            if (!string.IsNullOrEmpty(automatischeErinnerungUndZeit))
            {
                einstellungen.AutomatischeErinnerung = true;
                einstellungen.AutomatischeErinnerungsZeit = automatischeErinnerungUndZeit switch
                {
                    Minuten15 => TimeSpan.FromMinutes(15),
                    Minuten30 => TimeSpan.FromMinutes(30),
                    Minuten60 => TimeSpan.FromMinutes(60),
                    Minuten120 => TimeSpan.FromMinutes(120),
                    _ => TimeSpan.FromMinutes(15)
                };
            }

            var kernarbeitszeitTagesansicht = grunddaten.FirstOrDefault(g => g.GrdNummer == KernarbeitszeitTagesansichtKey + _benutzerContext.Anmeldekuerzel)?.GrdInhalt;

            // The value has the form start|hours, for example "07:30|8,5": start becomes 07:30 and
            // hours become floor(8.5) = 8. Parts after the second '|' are ignored.
            if (!string.IsNullOrEmpty(kernarbeitszeitTagesansicht) && kernarbeitszeitTagesansicht.Contains("|"))
            {
                einstellungen.KernarbeitszeitTagesansicht = true;
                var kernArbeitzeitStart = kernarbeitszeitTagesansicht.Split('|')[0];
                var kernArbeitzeitStunden = kernarbeitszeitTagesansicht.Split('|')[1];
                // An unparsable start time falls back to 08:00.
                if (!TimeSpan.TryParse(kernArbeitzeitStart, out TimeSpan kernarbeitszeitStart))
                {
                    kernarbeitszeitStart = TimeSpan.FromHours(8);
                }

                einstellungen.KernarbeitszeitStart = kernarbeitszeitStart;
                // Parsed with de-DE rules, so a comma is the decimal separator; a non-numeric
                // hours part makes decimal.Parse throw a FormatException.
                einstellungen.KernarbeitszeitStunden = (int)Math.Floor(decimal.Parse(kernArbeitzeitStunden, new System.Globalization.CultureInfo("de-DE")));
            }

            return einstellungen;
        }

        /// <summary>
        /// Returns the fixed statuses followed by the custom statuses from MontStrgEinstellungen.
        /// </summary>
        private async Task<IEnumerable<DtoTerminStatus>> LoadTerminStatusAsync()
        {
            _logger.LogTrace("{Method}", nameof(LoadTerminStatusAsync));

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<MontStrgEinstellungen, DtoTerminStatus>()
                    .ForMember(m => m.Id, opt => opt.MapFrom(a => a.ArtId * -1))
                    .ForMember(m => m.Bezeichnung, opt => opt.MapFrom(a => a.Bezeichnung ?? string.Empty));
            });

            IEnumerable<DtoTerminStatus> liste = GetFesteTerminStatus();

            var einstellungen = await _ctx.MontStrgEinstellungen
                                     .Where(p => p.Art == MontStrgEinstellungArt.Status)
                                     .ProjectTo<DtoTerminStatus>(profile)
                                     .ToListAsync();
            return liste.Concat(einstellungen);
        }

        /// <summary>
        /// Returns the fixed types with colours followed by the custom types from
        /// MontStrgEinstellungen, using the same negated-id mapping as the statuses.
        /// </summary>
        public async Task<IEnumerable<DtoTerminTyp>> LoadTerminTypAsync()
        {
            _logger.LogTrace("{Method}", nameof(LoadTerminTypAsync));

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<MontStrgEinstellungen, DtoTerminTyp>()
                    .ForMember(m => m.Id, opt => opt.MapFrom(a => a.ArtId * -1))
                    .ForMember(m => m.Bezeichnung, opt => opt.MapFrom(a => a.Bezeichnung ?? string.Empty));
            });

            IEnumerable<DtoTerminTyp> liste = await GetFesteTerminTypen();
            var einstellungen = await _ctx.MontStrgEinstellungen
                                    .Where(p => p.Art == MontStrgEinstellungArt.Typ)
                                    .ProjectTo<DtoTerminTyp>(profile)
                                    .ToListAsync();
            return liste.Concat(einstellungen);
        }

        /// <summary>
        /// Maps a participant to the same person's other identity, so that appointments stored
        /// under either identity can be found together.
        /// </summary>
        public async Task<DtoTerminTeilnehmer> GetTeilnehmerKorrespondierendAsync(string teilnehmer, Persart persart)
        {
            // The caller's own login maps straight to the caller's personnel number without a
            // lookup.
            if (teilnehmer == _benutzerContext.Anmeldekuerzel && persart == Persart.Person)
            {
                return new DtoTerminTeilnehmer()
                {
                    PersNr = _benutzerContext.Personalnummer.ToString(),
                    PersArt = Persart.Mitarbeiter
                };
            }

            // Another login is resolved to a personnel number. A Mitarbeiter number is resolved to
            // a login, but it is compared with the caller's login and not with the caller's
            // personnel number.
            if (persart == Persart.Person ||
                (persart == Persart.Mitarbeiter && teilnehmer != _benutzerContext.Anmeldekuerzel))
            {
                return persart == Persart.Person
                    ? new DtoTerminTeilnehmer()
                    {
                        PersNr = (await _personalHelper.GetPersonalnummerAsync(teilnehmer)).ToString(),
                        PersArt = Persart.Mitarbeiter
                    }
                    : new DtoTerminTeilnehmer()
                    {
                        PersNr = (await _personalHelper.GetBenutzerkuerzelAsync(Convert.ToInt32(teilnehmer))) ??
                                 string.Empty,
                        PersArt = Persart.Person
                    };
            }

            // Any other combination yields an empty participant whose PersNr is null, meaning no
            // counterpart.
            return new DtoTerminTeilnehmer();
        }

        /// <summary>
        /// Builds one DtoTerminTyp per fixed type. The background colour is read from the tenant's
        /// colour list, or from the general one when the tenant has none.
        /// </summary>
        private async Task<IEnumerable<DtoTerminTyp>> GetFesteTerminTypen()
        {
            List<DtoTerminTyp> typen = new List<DtoTerminTyp>();

            var farben = (await _grunddatenService.LoadMandantenBezogenAsync(FarbenKey, _benutzerContext.Mandant))?.GrdInhalt;
            if (string.IsNullOrEmpty(farben))
            {
                farben = (await _grunddatenService.LoadAllgemeinAsync(new[] { FarbenKey }))?.FirstOrDefault()?.GrdInhalt;
            }

            foreach (var terminart in _termintypen)
            {
                var color = string.Empty;
                // Builds the marker for this type, for example "[2]" for Projekt. Every type in
                // _termintypen has an index entry.
                string indexInFarbe = "[" + _termintypenGrunddatenIndex.FirstOrDefault(a => a.Key == terminart.Key).Value + "]";

                // Trace for "[2]A,16711680;[3]B,255" and Projekt: skipping the marker gives
                // "A,16711680;[3]B,255", skipping past the comma gives "16711680;[3]B,255", and
                // cutting at ';' gives "16711680".
                if (!string.IsNullOrEmpty(farben))
                {
                    color = farben;
                    color = color[(color.IndexOf(indexInFarbe, StringComparison.Ordinal) + FarbenKeyAbZeichen)..];
                    color = color[(color.IndexOf(",", StringComparison.Ordinal) + 1)..];
                    var indexIndexUntilSeperator = color.IndexOf(";", StringComparison.Ordinal);

                    if (indexIndexUntilSeperator > 0)
                    {
                        color = color[..indexIndexUntilSeperator];
                    }
                }

                // With no colour list the type is white. A non-numeric remainder makes
                // Convert.ToInt32 throw.
                var farbe = string.IsNullOrEmpty(color) ? Color.White.ToArgb() : Convert.ToInt32(color);

                var typ = new DtoTerminTyp
                {
                    Id = (int)terminart.Key,
                    Bezeichnung = terminart.Value,
                    HintergrundFarbe = farbe,
                    Anzeigen = true
                };
                typen.Add(typ);
            }

            return typen;
        }

        /// <summary>
        /// Lists the fixed statuses from _terminstatus, each marked as shown.
        /// </summary>
        private IEnumerable<DtoTerminStatus> GetFesteTerminStatus()
        {
            return _terminstatus.Select(terminstatus => new DtoTerminStatus
            {
                Id = (int)terminstatus.Key,
                Bezeichnung = terminstatus.Value,
                Anzeigen = true
            }).ToList();
        }

        /// <summary>
        /// Escapes iCalendar text values. Backslash goes first so the added escape characters are
        /// not doubled, and CRLF goes before the single CR and LF so that one line break becomes
        /// exactly one "\n". For example "a;b\r\nc" becomes "a\;b\nc".
        /// </summary>
        private static string EscapeICalText(string? text)
        {
            return (text ?? string.Empty)
                .Replace("\\", "\\\\")
                .Replace(";", "\\;")
                .Replace(",", "\\,")
                .Replace("\r\n", "\\n")
                .Replace("\n", "\\n")
                .Replace("\r", "\\n");
        }

        /// <summary>
        /// Throws unless the caller may write the appointment with the given participants. It
        /// checks the creator first, then the general write right, then the caller's presence among
        /// the participants, and finally the rights needed for other participants.
        /// </summary>
        private async Task EnsureSchreibenTermin(int terminid, IEnumerable<DtoTerminTeilnehmer> neueTeilnehmer, bool teilnehmerunveraendert = false, bool ignoreCreateUserCheck = false)
        {
            var neueTeilnehmerList = neueTeilnehmer.ToList();

            if (!ignoreCreateUserCheck)
            {
                var ersteller = await LoadTerminErstellerAsync(terminid);

                // A caller who is the one and only new participant, as Mitarbeiter with their own
                // number, and is already a stored participant may edit someone else's appointment.
                // Convert.ToInt32 turns a null PersNr into 0 and throws on non-numeric text.
                if (neueTeilnehmerList.Count == 1 && neueTeilnehmerList.FirstOrDefault()?.PersArt == Persart.Mitarbeiter && _benutzerContext.Personalnummer == Convert.ToInt32(neueTeilnehmerList.FirstOrDefault()?.PersNr) && await ValidateTeilnehmerImUrspruenglichenTermin(terminid, neueTeilnehmerList))
                {
                    ignoreCreateUserCheck = true;
                }

                if (!ignoreCreateUserCheck && !await _terminRechtService.IsTerminAendernAllowedAsync(ersteller))
                {
                    throw new UnauthorizedAccessException(MeldungNurEigensAngelegteTermineAenderbar);
                }
            }

            // A general write right on staff and user appointments ends the check here.
            if (await _terminRechtService.AllowTerminSchreibenPersonalBenutzerAsync())
            {
                return;
            }

            // The caller being a participant, among the stored participants or among the given
            // list when teilnehmerunveraendert is set, also ends the check.
            if (await ValidateTeilnehmerImUrspruenglichenTermin(terminid, neueTeilnehmerList, teilnehmerunveraendert))
            {
                return;
            }

            var fremdePersNrEnthalten = ValidateFremdePersNrInTeilnehmer(neueTeilnehmerList);

            // Other users among the participants need write access on the user right, and other
            // staff numbers need write access on the staff right; both checks can apply.
            if (ValidateFremdeBenutzerInTeilnehmer(neueTeilnehmerList))
            {
                await _rechtService.EnsureZugriffAsync(Recht.TerminBenutzerZugriffsrecht, RechtLevel.Schreiben);
            }

            if (fremdePersNrEnthalten)
            {
                await _rechtService.EnsureZugriffAsync(Recht.TerminMitarbeiterZugriffsrecht, RechtLevel.Schreiben);
            }
        }

        /// <summary>
        /// Delete counterpart of EnsureSchreibenTermin. The creator check is not bypassable, and
        /// the checks use the stored participants with the Loeschen level.
        /// </summary>
        private async Task EnsureLoeschenTermin(int terminid)
        {
            var ersteller = await LoadTerminErstellerAsync(terminid);

            if (!await _terminRechtService.IsTerminAendernAllowedAsync(ersteller))
            {
                throw new UnauthorizedAccessException(MeldungNurEigensAngelegteTermineAenderbar);
            }

            if (await _terminRechtService.AllowTerminLoeschenPersonalBenutzerAsync())
            {
                return;
            }

            IEnumerable<DtoTerminTeilnehmer> leereListe = new List<DtoTerminTeilnehmer>();

            // The empty list is ignored here because teilnehmerunveraendert is false, so the
            // stored participants are loaded and checked for the caller.
            if (await ValidateTeilnehmerImUrspruenglichenTermin(terminid, leereListe.ToList()))
            {
                return;
            }

            var teilnehmer = (await LoadTerminTeilnehmerByIdAsync(terminid)).ToList();

            var fremdePersNrEnthalten = ValidateFremdePersNrInTeilnehmer(teilnehmer);

            if (ValidateFremdeBenutzerInTeilnehmer(teilnehmer))
            {
                await _rechtService.EnsureZugriffAsync(Recht.TerminBenutzerZugriffsrecht, RechtLevel.Loeschen);
            }

            if (fremdePersNrEnthalten)
            {
                await _rechtService.EnsureZugriffAsync(Recht.TerminMitarbeiterZugriffsrecht, RechtLevel.Loeschen);
            }
        }

        /// <summary>
        /// True when the participant set holds the caller, either as Person with the login or as
        /// Mitarbeiter with the personnel number. For a new appointment the stored set is empty,
        /// which gives false.
        /// </summary>
        private async Task<bool> ValidateTeilnehmerImUrspruenglichenTermin(int terminid, IEnumerable<DtoTerminTeilnehmer> neueTeilnehmer, bool teilnehmerunveraendert = false)
        {
            var teilnehmer = teilnehmerunveraendert
                ? neueTeilnehmer
                : await LoadTerminTeilnehmerByIdAsync(terminid);

            return teilnehmer.Any(p => p.PersArt == Persart.Person && p.PersNr == _benutzerContext.Anmeldekuerzel ||
                                       p.PersArt == Persart.Mitarbeiter && p.PersNr == _benutzerContext.Personalnummer.ToString());
        }

        /// <summary>
        /// True when a Mitarbeiter participant carries a personnel number other than the caller's.
        /// </summary>
        private bool ValidateFremdePersNrInTeilnehmer(IEnumerable<DtoTerminTeilnehmer> teilnehmer)
        {
            return teilnehmer.ToList().Any(p => p.PersArt == Persart.Mitarbeiter && p.PersNr != _benutzerContext.Personalnummer.ToString());
        }

        /// <summary>
        /// True when a Person participant carries a login other than the caller's.
        /// </summary>
        private bool ValidateFremdeBenutzerInTeilnehmer(IEnumerable<DtoTerminTeilnehmer> teilnehmer)
        {
            return teilnehmer.Any(p => p.PersArt == Persart.Person && p.PersNr != _benutzerContext.Anmeldekuerzel);
        }

        /// <summary>
        /// Makes the stored participants equal the given list. Pairs of PersNr and PersArt that are
        /// new are inserted, stored pairs absent from the list are deleted, and unchanged pairs are
        /// kept.
        /// </summary>
        private async Task SaveTerminTeilnehmerAsync(int terminId, IEnumerable<DtoTerminTeilnehmer> teilnehmer)
        {
            _logger.LogTrace("{Method} ({terminID}, {teilnehmer})", nameof(SaveTerminTeilnehmerAsync), terminId, teilnehmer);

            var teilnehmerOld = await _ctx.MontStrgPers
                .Where(p => p.TerminId == terminId)
                .Select(p => new
                {
                    p.PersNr,
                    p.PersArt,
                    p.Id
                })
                .ToListAsync();

            var listTeilnehmer = teilnehmer.ToList();
            var teilnehmerToAdd = listTeilnehmer
                .Where(a => !teilnehmerOld.Any(b => a.PersNr == b.PersNr && a.PersArt == b.PersArt))
                .ToList();

            if (teilnehmerToAdd.Any())
            {
                // The new rows carry no Id. EF Core's Attach marks entities with an unset
                // generated key as Added, so these are inserted.
                _ctx.MontStrgPers.AttachRange(teilnehmerToAdd.Select(p => new MontStrgPers()
                {
                    TerminId = terminId,
                    PersArt = p.PersArt,
                    PersNr = p.PersNr
                }));
            }

            // Rows to delete are removed through stubs holding only their Id, and the inserts and
            // deletes go out in one SaveChanges.
            var teilnehmerToDelete = teilnehmerOld
                .Where(a => !listTeilnehmer.Any(b => a.PersNr == b.PersNr && a.PersArt == b.PersArt))
                .Select(p => new MontStrgPers()
                {
                    Id = p.Id
                });

            _ctx.MontStrgPers.RemoveRange(teilnehmerToDelete);

            await _ctx.SaveChangesAsync();
        }

        private async Task<IEnumerable<DtoTerminTeilnehmer>> LoadTerminTeilnehmerByIdAsync(int terminId)
        {
            _logger.LogTrace("{Method} ({terminId})", nameof(LoadTerminTeilnehmerByIdAsync), terminId);

            // Ids of zero or below, as with appointments not yet saved, return an empty list
            // without querying.
            if (terminId <= 0)
            {
                return new List<DtoTerminTeilnehmer>();
            }

            IConfigurationProvider profile = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapTerminTeilnehmer();
            });

            var dbQuery = _ctx.MontStrgPers
                .Where(t => t.TerminId == terminId);

            return await dbQuery.ProjectTo<DtoTerminTeilnehmer>(profile).ToListAsync();
        }

        /// <summary>
        /// Returns the creator's login. With no matching row or no stored creator it returns the
        /// caller, so such appointments count as the caller's own in the rights checks.
        /// </summary>
        private async Task<string> LoadTerminErstellerAsync(int terminId)
        {
            _logger.LogTrace("{Method} ({terminID})", nameof(LoadTerminErstellerAsync), terminId);

            var ersteller = await _ctx.MontStrgTermine
                .Where(t => t.TerminId == terminId)
                .Select(t => t.CreateUser)
                .FirstOrDefaultAsync();
            return ersteller ?? _benutzerContext.Anmeldekuerzel;
        }

        /// <summary>
        /// Inserts a new open appointment from the DTO with fixed defaults and the caller as
        /// creator, and returns the generated TerminId.
        /// </summary>
        public async Task<int> AddTerminMfrConnectAsync(DtoTermin termin)
        {
            _logger.LogTrace("{Method} ({termin})", nameof(AddTerminMfrConnectAsync), termin);

            var newTermin = new MontStrgTermine()
            {
                TerminVon = termin.TerminVon,
                TerminBis = termin.TerminBis,
                AdresseKuerzel = termin.Adresse?.AdrNrGes,
                TypNr = termin.Vorgangsnr,
                TypId = termin.TypId,
                StatusId = (int)MontStrgTermine.MontStrgTermineStatus.Offen, //Offen
                Art = MontStrgTermine.MontStrgTermineArt.NichtDefiniert,
                TerminArt = TerminArt.Termin,
                Kurzbezeichnung = termin.Betreff,
                BStatus = 0,
                BTyp = 0,
                TerminSerieId = 0,
                CreateUser = _benutzerContext.Anmeldekuerzel,
                CreateDate = DateTime.Now
            };
            
            _ctx.MontStrgTermine.Add(newTermin);

            await _ctx.SaveChangesAsync();

            return newTermin.TerminId;
        }
    }
}
