using System;
using System.Collections.Generic;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using System.Linq;
using Dtos = Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Extensions.BusinessExtensions;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Values.Infos;
using dtos = Alvedor.Api.Service.Dto;
using AutoMapper;
using Alvedor.Api.Model.Entities.EntityCore;
using Alvedor.Api.Service.Dto.Projektampel;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Extensions.ReportExtensions.DataExtensions;
using AutoMapper.EquivalencyExpression;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Extensions.BusinessExtensions.AktivitaetExtensions;
using Adressen = Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    static class AktivitaetExtensions
    {
        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapMeilensteinDatum<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            return map.ForMember(a => a.MeilensteinDatum, opt => opt.MapFrom(a => a.MeilensteinDatum ?? (a.HauptAktivitaeten.FirstOrDefault()
                                                                                                                           .HauptAktivitaet
                                                                                                                           .MeilensteinDatum == null
                                                                              ? default(DateTime?)
                                                                              : a.HauptAktivitaeten.FirstOrDefault()
                                                                                 .HauptAktivitaet.MeilensteinDatum.Value.AddDays((double)a.ProjektAmpelAnzahlTage))));
        }
        public static IMappingExpression<WflowAktivitaetenProjekt, DtoProjektampelAktivitaet> MapProjektBeginn(this IMappingExpression<WflowAktivitaetenProjekt, DtoProjektampelAktivitaet> map)
        {
            return map.ForMember(a => a.ProjektBeginn, opt => opt.MapFrom(a => a.ProjektAmpelAnzahlTage.HasValue && a.ProjektAmpelAnzahlTage != 0 || a.UnterAktivitaeten.Any()
                                                                               ? a.Projekt.Beginn.Value.AddDays((double)a.ProjektAmpelAnzahlTage)
                                                                               : default(DateTime?)));
        }

        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapIsHauptAktivitaet<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            return map.ForMember(a => a.IsHauptAktivitaet, opt => opt.MapFrom(a => a.UnterAktivitaeten.Any()));
        }

        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapIsUnterAktivitaet<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            return map.ForMember(a => a.IsUnterAktivitaet, opt => opt.MapFrom(a => a.HauptAktivitaeten.Any()));
        }
        public static IMapperConfigurationExpression MapSelekt(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WflowSelekts, DtoSelektBase>();
            return mapper;
        }
        public static IMappingExpression<T, TDtoAktivitaetBase> MapUsers<T, TDtoAktivitaetBase>(this IMappingExpression<T, TDtoAktivitaetBase> map) where T : WflowAktivitaeten
                                                                                                                                         where TDtoAktivitaetBase : DtoAktivitaetBase
        {
            return map.ForMember(a => a.Users, opt => opt.MapFrom(a => a.Users.OrderBy(u => u.BenutzerId)));
        }
        public static IMappingExpression<T, DtoAktivitaet> MapAktiveRueckmeldungArt<T>(this IMappingExpression<T, DtoAktivitaet> map) where T : WflowAktivitaeten
        {
            return map.ForMember(d => d.AktiveRueckmeldungArt, opt => opt.MapFrom(a => a.AktiveRueckmeldungArt.GetValueOrDefault()));
        }

        public static IMappingExpression<T, TDtoAktivitaetBase> MapInfos<T, TDtoAktivitaetBase>(this IMappingExpression<T, TDtoAktivitaetBase> map, string benutzerId) where T : WflowAktivitaeten
                                                                                                                                                where TDtoAktivitaetBase : DtoAktivitaetBase
        {
            return map.ForMember(a => a.Infos, opt => opt.MapFrom(a => a.Infos.Where(i => i.Aktivitaet.Privat == false
                                                                                       || i.Aktivitaet.Privat == null
                                                                                       || i.Aktivitaet.EigentuemerId == benutzerId
                                                                                       || i.Aktivitaet.Users.Any(user => user.BenutzerId == benutzerId)).OrderBy(i => i.InfoDatum)));
        }
        public static IMappingExpression<T, DtoProjektampelAktivitaet> MapEmail<T>(this IMappingExpression<T, DtoProjektampelAktivitaet> map) where T : WflowAktivitaeten
        {
            return map.ForMember(a => a.EMailAdresse, opt => opt.MapFrom(a => a.Hauptadresse.Kontakt1.Kontaktart == (int)Kontaktart.Geschaeftlich ? a.Hauptadresse.Kontakt1.Kontakt
                                                     : a.Hauptadresse.Kontakt2.Kontaktart == (int)Kontaktart.Geschaeftlich ? a.Hauptadresse.Kontakt2.Kontakt
                                                     : a.Hauptadresse.Kontakt3.Kontaktart == (int)Kontaktart.Geschaeftlich ? a.Hauptadresse.Kontakt3.Kontakt
                                                     : a.Hauptadresse.Kontakte.FirstOrDefault(k => k.Kontaktart == (int)Kontaktart.Geschaeftlich).Kontakt ?? string.Empty));
        }
        public static IMappingExpression<T, DtoArt> MapTerminAktivitaet<T>(this IMappingExpression<T, DtoArt> map) where T : WflowArten
        {
            return map.ForMember(a => a.IsTermin, opt => opt.MapFrom(a => a.TerminAktivitaet == (int)ArtTerminAktivitaet.AbsoluterTermin || a.TerminAktivitaet == (int)ArtTerminAktivitaet.Termin));
        }
        public static IMapperConfigurationExpression MapAktivitaeten<T>(this IMapperConfigurationExpression mapper) where T : dtos.Adressen.DtoAdresse
        {
            mapper.CreateMap<WflowArten, DtoArt>()
                  .MapTerminAktivitaet();
            mapper.CreateMap<ErlGrp, dtos.Allgemein.DtoAbteilung>();
            mapper.MapAdresse<T>();
            mapper.MapKategorie();
            mapper.CreateMap<WflowInfos, DtoInfoEintrag>();
            mapper.MapTermin();
            mapper.MapTerminTeilnehmer();
            mapper.CreateMap<WflowUsers, DtoUser>();
            return mapper;
        }
        public static IMapperConfigurationExpression MapAktivitaeten(this IMapperConfigurationExpression mapper)
        {
            return mapper.MapAktivitaeten<dtos.Adressen.DtoAdresse>();
        }
    }
}
