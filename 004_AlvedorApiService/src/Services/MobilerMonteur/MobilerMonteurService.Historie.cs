using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using LinqKit;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        /// <summary>
        /// Loads the order history matching the caller's filter, newest Termin first.
        /// </summary>
        public async Task<List<DtoMobilerMonteurAuftragHistorieInfo>> LoadAuftragInfoHistorienAsync(Expression<Func<MontJourn, bool>> filter)
        {
            this._logger.LogTrace("{Method} ({filter})", nameof(LoadAuftragInfoHistorienAsync), filter);

            // The mapping is built per call. LetzterEinsatz is ignored in the projection, and
            // empty or whitespace texts become null. LetzteAenderung falls back to CreateDate when
            // EditDate is missing.
            var mapperConfiguration = this._mapperConfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresseGeolocation>(true);

                // Termin
                cfg.CreateMap<MontStrgTermine, Service.Dto.MobilerMonteur.MontageauftragDruck.DtoMontageauftragTermin>()
                    .ForMember(t => t.TerminId, opt => opt.MapFrom(m => m.TerminId))
                    .ForMember(t => t.TerminVon, opt => opt.MapFrom(m => m.TerminVon))
                    .ForMember(t => t.TerminBis, opt => opt.MapFrom(m => m.TerminBis))
                    .ForMember(t => t.TerminText, opt => opt.MapFrom(m => m.Beschreibung));

                // MontJourn
                cfg.CreateMap<MontJourn, DtoMobilerMonteurAuftragHistorieInfo>()
                    .ForMember(a => a.MontageauftragId, opt => opt.MapFrom(m => m.MontJournId))
                    .ForMember(a => a.MontageauftragNummer, opt => opt.MapFrom(m => m.Montageauftragsnummer))
                    .ForMember(a => a.Betreff, opt => opt.MapFrom(m => m.Betreff))
                    .ForMember(a => a.Adresskuerzel, opt => opt.MapFrom(m => m.AdrNrGes))
                    .ForMember(a => a.Auftraggeber, opt => opt.MapFrom(m => m.AuftrGeber))
                    .ForMember(a => a.Vorgangsart, opt => opt.MapFrom(m => m.Vorgangsart))
                    .ForMember(a => a.Vorgangsnummer, opt => opt.MapFrom(m => m.VorgangsNr))
                    .ForMember(a => a.Planstunden, opt => opt.MapFrom(m => m.PlanStunden ?? 0))
                    .ForMember(a => a.Status, opt => opt.MapFrom(m => m.Status))
                    .ForMember(a => a.Termin, opt => opt.MapFrom(m => m.MontStrgTermin))
                    .ForMember(a => a.LetzteAenderung, opt => opt.MapFrom(m => m.EditDate ?? m.CreateDate))
                    .ForMember(a => a.LetzterEinsatz, opt => opt.Ignore())
                    .ForMember(a => a.AbschlussArt, opt => opt.MapFrom(m => m.AuftrErledigt))
                    .ForMember(a => a.AbschlussZusatz, opt => opt.MapFrom(m => string.IsNullOrWhiteSpace(m.AuftrErledigtZusatz) ? null : m.AuftrErledigtZusatz))
                    .ForMember(a => a.AusgefuehrteArbeiten, opt => opt.MapFrom(m => string.IsNullOrWhiteSpace(m.AuftrAusgefArb) ? null : m.AuftrAusgefArb))
                    .ForMember(a => a.Anlagennummer, opt => opt.MapFrom(m => string.IsNullOrWhiteSpace(m.WAnlagenNr) ? null : m.WAnlagenNr))
                    .ForMember(a => a.Anlagenart, opt => opt.MapFrom(m => m.Anlagenart))
                    .ForMember(a => a.InfoFuerMonteur, opt => opt.MapFrom(m => m.InfoFuerMonteur));
            });

            var ctx = _ctx;
            // Rows without a MontageauftragsArt count as Montageauftrag. Other kinds are excluded
            // before the caller's filter is applied.
            var query = ctx.MontJourn
                .Where(m =>
                    m.MontageauftragsArt == null ||
                    (int?)m.MontageauftragsArt == (int)Auftragsart.Montageauftrag);
            query = query.Where(filter);
            // Sorting by id as well gives a fixed order for orders with the same Termin start.
            var entities = await query
                .OrderByDescending(m => m.MontStrgTermin.TerminVon)
                .ThenByDescending(m => m.MontJournId)
                .ProjectTo<DtoMobilerMonteurAuftragHistorieInfo>(mapperConfiguration)
                .ToListAsync();

            // Fills LetzterEinsatz, which the projection leaves empty.
            await this.PatchLetzterEinsatzAsync(entities);

            return entities;
        }
    }
}
