/*
 * Extends AutoMapper mapping expressions to fill booking DTOs from two sources, office-entered
 * work times and fitter journal hour rows, and fills search-result DTOs from orders and
 * appointments. The first three methods return the same expression they receive, so a profile can
 * chain further configuration after them. The two booking maps mark their source in Herkunft and
 * DurchBueroGebucht: Stundenerfassung with true, or Montageauftragsjournal with false. Start and
 * end times arrive as strings and are parsed with TimeSpan.Parse, and a null or empty string
 * yields a null time.
 */
using System;
using System.Linq.Expressions;
using AutoMapper;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Zeiterfassung;
using Alvedor.Api.Service.Enums.Zeiterfassung;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    // ReSharper disable UnusedMethodReturnValue.Local
    internal static class ZeiterfassungExtensions
    {
        /// <summary>
        /// Maps a work-time entity or any subtype to a booking. Minuten goes through a double cast
        /// into TimeSpan.FromMinutes, so 90 becomes 01:30, and a null Minuten gives a null Dauer.
        /// The internal remark is read through the MontJournMonteureStunden navigation property
        /// rather than from the entity itself, and the null-forgiving operator there only silences
        /// the compiler.
        /// </summary>
        public static IMappingExpression<T, DtoZeitbuchung> MapArbeitszeit<T>(this IMappingExpression<T, DtoZeitbuchung> map) where T : Arbeitszeit =>
            map
            .ForMember(b => b.Lohnart, opt => opt.MapFrom(a => a.LohnArtId))
            .ForMember(b => b.Vorgangsnummer, opt => opt.MapFrom(a => a.ProjektNr))
            .ForMember(b => b.Einzelbetrag, opt => opt.MapFrom(a => a.FixBetrag))
            .ForMember(b => b.Gesamtbetrag, opt => opt.MapFrom(a => a.ErmBetrag))
            .ForMember(b => b.StdBzwAnzahl, opt => opt.MapFrom(a => (decimal?)a.StdBzwAnzahl))
            .ForMember(b => b.Datum, opt => opt.MapFrom(a => a.Datum))
            .ForMember(b => b.PersonalNr, opt => opt.MapFrom(a => a.PersonalNr))
            .ForMember(b => b.PersonalName, opt => opt.MapFrom(a => a.Name))
            .ForMember(b => b.Start, opt => opt.MapFrom(a => string.IsNullOrEmpty(a.VonUhrzeit) ? (TimeSpan?)null : TimeSpan.Parse(a.VonUhrzeit)))
            .ForMember(b => b.Ende, opt => opt.MapFrom(a => string.IsNullOrEmpty(a.BisUhrzeit) ? (TimeSpan?)null : TimeSpan.Parse(a.BisUhrzeit)))
            .ForMember(b => b.Herkunft, opt => opt.MapFrom(a => Zeitbuchungsart.Stundenerfassung))
            .ForMember(b => b.Dauer, opt => opt.MapFrom(a => a.Minuten != null ? (TimeSpan?)TimeSpan.FromMinutes((double)a.Minuten) : null))
            .ForMember(b => b.ServerId, opt => opt.MapFrom(a => a.ArbeitsZeitId))
            .ForMember(b => b.TaetigkeitSchluessel, opt => opt.MapFrom(a => a.TaetigkeitenId))
            .ForMember(b => b.DurchBueroGebucht, opt => opt.MapFrom(a => true))
            .ForMember(b => b.BemerkungIntern, opt => opt.MapFrom(a => a.MontJournMonteureStunden!.BemerkungIntern));

        /// <summary>
        /// Maps a journal hour row to a booking. Stundenbuchung is Stunden when ErmBetrag is null
        /// or 0, and Anzahl otherwise. StdBzwAnzahl falls back to Stunden unless both amounts are
        /// present and FixBetrag is nonzero, which keeps the division from hitting zero; otherwise
        /// it divides, so ErmBetrag 90 with FixBetrag 30 gives 3. Dauer is null only when both
        /// Stunden and Minuten are null, and a missing Minuten counts as 0, so Stunden 2 with
        /// Minuten null yields a zero duration. A null LohnartId or PersNr becomes 0.
        /// Vorgangsnummer, Adresse and AusZeitApp are left unmapped, and Vorgangsbetreff takes the
        /// Bemerkung text.
        /// </summary>
        public static IMappingExpression<MontJournMonteureStunden, DtoZeitbuchung> MapMontJournMonteureStunden(this IMappingExpression<MontJournMonteureStunden, DtoZeitbuchung> map) =>
            map
            .ForMember(b => b.Lohnart, opt => opt.MapFrom(a => a.LohnartId.GetValueOrDefault()))
            .ForMember(b => b.Herkunft, opt => opt.MapFrom(a => Zeitbuchungsart.Montageauftragsjournal))
            .ForMember(b => b.PersonalNr, opt => opt.MapFrom(a => a.PersNr.GetValueOrDefault()))
            .ForMember(b => b.PersonalName, opt => opt.MapFrom(a => a.PersName))
            .ForMember(b => b.Stundenbuchung, opt => opt.MapFrom(a => a.ErmBetrag == null || a.ErmBetrag == 0
                ? ArbeitszeitVerarbeitungsart.Stunden
                : ArbeitszeitVerarbeitungsart.Anzahl))
            .ForMember(b => b.Einzelbetrag, opt => opt.MapFrom(a => a.FixBetrag))
            .ForMember(b => b.Gesamtbetrag, opt => opt.MapFrom(a => a.ErmBetrag))
            .ForMember(b => b.StdBzwAnzahl, opt => opt.MapFrom(a => a.ErmBetrag == null || a.FixBetrag == null || a.FixBetrag == 0
                ? a.Stunden == null ? null : (decimal?)a.Stunden
                : a.ErmBetrag / a.FixBetrag))
            .ForMember(b => b.LatStart, opt => opt.MapFrom(a => (decimal?)a.LATStart))
            .ForMember(b => b.LatStop, opt => opt.MapFrom(a => (decimal?)a.LATStop))
            .ForMember(b => b.LonStart, opt => opt.MapFrom(a => (decimal?)a.LONStart))
            .ForMember(b => b.LonStop, opt => opt.MapFrom(a => (decimal?)a.LONStop))
            .ForMember(b => b.Dauer, opt => opt.MapFrom(a => a.Stunden == null && a.Minuten == null ? (TimeSpan?)null : TimeSpan.FromMinutes(a.Minuten ?? 0)))
            .ForMember(b => b.Start, opt => opt.MapFrom(a => (a.Von == null || string.IsNullOrEmpty(a.Von) ? (TimeSpan?)null : TimeSpan.Parse(a.Von))))
            .ForMember(b => b.Ende, opt => opt.MapFrom(a => (a.Bis == null || string.IsNullOrEmpty(a.Bis) ? (TimeSpan?)null : TimeSpan.Parse(a.Bis))))
            .ForMember(b => b.ServerId, opt => opt.MapFrom(a => (long)a.MontJournMonteureStundenId))
            .ForMember(b => b.DurchBueroGebucht, opt => opt.MapFrom(a => false))
            .ForMember(b => b.BemerkungIntern, opt => opt.MapFrom(a => a.BemerkungIntern))
            .ForMember(b => b.TaetigkeitSchluessel, opt => opt.MapFrom(a => a.TaetigkeitenId))
            .ForMember(b => b.MontJournId, opt => opt.MapFrom(a => a.MontJournId))
            .ForMember(b => b.AusZeitApp, opt => opt.Ignore())
            .ForMember(b => b.Vorgangsart, opt => opt.MapFrom(a => ArbeitszeitVorgangsart.MonteurDeviceLogin))
            .ForMember(b => b.Vorgangsnummer, opt => opt.Ignore())
            .ForMember(b => b.Adresse, opt => opt.Ignore())
            .ForMember(b => b.Vorgangsbetreff, opt => opt.MapFrom(a => a.Bemerkung));

        /// <summary>
        /// Works for any source implementing IAuftrag and reads each value through that interface,
        /// so every order type shares one member mapping. A null ProjAnlage becomes the default
        /// value of its type.
        /// </summary>
        public static IMappingExpression<T, DtoSearchResultZeiterfassung> MapSearchResultZeiterfassung<T>(this IMappingExpression<T, DtoSearchResultZeiterfassung> map)
            where T : IAuftrag
            => map
                .ForMember(r => r.Vorgangsnummer, opt => opt.MapFrom(p => ((IAuftrag)p).ProjNr))
                .ForMember(r => r.Betreff, opt => opt.MapFrom(p => ((IAuftrag)p).ProjBezeichnung))
                .ForMember(r => r.Auftraggeber, opt => opt.MapFrom(p => ((IAuftrag)p).Auftraggeber))
                .ForMember(r => r.ExtAuftragsNummer, opt => opt.MapFrom(p => ((IAuftrag)p).ExterneAuftragsnr))
                .ForMember(r => r.Adresse, opt => opt.MapFrom(p => ((IAuftrag)p).ProjektAdresse))
                .ForMember(r => r.Anlage, opt => opt.MapFrom(p => ((IAuftrag)p).ProjAnlage.GetValueOrDefault()));

        /// <summary>
        /// Returns void, unlike the other methods, so no further configuration can be chained after
        /// it. Only Adresse and TerminBetreff are configured here, with TerminBetreff taken from
        /// Kurzbezeichnung, and all other members are left to AutoMapper's name-based matching.
        /// </summary>
        internal static void MapSearchTerminVorgaengeResultZeiterfassung<T>(this IMappingExpression<T, DtoSearchResultZeiterfassungTermin> map)
            where T : MontStrgTermine =>
            map
                .ForMember(p => p.Adresse, opt => opt.MapFrom(e => e.Adresse))
                .ForMember(p => p.TerminBetreff, opt => opt.MapFrom(e => e.Kurzbezeichnung))
        ;
    }
}
