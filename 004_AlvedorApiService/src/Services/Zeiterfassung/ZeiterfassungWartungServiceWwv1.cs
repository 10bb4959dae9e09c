/*
 * Handles time-recording lookups against version-1 maintenance orders in the WartAuftraege set. It
 * checks which order numbers may be booked, runs a free-text search, counts inactive hits,
 * resolves single orders and loads the current user's time bookings. The shared WhereBuchbar
 * filter turns the two settings flags into status conditions, and CreateSearchQuery builds the
 * word-by-word text filter that the search and count methods stack it on. The rest supplies
 * AutoMapper maps and appointment filters for the caller's configuration and queries.
 * GetTerminVorgaengeAsync adds the not-yet-received condition itself, while the closed condition
 * is a separate method for the caller.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

#nullable enable

namespace Alvedor.Api.Service.Services.Zeiterfassung
{
    /// <summary>
    /// Zeiterfassung auf Wartungsaufträge des Wartungswesens V1 (Tabelle WartAuftraege; registriert, wenn WartungV2 aus ist).
    /// Gegenstück zu <see cref="ZeiterfassungWartungServiceWwv2"/> (Wartungsaufträge als Regie, RegieWartung).
    /// Status eines V1-Wartungsauftrags: <see cref="WartAuftragStatus.Angebot"/> ist "noch nicht eingegangen",
    /// <see cref="WartAuftragStatus.RechnungGedruckt"/> und <see cref="WartAuftragStatus.OhneRechnungAbgeschlossen"/> sind "abgeschlossen",
    /// alle anderen (und ohne Status) sind aktiv.
    /// </summary>
    internal class ZeiterfassungWartungServiceWwv1
        : IZeiterfassungWartungService
    {
        /// <summary>
        /// Caps both the order search and the appointment list in GetTerminVorgaengeAsync.
        /// </summary>
        private const int MaxSuchergebnisse = 50;

        private readonly ILogger<ZeiterfassungWartungServiceWwv1> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IBenutzerContext _benutzerContext;

        public ZeiterfassungWartungServiceWwv1(
            ILogger<ZeiterfassungWartungServiceWwv1> logger,
            IAlvedorContext ctx,
            IBenutzerContext benutzerContext)
        {
            _logger = logger;
            _ctx = ctx;
            _benutzerContext = benutzerContext;
        }

        /// <summary>
        /// The version-1 service always reports false. Callers can use this to tell it apart from
        /// the V2 implementation behind the same interface.
        /// </summary>
        public bool GetWartungsVersionV2() => false;

        /// <summary>
        /// Each flag either disables its condition or excludes the matching statuses. An order
        /// without status always passes. Example: with both flags false, an order in status Angebot
        /// fails the second Where, and one in RechnungGedruckt fails the first.
        /// </summary>
        private static IQueryable<WartAuftraege> WhereBuchbar(IQueryable<WartAuftraege> query, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
            => query
                .Where(w => buchungAufAbgeschlossene
                    || w.Status == null
                    || (w.Status != WartAuftragStatus.RechnungGedruckt && w.Status != WartAuftragStatus.OhneRechnungAbgeschlossen))
                .Where(w => buchungAufNochNichtEingegangene
                    || w.Status == null
                    || w.Status != WartAuftragStatus.Angebot);

        /// <summary>
        /// Wartungsaufträge zurückgeben, die KEINE gültigen (buchbaren) Wartungsaufträge sind
        /// </summary>
        public async Task<IEnumerable<string>> GetUngueltigeWartungsAuftraegeAsync(List<string> wartungsAuftraege, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
        {
            _logger.LogTrace("{Method} ({wartungsAuftraege}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene})", nameof(GetUngueltigeWartungsAuftraegeAsync), wartungsAuftraege, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

            // Only numbers that exist and pass the status filter come back from the database. The
            // invalid ones are the requested numbers minus those, so an unknown number also counts
            // as invalid. Except also removes repeated entries from the input.
            var gueltige = await WhereBuchbar(_ctx.WartAuftraege.Where(w => wartungsAuftraege.Contains(w.AuftragsNr)), buchungAufAbgeschlossene, buchungAufNochNichtEingegangene)
                .Select(w => w.AuftragsNr)
                .ToListAsync();

            return wartungsAuftraege.Except(gueltige);
        }

        /// <summary>
        /// Wartungsaufträge zurückgeben, die gültige (buchbare) Wartungsaufträge sind
        /// </summary>
        public async Task<IEnumerable<string>> GetGueltigeWartungsAuftraegeAsync(List<string> wartungsAuftraege, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
        {
            _logger.LogTrace("{Method} ({wartungsAuftraege}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene})", nameof(GetGueltigeWartungsAuftraegeAsync), wartungsAuftraege, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

            // The result holds only numbers found in the table that pass the status filter, in the
            // order the database returns them, not the input order.
            return await WhereBuchbar(_ctx.WartAuftraege.Where(w => wartungsAuftraege.Contains(w.AuftragsNr)), buchungAufAbgeschlossene, buchungAufNochNichtEingegangene)
                .Select(w => w.AuftragsNr)
                .ToListAsync();
        }

        /// <summary>
        /// Each space-separated word adds its own Where, so every word must match at least one of
        /// the five columns. Example: "Mayer 12" needs "Mayer" somewhere and "12" somewhere, in the
        /// same or different columns. A null or blank term adds no condition and leaves every order
        /// in the query.
        /// </summary>
        private IQueryable<WartAuftraege> CreateSearchQuery(string searchTerm)
        {
            var query = _ctx.WartAuftraege.AsQueryable();

            foreach (var teil in (searchTerm ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // The word goes into the LIKE pattern unchanged, so a % or _ typed by the user
                // acts as a wildcard.
                var like = $"%{teil}%";
                query = query.Where(w =>
                       EF.Functions.Like(w.AuftragsNr, like)
                    || EF.Functions.Like(w.Betreff, like)
                    || EF.Functions.Like(w.Auftraggeber, like)
                    || EF.Functions.Like(w.ExtAuftragsNr, like)
                    || EF.Functions.Like(w.AnlagenNr, like));
            }

            return query;
        }

        /// <summary>
        /// Aktive Wartungsaufträge (V1) zum Suchbegriff (höchstens 50, neueste zuerst)
        /// </summary>
        public Task<List<string>> SearchWartungVorgaengeAsync(string searchTerm, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
        {
            _logger.LogTrace("{Method} ({searchTerm}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene})", nameof(SearchWartungVorgaengeAsync), searchTerm, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

            // The order numbers come back after the status filter, newest AnlageDatum first and
            // cut to 50. The query runs when the returned task is awaited.
            return WhereBuchbar(CreateSearchQuery(searchTerm), buchungAufAbgeschlossene, buchungAufNochNichtEingegangene)
                .OrderByDescending(w => w.AnlageDatum)
                .Take(MaxSuchergebnisse)
                .Select(w => w.AuftragsNr)
                .ToListAsync();
        }

        /// <summary>
        /// Anzahl der nicht aktiven (abgeschlossenen oder noch nicht eingegangenen) Wartungsaufträge zum Suchbegriff, die gebucht werden dürfen
        /// </summary>
        public Task<int> SearchWartungVorgaengeCountInactiveAsync(string searchTerm, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene, string? wartungsvertragKennzeichen)
        {
            _logger.LogTrace("{Method} ({searchTerm}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene}, {wartungsvertragKennzeichen})", nameof(SearchWartungVorgaengeCountInactiveAsync), searchTerm, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene, wartungsvertragKennzeichen);

            // The count first applies WhereBuchbar and then keeps only the inactive statuses, so
            // it counts just the inactive orders the settings let through. Example: with both
            // flags false, WhereBuchbar already removes Angebot, RechnungGedruckt and
            // OhneRechnungAbgeschlossen, so the result is always 0. With only
            // buchungAufAbgeschlossene true, only the two closed statuses are counted. The
            // wartungsvertragKennzeichen parameter appears only in the log entry.
            return WhereBuchbar(CreateSearchQuery(searchTerm), buchungAufAbgeschlossene, buchungAufNochNichtEingegangene)
                .Where(w => w.Status == WartAuftragStatus.Angebot
                         || w.Status == WartAuftragStatus.RechnungGedruckt
                         || w.Status == WartAuftragStatus.OhneRechnungAbgeschlossen)
                .CountAsync();
        }

        public async Task<(string, string)?> GetWartungAuftragZuVorgangsnummer(DtoZeitmeldung sonstigeZeitmeldungenMitVorgangsnummer)
        {
            _logger.LogTrace("{Method} ({sonstigeZeitmeldungenMitVorgangsnummer})", nameof(GetWartungAuftragZuVorgangsnummer), sonstigeZeitmeldungenMitVorgangsnummer);

            // Only the order number and project address are read. If several rows share the
            // number, the first the database returns is used.
            var w = await _ctx.WartAuftraege
                .Where(e => e.AuftragsNr == sonstigeZeitmeldungenMitVorgangsnummer.Vorgangsnummer)
                .Select(e => new { e.AuftragsNr, e.ProjAdr })
                .FirstOrDefaultAsync();

            // Null means the Vorgangsnummer is not a V1 maintenance order.
            return w != null ? (w.AuftragsNr, w.ProjAdr) : null;
        }

        public async Task<string?> GetWartungAnlagenNummerZuAuftrag(string auftragsNummer)
        {
            _logger.LogTrace("{Method} ({auftragsNummer})", nameof(GetWartungAnlagenNummerZuAuftrag), auftragsNummer);

            // `await` binds tighter than `??`, so the fallback applies to the loaded value. The
            // result is an empty string both when no order exists and when its AnlagenNr is null.
            return await _ctx.WartAuftraege
                .Where(e => e.AuftragsNr == auftragsNummer)
                .Select(e => e.AnlagenNr)
                .FirstOrDefaultAsync()
                ?? string.Empty;
        }

        public Task<List<DtoZeitbuchung>> LadeZeitbuchungenAsync(DateTime von, DateTime bis, IConfigurationProvider configurationProvider)
        {
            _logger.LogTrace("{Method} ({von}, {bis})", nameof(LadeZeitbuchungenAsync), von, bis);

            // Bookings are restricted to the logged-in user's personnel number inside the range
            // von to bis. The mapping comes from the configuration the caller passes.
            return _ctx.ArbeitszeitWartungAuftrag.LadeZeitbuchungenAsync(von, bis, _benutzerContext.Personalnummer, configurationProvider);
        }

        public Task<List<DtoSearchResultZeiterfassung>> GetWartauftreageAsync(List<string> wartauftraege, IConfigurationProvider mapper)
        {
            _logger.LogTrace("{Method} ({wartauftraege})", nameof(GetWartauftreageAsync), wartauftraege);

            // Projection relies on the passed configuration holding a map from WartAuftraege to
            // DtoSearchResultZeiterfassung. Numbers with no matching order simply produce no
            // entry.
            return _ctx.WartAuftraege
                .Where(w => wartauftraege.Contains(w.AuftragsNr))
                .ProjectTo<DtoSearchResultZeiterfassung>(configuration: mapper)
                .ToListAsync();
        }

        #region Mapping Expressions

        public void MapMontJournWartung(IMapperConfigurationExpression cfg)
        {
            // Vorgangsart values other than Regie, Projekt and Wartung become Montage, with an
            // empty VorgangBetreff. The casts pick the subtype's navigation that matches the
            // Vorgangsart, so Betreff comes from the linked project, Regie or maintenance order.
            cfg.CreateMap<MontJourn, DtoMontjournalEintrag>()
                .ForMember(b => b.AusZeitApp,
                    opt => opt.MapFrom(a => a.MontageauftragsArt == Model.Values.Montageauftrag.Auftragsart.AusSonstigeZeiterfassung))
                .ForMember(b => b.VorgangArt,
                    opt => opt.MapFrom(a => a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Regie ? ArbeitszeitVorgangsart.Regie
                                         : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Projekt ? ArbeitszeitVorgangsart.Projekt
                                         : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Wartung ? ArbeitszeitVorgangsart.Wartung
                                         : ArbeitszeitVorgangsart.Montage))
                .ForMember(b => b.VorgangNummer,
                    opt => opt.MapFrom(a => a.VorgangsNr))
                .ForMember(b => b.Adresse,
                    opt => opt.MapFrom(a => a.Adresse))
                .ForMember(b => b.VorgangBetreff,
                    opt => opt.MapFrom(a => a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Regie ? ((MontJournRegie)a).Regie!.ProjBezeichnung
                                         : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Projekt ? ((MontJournProjekt)a).Projekt!.ProjBezeichnung
                                         : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Wartung ? ((MontJournWartungAuftrag)a).WartungAuftrag!.Betreff
                                         : string.Empty));
        }

        public void MapTerminVorgaenge(IMapperConfigurationExpression mapper)
        {
            // Each field reads the entity linked through the appointment's subtype and falls back
            // to the appointment's own data when that value is null or the type is none of the
            // three. Example: a Wartung appointment whose order has no Betreff gets the
            // appointment's Kurzbezeichnung. An appointment of another type uses TypNr,
            // Kurzbezeichnung and CreateDate. MapSearchTerminVorgaengeResultZeiterfassung then
            // adds the remaining members.
            mapper.CreateMap<MontStrgTermine, DtoSearchResultZeiterfassungTermin>()
                .ForMember(b => b.Vorgangsart, opt => opt
                    .MapFrom(a => a.Typ == TerminTyp.Projekt
                        ? SearchResultVorgangsart.Projekt
                        : a.Typ == TerminTyp.Regie
                        ? SearchResultVorgangsart.Regie
                        : a.Typ == TerminTyp.Wartung
                        ? SearchResultVorgangsart.Wartung
                        : SearchResultVorgangsart.Montageauftrag))
                .ForMember(b => b.Vorgangsnummer, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ProjNr ?? a.TypNr
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ProjNr ?? a.TypNr
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftrag)a).WartungsAuftrag!.AuftragsNr ?? a.TypNr
                        : a.TypNr))
                .ForMember(b => b.Betreff, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ProjBezeichnung ?? a.Kurzbezeichnung
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ProjBezeichnung ?? a.Kurzbezeichnung
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftrag)a).WartungsAuftrag!.Betreff ?? a.Kurzbezeichnung
                        : a.Kurzbezeichnung))
                .ForMember(b => b.Auftraggeber, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.Auftraggeber
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.Auftraggeber
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftrag)a).WartungsAuftrag!.Auftraggeber
                        : string.Empty))
                .ForMember(b => b.ExtAuftragsNummer, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ExterneAuftragsnr
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ExterneAuftragsnr
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftrag)a).WartungsAuftrag!.ExtAuftragsNr
                        : string.Empty))
                .ForMember(b => b.Kategorie, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.Kategorie!.KategorieBez
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.Kategorie!.KategorieBez
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftrag)a).WartungsAuftrag!.Kategorie!.KategorieBez
                        : null))
                .ForMember(b => b.Anlage, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ProjAnlage
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ProjAnlage
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftrag)a).WartungsAuftrag!.AnlageDatum
                        : a.CreateDate))
                .MapSearchTerminVorgaengeResultZeiterfassung();
        }

        public void MapArbeitszeitWartungAuftrag(IMapperConfigurationExpression cfg)
        {
            // MapArbeitszeit sets the members shared by all booking kinds. Betreff and address are
            // then taken from the linked maintenance order.
            cfg.CreateMap<ArbeitszeitWartungAuftrag, DtoZeitbuchung>()
                .MapArbeitszeit()
                .ForMember(b => b.Vorgangsbetreff,
                    opt => opt.MapFrom(a => a.WartungAuftrag!.Betreff))
                .ForMember(b => b.Adresse,
                    opt => opt.MapFrom(a => a.WartungAuftrag!.AuftragAdresse));
        }

        public IQueryable<MontStrgTermine> WhereBuchungAufAbgeschlosseneVorgaenge(IQueryable<MontStrgTermine> query, bool buchungAufAbgeschlossene)
        {
            // When closed orders must not be booked, an appointment stays only if its linked
            // project, Regie or maintenance order is not closed. Appointments of any other type
            // are always kept. With the flag true, the query is returned unchanged.
            if (!buchungAufAbgeschlossene)
            {
                return query
                    .Where(v =>
                        (v.Typ == TerminTyp.Projekt && ((MontStrgTermineProjekt)v).Projekt!.AuftragStatus != ProjektHauptstatus.Abgeschlossen) ||
                        (v.Typ == TerminTyp.Regie && ((MontStrgTermineRegie)v).Regie!.AuftragStatus != RegieHauptStatus.Abgeschlossen) ||
                        (v.Typ == TerminTyp.Wartung && ((MontStrgTermineWartungsAuftrag)v).WartungsAuftrag!.Status != WartAuftragStatus.RechnungGedruckt
                                         && ((MontStrgTermineWartungsAuftrag)v).WartungsAuftrag!.Status != WartAuftragStatus.OhneRechnungAbgeschlossen) ||
                        (v.Typ != TerminTyp.Projekt && v.Typ != TerminTyp.Regie && v.Typ != TerminTyp.Wartung)
                    );
            }

            return query;
        }

        public async Task<List<DtoSearchResultZeiterfassungTermin>> GetTerminVorgaengeAsync(DateTime von, DateTime bis, IQueryable<MontStrgTermine> query, bool buchungAufNochNichtEingegangene, IConfigurationProvider mapper)
        {
            if (!buchungAufNochNichtEingegangene)
            {
                // The same pattern for orders not yet received: projects and Regie in
                // NochNichtEingegangen and maintenance orders in status Angebot are dropped, while
                // other appointment types stay.
                query = query.Where(v =>
                    (v.Typ == TerminTyp.Projekt && ((MontStrgTermineProjekt)v).Projekt!.AuftragStatus != ProjektHauptstatus.NochNichtEingegangen) ||
                    (v.Typ == TerminTyp.Regie && ((MontStrgTermineRegie)v).Regie!.AuftragStatus != RegieHauptStatus.NochNichtEingegangen) ||
                    (v.Typ == TerminTyp.Wartung && ((MontStrgTermineWartungsAuftrag)v).WartungsAuftrag!.Status != WartAuftragStatus.Angebot) ||
                    (v.Typ != TerminTyp.Projekt && v.Typ != TerminTyp.Regie && v.Typ != TerminTyp.Wartung));
            }

            // The order of steps matters. After the date window, the participant check for the
            // current user and the maintenance-status filter, appointments are ranked by the
            // creation date of their linked order. Anything not Projekt or Regie uses the
            // maintenance-order branch. Only the 50 highest-ranked are kept, and that set is then
            // re-sorted by TerminVon. So the user sees the appointments of the 50 most recently
            // created orders, in chronological order.
            return await query
                .WhereIstTerminVonBisInnerhalb(von, bis)
                .WhereIstTerminTeilnehmer(_benutzerContext.Anmeldekuerzel, _benutzerContext.Personalnummer)
                .WhereVorgaengeWartungTerminStatusGesetzt()
                .OrderByDescending(v =>
                    v.Typ == TerminTyp.Projekt ? ((MontStrgTermineProjekt)v).Projekt!.ProjAnlage
                  : v.Typ == TerminTyp.Regie ? ((MontStrgTermineRegie)v).Regie!.ProjAnlage
                  : ((MontStrgTermineWartungsAuftrag)v).WartungsAuftrag!.AnlageDatum
                )
                .Take(MaxSuchergebnisse)
                .OrderBy(t => t.TerminVon)
                .ProjectTo<DtoSearchResultZeiterfassungTermin>(configuration: mapper)
                .ToListAsync();
        }
        #endregion
    }
}
