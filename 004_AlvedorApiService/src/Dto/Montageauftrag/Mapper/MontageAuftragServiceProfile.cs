/*
 * Defines the AutoMapper rules that turn assembly-order journal entities into the service DTOs. A
 * header entity becomes a DtoMontageauftrag, with its Nummer and Revisionsstufe copied into the
 * nested OrderNumber object. A position row becomes a DtoMontageauftragPosition, with each
 * Pos-prefixed column renamed to its DTO member. The service below uses these rules both in
 * database projections (ProjectTo) and in in-memory Map calls.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Dto.Montageauftrag.Models;

namespace Alvedor.Api.Service.Dto.Montageauftrag.Mapper
{
    public class MontageAuftragServiceProfile : Profile
    {
        public MontageAuftragServiceProfile()
        {
            #region from entity to dto

            // ForPath is used because the targets sit inside OrderNumber, and ForMember only
            // accepts top-level destination members. The same map is used by ProjectTo, so these
            // expressions end up in the database query.
            CreateMap<Montageauftrageskopf, DtoMontageauftrag>()
                .ForPath(l => l.OrderNumber.Nummer,
                    o => o.MapFrom(m => m.Nummer))
                .ForPath(l => l.OrderNumber.Revisionsstufe,
                    o => o.MapFrom(m => m.Revisionsstufe));
            
            // PosMenge feeds both Anzahl and Menge, so these two members always carry the same
            // value. PosUr becomes Auftragsnummer, which is the column ReadMontPositions uses to
            // pick the positions of one order. The null-forgiving ! on the nullable columns only
            // silences compiler warnings and adds no null handling.
            CreateMap<MontJournPos, DtoMontageauftragPosition>()
                .ForMember(destinationMember: dest => dest.Bezeichnung,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosBez))
                .ForMember(destinationMember: dest => dest.Auftragsnummer,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosUr))
                .ForMember(destinationMember: dest => dest.Position,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosOrt))
                .ForMember(destinationMember: dest => dest.Kalkulationstyp,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosKoArt))
                .ForMember(destinationMember: dest => dest.Anzahl,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosMenge!.Value))
                .ForMember(destinationMember: dest => dest.Stundenbetrag,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosLohn!.Value))
                .ForMember(destinationMember: dest => dest.Materialnummer,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosMat!.Value))
                .ForMember(destinationMember: dest => dest.VK1,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosVK1!.Value!))
                .ForMember(destinationMember: dest => dest.VK2,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosVK2!.Value))
                .ForMember(destinationMember: dest => dest.VK3,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosVK3!.Value))
                .ForMember(destinationMember: dest => dest.EP,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosEP!.Value))
                .ForMember(destinationMember: dest => dest.EpEinheit,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosPEinh!.Value))
                .ForMember(destinationMember: dest => dest.NettoMaterial,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosNMat!.Value))
                .ForMember(destinationMember: dest => dest.Menge,
                    memberOptions: opt => opt.MapFrom(mapExpression: m => m.PosMenge!.Value));

            #endregion
        }
    }
}
