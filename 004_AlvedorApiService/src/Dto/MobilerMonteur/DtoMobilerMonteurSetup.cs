/*
 * Bundles setup data for the mobile app: general settings, personnel and group option lists, form
 * and unit options, lookups, article numbers, device and measurement settings, the price display
 * flag and catalog sync options.
 */
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Dto.Wartungswesen;

namespace Alvedor.Api.Service.Dto.MobilerMonteur;

public class DtoMobilerMonteurSetup
{
   /// <summary>
   /// A public field rather than a property, unlike the other members.
   /// </summary>
   public DtoMobAllgemeineSettings AllgemeineEinstellungen;
   public IEnumerable<DtoMitarbeiterGruppe<int>> Monteurgruppen { get; set; }
   public IEnumerable<IOptionItem<int>> AktivesPersonal { get; set; }
   public IEnumerable<IOptionItem<int>> MobileMonteure { get; set; }
   public IEnumerable<DtoOptionItem<string>> FormulareMontagebericht { get; set; }
   public IEnumerable<DtoOptionItem<DtoMengenEinheit>> MengenEinheiten { get; set; }
   /// <summary>
   /// Get-only and created with the object, so callers fill its dictionaries instead of replacing
   /// it.
   /// </summary>
   public DtoMobilerMonteurLookups Lookups { get; } = new();
   public IDictionary<int, string> ZugewieseArtikelnummern { get; set; }
   public IEnumerable<DtoBenutzerfeldEinstellung> BenutzerfeldEinstellungenGeraete { get; set; }
   public IEnumerable<DtoMessdatenArt> MessdatenArten { get; set; }
   public bool NettoPreiseAnzeigen { get; set; } = false;
   public DtoKatalogSyncEinstellungenMobV2 KatalogSyncEinstellungen { get; set; }
   public bool AuftragsAenderungAblehnen { get; set; }
}
