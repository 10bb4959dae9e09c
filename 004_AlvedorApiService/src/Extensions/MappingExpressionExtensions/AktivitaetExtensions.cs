/*
 * Contains AutoMapper configuration helpers for activities, their types, infos and users. Most
 * methods add one `ForMember` rule to an existing map and return that same map, so callers can
 * chain them onto one `CreateMap`. `MapInfos` and `MapBenutzerfelder` hide data using a list of
 * locked activity types, which `GesperrteArten` builds once from the user's rights when the map is
 * configured. `MapAktivitaeten` registers the base maps for a given address DTO type.
 */
using System;
using System.Collections.Generic;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using System.Linq;
using Dtos = Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Model.Entities.Journal;
using dtos = Alvedor.Api.Service.Dto;
using AutoMapper;
using Alvedor.Api.Service.Dto.Projektampel;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto;
using Adressen = Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Shared.Dto.Recht;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    static class AktivitaetExtensions
    {
        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapMeilensteinDatum<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            // The activity's own milestone date wins. If it is missing, the date comes from the
            // first main activity's milestone, shifted by `ProjektAmpelAnzahlTage`. For example, a
            // main milestone on day 10 with an offset of -3 gives day 7. If that main milestone is
            // also empty, the result is null.
            return map.ForMember(a => a.MeilensteinDatum, opt => opt.MapFrom(a => a.MeilensteinDatum ?? (a.HauptAktivitaeten.FirstOrDefault()
                                                                                                                           .HauptAktivitaet
                                                                                                                           .MeilensteinDatum == null
                                                                              ? default(DateTime?)
                                                                              : a.HauptAktivitaeten.FirstOrDefault()
                                                                                 .HauptAktivitaet.MeilensteinDatum.Value.AddDays((double)a.ProjektAmpelAnzahlTage))));
        }
        public static IMappingExpression<WflowAktivitaetenProjekt, DtoProjektampelAktivitaet> MapProjektBeginn(this IMappingExpression<WflowAktivitaetenProjekt, DtoProjektampelAktivitaet> map)
        {
            // The start is the project's `Beginn` plus the offset, so an offset of 5 gives five
            // days after `Beginn`. An offset of 0 only counts when the activity has
            // sub-activities, and then it gives `Beginn` itself. Without sub-activities it gives
            // null, as does a missing offset.
            return map.ForMember(a => a.ProjektBeginn, opt => opt.MapFrom(a => a.ProjektAmpelAnzahlTage.HasValue && (a.ProjektAmpelAnzahlTage != 0 || a.UnterAktivitaeten.Any())
                                                                               ? a.Projekt.Beginn.Value.AddDays((double)a.ProjektAmpelAnzahlTage)
                                                                               : default(DateTime?)));
        }

        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapIsHauptAktivitaet<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            // An activity counts as a main activity as soon as it has at least one sub-activity.
            return map.ForMember(a => a.IsHauptAktivitaet, opt => opt.MapFrom(a => a.UnterAktivitaeten.Any()));
        }

        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapIsUnterAktivitaet<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            // An activity counts as a sub-activity when it is linked to at least one main
            // activity, so it can be both at once.
            return map.ForMember(a => a.IsUnterAktivitaet, opt => opt.MapFrom(a => a.HauptAktivitaeten.Any()));
        }
        public static IMapperConfigurationExpression MapSelekt(this IMapperConfigurationExpression mapper)
        {
            // Uses AutoMapper's name-based member matching only, with no custom member rules.
            mapper.CreateMap<WflowSelekts, DtoSelektBase>();
            return mapper;
        }
        public static IMappingExpression<T, TDtoAktivitaetBase> MapUsers<T, TDtoAktivitaetBase>(this IMappingExpression<T, TDtoAktivitaetBase> map) where T : WflowAktivitaeten
                                                                                                                                         where TDtoAktivitaetBase : DtoAktivitaetBase
        {
            // Sorting by `BenutzerId` gives the user list a fixed order regardless of how the
            // source collection is ordered.
            return map.ForMember(a => a.Users, opt => opt.MapFrom(a => a.Users.OrderBy(u => u.BenutzerId)));
        }
        public static IMappingExpression<T, DtoAktivitaet> MapAktiveRueckmeldungArt<T>(this IMappingExpression<T, DtoAktivitaet> map) where T : WflowAktivitaeten
        {
            // A missing feedback kind becomes the default value of its type rather than null.
            return map.ForMember(d => d.AktiveRueckmeldungArt, opt => opt.MapFrom(a => a.AktiveRueckmeldungArt.GetValueOrDefault()));
        }

        /// <summary>Info-Einträge, die der Benutzer sehen darf; mit <paramref name="rechtLevels"/> keine der Aktivitätenarten, auf die er kein Recht hat.</summary>
        public static IMappingExpression<T, TDtoAktivitaetBase> MapInfos<T, TDtoAktivitaetBase>(this IMappingExpression<T, TDtoAktivitaetBase> map, string benutzerId, Dictionary<int, RechtLevel> rechtLevels = null) where T : WflowAktivitaeten
                                                                                                                                                where TDtoAktivitaetBase : DtoAktivitaetBase
        {
            // Computed once while the map is configured; the lambda below captures this list for
            // every later mapping.
            var gesperrteArten = GesperrteArten(rechtLevels);
            // An info with no activity type is checked as -1, so it is only dropped if -1 is in
            // the list. It then stays visible if its activity is not private (false or null), is
            // owned by the user, or lists the user. The result is sorted by `InfoDatum`.
            return map.ForMember(a => a.Infos, opt => opt.MapFrom(a => a.Infos.Where(i => !gesperrteArten.Contains(i.Aktivitaet.ArtId ?? -1)).Where(i => i.Aktivitaet.Privat == false
                                                                                       || i.Aktivitaet.Privat == null
                                                                                       || i.Aktivitaet.EigentuemerId == benutzerId
                                                                                       || i.Aktivitaet.Users.Any(user => user.BenutzerId == benutzerId)).OrderBy(i => i.InfoDatum)));
        }
        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapEmail<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            // Takes the first of `Kontakt1` to `Kontakt3` whose kind is business. Otherwise it
            // takes the first business entry in `Kontakte`. Because `??` binds tighter than `?:`,
            // only that last branch falls back to an empty string.
            return map.ForMember(a => a.EMailAdresse, opt => opt.MapFrom(a => a.Hauptadresse.Kontakt1.Kontaktart == Kontaktart.Geschaeftlich ? a.Hauptadresse.Kontakt1.Kontakt
                                                     : a.Hauptadresse.Kontakt2.Kontaktart == Kontaktart.Geschaeftlich ? a.Hauptadresse.Kontakt2.Kontakt
                                                     : a.Hauptadresse.Kontakt3.Kontaktart == Kontaktart.Geschaeftlich ? a.Hauptadresse.Kontakt3.Kontakt
                                                     : a.Hauptadresse.Kontakte.FirstOrDefault(k => k.Kontaktart == Kontaktart.Geschaeftlich).Kontakt ?? string.Empty));
        }
        public static IMappingExpression<T, TDtoArt> MapTerminAktivitaet<T, TDtoArt>(this IMappingExpression<T, TDtoArt> map) where T : WflowArten where TDtoArt : DtoArtBase
        {
            // Both `AbsoluterTermin` and `Termin` count as appointments; every other kind maps to
            // false.
            return map.ForMember(a => a.IsTermin, opt => opt.MapFrom(a => a.TerminAktivitaet == ArtTerminAktivitaet.AbsoluterTermin || a.TerminAktivitaet == ArtTerminAktivitaet.Termin));
        }
        /// <summary>Das Recht des Benutzers auf die Aktivitätenart (ohne Eintrag: kein Recht).</summary>
        public static IMappingExpression<T, TDtoArt> MapAktivitaetArtRecht<T, TDtoArt>(this IMappingExpression<T, TDtoArt> map, Dictionary<int, RechtLevel> rechtLevels) where T : WflowArten where TDtoArt : DtoArtBase
        {
            // The dictionary is read at mapping time. A null dictionary or an absent `ArtId` both
            // yield `RechtLevel.Kein`.
            return map.ForMember(a => a.Recht, opt => opt.MapFrom(a => rechtLevels != null && rechtLevels.ContainsKey(a.ArtId) ? rechtLevels[a.ArtId] : RechtLevel.Kein));
        }

        /// <summary>Die Benutzerfelder nur bei Aktivitätenarten, auf die der Benutzer ein Recht hat; sonst bleiben sie leer.</summary>
        public static IMappingExpression<T, TDto> MapBenutzerfelder<T, TDto>(this IMappingExpression<T, TDto> map, Dictionary<int, RechtLevel> rechtLevels) where T : WflowAktivitaeten where TDto : DtoAktivitaet
        {
            // The list is embedded as a constant in each generated expression.
            var gesperrteArten = GesperrteArten(rechtLevels);
            // The twenty fields are addressed by generated names, so the rule for each one is
            // built as an expression tree around a single shared source parameter.
            var quelle = System.Linq.Expressions.Expression.Parameter(typeof(T), "a");
            // `ArtId` must be a nullable int, so that coalescing with -1 yields a plain int for
            // `Contains`.
            var artId = System.Linq.Expressions.Expression.Coalesce(System.Linq.Expressions.Expression.Property(quelle, nameof(WflowAktivitaeten.ArtId)), System.Linq.Expressions.Expression.Constant(-1));
            // This single lock test is shared by all twenty conditions.
            var gesperrt = System.Linq.Expressions.Expression.Call(typeof(Enumerable), nameof(Enumerable.Contains), new[] { typeof(int) }, System.Linq.Expressions.Expression.Constant(gesperrteArten), artId);
            for (var i = 1; i <= 20; i++)
            {
                // `Expression.Property` throws if `T` has no property with this name, so
                // `Benutzerfeld1` to `Benutzerfeld20` must all exist.
                var feld = System.Linq.Expressions.Expression.Property(quelle, $"Benutzerfeld{i}");
                // For a locked type the field maps to its type's default, which is null for both
                // string and `bool?`.
                var wert = System.Linq.Expressions.Expression.Condition(gesperrt, System.Linq.Expressions.Expression.Default(feld.Type), feld);
                // Any field that is not a string is treated as `bool?`. Another type would make
                // `Expression.Lambda` throw while the map is being configured.
                if (feld.Type == typeof(string)) map.ForMember($"Benutzerfeld{i}", opt => opt.MapFrom(System.Linq.Expressions.Expression.Lambda<Func<T, string>>(wert, quelle)));
                else map.ForMember($"Benutzerfeld{i}", opt => opt.MapFrom(System.Linq.Expressions.Expression.Lambda<Func<T, bool?>>(wert, quelle)));
            }
            return map;
        }

        /// <summary>
        /// Collects the type ids whose level is at or below `Kein`. For example, `{3: Kein, 5: a
        /// higher level}` gives `[3]`. A null dictionary gives an empty list, so nothing is locked.
        /// </summary>
        private static List<int> GesperrteArten(Dictionary<int, RechtLevel> rechtLevels)
            => rechtLevels?.Where(r => r.Value <= RechtLevel.Kein).Select(r => r.Key).ToList() ?? new List<int>();

        public static IMapperConfigurationExpression MapAktivitaeten<T>(this IMapperConfigurationExpression mapper) where T : dtos.Adressen.DtoAdresse
        {
            mapper.CreateMap<WflowArten, DtoArt>()
                  .MapTerminAktivitaet();
            mapper.CreateMap<ErlGrp, dtos.Allgemein.DtoAbteilung>();
            // The chosen address DTO type `T` is passed on here, so address mapping uses that
            // type.
            mapper.MapAdresse<T>();
            mapper.MapKategorie();
            mapper.CreateMap<WflowInfos, DtoInfoEintrag>();
            mapper.MapTermin<dtos.Termin.DtoTermin>();
            mapper.MapTerminTeilnehmer();
            mapper.CreateMap<WflowUsers, DtoUser>();
            return mapper;
        }
        public static IMapperConfigurationExpression MapAktivitaeten(this IMapperConfigurationExpression mapper)
        {
            // Uses the base address DTO for callers that need no derived address type.
            return mapper.MapAktivitaeten<dtos.Adressen.DtoAdresse>();
        }
    }
}
