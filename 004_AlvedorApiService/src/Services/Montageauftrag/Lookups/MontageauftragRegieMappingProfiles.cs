/*
 * Maps a Regie record and its positions onto the same print-info and position DTOs that journal
 * data uses, so both sources end up in one output shape. Nullable numeric fields are read with
 * GetValueOrDefault and cast to decimal, so a missing value becomes 0.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Service.Dto.Montageauftrag;

namespace Alvedor.Api.Service.Services.Montageauftrag.Lookups
{
    public class MontageauftragRegieMappingProfiles : Profile
    {
        public MontageauftragRegieMappingProfiles()
        {
            // Both members use the appointment with the latest TerminVon; for example, of two
            // appointments the later-starting one supplies the date and the Termin object.
            CreateMap<Regie, DtoMontageauftragDruckInfos>()
                .ForMember(m => m.TerminAm, opt => opt.MapFrom(m => m.Termine.OrderByDescending(t=>t.TerminVon).FirstOrDefault().TerminVon))
                .ForMember(m => m.Termin, opt => opt.MapFrom(m => m.Termine.OrderByDescending(t => t.TerminVon).FirstOrDefault()));

            // Unlike the journal position map, PosZeitMinuten and PosAZtEinheit are not configured
            // here, and a null field such as PosVK2 arrives as 0 rather than null.
            CreateMap<RegiePos, DtoMontageauftragPosition>()
                .IncludeBase<RegiePos, DtoPositionBase>()

                .ForMember(m => m.PosEP, opt => opt.MapFrom(m => (decimal)m.PosEP.GetValueOrDefault()))
                .ForMember(m => m.PosMat, opt => opt.MapFrom(m => (decimal)m.PosMatM.GetValueOrDefault()))
                .ForMember(m => m.PosNMat, opt => opt.MapFrom(m => (decimal)m.PosNMat.GetValueOrDefault()))
                .ForMember(m => m.Menge, opt => opt.MapFrom(m => (decimal)m.PosMenge.GetValueOrDefault()))
                .ForMember(m => m.PosEinh, opt => opt.MapFrom(m => (decimal)m.PosPEinh.GetValueOrDefault()))
                .ForMember(m => m.PosVK1, opt => opt.MapFrom(m => (decimal)m.PosVK1.GetValueOrDefault()))
                .ForMember(m => m.PosVK2, opt => opt.MapFrom(m => (decimal)m.PosVK2.GetValueOrDefault()))
                .ForMember(m => m.PosVK3, opt => opt.MapFrom(m => (decimal)m.PosVK3.GetValueOrDefault()));
        }
    }
}
