/*
 * Registers the AutoMapper maps for the mobile fitter service on a configuration expression
 * supplied by the caller: a shared address map for the geolocation DTO, an appointment map, and a
 * map from montage journal entries to the history info DTO. The journal map's Termin member reads
 * the MontStrgTermin navigation, which AutoMapper converts with the appointment map registered in
 * the same configuration.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using LinqKit;
using Alvedor.Api.Common.Contracts.Shared;
using Alvedor.Api.Common.Extensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Mandantenverwaltung;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Kassenbuch;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Context;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontflDruck;
using Alvedor.Api.Service.Dto.MobilerMonteur.ZeiterfassungDruck;
using Alvedor.Api.Service.Dto.Montageauftragsverwaltung;
using Alvedor.Api.Service.Dto.Shared;
using Alvedor.Api.Service.Dto.Terminverwaltung;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Extensions.NavigationPropertyExtensions;
using Alvedor.Api.Service.Extensions.QueryMapper.DtoEntityMapping.MontageModul;
using Alvedor.Api.Service.QueryMappings;
using Alvedor.Api.Service.Services.EMailKontakt.Contracts;
using Alvedor.Api.Service.Services.FileService.Contracts;
using Alvedor.Api.Service.Services.AlvedorContext;
using Alvedor.Api.Service.Services.AlvedorContext.Contracts;
using Alvedor.Api.Service.Services.Montageauftragsmodul;
using Alvedor.Api.Service.Services.Montageauftragsmodul.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Services.RahmenauftragAlvedor.Contracts;
using Alvedor.Api.Service.Services.Shared.Contracts;
using Alvedor.Api.Service.Services.Terminverwaltung.Contracts;
using Alvedor.Api.Service.Shared;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        #region Mapper-Konfiguration

        /// <summary>
        /// Only adds maps to cfg; it has an effect only if called while the configuration is still
        /// being built, before the mapper is created from it.
        /// </summary>
        internal void MapperConfigMobilerMonteur(IMapperConfigurationExpression cfg)
        {
            #region Allgemein

            #region Adresse

            // Adds the address map for DtoAdresseGeolocation through the shared MapAdresse
            // extension, with its flag set to true.
            cfg.MapAdresse<DtoAdresseGeolocation>(true);

            #endregion

            #region Termin

            // Only TerminText is renamed: it is filled from Beschreibung. The journal map below
            // uses this map to fill its Termin member.
            cfg.CreateMap<MontStrgTermine, DtoMontageauftragTermin>()
                .ForMember(t => t.TerminId, opt => opt.MapFrom(m => m.TerminId))
                .ForMember(t => t.TerminVon, opt => opt.MapFrom(m => m.TerminVon))
                .ForMember(t => t.TerminBis, opt => opt.MapFrom(m => m.TerminBis))
                .ForMember(t => t.TerminText, opt => opt.MapFrom(m => m.Beschreibung));

            #endregion

            #endregion

            #region Montageauftragsmodul

            #region Journal

            // Null PlanStd becomes 0, so Planstunden always has a value. Status and AuftrErledigt
            // are cast to nullable enums, so a missing value stays null instead of becoming the
            // enum's default. LetzteAenderung falls back to CreateDate when EditDate is null, so
            // an entry that was never edited shows its creation time. Empty or whitespace-only
            // text in the completion note, the work done and the unit number becomes null; for
            // example, an AuftrErledigtZusatz of "  " gives a null AbschlussZusatz. LetzterEinsatz
            // is ignored, so the mapper leaves it at its default value.
            cfg.CreateMap<MontJourn, DtoMobilerMonteurAuftragHistorieInfo>()
                .ForMember(a => a.MontageauftragId, opt => opt.MapFrom(m => m.MontJournId))
                .ForMember(a => a.MontageauftragNummer, opt => opt.MapFrom(m => m.Montageauftragsnummer))
                .ForMember(a => a.Betreff, opt => opt.MapFrom(m => m.Betreff))
                .ForMember(a => a.Adresskuerzel, opt => opt.MapFrom(m => m.AdrNrGes))
                .ForMember(a => a.Auftraggeber, opt => opt.MapFrom(m => m.AuftrGeber))
                .ForMember(a => a.Vorgangsart, opt => opt.MapFrom(m => m.Vorgangsart))
                .ForMember(a => a.Vorgangsnummer, opt => opt.MapFrom(m => m.VorgangsNr))
                .ForMember(a => a.Planstunden, opt => opt.MapFrom(m => m.PlanStd ?? 0.0.ToDecimal()))
                .ForMember(a => a.Status, opt => opt.MapFrom(m => (Status?)m.Status))
                .ForMember(a => a.Termin, opt => opt.MapFrom(m => m.MontStrgTermin))
                .ForMember(a => a.LetzteAenderung, opt => opt.MapFrom(m => m.EditDate ?? m.CreateDate))
                .ForMember(a => a.LetzterEinsatz, opt => opt.Ignore())
                .ForMember(a => a.AbschlussArt, opt => opt.MapFrom(m => (Abschlussart?)m.AuftrErledigt))
                .ForMember(a => a.AbschlussZusatz, opt => opt.MapFrom(m => string.IsNullOrWhiteSpace(m.AuftrErledigtZusatz) ? null : m.AuftrErledigtZusatz))
                .ForMember(a => a.AusgefuehrteArbeiten, opt => opt.MapFrom(m => string.IsNullOrWhiteSpace(m.AuftrAusgefArb) ? null : m.AuftrAusgefArb))
                .ForMember(a => a.Anlagennummer, opt => opt.MapFrom(m => string.IsNullOrWhiteSpace(m.WAnlagenNr) ? null : m.WAnlagenNr))
                .ForMember(a => a.Anlagenart, opt => opt.MapFrom(m => m.Anlagenart))
                .ForMember(a => a.InfoFuerMonteur, opt => opt.MapFrom(m => m.InfoFuerMonteur));

            #endregion

            #endregion
        }

        #endregion
    }
}
