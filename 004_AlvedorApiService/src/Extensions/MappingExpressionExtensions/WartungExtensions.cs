/*
 * Registers AutoMapper maps from maintenance entities (plants, group plants, frame plants,
 * intervals, contracts) to the service DTOs. Each extension method configures one use case:
 * interval lists, the interval print, plant details, group and frame views, search results, and
 * search results with the latest contract. The caller chooses which methods to run on an
 * `IMapperConfigurationExpression`. Several methods register the same source/destination pair with
 * different member rules, such as `WartungAnlage` to `DtoAnlageIntervall` or
 * `WartungGruppenanlage` to `DtoGruppenanlage`, so the rules that apply depend on which methods
 * one configuration calls.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Extensions.MappingExpressionExtensions
{
    internal static partial class WartungExtensions
    {
        /// <summary>
        /// Registers the maps for interval lists, including the plant, contract, block article,
        /// device and info text types that an interval DTO contains.
        /// </summary>
        public static void MapWartungIntervalle(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungAnlage, DtoAnlageIntervall>();
            mapper.CreateMap<WartungVertraegeAnlage, DtoVertrag>();
            mapper.CreateMap<WartungBlockartikel, DtoBlockartikel>();
            // The destination name `VertragNummer` does not match the source path
            // `Vertrag.VertragsNr`, so the contract number is flattened explicitly from the
            // navigation property.
            mapper.CreateMap<WartungIntervallVertragsPositionen, DtoIntervallVertragsposition>().ForMember(v => v.VertragNummer, opt => opt.MapFrom(v => v.Vertrag.VertragsNr));
            mapper.CreateMap<WartungIntervalleGeraete, DtoIntervalleGeraete>();
            mapper.CreateMap<WartungIntervalleInfotexte, DtoIntervallInfotext>();
            // `Termin` is ignored, so the DTO keeps its default value and the mapper never reads
            // the source appointment for this map.
            mapper.CreateMap<WartungIntervalle, DtoIntervall>()
                .ForMember(i => i.IntervallArt, opt => opt.MapFrom(i => i.IntervallArt))
                .ForMember(i => i.Termin, i => i.Ignore());
        }

        /// <summary>
        /// Intervalle für den Druck der fälligen Intervalle (WartungIntervallService): das Intervall mit den Angaben seiner Anlage.
        /// Die verknüpften Intervalle setzt der Aufrufer nachträglich (Verknuepfte), den Termin lädt er nicht (TerminStart).
        /// </summary>
        public static void MapWartungIntervalleDruck(this IMapperConfigurationExpression mapper)
        {
            // This map differs from the one in `MapWartungIntervalle` because it fills
            // `AnlagenSelekt` from `Selekt`, which has a different name and would not be matched
            // by convention.
            mapper.CreateMap<WartungAnlage, DtoAnlageIntervall>()
                .ForMember(d => d.AnlagenSelekt, opt => opt.MapFrom(a => a.Selekt));
            mapper.CreateMap<WartungIntervallVertragsPositionen, DtoIntervallVertragsposition>().ForMember(v => v.VertragNummer, opt => opt.MapFrom(v => v.Vertrag.VertragsNr));
            mapper.CreateMap<WartungIntervalleInfotexte, DtoIntervallInfotext>();
            // Flattens the interval's plant into the print DTO field by field. Expression-based
            // `MapFrom` in AutoMapper yields the member's default when a link in the chain is
            // null. For example, a missing `AdresseEigentuemer` leaves the three owner address
            // fields empty instead of throwing.
            mapper.CreateMap<WartungIntervalle, DtoIntervallDruck>()
                .ForMember(d => d.Intervall, opt => opt.MapFrom(i => i.Interval))
                .ForMember(d => d.IntervallArt, opt => opt.MapFrom(i => i.IntervallArt))
                .ForMember(d => d.Termin, opt => opt.Ignore())
                .ForMember(d => d.TerminStart, opt => opt.MapFrom(i => i.Termin != null ? i.Termin.TerminVon : null))
                .ForMember(d => d.Verknuepfte, opt => opt.Ignore())
                .ForMember(d => d.AnlagenBezeichnung, opt => opt.MapFrom(i => i.WartungAnlage.Bezeichnung))
                .ForMember(d => d.AnlagenBemerkung, opt => opt.MapFrom(i => i.WartungAnlage.Bemerkung))
                .ForMember(d => d.AnlagenOrt, opt => opt.MapFrom(i => i.WartungAnlage.AnlagenOrt))
                .ForMember(d => d.AnlagenAdresseAnlageKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdresseAnlageKuerzel))
                .ForMember(d => d.AnlagenAdresseAnlageAnsprechpartnerId, opt => opt.MapFrom(i => i.WartungAnlage.AnsprechpartnerIdAnlage))
                .ForMember(d => d.AnlagenAdresseAnlage, opt => opt.MapFrom(i => i.WartungAnlage.AdresseAnlage))
                .ForMember(d => d.AnlagenAdresseStrasse, opt => opt.MapFrom(i => i.WartungAnlage.AnlagenStrasse))
                .ForMember(d => d.AnlagenAdressePlz, opt => opt.MapFrom(i => i.WartungAnlage.AnlagenPlz))
                .ForMember(d => d.AnlagenAdresseOrt, opt => opt.MapFrom(i => i.WartungAnlage.AnlagenStadt))
                .ForMember(d => d.AnlagenAdresseRechnungKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdresseRechnungKuerzel))
                .ForMember(d => d.AnlagenAdresseRechnungAnsprechpartnerId, opt => opt.MapFrom(i => i.WartungAnlage.AnsprechpartnerIdRechnung))
                .ForMember(d => d.AnlagenAdresseHausmeisterKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdresseHausmeisterKuerzel))
                .ForMember(d => d.AnlagenAdresseHausverwalterKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdresseHausverwalterKuerzel))
                .ForMember(d => d.AnlagenAdresseEigentuemerKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdresseEigentuemerKuerzel))
                .ForMember(d => d.EigentuemerAdresseStrasse, opt => opt.MapFrom(i => i.WartungAnlage.AdresseEigentuemer.Strasse))
                .ForMember(d => d.EigentuemerAdressePlz, opt => opt.MapFrom(i => i.WartungAnlage.AdresseEigentuemer.Ort.PLZ))
                .ForMember(d => d.EigentuemerAdresseOrt, opt => opt.MapFrom(i => i.WartungAnlage.AdresseEigentuemer.Ort.Ort))
                .ForMember(d => d.AnlagenAdresseMieterKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdresseMieterKuerzel))
                .ForMember(d => d.AnlagenAdressePaechterKuerzel, opt => opt.MapFrom(i => i.WartungAnlage.AdressePaechterKuerzel))
                .ForMember(d => d.AnlagenSelekt, opt => opt.MapFrom(i => i.WartungAnlage.Selekt))
                .ForMember(d => d.AnlagenBrennstoffart, opt => opt.MapFrom(i => i.WartungAnlage.Brennstoffart))
                .ForMember(d => d.AnlagenMonteur, opt => opt.MapFrom(i => i.WartungAnlage.Monteur))
                .ForMember(d => d.AnlagenAbteilung, opt => opt.MapFrom(i => i.WartungAnlage.Abteilung.Bezeichnung))
                .ForMember(d => d.AnlagenAbteilungsnummer, opt => opt.MapFrom(i => (int?)i.WartungAnlage.Abteilungsnummer))
                .ForMember(d => d.GruppenanlageNummer, opt => opt.MapFrom(i => i.WartungAnlage.GruppenanlageNr))
                .ForMember(d => d.ZuProjNr, opt => opt.MapFrom(i => i.WartungAnlage.ZuProjNr))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(i => (bool?)i.WartungAnlage.Vertraege.IsAnyVertragAktiv()));
        }

        /// <summary>
        /// Einzel-, Gruppen- und Rahmenanlage mit Adressen, Ansprechpartnern, Sonderpreisen, Bildern (ohne Inhalt) und Projekten
        /// (WartungService). Verträge, Intervalle und Zusatzinfos lädt der Aufrufer gesondert; ob ein Vertrag aktiv ist und die nächste
        /// Fälligkeit setzt er über <see cref="HatAktivenVertrag"/> bzw. GetNaechsteWartungAmSortiertNachHersteller.
        /// </summary>
        public static void MapAnlageDetails(this IMapperConfigurationExpression mapper)
        {
            // The plant DTOs carry addresses and contact persons, so their maps must be registered
            // in the same configuration.
            mapper.MapAdresse<Dto.Adressen.DtoAdresse>();
            mapper.MapAnsprechpartner();
            // `IncludeAllDerived` makes the base special-price map apply to every derived entity.
            // The three derived maps below register the concrete pairs so that each subtype
            // inherits that configuration.
            mapper.CreateMap<WartungSonderpreise, DtoSonderpreis>().IncludeAllDerived();
            mapper.CreateMap<WartungSonderpreiseWartungAnlage, DtoSonderpreis>();
            mapper.CreateMap<WartungSonderpreiseGruppenanlage, DtoSonderpreis>();
            mapper.CreateMap<WartungSonderpreiseRahmenanlage, DtoSonderpreis>();
            // The back-reference to the owning plant is ignored, so mapping a picture does not map
            // its plant again. The same holds for the group plant picture below.
            mapper.CreateMap<WartungAnlagenBild, DtoAnlagenBild>().ForMember(d => d.Wartungsanlage, opt => opt.Ignore());
            mapper.CreateMap<WartungGruppenanlagenBild, DtoGruppenanlagenBild>().ForMember(d => d.Gruppenanlage, opt => opt.Ignore());
            // The project's category and plant number appear under different names in the DTO, so
            // both are mapped explicitly.
            mapper.CreateMap<Model.Entities.Projekt.Projekt, DtoAnlagenProjekt>()
                .ForMember(d => d.KategorieKey, opt => opt.MapFrom(p => p.KategorieId))
                .ForMember(d => d.AnlagenNummer, opt => opt.MapFrom(p => p.AnlagenNr));

            // Contracts, intervals, the info count, the active-contract flag and the next-due
            // values are ignored here and keep their defaults until the caller sets them after
            // loading that data separately.
            mapper.CreateMap<WartungAnlage, DtoAnlage>()
                .ForMember(d => d.KeyGruppenanlage, opt => opt.MapFrom(a => a.GruppenanlageNr))
                .ForMember(d => d.Vertraege, opt => opt.Ignore())
                .ForMember(d => d.Intervalle, opt => opt.Ignore())
                .ForMember(d => d.ZusatzInfosAnzahl, opt => opt.Ignore())
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.Ignore())
                .ForMember(d => d.NaechsteWartungFaelligAm, opt => opt.Ignore())
                .ForMember(d => d.NaechsteWartungInfo, opt => opt.Ignore());
            // Same pattern as the plant map: the parent frame plant number is renamed to
            // `KeyRahmenanlage`, and contract-dependent members are left for the caller to fill.
            mapper.CreateMap<WartungGruppenanlage, DtoGruppenanlage>()
                .ForMember(d => d.KeyRahmenanlage, opt => opt.MapFrom(a => a.RahmenanlageNr))
                .ForMember(d => d.Vertraege, opt => opt.Ignore())
                .ForMember(d => d.Intervalle, opt => opt.Ignore())
                .ForMember(d => d.ZusatzInfosAnzahl, opt => opt.Ignore())
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.Ignore());
            // A frame plant has no parent, so unlike the two maps above it has no parent key
            // mapping.
            mapper.CreateMap<WartungRahmenanlage, DtoRahmenanlage>()
                .ForMember(d => d.Vertraege, opt => opt.Ignore())
                .ForMember(d => d.Intervalle, opt => opt.Ignore())
                .ForMember(d => d.ZusatzInfosAnzahl, opt => opt.Ignore())
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.Ignore());
        }

        /// <summary>Ob einer der Verträge aktiv ist (dieselbe Regel wie die Suche: ResolveVertragStatus ist ACTIVE).</summary>
        public static bool HatAktivenVertrag(IEnumerable<WartungVertraege> vertraege) => (vertraege ?? Enumerable.Empty<WartungVertraege>()).IsAnyVertragAktiv();

        /// <summary>
        /// Unlike the map in `MapAnlageDetails`, this map computes the active-contract flag during
        /// mapping from the entity's own `Vertraege`, so that collection must be populated on the
        /// source.
        /// </summary>
        public static void MapGruppe(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungGruppenanlage, DtoGruppenanlage>()
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        /// <summary>
        /// Same as `MapGruppe` for frame plants: the flag comes from the frame plant's own
        /// contracts at mapping time.
        /// </summary>
        public static void MapRahmen(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungRahmenanlage, DtoRahmenanlage>()
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        /// <summary>
        /// Maps a single plant into the shared search result type. It applies the common base
        /// mappings, sets `Art` to the constant `Physikalisch`, and uses the group plant number as
        /// `Parent` to link it into the search tree.
        /// </summary>
        public static void MapAnlageSearch(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungAnlage, DtoSearchResultWartung>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Physikalisch))
                .ForMember(d => d.Parent, opt => opt.MapFrom(r => r.GruppenanlageNr))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()))
                .ForMember(d => d.NaechsteWartungInfo, opt => opt.MapFrom(r => r.Intervalle.GetNaechsteWartungAmSortiertNachHersteller()))
                .ForMember(d => d.NaechsteWartungFaelligAm, opt => opt.MapFrom(r => r.Intervalle.GetNaechsteWartungAmSortiertNachHersteller()));
        }

        /// <summary>
        /// A group plant appears in search as the logical level, with its frame plant number as
        /// `Parent`. No next-maintenance members are configured for it.
        /// </summary>
        public static void MapGruppeSearch(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungGruppenanlage, DtoSearchResultWartung>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Logisch))
                .ForMember(d => d.Parent, opt => opt.MapFrom(r => r.RahmenanlageNr))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        /// <summary>
        /// A frame plant is the top level, so it skips `MapPhysicalAnlageBase` and sets no
        /// `Parent`.
        /// </summary>
        public static void MapRahmenSearch(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungRahmenanlage, DtoSearchResultWartung>()
                .MapAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Rahmenanlage))
                .ForMember(d => d.AktiverVertragVorhanden, opt => opt.MapFrom(r => r.Vertraege.IsAnyVertragAktiv()));
        }

        /// <summary>
        /// Returns the expression, unlike the void methods above, so calls can be chained. The
        /// entity and its contract type are passed together to `MapLatestVertrag` so it can use the
        /// matching contract collection.
        /// </summary>
        public static IMapperConfigurationExpression MapAnlageWithLatestVertrag(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungAnlage, DtoSearchResultWartungWithLatestActiveVertrag>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Physikalisch))
                .MapLatestVertrag<WartungAnlage, WartungVertraegeAnlage>();

            // Returning the same expression allows calls such as
            // `MapAnlageWithLatestVertrag().MapGruppeWithLatestVertrag()`.
            return mapper;
        }

        /// <summary>
        /// Group plant counterpart of `MapAnlageWithLatestVertrag`, marked as `Logisch` and paired
        /// with group plant contracts.
        /// </summary>
        public static IMapperConfigurationExpression MapGruppeWithLatestVertrag(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungGruppenanlage, DtoSearchResultWartungWithLatestActiveVertrag>()
                .MapAnlageBase()
                .MapPhysicalAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Logisch))
                .MapLatestVertrag<WartungGruppenanlage, WartungVertraegeGruppenanlage>();

            return mapper;
        }

        /// <summary>
        /// Frame plant counterpart, which again omits the physical base mappings and uses frame
        /// plant contracts.
        /// </summary>
        public static IMapperConfigurationExpression MapRahmenWithLatestVertrag(this IMapperConfigurationExpression mapper)
        {
            mapper.CreateMap<WartungRahmenanlage, DtoSearchResultWartungWithLatestActiveVertrag>()
                .MapAnlageBase()
                .ForMember(d => d.Art, opt => opt.MapFrom(a => Anlagenart.Rahmenanlage))
                .MapLatestVertrag<WartungRahmenanlage, WartungVertraegeRahmenanlage>();

            return mapper;
        }
    }
}
