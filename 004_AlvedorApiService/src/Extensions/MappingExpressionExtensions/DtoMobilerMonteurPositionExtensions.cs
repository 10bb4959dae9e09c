/*
 * Registers AutoMapper maps from the assembly journal's position entities to the mobile technician
 * DTOs. The public method first maps the common base entity, building a dotted position number and
 * copying the text fields, and its IncludeAllDerived lets the derived maps for positions, titles,
 * surcharges and text positions inherit those member rules. It then registers each derived map.
 * The nettoPreiseanzeigen flag is captured in the lambdas when the configuration is built, so
 * changing it means building a new mapper configuration.
 */
using AutoMapper;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Model.Values;
namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    static class DtoMobilerMonteurPositionExtensions
    {
        /// <summary>
        /// Alle Entity zu Dto DtoMobilerMonteurs
        /// </summary>
        /// <param name="cfg"></param>
        public static void CreateValueMapsToDtoMobilerMonteurPosition(this IMapperConfigurationExpression cfg, bool nettoPreiseanzeigen = true)
        {
            // Positionsnummer joins title, number and sub-number with dots and leaves out an empty
            // title or sub-number: PosTitel "02", PosNr "010" and PosUNr "3" give "02.010.3",
            // while an empty PosTitel and PosUNr give just "010".
            cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJournPos, DtoMobilerMonteurPositionBase>()
            .ForMember(p => p.Positionsnummer, opt => opt.MapFrom(e => (string.IsNullOrEmpty(e.PosTitel) ? "" : e.PosTitel + ".") + e.PosNr + (string.IsNullOrEmpty(e.PosUNr) ? "" : "." + e.PosUNr)))
            .ForMember(p => p.Kurztext1, opt => opt.MapFrom(e => e.PosText1))
            .ForMember(p => p.Kurztext2, opt => opt.MapFrom(e => e.PosText2))
            .ForMember(p => p.Langtext, opt => opt.MapFrom(e => e.PosLText))
            .IncludeAllDerived();

            // Only the price-bearing position map takes the flag; the title, surcharge and text
            // maps carry no prices.
            cfg.CreateValueMapToDtoMobilerMonteurPosition(nettoPreiseanzeigen);
            cfg.CreateValueMapToDtoMobilerMonteurTitel();
            cfg.CreateValueMapToDtoMobilerMonteurZuschlag();
            cfg.CreateValueMapToDtoMobilerMonteurTextPosition();
        }

        /// <summary>
        /// von MontJournPosPosition zu DtoMobilerMonteurPosition
        /// </summary>
        /// <param name="cfg"></param>
        private static void CreateValueMapToDtoMobilerMonteurPosition(this IMapperConfigurationExpression cfg, bool nettoPreiseanzeigen = true)
        {
            // The first four characters of PosArtNr become Katalog and the rest Artikelnummer, so
            // "ABCD12345" gives "ABCD" and "12345". With four characters or fewer, both stay null.
            // A missing PosMenge maps to 0 and a missing PosKoArt to 90. With nettoPreiseanzeigen
            // false, both prices are set to 0.
            cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJournPosPosition, DtoMobilerMonteurPosition>()
                .ForMember(p => p.Artikelnummer, opt => opt.MapFrom(e => e.PosArtNr.Length > 4 ? e.PosArtNr.Substring(4) : null))
                .ForMember(p => p.Katalog, opt => opt.MapFrom(e => e.PosArtNr.Length > 4 ? e.PosArtNr.Remove(4) : null))
                .ForMember(p => p.Menge, opt => opt.MapFrom(e => (decimal?)e.PosMenge ?? 0))
                .ForMember(p => p.Einheit, opt => opt.MapFrom(e => e.PosEinh))
                .ForMember(p => p.PositionKennzeichen, opt => opt.MapFrom(e => e.PositionKennzeichen))
                .ForMember(p => p.Kostenart, opt => opt.MapFrom(e => e.PosKoArt ?? 90))
                .ForMember(a => a.Einzelpreis, opt => opt.MapFrom(e => nettoPreiseanzeigen ? (decimal?)e.PosEP : 0))
                .ForMember(a => a.Gesamtpreis, opt => opt.MapFrom(e => nettoPreiseanzeigen ? (decimal?)e.PosGP : 0));
        }

        /// <summary>
        /// von MontJournPosTitel zu DtoMobilerMonteurTitel
        /// </summary>
        /// <param name="cfg"></param>
        private static void CreateValueMapToDtoMobilerMonteurTitel(this IMapperConfigurationExpression cfg)
        {
            // Apart from TitelKennzeichen, titles get only the inherited base members and members
            // matched by name.
            cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJournPosTitel, DtoMobilerMonteurTitel>()
                .ForMember(p => p.TitelKennzeichen, opt => opt.MapFrom(e => e.TitelKennzeichen));
        }

        /// <summary>
        /// von MontJournPosZuschlag zu DtoMobilerMonteurZuschlag
        /// </summary>
        /// <param name="cfg"></param>
        private static void CreateValueMapToDtoMobilerMonteurZuschlag(this IMapperConfigurationExpression cfg)
        {
            // Surcharges have no explicit member rules, so they rely on the inherited base
            // configuration and AutoMapper's name matching.
            cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJournPosZuschlag, DtoMobilerMonteurZuschlag>();
        }

        /// <summary>
        /// von MontJournPosTextposition zu DtoMobilerMonteurTextposition
        /// </summary>
        /// <param name="cfg"></param>
        private static void CreateValueMapToDtoMobilerMonteurTextPosition(this IMapperConfigurationExpression cfg)
        {
            // Text positions add only TextKennzeichen to the inherited base members.
            cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJournPosTextposition, DtoMobilerMonteurTextposition>()
                .ForMember(p => p.TextKennzeichen, opt => opt.MapFrom(e => e.TextKennzeichen));
        }
    }
}
