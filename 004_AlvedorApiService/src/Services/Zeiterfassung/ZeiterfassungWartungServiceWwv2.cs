/*
 * Answers time-tracking questions about maintenance orders stored as RegieWartung rows, and
 * registers AutoMapper maps and query filters for bookings, journal entries and appointments that
 * involve them. Two flags run through most methods. One allows booking on orders with status
 * Abgeschlossen. The other allows booking on orders not yet received, meaning status Angelegt or
 * Buchbar. Validation methods check given order numbers against these rules, search methods narrow
 * a query built by the regie service from a search term, and the load methods limit bookings and
 * appointments to the current user taken from IBenutzerContext.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.Zeiterfassung;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Zeiterfassung.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

#nullable enable

namespace Alvedor.Api.Service.Services.Zeiterfassung
{
    /// <summary>
    /// Implements IZeiterfassungWartungService. It keeps no state of its own beyond the injected
    /// services, so every call reads the database afresh through the context.
    /// </summary>
    internal class ZeiterfassungWartungServiceWwv2
        : IZeiterfassungWartungService
    {
        /// <summary>
        /// The generic argument sets the log category, so entries from this class are written under
        /// WartungAdressService.
        /// </summary>
        private readonly ILogger<Services.Wartungswesen.WartungAdressService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IRegieService _regieService;
        /// <summary>
        /// Supplies Personalnummer and Anmeldekuerzel, which scope loaded bookings and appointments
        /// to the signed-in user.
        /// </summary>
        private readonly IBenutzerContext _benutzerContext;

        public ZeiterfassungWartungServiceWwv2(
            ILogger<Services.Wartungswesen.WartungAdressService> logger,
            IAlvedorContext ctx,
            IRegieService regieService,
            IBenutzerContext benutzerContext)
        {
            _logger = logger;
            _ctx = ctx;
            _regieService = regieService;
            _benutzerContext = benutzerContext;
        }

        /// <summary>
        /// Returns the constant true and touches neither the database nor any other service.
        /// </summary>
        public bool GetWartungsVersionV2()
        {
            return true;
        }

        /// <summary>
        /// Wartungsaufträge zurückgeben was KEINE gültigen Regienummern sind
        /// </summary>
        /// <param name="wartungsAuftraege"></param>
        /// <param name="buchungAufAbgeschlossene"></param>
        /// <param name="buchungAufNochNichtEingegangene"></param>
        /// <returns></returns>
        public async Task<IEnumerable<string>> GetUngueltigeWartungsAuftraegeAsync(List<string> wartungsAuftraege, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
        {
            // The list is logged as one structured argument, so trace output carries the whole
            // input.
            _logger.LogTrace("{Method} ({wartungsAuftraege}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene})", nameof(GetUngueltigeWartungsAuftraegeAsync), wartungsAuftraege, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

            // Each of the four branches below assigns this, one branch per combination of the two
            // flags.
            List<string> gueltigeWartungsAuftraege;

            //Wartung Regie-Nummern
            if (!buchungAufAbgeschlossene && !buchungAufNochNichtEingegangene)
            {
                // Both flags false: Abgeschlossen, Angelegt and Buchbar orders are all treated as
                // invalid, so only orders in any other status count as valid.
                gueltigeWartungsAuftraege = await _ctx.RegieWartung
                    .Where(r => r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
                    .Where(r =>
                           r.AuftragStatus != RegieHauptStatus.Angelegt
                        && r.AuftragStatus != RegieHauptStatus.Buchbar)
                    .Where(r => wartungsAuftraege.Contains(r.ProjNr))
                    .Select(r => r.ProjNr)
                    .ToListAsync();
            }
            else if (!buchungAufAbgeschlossene)
            {
                // Only booking on closed orders is forbidden, so only Abgeschlossen is excluded
                // and not-yet-received orders stay valid.
                gueltigeWartungsAuftraege = await _ctx.RegieWartung
                    .Where(r => r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
                    .Where(r => wartungsAuftraege.Contains(r.ProjNr))
                    .Select(r => r.ProjNr)
                    .ToListAsync();
            }
            else if (!buchungAufNochNichtEingegangene)
            {
                // Only booking on not-yet-received orders is forbidden, so Angelegt and Buchbar
                // are excluded and closed orders stay valid.
                gueltigeWartungsAuftraege = await _ctx.RegieWartung
                    .Where(r =>
                           r.AuftragStatus != RegieHauptStatus.Angelegt
                        && r.AuftragStatus != RegieHauptStatus.Buchbar)
                    .Where(r => wartungsAuftraege.Contains(r.ProjNr))
                    .Select(r => r.ProjNr)
                    .ToListAsync();
            }
            else
            {
                // Both kinds of booking are allowed, so any order that exists is valid; only
                // numbers with no RegieWartung row end up invalid.
                gueltigeWartungsAuftraege = await _ctx.RegieWartung
                    .Where(r => wartungsAuftraege.Contains(r.ProjNr))
                    .Select(r => r.ProjNr)
                    .ToListAsync();
            }

            // Except is a set difference evaluated when the result is enumerated. It returns the
            // distinct input numbers, in input order, that the query did not return. Example:
            // input W1, W2, W2, W9 with W1 valid gives W2, W9, and the duplicate W2 collapses to
            // one entry.
            var except = wartungsAuftraege.Except(gueltigeWartungsAuftraege);

            return except;
        }

        /// <summary>
        /// Wartungsaufträge zurückgeben, die gültige (buchbare) Regienummern sind
        /// </summary>
        /// <param name="wartungsAuftraege"></param>
        /// <param name="buchungAufAbgeschlossene"></param>
        /// <param name="buchungAufNochNichtEingegangene"></param>
        /// <returns></returns>
        public async Task<IEnumerable<string>> GetGueltigeWartungsAuftraegeAsync(List<string> wartungsAuftraege, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
        {
            // Applies the same status rules as the four branches of the method above, but as one
            // query. Each flag, when true, switches off its own exclusion. Because && binds
            // tighter than ||, the third filter reads "flag or (not Buchbar and not Angelegt)".
            // The result holds only numbers found in the database, in database order. Numbers that
            // are unknown or filtered out are simply absent.
            _logger.LogTrace("{Method} ({wartungsAuftraege}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene})", nameof(GetGueltigeWartungsAuftraegeAsync), wartungsAuftraege, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

            //Wartung Regie-Nummern
            var gueltigeWartungsAuftraege = await _ctx.RegieWartung
                .Where(r => wartungsAuftraege.Contains(r.ProjNr))
                .Where(r =>
                       buchungAufAbgeschlossene
                    || r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
                .Where(r =>
                       buchungAufNochNichtEingegangene
                    || r.AuftragStatus != RegieHauptStatus.Buchbar 
                    && r.AuftragStatus != RegieHauptStatus.Angelegt)
                .Select(p => p.ProjNr)
                .ToListAsync();

            // der Aufrufer (ZeiterfassungFavoritenService) behält die Favoriten, deren Nummer hier enthalten ist: die gültigen
            return gueltigeWartungsAuftraege;
        }

        /// <summary>
        /// Regienummern zwecks Wartungsvertrag, Adressnummer mit der Vorgang verknüpft ist
        /// </summary>
        /// <param name="searchTerm"></param>
        /// <param name="buchungAufAbgeschlossene"></param>
        /// <param name="buchungAufNochNichtEingegangene"></param>
        /// <returns></returns>
        public async Task<List<string>> SearchWartungVorgaengeAsync(string searchTerm, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene)
        {
            _logger.LogTrace("{Method} ({searchTerm}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene})", nameof(SearchWartungVorgaengeAsync), searchTerm, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene);

            // Stays empty and is returned as is when no search query can be built for the term.
            var regieWartungen = new List<string>();

            // The regie service turns the search term into a query over RegieWartung; a null
            // result is handled by the check below.
            var queryWartung = await _regieService.CreateSearchQueryAsync<RegieWartung>(searchTerm);

            //Wartung Regie-Nummern
            if (queryWartung != null)
            {
                // Statuses treated as not yet received. The array is captured in the expression
                // and used as an IN-style test in the query.
                var nochNichtEingegangene = new RegieHauptStatus[] { RegieHauptStatus.Angelegt, RegieHauptStatus.Buchbar };

                // Keeps Aktiv orders, applies the two flag rules and the WhereNotMaske filter,
                // then returns at most 50 order numbers with the newest ProjAnlage first. The sort
                // has to come before Take so that the 50 newest are the ones kept.
                regieWartungen = await queryWartung
                                .Where(r => r.AuftragStatus == RegieHauptStatus.Aktiv)
                                .Where(r =>
                                       buchungAufAbgeschlossene
                                    || r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
                                .Where(r =>
                                         buchungAufNochNichtEingegangene
                                     || !nochNichtEingegangene.Contains(r.AuftragStatus!.Value))
                                .WhereNotMaske()
                                .OrderByDescending(r => r.ProjAnlage)
                                .Take(50)
                                .Select(r => r.ProjNr)
                                .ToListAsync();
            }

            return regieWartungen;
        }

        /// <summary>
        /// Regienummern zwecks Wartungsvertrag, Adressnummer mit der Vorgang verknüpft ist
        /// </summary>
        /// <param name="searchTerm"></param>
        /// <param name="buchungAufAbgeschlossene"></param>
        /// <param name="buchungAufNochNichtEingegangene"></param>
        /// <param name="wartungsvertragKennzeichen"></param>
        /// <returns></returns>
        public async Task<int> SearchWartungVorgaengeCountInactiveAsync(string searchTerm, bool buchungAufAbgeschlossene, bool buchungAufNochNichtEingegangene, string wartungsvertragKennzeichen)
        {
            // Pairs with SearchWartungVorgaengeAsync: it counts what that method leaves out
            // because of status. The wartungsvertragKennzeichen argument is only logged here.
            _logger.LogTrace("{Method} ({searchTerm}, {buchungAufAbgeschlossene}, {buchungAufNochNichtEingegangene}, {wartungsvertragKennzeichen})", nameof(SearchWartungVorgaengeCountInactiveAsync), searchTerm, buchungAufAbgeschlossene, buchungAufNochNichtEingegangene, wartungsvertragKennzeichen);

            // Built from the same search term as the search method, so the count refers to the
            // same set of candidates.
            var queryWartung = await _regieService.CreateSearchQueryAsync<RegieWartung>(searchTerm);

            //Wartung Regie-Nummern
            if (queryWartung != null)
            {
                var nochNichtEingegangene = new RegieHauptStatus[] { RegieHauptStatus.Angelegt, RegieHauptStatus.Buchbar };

                // Counts matches whose status is anything but Aktiv, after the closed-order flag
                // and WhereNotMaske are applied. The not-yet-received rule is passed as the
                // CountAsync predicate. There is no 50-row cap, so the count can be larger than
                // any list the search returns.
                return await queryWartung
                    .Where(r => r.AuftragStatus != RegieHauptStatus.Aktiv)
                    .Where(r =>
                           buchungAufAbgeschlossene
                        || r.AuftragStatus != RegieHauptStatus.Abgeschlossen)
                    .WhereNotMaske()
                    .CountAsync(r =>
                           buchungAufNochNichtEingegangene
                        || !nochNichtEingegangene.Contains(r.AuftragStatus!.Value));
            }


            // Zero when the regie service built no query for the term.
            return 0;
        }


        /// <summary>
        /// Looks up the order whose ProjNr equals the booking's Vorgangsnummer and returns its
        /// number together with its ProjAdr address field, or null when no order matches.
        /// </summary>
        public async Task<(string, string)?> GetWartungAuftragZuVorgangsnummer(DtoZeitmeldung sonstigeZeitmeldungenMitVorgangsnummer)
        {
            _logger.LogTrace("{Method} ({sonstigeZeitmeldungenMitVorgangsnummer})", nameof(GetWartungAuftragZuVorgangsnummer), sonstigeZeitmeldungenMitVorgangsnummer);

            //Wartung Regie-Nummern
            var r = await _ctx.RegieWartung
                .Where(e => e.ProjNr == sonstigeZeitmeldungenMitVorgangsnummer.Vorgangsnummer)
                .Select(r => new { r.ProjNr, r.ProjAdr })
                .FirstOrDefaultAsync();

            // A null r means no RegieWartung row has this number, and the caller then receives a
            // null tuple.
            if (r != null)
                return (r.ProjNr, r.ProjAdr);


            return null;
        }


        public async Task<string> GetWartungAnlagenNummerZuAuftrag(string auftragsNummer)
        {
            _logger.LogTrace("{Method} ({auftragsNummer})", nameof(GetWartungAnlagenNummerZuAuftrag), auftragsNummer);

            // The ?? applies to the awaited value, so a missing order and an order with a null
            // Anlagennummer both yield an empty string, never null.
            var anlnr = await _ctx.RegieWartung

                .Where(e => e.ProjNr == auftragsNummer)
                .Select(e => e.Anlagennummer)
                .FirstOrDefaultAsync()
                ?? string.Empty;


            return anlnr;
        }

        /// <summary>
        /// Hands the work to a query extension on the ArbeitszeitWartungAuftragV2 set. It passes
        /// the current user's Personalnummer, so only that person's bookings between von and bis
        /// are loaded. The task is returned without being awaited here.
        /// </summary>
        public Task<List<DtoZeitbuchung>> LadeZeitbuchungenAsync(DateTime von, DateTime bis, IConfigurationProvider configurationProvider)
        {
            _logger.LogTrace("{Method} ({von}, {bis})", nameof(LadeZeitbuchungenAsync), von, bis);

            return _ctx.ArbeitszeitWartungAuftragV2.LadeZeitbuchungenAsync(von, bis, _benutzerContext.Personalnummer, configurationProvider);
        }

        public Task<List<DtoSearchResultZeiterfassung>> GetWartauftreageAsync(List<string> wartauftraege, IConfigurationProvider mapper)
        {
            _logger.LogTrace("{Method} ({wartauftraege})", nameof(GetWartauftreageAsync), wartauftraege);

            // ProjectTo needs a map from RegieWartung to DtoSearchResultZeiterfassung in the given
            // configuration. Unknown numbers simply produce no row, and result order is not tied
            // to input order.
            return _ctx.RegieWartung
                .Where(w => wartauftraege.Contains(w.ProjNr))
                .ProjectTo<DtoSearchResultZeiterfassung>(configuration: mapper)
                .ToListAsync();
        }

        #region Mapping Expressions


        /// <summary>
        /// Registers the map from a journal entry to DtoMontjournalEintrag. VorgangArt turns the
        /// journal's Vorgangsart into ArbeitszeitVorgangsart, and any kind other than Regie,
        /// Projekt or Wartung becomes Montage.
        /// </summary>
        public void MapMontJournWartung(IMapperConfigurationExpression cfg)
        {
            // For VorgangBetreff, each cast to a journal subtype sits behind a check of
            // Vorgangsart, so the title is read from the linked Regie, Projekt or WartungAuftragV2
            // record; every other kind gets an empty string.
            cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJourn, DtoMontjournalEintrag>()
                            .ForMember(b => b.AusZeitApp,
                                opt => opt.MapFrom(a => a.MontageauftragsArt == Model.Values.Montageauftrag.Auftragsart.AusSonstigeZeiterfassung))
                            .ForMember(b => b.VorgangArt,
                                opt => opt.MapFrom(a => a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Regie ? Model.Values.ArbeitszeitVorgangsart.Regie
                                                     : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Projekt ? Model.Values.ArbeitszeitVorgangsart.Projekt
                                                     : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Wartung ? Model.Values.ArbeitszeitVorgangsart.Wartung
                                                     : Model.Values.ArbeitszeitVorgangsart.Montage))
                            .ForMember(b => b.VorgangNummer,
                                opt => opt.MapFrom(a => a.VorgangsNr))
                            .ForMember(b => b.Adresse,
                                opt => opt.MapFrom(a => a.Adresse))
                            .ForMember(b => b.VorgangBetreff,
                                opt => opt.MapFrom(a => a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Regie ? ((Model.Entities.Montageauftragsjournal.MontJournRegie)a).Regie!.ProjBezeichnung
                                                     : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Projekt ? ((Model.Entities.Montageauftragsjournal.MontJournProjekt)a).Projekt!.ProjBezeichnung
                                                     : a.Vorgangsart == Model.Values.Montageauftrag.Vorgangsart.Wartung ? ((Model.Entities.Montageauftragsjournal.MontJournWartungAuftragV2)a).WartungAuftragV2!.ProjBezeichnung
                                                     : string.Empty));
        }


        /// <summary>
        /// Registers the appointment-to-search-result map. For types Projekt, Regie and Wartung,
        /// values come from the linked record through a subtype cast guarded by Typ. Any other type
        /// falls back to the appointment's own TypNr, Kurzbezeichnung and CreateDate.
        /// </summary>
        public void MapTerminVorgaenge(IMapperConfigurationExpression mapper)
        {
            // Where ?? appears, a null linked value falls back to the appointment's field.
            // Example: a Wartung appointment whose WartungAuftragV2.ProjBezeichnung is null gets
            // Kurzbezeichnung as Betreff. Auftraggeber and ExtAuftragsNummer become empty and
            // Kategorie null for other types. The closing extension call registers the remaining
            // members.
            mapper.CreateMap<Model.Entities.Termindaten.MontStrgTermine, DtoSearchResultZeiterfassungTermin>()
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
                        ? ((MontStrgTermineWartungsAuftragV2)a).WartungAuftragV2!.ProjNr ?? a.TypNr
                        : a.TypNr))
                .ForMember(b => b.Betreff, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ProjBezeichnung ?? a.Kurzbezeichnung
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ProjBezeichnung ?? a.Kurzbezeichnung
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftragV2)a).WartungAuftragV2!.ProjBezeichnung ?? a.Kurzbezeichnung
                        : a.Kurzbezeichnung))
                .ForMember(b => b.Auftraggeber, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.Auftraggeber
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.Auftraggeber
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftragV2)a).WartungAuftragV2!.Auftraggeber
                        : string.Empty))
                .ForMember(b => b.ExtAuftragsNummer, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ExterneAuftragsnr
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ExterneAuftragsnr
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftragV2)a).WartungAuftragV2!.ExterneAuftragsnr
                        : string.Empty))
                .ForMember(b => b.Kategorie, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.Kategorie!.KategorieBez
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.Kategorie!.KategorieBez
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftragV2)a).WartungAuftragV2!.Kategorie!.KategorieBez
                        : null))
                .ForMember(b => b.Anlage, opt => opt
                    .MapFrom(a =>
                        a.Typ == TerminTyp.Projekt
                        ? ((MontStrgTermineProjekt)a).Projekt!.ProjAnlage
                        : a.Typ == TerminTyp.Regie
                        ? ((MontStrgTermineRegie)a).Regie!.ProjAnlage
                        : a.Typ == TerminTyp.Wartung
                        ? ((MontStrgTermineWartungsAuftragV2)a).WartungAuftragV2!.ProjAnlage
                        : a.CreateDate
                    )
                )
                .MapSearchTerminVorgaengeResultZeiterfassung();
        }

        /// <summary>
        /// MapArbeitszeit fills the members shared by all booking maps. This map then adds
        /// Vorgangsbetreff and Adresse from the linked WartungAuftragV2.
        /// </summary>
        public void MapArbeitszeitWartungAuftrag(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<Model.Entities.Personal.ArbeitszeitWartungAuftragV2, DtoZeitbuchung>()
                            .MapArbeitszeit()
                            .ForMember(b => b.Vorgangsbetreff,
                                opt => opt.MapFrom(a => a.WartungAuftragV2!.ProjBezeichnung))
                            .ForMember(b => b.Adresse,
                                opt => opt.MapFrom(a => a.WartungAuftragV2!.ProjektAdresse));
        }

        /// <summary>
        /// Applies the closed-order rule to appointments. Project appointments are checked against
        /// ProjektHauptstatus, while Regie and Wartung appointments are checked against
        /// RegieHauptStatus.
        /// </summary>
        public IQueryable<Model.Entities.Termindaten.MontStrgTermine> WhereBuchungAufAbgeschlosseneVorgaenge(
            IQueryable<Model.Entities.Termindaten.MontStrgTermine> query,
            bool buchungAufAbgeschlossene)
        {
            // When closed bookings are forbidden, an appointment is kept if the record linked for
            // its Typ is not Abgeschlossen. Appointments of any other Typ always pass.
            if (!buchungAufAbgeschlossene)
            {
                return query
                    .Where(v =>
                        (v.Typ == TerminTyp.Projekt && ((MontStrgTermineProjekt)v).Projekt!.AuftragStatus != ProjektHauptstatus.Abgeschlossen) ||
                        (v.Typ == TerminTyp.Regie && ((MontStrgTermineRegie)v).Regie!.AuftragStatus != RegieHauptStatus.Abgeschlossen) ||
                        (v.Typ == TerminTyp.Wartung && ((MontStrgTermineWartungsAuftragV2)v).WartungAuftragV2!.AuftragStatus != RegieHauptStatus.Abgeschlossen) ||
                        (v.Typ != TerminTyp.Projekt && v.Typ != TerminTyp.Regie && v.Typ != TerminTyp.Wartung)
                    );
            }

            // Booking on closed orders is allowed, so the query comes back unchanged.
            return query;
        }

        /// <summary>
        /// Loads at most 50 appointments for the current user in the von–bis window. The
        /// closed-order rule is not applied here; WhereBuchungAufAbgeschlosseneVorgaenge provides
        /// it separately.
        /// </summary>
        public async Task<List<DtoSearchResultZeiterfassungTermin>> GetTerminVorgaengeAsync(DateTime von, DateTime bis, IQueryable<Model.Entities.Termindaten.MontStrgTermine> query, bool buchungAufNochNichtEingegangene, IConfigurationProvider mapper)
        {
            // Order matters. The filters run first, then sorting by the linked record's ProjAnlage
            // (newest first) lets Take keep the 50 newest records, and the later OrderBy re-sorts
            // only those 50 by TerminVon. Moving Take after the second sort would keep the 50
            // earliest appointments instead. In the sort, any type other than Projekt or Regie is
            // read through the Wartung link.
            return await query
                .WhereBuchungAufNichtEingegangeneVorgaenge(buchungAufNochNichtEingegangene)
                .WhereIstTerminVonBisInnerhalb(von, bis)
                .WhereIstTerminTeilnehmer(_benutzerContext.Anmeldekuerzel, _benutzerContext.Personalnummer)
                .WhereVorgaengeWartungTerminStatusGesetzt()
                .OrderByDescending(v =>
                    v.Typ == TerminTyp.Projekt ? ((MontStrgTermineProjekt)v).Projekt!.ProjAnlage
                  : v.Typ == TerminTyp.Regie ? ((MontStrgTermineRegie)v).Regie!.ProjAnlage
                  : ((MontStrgTermineWartungsAuftragV2)v).WartungAuftragV2!.ProjAnlage
                )
                .Take(50)
                .OrderBy(t => t.TerminVon)
                .ProjectTo<DtoSearchResultZeiterfassungTermin>(configuration: mapper)
                .ToListAsync();
        }
        #endregion
    }
}
