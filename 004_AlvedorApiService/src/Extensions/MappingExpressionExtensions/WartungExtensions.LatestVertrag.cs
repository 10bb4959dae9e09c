using AutoMapper;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using System;
using System.Linq;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions;

internal static partial class WartungExtensions
{
    /// <inheritdoc cref="IMappingExpression{TSource,TDestination}"/>
    /// <summary>
    /// <para>Mappt die letzte aktive Vertragsversion in <see cref="DtoSearchResultWartungWithLatestActiveVertrag"/></para>
    /// <para>
    /// Aktiv ist ein Vertrag, falls:
    /// 1. der Vertrag als "gedruckt" (<see cref="WartungVertraege.VertragGedrucktAm"/> ist nicht null) und nicht kuendigungsbestaetigt (<see cref="WartungVertraege.VertragZurueck"/> ist false) ist UND
    /// 2. die Laufzeit noch nicht abgelaufen ist (<see cref="WartungVertraege.Ende"/> >= <see cref="DateTime.Today"/>)
    /// </para>
    /// </summary>
    /// <typeparam name="T">Typ der Quelle</typeparam>
    private static void MapLatestVertrag<T, TVertrag>(this IMappingExpression<T, DtoSearchResultWartungWithLatestActiveVertrag> mapping)
        where T : IAnlageMitVertraege<TVertrag>
        where TVertrag : WartungVertraege
    {
        // Wir setzen auf der alten ID, da diese einmalig ist
        // (kann verwendet werden, um letzten aktiven Vertrag von der neuen ID im DtoSearchResult zu erhalten)
        mapping.ForMember(d => d.LatestActiveVertragId,
            opt => opt.MapFrom(r => r.Vertraege
                // Ist irgendwo ein Vertrag aktiv?
                .Any(w => w.VertragGedrucktAm != null && w.VertragZurueck != true
                          && (w.Ende == null || DateTime.Now.Date <= w.Ende.Value.Date))
                ? r.Vertraege
                    .Where(w => w.VertragGedrucktAm != null && w.VertragZurueck != true
                                                            && (w.Ende == null || DateTime.Now.Date <= w.Ende.Value.Date))
                    .OrderByDescending(w => w.GeaendertDatum ?? w.ErfasstDatum)
                    .Select(w => (int?)w.Id)
                    .FirstOrDefault()
                : default(int?))
        );
    }

    /// <summary>
    /// An empty sequence gives false. Each contract is resolved in memory through
    /// ResolveVertragStatus.
    /// </summary>
    private static bool IsAnyVertragAktiv(this System.Collections.Generic.IEnumerable<Model.Entities.Wartungswesen.WartungVertraege> vertraege) =>
        vertraege.Any(v => v.ResolveVertragStatus() is ResolvedVertragStatus.ACTIVE);

    /// <summary>
    /// Returns null only for a null contract. Every other contract gets a status, with
    /// INVALID_UNKNOWN_STATE as the fallback.
    /// </summary>
    private static ResolvedVertragStatus? ResolveVertragStatus(this WartungVertraege vertrag)
    {
        // Null yields no status, so IsAnyVertragAktiv passes over null entries without throwing.
        if (vertrag is null)
        {
            return null;
        }

        // Only true takes this branch; false and null both go to the else branch.
        if (vertrag.VertragZurueck == true)
        {
            // Ohne Kuendigung und Ende ist der Vertrag ab Vertragsbeginn aktiv
            if (vertrag.Beginn != null && vertrag.KuendigungsDatum == null && vertrag.Ende == null)
            {
                // Compared by date only, so the start day itself already counts: a contract
                // beginning on the 10th is PENDING on the 9th and ACTIVE on the 10th.
                return DateTime.Today < vertrag.Beginn.Value.Date
                    ? ResolvedVertragStatus.PENDING
                    : ResolvedVertragStatus.ACTIVE;
            }

            // Mit Vertragsende laeuft der Vertrag bis zum Ende und ist danach abgelaufen
            if (vertrag.Ende != null)
            {
                // The end day itself is still TERMINATED; the contract is EXPIRED from the next
                // day on.
                return DateTime.Today <= vertrag.Ende.Value.Date
                    ? ResolvedVertragStatus.TERMINATED
                    : ResolvedVertragStatus.EXPIRED;
            }
        }
        else
        {
            // Status ist mit Vertragsanlage offen bis zum Drucken des Vertrags
            if (vertrag.Status == VertragStatusArt.Offen)
            {
                // Offen is checked before the print date, so an Offen contract is OPENED even when
                // VertragGedrucktAm is set.
                return ResolvedVertragStatus.OPENED;
            }

            // Vertrag ist gedruckt, aber noch nicht gekuendigt
            return vertrag.VertragGedrucktAm != null
                ? ResolvedVertragStatus.CONFIRMED
                : ResolvedVertragStatus.CREATED;
        }

        // Reached only when VertragZurueck is true and neither rule applies, e.g. Beginn is
        // missing, or a KuendigungsDatum is set without an Ende.
        return ResolvedVertragStatus.INVALID_UNKNOWN_STATE;
    }

    /// <inheritdoc cref="IMapperConfigurationExpression"/>
    /// <summary>
    /// <para>Mappings fuer <see cref="Model.Entities.Regie.RegieWartung"/> nach <see cref="DtoAuftrag"/></para>
    /// </summary>
    public static void MapWartungAuftraege(this IMapperConfigurationExpression mapper)
    {
        // Only members whose names differ are listed. All other members rely on AutoMapper's name
        // matching.
        _ = mapper.CreateMap<Model.Entities.Regie.RegieWartung, DtoAuftrag>()
            .ForMember(d => d.Wartungsauftragsnummer, opt => opt.MapFrom(r => r.ProjNr))
            .ForMember(d => d.Sachbearbeiter, opt => opt.MapFrom(r => r.SachBearb))
            .ForMember(d => d.Kategorie, opt => opt.MapFrom(r => r.KategorieId))
            .ForMember(d => d.RechnungsAdresse, opt => opt.MapFrom(r => r.ProjAdr))
            .ForMember(d => d.LieferAdresse, opt => opt.MapFrom(r => r.BauHrAdr))
            .ForMember(d => d.KommissionsAdresse, opt => opt.MapFrom(r => r.RechAdr))
            .ForMember(d => d.ErfasstDatum, opt => opt.MapFrom(r => r.CreateDate))
            .ForMember(d => d.ErfasstUser, opt => opt.MapFrom(r => r.CreateUser))
            .ForMember(d => d.GeaendertDatum, opt => opt.MapFrom(r => r.EditDate))
            .ForMember(d => d.GeaendertUser, opt => opt.MapFrom(r => r.EditUser))
            .ForMember(d => d.RechnungsNr, opt => opt.MapFrom(r => r.RechnungNr))
            .ForMember(d => d.ExterneAuftragsnr, opt => opt.MapFrom(r => r.ExterneAuftragsnr))
            .ForMember(d => d.LieferAdressAnsprechpartnerId, opt => opt.MapFrom(r => r.LieferAdresseAnsprechpartnerId))
            .ForMember(d => d.RechnungAdressAnsprechpartnerId, opt => opt.MapFrom(r => r.RechnungAdresseAnsprechpartnerId))
            .ForMember(d => d.KommissionAdressAnsprechpartnerId, opt => opt.MapFrom(r => r.KommissionAdresseAnsprechpartnerId));
    }

    /// <inheritdoc cref="IMapperConfigurationExpression"/>
    /// <summary>
    /// <para>Mappings fuer die <see cref="DtoAnlagenAdresskuerzel"/></para>
    /// </summary>
    public static void MapAnlagenAdresskuerzel(this IMapperConfigurationExpression mapper)
    {
        // Mapped purely by matching member names.
        _ = mapper.CreateMap<WartungAnlage, DtoAnlagenAdresskuerzel>();
        _ = mapper.CreateMap<WartungGruppenanlage, DtoAnlagenAdresskuerzel>();
        // Rahmenanlagen do not fill the address abbreviations, so these members keep their default
        // value.
        _ = mapper.CreateMap<WartungRahmenanlage, DtoAnlagenAdresskuerzel>()
            .ForMember(d => d.AdresseAnlageKuerzel, opt => opt.Ignore())
            .ForMember(d => d.AdresseHausmeisterKuerzel, opt => opt.Ignore())
            .ForMember(d => d.AdresseHausverwalterKuerzel, opt => opt.Ignore())
            .ForMember(d => d.AdresseMieterKuerzel, opt => opt.Ignore())
            .ForMember(d => d.AdressePaechterKuerzel, opt => opt.Ignore())
            .ForMember(d => d.AdresseLeistungsempfaengerKuerzel, opt => opt.Ignore());
    }
}
