/*
 * Configures how AutoMapper fills the print-listing DTO DtoAnlageListungDruckInfos from any entity
 * type derived from AnlageBase, so each concrete installation type can share one member
 * configuration. The single generic extension method is meant to be called on a CreateMap
 * expression and hands back the same expression, letting callers chain further settings onto it.
 * Address, contact, device, order, measurement and interval members are copied from same-named
 * source properties. Contracts are filtered by status. The remaining scalar fields are copied into
 * destination members whose names carry an Anlagen or Anlage prefix.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Shared.Enums;
using Alvedor.Api.Service.Dto.Wartungswesen;
using System.Linq;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    /// <summary>
    /// Erweiterungen von <see cref="IMappingExpression"/> für Mapping in Verbindung mit Wartungswesen.
    /// </summary>
    static partial class WartungExtensions
    {
        /// <summary>
        /// Mapping für Druckübersicht Anlagen, im Zusammenhang mit <see cref="DtoAnlageListungDruckInfos"/>.
        /// </summary>
        /// <typeparam name="TAnlageBase">Eine Instanz von <see cref="AnlageBase"/>.</typeparam>
        /// <param name="map">Die Mapping-Instanz<see cref="IMappingExpression"/> der Quelle in das Ziel.</param>
        /// <returns>Die Mapping-Instanz<see cref="IMappingExpression"/> der Quelle in das Ziel.</returns>
        public static IMappingExpression<TAnlageBase, DtoAnlageListungDruckInfos> MapPhysicalAnlageBaseDruckInfos<TAnlageBase>(this IMappingExpression<TAnlageBase, DtoAnlageListungDruckInfos> map)
            where TAnlageBase : AnlageBase
        {
            // The ForMember calls only record expressions; the lambdas run later, each time a
            // source object is actually mapped. Vertraege is the one filtered member. Status is
            // held as an int and compared with the int values of EnumVertragsstatus, so only
            // contracts whose status is Aktiv or Auftrag reach the DTO. A source with three
            // contracts whose statuses are Aktiv, Auftrag and some other value therefore yields
            // two. Many destination names differ from their sources, for example Bemerkung to
            // AnlagenBemerkung and Benutzerfeld1 to AnlageBenutzerfeld1, so each such pairing,
            // including any added user field, has to be listed explicitly here.
            return map.ForMember(a => a.AdresseAnlage, opt => opt.MapFrom(src => src.AdresseAnlage))
                .ForMember(a => a.AdresseRechnung, opt => opt.MapFrom(src => src.AdresseRechnung))
                .ForMember(a => a.AdresseHausverwalter, opt => opt.MapFrom(src => src.AdresseHausverwalter))
                .ForMember(a => a.AdresseHausmeister, opt => opt.MapFrom(src => src.AdresseHausmeister))
                .ForMember(a => a.AdresseMieter, opt => opt.MapFrom(src => src.AdresseMieter))
                .ForMember(a => a.AdressePaechter, opt => opt.MapFrom(src => src.AdressePaechter))
                .ForMember(a => a.AdresseEigentuemer, opt => opt.MapFrom(src => src.AdresseEigentuemer))
                .ForMember(a => a.AnsprechpartnerAnlage, opt => opt.MapFrom(src => src.AnsprechpartnerAnlage))
                .ForMember(a => a.AnsprechpartnerRechnung, opt => opt.MapFrom(src => src.AnsprechpartnerRechnung))
                .ForMember(a => a.AnsprechpartnerHausverwalter, opt => opt.MapFrom(src => src.AnsprechpartnerHausverwalter))
                .ForMember(a => a.AnsprechpartnerHausmeister, opt => opt.MapFrom(src => src.AnsprechpartnerHausmeister))
                .ForMember(a => a.AnsprechpartnerMieter, opt => opt.MapFrom(src => src.AnsprechpartnerMieter))
                .ForMember(a => a.AnsprechpartnerPaechter, opt => opt.MapFrom(src => src.AnsprechpartnerPaechter))
                .ForMember(a => a.AnsprechpartnerEigentuemer, opt => opt.MapFrom(src => src.AnsprechpartnerEigentuemer))
                .ForMember(a => a.Geraete, opt => opt.MapFrom(src => src.Geraete))
                .ForMember(a => a.Vertraege, opt => opt.MapFrom(src => src.Vertraege.Where(w => w.Status == (int)EnumVertragsstatus.Aktiv || w.Status == (int)EnumVertragsstatus.Auftrag)))
                .ForMember(a => a.Auftraege, opt => opt.MapFrom(src => src.Auftraege))
                .ForMember(a => a.Messdaten, opt => opt.MapFrom(src => src.Messdaten))
                .ForMember(a => a.Intervalle, opt => opt.MapFrom(src => src.Intervalle))
                .ForMember(d => d.Anlagenummer, src => src.MapFrom(s => s.Anlagenummer))
                .ForMember(d => d.AnlagenBemerkung, src => src.MapFrom(s => s.Bemerkung))
                .ForMember(d => d.AnlagenBezeichnung, src => src.MapFrom(s => s.Bezeichnung))
                .ForMember(d => d.AnlagenInfoText, src => src.MapFrom(s => s.InfoText))
                .ForMember(d => d.AnlagenSelekt, src => src.MapFrom(s => s.Selekt))
                .ForMember(d => d.AnlagenMonteur, src => src.MapFrom(s => s.Monteur))
                .ForMember(d => d.AnlagenAbteilung, src => src.MapFrom(s => s.Abteilung))
                .ForMember(d => d.AnlageBenutzerfeld1, src => src.MapFrom(s => s.Benutzerfeld1))
                .ForMember(d => d.AnlageBenutzerfeld2, src => src.MapFrom(s => s.Benutzerfeld2))
                .ForMember(d => d.AnlageBenutzerfeld3, src => src.MapFrom(s => s.Benutzerfeld3))
                .ForMember(d => d.AnlageBenutzerfeld4, src => src.MapFrom(s => s.Benutzerfeld4))
                .ForMember(d => d.AnlageBenutzerfeld5, src => src.MapFrom(s => s.Benutzerfeld5))
                .ForMember(d => d.AnlageBenutzerfeld6, src => src.MapFrom(s => s.Benutzerfeld6))
                .ForMember(d => d.AnlageBenutzerfeld7, src => src.MapFrom(s => s.Benutzerfeld7))
                .ForMember(d => d.AnlageBenutzerfeld8, src => src.MapFrom(s => s.Benutzerfeld8))
                .ForMember(d => d.AnlageBenutzerfeld9, src => src.MapFrom(s => s.Benutzerfeld9))
                .ForMember(d => d.AnlageBenutzerfeld10, src => src.MapFrom(s => s.Benutzerfeld10))
                .ForMember(d => d.AnlageBenutzerfeld11, src => src.MapFrom(s => s.Benutzerfeld11))
                .ForMember(d => d.AnlageBenutzerfeld12, src => src.MapFrom(s => s.Benutzerfeld12))
                .ForMember(d => d.AnlageBenutzerfeld13, src => src.MapFrom(s => s.Benutzerfeld13))
                .ForMember(d => d.AnlageBenutzerfeld14, src => src.MapFrom(s => s.Benutzerfeld14))
                .ForMember(d => d.AnlageBenutzerfeld15, src => src.MapFrom(s => s.Benutzerfeld15))
                .ForMember(d => d.AnlageBenutzerfeld16, src => src.MapFrom(s => s.Benutzerfeld16))
                .ForMember(d => d.AnlageBenutzerfeld17, src => src.MapFrom(s => s.Benutzerfeld17))
                .ForMember(d => d.AnlageBenutzerfeld18, src => src.MapFrom(s => s.Benutzerfeld18))
                .ForMember(d => d.AnlageBenutzerfeld19, src => src.MapFrom(s => s.Benutzerfeld19))
                .ForMember(d => d.AnlageBenutzerfeld20, src => src.MapFrom(s => s.Benutzerfeld20));
        }
    }
}
