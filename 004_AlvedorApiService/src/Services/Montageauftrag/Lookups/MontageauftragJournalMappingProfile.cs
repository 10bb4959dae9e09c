/*
 * Registers AutoMapper maps that turn an assembly-order journal entity and its positions into the
 * DTOs used for messages, print information and position lines. Each journal position feeds two
 * targets: a print-info entry with appointment data, and a position line. The position line gets
 * its shared fields from the DtoPositionBase map and its minutes from the service's expression.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Dto.Montageauftrag;

namespace Alvedor.Api.Service.Services.Montageauftrag.Lookups
{
    public class MontageauftragJournalMappingProfile : Profile
    {
        public MontageauftragJournalMappingProfile()
        {
            // Messages and print infos come from differently named collections, so both are mapped
            // explicitly, and each journal position becomes one print-info entry through the next
            // map.
            CreateMap<MontageAuftragsjournal, DtoMontageauftrag>()
                .ForMember(m => m.Meldungen, opt => opt.MapFrom(m => m.Nachrichten))

                .ForMember(m => m.DruckInfos, opt => opt.MapFrom(m => m.MontageauftragsjournalsPositionen));

            // TerminAm and TerminUm both read the same Termin.TerminVon value; the appointment and
            // work-time collections need maps for their element types.
            CreateMap<MontJournPos, DtoMontageauftragDruckInfos>()

                .ForMember(m => m.Termin, opt => opt.MapFrom(m => m.Termin))
                .ForMember(m => m.TerminAm, opt => opt.MapFrom(m => m.Termin.TerminVon))
                .ForMember(m => m.TerminUm, opt => opt.MapFrom(m => m.Termin.TerminVon))
                .ForMember(m => m.Termin, opt => opt.MapFrom(m => m.Termin))
                .ForMember(m => m.MontageauftragsjournalTermineRegies, opt => opt.MapFrom(m => m.MontageauftragsjournalTermine))
                .ForMember(m => m.Arbeitszeiten, opt => opt.MapFrom(m => m.MontageauftragsjournalArbeitszeiten));

            // IncludeBase pulls in the DtoPositionBase member setup, so that map must also be
            // registered; PosZeitMinuten reuses the shared expression, so unit conversion lives in
            // one place.
            CreateMap<MontJournPos, DtoMontageauftragPosition>()
                .IncludeBase<MontJournPos, DtoPositionBase>()

                .ForMember(m => m.PosEP, opt => opt.MapFrom(m => m.PosEP))
                .ForMember(m => m.PosMat, opt => opt.MapFrom(m => m.PosMatM))
                .ForMember(m => m.PosNMat, opt => opt.MapFrom(m => m.PosNMat))
                .ForMember(m => m.Menge, opt => opt.MapFrom(m => m.PosMenge))
                .ForMember(m => m.PosAZtEinheit, opt => opt.MapFrom(m => m.PosAZtEH))
                .ForMember(m => m.PosZeitMinuten, opt => opt.MapFrom(MontageAuftragService.GetMinutenExpression()))
                .ForMember(m => m.PosEinh, opt => opt.MapFrom(m => m.PosPEinh))
                .ForMember(m => m.PosVK1, opt => opt.MapFrom(m => m.PosVK1))
                .ForMember(m => m.PosVK2, opt => opt.MapFrom(m => m.PosVK2))
                .ForMember(m => m.PosVK3, opt => opt.MapFrom(m => m.PosVK3));
        }
    }
}
