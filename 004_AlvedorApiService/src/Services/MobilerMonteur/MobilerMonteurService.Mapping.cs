/*
 * Builds per-call AutoMapper mappers that turn assembly journal rows (MontJourn) and their
 * appointments into mobile fitter order DTOs, and deletes the signature attachments stored for one
 * journal entry. The mapper factory registers address, appointment and order maps, then runs
 * caller-supplied actions, so one base setup can serve several DTO types derived from
 * DtoMobilerMonteurAuftragInfo. The delete helper reads only the ids of matching attachment rows,
 * removes them through key-only stubs and saves once.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
        #region AutoMapper

        /// <summary>
        /// Each call creates and compiles a new configuration and mapper, with no caching between
        /// calls.
        /// </summary>
        private IMapper ConfigureAutoMapper<T>(params Action<IMapperConfigurationExpression>[] zusaetzlicheMappings) where T : DtoMobilerMonteurAuftragInfo
        {
            var config = new MapperConfiguration(cfg =>
            {
                cfg.MapAdresse<DtoAdresseGeolocation>(true);

                // Used for the Termin member of the order map below, so MontStrgTermin becomes a
                // DtoMontageauftragTermin.
                cfg.CreateMap<MontStrgTermine, DtoMontageauftragTermin>().ForMember(t => t.TerminId, opt => opt.MapFrom(m => m.TerminId))
                    .ForMember(t => t.TerminVon, opt => opt.MapFrom(m => m.TerminVon))
                    .ForMember(t => t.TerminBis, opt => opt.MapFrom(m => m.TerminBis))
                    .ForMember(t => t.TerminText, opt => opt.MapFrom(m => m.Beschreibung));

                // IncludeAllDerived at the end of this chain lets maps to types derived from T
                // inherit these member settings.
                cfg.CreateMap<MontJourn, T>()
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
                    .ForMember(a => a.Anlagennummer, opt => opt.MapFrom(m => m.WAnlagenNr))
                    .ForMember(a => a.Anlagenart, opt => opt.MapFrom(m => m.Anlagenart))
                    .ForMember(a => a.InfoFuerMonteur, opt => opt.MapFrom(m => m.InfoFuerMonteur))
                    .IncludeAllDerived();

                // Extra actions run after the base maps inside the same configuration, so they can
                // add maps for members specific to T.
                foreach (Action<IMapperConfigurationExpression> m in zusaetzlicheMappings)
                {
                    m.Invoke(cfg);
                }
            });

            return new Mapper(config);
        }
        #endregion

        private async Task DeleteExistingUnterschriftenFromMontageauftragAsync(int montJournId)
        {
            _logger.LogTrace("{Method} ({montJournId})", nameof(DeleteExistingUnterschriftenFromMontageauftragAsync), montJournId);

            try
            {
                // Only the customer and fitter signature certificate kinds are matched, and only
                // their Id is read.
                var unterschriftenIds = await _ctx.MontJournBase64Items.Where(a => a.MontJournId == montJournId && (a.Art == (int)AnhangArt.Unterschrift_Kunde_Zertifikat || a.Art == (int)AnhangArt.Unterschrift_Monteur_Zertifikat)).Select(a => a.Id).ToListAsync();

                // When there are no matching rows, no save is made.
                if (unterschriftenIds.Any() == true)
                {
                    // The stubs carry just the key, and RemoveRange marks them Deleted so
                    // SaveChanges deletes by Id without loading full rows.
                    var unterschriften = unterschriftenIds.Select(unterschriftId => new MontJournBase64Items { Id = unterschriftId });
                    _ctx.MontJournBase64Items.RemoveRange(unterschriften);

                    await _ctx.SaveChangesAsync();
                }
            }
            catch (DbUpdateException exception)
            {
                // Only DbUpdateException is wrapped, with the journal id added; other exceptions
                // pass through unchanged.
                throw new AlvedorInvalidOperationException($"Montageauftragsunterschriften mit der MontJournId {montJournId} konnten nicht geloescht werden.", exception);
            }
        }
    }
}
