using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Enums.Wartungswesen;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
    /// <summary>
    /// Kapselt die gesamte Adresslogik für Wartungsanlagen/Wartungsverträge.
    /// </summary>
    /// <seealso cref="IWartungAdressService" />
    internal class WartungAdressService : IWartungAdressService
    {
        private readonly ILogger<WartungAdressService> _logger;
        private readonly IRechtService _rechtService;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
        /// <summary>
        /// All methods share this one context. An entity loaded and changed in one method stays
        /// tracked and is written by whichever SaveChangesAsync runs next, even one called from
        /// another method. For example, the AdrNrGes and RolleId edits in
        /// ChangeAdresszuordnungAsync are only persisted by its save at the end of each loop pass.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        /// <summary>
        /// Every write path calls EnsureLockingAsync with the installation number and kind before
        /// it changes data. Nested helpers call it again, so each step of a combined operation is
        /// guarded on its own.
        /// </summary>
        private readonly IWartungLockService _wartungLockService;

        /// <summary>
        /// Display labels for the standard roles. GetRollenbezeichnung returns them when
        /// CreateAdresszuordnung builds the primary assignments, so they appear as Rolle.Rolle in
        /// loaded results.
        /// </summary>
        private const string AdressRolleHausmeisterBezeichnung = "Hausmeister";
        private const string AdressRolleHausverwaltungBezeichnung = "Hausverwaltung";
        private const string AdressRollePaechterBezeichnung = "Pächter";
        private const string AdressRolleMieterBezeichnung = "Mieter";
        private const string AdressRolleEigentuemerBezeichnung = "Eigentümer";
        private const string AdressRolleRechnungBezeichnung = "Rechnung";
        private const string AdressRolleAnlageBezeichnung = "Anlage";
        private const string AdressRolleLeistungsempfaengerBezeichnung = "Leistungsempfänger";

        /// <summary>
        /// Stored as RolleId when a user assignment arrives without a role id, so the non-nullable
        /// RolleId column always gets a value.
        /// </summary>
        private const int KeineRolleId = -1;
        /// <summary>
        /// In ChangeAdresszuordnungAsync an AnsprechpartnerId of -1, like null, leaves the row's
        /// contact unchanged. EnsureAnsprechpartnerExistsAsync would also treat -1 as no contact,
        /// because it skips every value of zero or below.
        /// </summary>
        private const int KeineAnsprechpartnerId = -1;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="WartungAdressService" />-Klasse.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="rechtService">The Service for Rechteprüfung / Zugriffslevelprüfung.</param>
        /// <param name="mapperConfigurationFactory">Factory für MapperConfigurations.</param>
        /// <param name="ctx">The db context.</param>
        /// <param name="wartungLockService">The wartung lock service.</param>
        public WartungAdressService(
            ILogger<WartungAdressService> logger,
            IRechtService rechtService,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IAlvedorContext ctx,
            IWartungLockService wartungLockService)
        {
            // Only stores the injected services. No data is loaded and no rights are checked until
            // a method is called.
            _logger = logger;
            _rechtService = rechtService;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _ctx = ctx;
            _wartungLockService = wartungLockService;
        }

        /// <summary>
        /// Lädt die Adresszuordnungen für eine Anlage.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <returns>
        /// Die Adresszuordnungen.
        /// </returns>
        public async Task<IEnumerable<DtoAdresszuordnung>> LoadAdresszuordnungAsync(Anlagenart anlagenart, string anlagenNr)
        {
            // Trace entry with method name and arguments. Every public and most private methods
            // start this way.
            _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr})", nameof(LoadAdresszuordnungAsync), anlagenart, anlagenNr);

            // Reading needs only read-only rights, unlike the save and delete paths, which demand
            // RechtLevel.Full.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Readonly);

            // A mapper configuration is built for each call. It covers addresses, contacts, the
            // assignment rows and their role types, which ProjectTo needs to translate the query
            // into SQL and fill nested DTOs.
            IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
                                                                                {
                                                                                    cfg.MapAdresse<DtoAdresse>();
                                                                                    cfg.MapAnsprechpartner();
                                                                                    cfg.CreateMap<WartungAdresszuordnungen, DtoAdresszuordnung>();
                                                                                    cfg.CreateMap<WartungAdresszuordnungArten, DtoAdresszuordnungArt>();
                                                                                });

            // Primary assignments are read from the installation row's columns. This call checks
            // the read right a second time and returns an empty list when the installation does
            // not exist.
            IEnumerable<DtoAdresszuordnung> standardAdressZuordnung = await LoadStandardAdresszuordnungAsync(anlagenart, anlagenNr);

            // User rows are filtered by both number and kind, so rows for an installation of
            // another kind with the same number are not mixed in.
            var oneAdresszuordnungen = await _ctx.WartungAdresszuordnungen
                                                  .Where(a => a.AnlagenNr == anlagenNr && a.Anlagenart == anlagenart)
                                                  .ProjectTo<DtoAdresszuordnung>(mapper)
                                                  .ToListAsync();

            // The result lists primaries first, in the fixed role order used by
            // LoadStandardAdresszuordnungAsync (Anlage, Hausmeister, Hausverwaltung, Mieter,
            // Paechter, Leistungsempfaenger, Eigentuemer, Rechnung), followed by the user rows in
            // the order the database returns them.
            return standardAdressZuordnung.ToList()
                                          .Concat(oneAdresszuordnungen);
        }

        /// <summary>
        /// Lädt die Adresse für die Rechnung eines Vertrags.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <returns>
        /// Die Adresse -oder- eine leere Adresse, wenn es keine gibt.
        /// </returns>
        public async Task<DtoAdresse> LoadRechnungAdresseAsync(Anlagenart anlagenart, string anlagenNr)
        {
            // Trace entry for the invoice-address lookup.
            _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr})", nameof(LoadRechnungAdresseAsync), anlagenart, anlagenNr);

            // Read-only rights suffice because nothing is written.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Readonly);

            // The maps for the three installation types match those in
            // LoadStandardAdresszuordnungAsync. Here only the address projection is used.
            IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
                                                                                {
                                                                                    cfg.MapAdresse<DtoAdresse>();
                                                                                    cfg.MapAnsprechpartner();
                                                                                    cfg.CreateMap<WartungAnlage, DtoAnlagenAdressen>();
                                                                                    cfg.CreateMap<WartungGruppenanlage, DtoAnlagenAdressen>();
                                                                                    cfg.CreateMap<WartungRahmenanlage, DtoAnlagenAdressen>();
                                                                                });

            // Stays null when the kind is not one of the three cases, when no installation has
            // this number, or when its invoice address is not set.
            DtoAdresse? adresse = null;

            switch (anlagenart)
            {
                case Anlagenart.WartungsAnlage:
                    // The query selects the AdresseRechnung navigation first and projects only
                    // that address, so no other installation columns are read. The same pattern
                    // follows for the other two kinds.
                    adresse = await _ctx.WartungAnlagen
                                        .Where(a => a.AnlagenNr == anlagenNr)
                                        .Select(a => a.AdresseRechnung)
                                        .ProjectTo<DtoAdresse>(mapper)
                                        .FirstOrDefaultAsync();

                    break;

                case Anlagenart.Gruppenanlage:
                    adresse = await _ctx.WartungGruppenanlagen
                                        .Where(a => a.AnlagenNr == anlagenNr)
                                        .Select(a => a.AdresseRechnung)
                                        .ProjectTo<DtoAdresse>(mapper)
                                        .FirstOrDefaultAsync();

                    break;

                case Anlagenart.Rahmenanlage:
                    adresse = await _ctx.WartungRahmenanlagen
                                        .Where(a => a.AnlagenNr == anlagenNr)
                                        .Select(a => a.AdresseRechnung)
                                        .ProjectTo<DtoAdresse>(mapper)
                                        .FirstOrDefaultAsync();

                    break;
            }

            // Callers never receive null. A missing invoice address comes back as a new, empty
            // DtoAdresse.
            return adresse ?? new DtoAdresse();
        }

        /// <summary>
        /// Speichert die Adresszuordnung eines Benutzers. 
        /// !!! ACHTUNG: SaveAdressPrimaerZuordnungAsync() VERWENDEN, FALLS EINE STANDARDROLLE VORLIEGT !!!
        /// </summary>
        /// <param name="adresse">Die Adresse.</param>
        /// <returns>Die Id des Records.</returns>
        /// <exception cref="AlvedorArgumentException">Wenn die Anlagenart ungültig.</exception>
        private async Task<int> SaveAdressBenutzerZuordnungAsync(DtoAdresszuordnung adresse)
        {
            // Creates or updates one row in WartungAdresszuordnungen and returns its Id.
            // ChangeAdresszuordnungAsync and PrimaerZuordnungToBenutzerIfVorhandenAsync call it.
            _logger.LogTrace("{Method} ({adresse})", nameof(SaveAdressBenutzerZuordnungAsync), adresse);

            // Writing requires full rights, checked before the lock and before any data is read.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Full);
            // Takes or checks the lock for the installation before the row is changed.
            await _wartungLockService.EnsureLockingAsync(adresse.AnlagenNr, adresse.Anlagenart);
            // A contact id of null, zero or below skips the check. A positive id that does not
            // exist throws AlvedorDataException before anything is written.
            await EnsureAnsprechpartnerExistsAsync(adresse.AnsprechpartnerId);

            // The lookup matches AnlagenNr and Id only, not Anlagenart. When adresse.Id is null or
            // unknown, no row matches and entity is null despite the null-forgiving operator,
            // which selects the insert branch below.
            WartungAdresszuordnungen entity = (await _ctx.WartungAdresszuordnungen
                                                          .Where(a => a.AnlagenNr == adresse.AnlagenNr)
                                                          .Where(a => a.Id == adresse.Id)
                                                          .FirstOrDefaultAsync())!;

            // The incoming DTO itself is changed: a missing role id becomes -1, so the later
            // Rolle.Id.Value reads cannot fail.
            if (!adresse.Rolle.Id.HasValue)
            {
                adresse.Rolle.Id = KeineRolleId;
            }

            if (entity == null)
            {
                // The installation kind picks the concrete row subclass. An unknown kind throws
                // AlvedorArgumentException before anything is added to the context.
                WartungAdresszuordnungen stub = adresse.Anlagenart switch
                {
                    Anlagenart.WartungsAnlage => new WartungAdresszuordnungenWartungAnlage(),
                    Anlagenart.Gruppenanlage => new WartungAdresszuordnungenGruppenanlage(),
                    Anlagenart.Rahmenanlage => new WartungAdresszuordnungenRahmenanlage(),
                    _ => throw new AlvedorArgumentException("Die angegebene Anlagenart ist ungültig.")
                };

                // Only number, address code, role and contact are set on the new row. The Id is
                // left for the database.
                stub.AnlagenNr = adresse.AnlagenNr;
                stub.AdrNrGes = adresse.Adresse.AdrNrGes;
                stub.RolleId = adresse.Rolle.Id.Value;
                stub.AnsprechpartnerId = adresse.AnsprechpartnerId;

                // The new row is saved at once, so that stub.Id holds the key assigned on save
                // when it is returned.
                _ctx.WartungAdresszuordnungen.Add(stub);
                await _ctx.SaveChangesAsync();

                return stub.Id;
            }
            else
            {
                // An existing row gets its address, kind, role and contact overwritten. AnlagenNr
                // is not touched, so the row stays with its installation.
                entity.AdrNrGes = adresse.Adresse.AdrNrGes;
                entity.Anlagenart = adresse.Anlagenart;
                entity.RolleId = adresse.Rolle.Id.Value;
                entity.AnsprechpartnerId = adresse.AnsprechpartnerId;

                await _ctx.SaveChangesAsync();

                return entity.Id;
            }
        }

        /// <summary>
        /// Speichert die StandardAdresszuordnung einer Anlage.
        /// !!! ACHTUNG: SaveAdressBenutzerZuordnungAsync() VERWENDEN, FALLS KEINE STANDARDROLLE VORLIEGT !!!
        /// </summary>
        /// <param name="adresskuerzel">Die Adresse.</param>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="adressart">Die Adressart.</param>
        /// <param name="ansprechpartnerId">AnspechpartnerId.</param>
        private async Task SaveAdressPrimaerZuordnungAsync(string adresskuerzel, Anlagenart anlagenart, string anlagenNr, WartungsadresseStandardrollen adressart, long? ansprechpartnerId)
        {
            // Writes one standard role's address code and contact into the installation row and
            // then propagates Rechnung, Anlage and Eigentuemer changes. Passing a null code clears
            // the role. ChangeAdresszuordnungAsync does this when it moves a primary to another
            // role.
            _logger.LogTrace(
                "{Method} ({adresskuerzel}, {anlagenart}, {anlagenNr}, {adressart}, {ansprechpartnerId})", nameof(SaveAdressPrimaerZuordnungAsync),
                adresskuerzel,
                anlagenart,
                anlagenNr,
                adressart,
                ansprechpartnerId);

            // Full rights, lock and contact check happen again even when the caller already
            // performed them, so each nested call is guarded on its own.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Full);
            await _wartungLockService.EnsureLockingAsync(anlagenNr, anlagenart);
            // A contact id of zero or below, or null, passes without a database query.
            await EnsureAnsprechpartnerExistsAsync(ansprechpartnerId);

            // Each helper only changes the tracked installation entity. An unknown kind matches no
            // case and changes nothing, yet the save and propagation below still run.
            switch (anlagenart)
            {
                case Anlagenart.WartungsAnlage:
                    await SaveAdressPrimaerZuordnungAnlageAsync(adresskuerzel, anlagenNr, adressart, ansprechpartnerId);

                    break;

                case Anlagenart.Gruppenanlage:
                    await SaveAdressPrimaerZuordnungGruppenanlageAsync(adresskuerzel, anlagenNr, adressart, ansprechpartnerId);

                    break;

                case Anlagenart.Rahmenanlage:
                    await SaveAdressPrimaerZuordnungRahmenanlageAsync(adresskuerzel, anlagenNr, adressart, ansprechpartnerId);

                    break;
            }

            // The save must come before propagation. AnlagenAdresseInAnlageZurueckschreibenAsync
            // reads the primary Anlage address through a fresh database projection, which would
            // otherwise still see the old code.
            await _ctx.SaveChangesAsync();

            // Only these three roles reach RegieWartung. Hausmeister, Hausverwaltung, Mieter,
            // Paechter and Leistungsempfaenger are stored on the installation only.
            switch (adressart)
            {
                case WartungsadresseStandardrollen.Rechnung:
                    // The null arguments mean keep the current value. A null adresskuerzel, such
                    // as when a role is cleared, therefore leaves the RegieWartung columns as they
                    // were.
                    await AdressenInVertraegeZurueckschreibenAsync(adresskuerzel, null, null, anlagenart, anlagenNr);

                    break;

                case WartungsadresseStandardrollen.Anlage:
                    // The Anlage code goes to the BauHrAdr column of the linked RegieWartung
                    // records.
                    await AdressenInVertraegeZurueckschreibenAsync(null, adresskuerzel, null, anlagenart, anlagenNr);
                    // Copies street, postcode and city of the new primary Anlage address into the
                    // installation row. For a Rahmenanlage this call writes nothing.
                    await AnlagenAdresseInAnlageZurueckschreibenAsync(anlagenart, anlagenNr);

                    break;

                case WartungsadresseStandardrollen.Eigentuemer:
                    // The Eigentuemer code goes to RechAdr, where it takes precedence over the
                    // Rechnung code in AdressenInVertraegeZurueckschreibenAsync.
                    await AdressenInVertraegeZurueckschreibenAsync(null, null, adresskuerzel, anlagenart, anlagenNr);

                    break;
            }
        }

        /// <summary>
        /// Prüft, ob ein Ansprechpartner in der Datenbank existiert, sofern eine id (ungleich 0 und nicht Null) übergeben wurde. Liegt kein 
        /// Datensatz mit dieser Id in der Datenbank, wird eine Exceptions geworfen.
        /// </summary>
        /// <param name="ansprechpartnerId">Die Id des Ansprechpartner.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception> 
        private async Task EnsureAnsprechpartnerExistsAsync(long? ansprechpartnerId)
        {
            // Logs 0 in place of a null id.
            _logger.LogTrace("{Method} ({ansprechpartnerId})", nameof(EnsureAnsprechpartnerExistsAsync), ansprechpartnerId ?? 0);

            // Null, zero and negative ids (KeineAnsprechpartnerId is -1) all count as no contact
            // and return without querying.
            if (ansprechpartnerId.GetValueOrDefault() <= 0)
            {
                // 0 bedeutet hier Kein Ansprechpartner (explizit)
                return;
            }

            // Throws AlvedorDataException when no contact has this id, so callers never store a
            // reference to a contact that is not there.
            if (await _ctx.AdrAnsprechpartner
                          .FirstOrDefaultAsync(a => a.AnsprechpartnerId == ansprechpartnerId) == null)
            {
                throw new AlvedorDataException($"Der Ansprechpartner mit der Id {ansprechpartnerId} existiert nicht.");
            }
        }

        /// <summary>
        /// Speichert die Standardzuordnung der Adresse zu einer Anlage.
        /// </summary>
        /// <param name="adresskuerzel">Der AdressKuerzel.</param>
        /// <param name="anlagenNr">Die Anlagennummer.</param>
        /// <param name="adressart">Die Rollenzuordnung.</param>
        /// <param name="ansprechpartnerid">AnspechpartnerId.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception>
        private async Task SaveAdressPrimaerZuordnungAnlageAsync(
            string adresskuerzel,
            string anlagenNr,
            WartungsadresseStandardrollen adressart,
            long? ansprechpartnerid)
        {
            // Loads the tracked installation row. Changes made here are not saved in this method;
            // SaveAdressPrimaerZuordnungAsync saves them afterwards.
            WartungAnlage? entity = await _ctx.WartungAnlagen
                                              .Where(a => a.AnlagenNr == anlagenNr)
                                              .FirstOrDefaultAsync();

            // An unknown installation number throws before any column is changed.
            if (entity == null)
            {
                throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            }

            // Each of the eight standard roles writes one address-code column and one contact
            // column. Hausverwaltung maps to the Hausverwalter columns. A role value outside these
            // cases changes nothing.
            switch (adressart)
            {
                case WartungsadresseStandardrollen.Anlage:
                    entity.AdresseAnlageKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdAnlage = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Eigentuemer:
                    entity.AdresseEigentuemerKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdEigentuemer = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Hausmeister:
                    entity.AdresseHausmeisterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdHausmeister = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Hausverwaltung:
                    entity.AdresseHausverwalterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdHausverwalter = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Mieter:
                    entity.AdresseMieterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdMieter = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Rechnung:
                    entity.AdresseRechnungKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdRechnung = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Paechter:
                    entity.AdressePaechterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdPaechter = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Leistungsempfaenger:
                    entity.AdresseLeistungsempfaengerKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdLeistungsempfaenger = ansprechpartnerid;

                    break;
            }
        }

        /// <summary>
        /// Speichert die Standardzuordnung der Adresse zu einer Anlage.
        /// </summary>
        /// <param name="adresskuerzel">Der AdressKuerzel.</param>
        /// <param name="anlagenNr">Die Anlagennummer.</param>
        /// <param name="adressart">Die Rollenzuordnung.</param>
        /// <param name="ansprechpartnerid">AnspechpartnerId.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception>
        private async Task SaveAdressPrimaerZuordnungGruppenanlageAsync(
            string adresskuerzel,
            string anlagenNr,
            WartungsadresseStandardrollen adressart,
            long? ansprechpartnerid)
        {
            // Same column mapping as for a WartungsAnlage, applied to a Gruppenanlage row. The
            // caller saves the changes.
            WartungGruppenanlage? entity = await _ctx.WartungGruppenanlagen
                                                     .Where(a => a.AnlagenNr == anlagenNr)
                                                     .FirstOrDefaultAsync();

            // A missing Gruppenanlage throws the same AlvedorDataException text used for the other
            // kinds.
            if (entity == null)
            {
                throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            }

            // Covers all eight standard roles, each writing its code and contact columns.
            switch (adressart)
            {
                case WartungsadresseStandardrollen.Anlage:
                    entity.AdresseAnlageKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdAnlage = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Eigentuemer:
                    entity.AdresseEigentuemerKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdEigentuemer = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Hausmeister:
                    entity.AdresseHausmeisterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdHausmeister = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Hausverwaltung:
                    entity.AdresseHausverwalterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdHausverwalter = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Mieter:
                    entity.AdresseMieterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdMieter = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Rechnung:
                    entity.AdresseRechnungKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdRechnung = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Paechter:
                    entity.AdressePaechterKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdPaechter = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Leistungsempfaenger:
                    entity.AdresseLeistungsempfaengerKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdLeistungsempfaenger = ansprechpartnerid;

                    break;
            }
        }

        /// <summary>
        /// Speichert die Standardzuordnung einer Adresse zu einer Anlage.
        /// </summary>
        /// <param name="adresskuerzel">Der AdressKuerzel.</param>
        /// <param name="anlagenNr">Die Anlagennummer.</param>
        /// <param name="adressart">Die Rollenzuordnung.</param>
        /// <param name="ansprechpartnerid">AnspechpartnerId.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception>
        private async Task SaveAdressPrimaerZuordnungRahmenanlageAsync(
            string adresskuerzel,
            string anlagenNr,
            WartungsadresseStandardrollen adressart,
            long? ansprechpartnerid)
        {
            // A Rahmenanlage row is loaded and tracked. Saving is left to
            // SaveAdressPrimaerZuordnungAsync.
            WartungRahmenanlage? entity = await _ctx.WartungRahmenanlagen
                                                    .Where(a => a.AnlagenNr == anlagenNr)
                                                    .FirstOrDefaultAsync();

            // An unknown installation number throws before any change.
            if (entity == null)
            {
                throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            }

            // Only Rechnung and Eigentuemer are handled for a Rahmenanlage. Any other role leaves
            // the row unchanged, but the caller still saves and runs propagation for that role.
            switch (adressart)
            {
                case WartungsadresseStandardrollen.Rechnung:
                    entity.AdresseRechnungKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdRechnung = ansprechpartnerid;

                    break;

                case WartungsadresseStandardrollen.Eigentuemer:
                    entity.AdresseEigentuemerKuerzel = adresskuerzel;
                    entity.AnsprechpartnerIdEigentuemer = ansprechpartnerid;

                    break;
            }
        }

        /// <summary>
        /// Löscht die Adresszuordnung eines Benutzers.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="id">Die Id der Adresszuordnung.</param>
        /// <exception cref="AlvedorDataException">Wenn die Zuordnung nicht existiert.</exception>
        /// <exception cref="AlvedorInvalidOperationException">Wenn die Zuordnung nicht gelöscht werden kann.</exception>
        public async Task DeleteAdressBenutzerZuordnungAsync(Anlagenart anlagenart, string anlagenNr, int id)
        {
            // Removes one user row. It is public and is also called by the promote paths in this
            // class, each time checking rights and lock again.
            _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr}, {id})", nameof(DeleteAdressBenutzerZuordnungAsync), anlagenart, anlagenNr, id);

            // Full rights and the lock are required before the row is even looked up.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Full);
            await _wartungLockService.EnsureLockingAsync(anlagenNr, anlagenart);

            // All three filters must match, so an id belonging to another installation or kind
            // counts as not found.
            WartungAdresszuordnungen? zuordnung = await _ctx.WartungAdresszuordnungen
                                                             .Where(a => a.AnlagenNr == anlagenNr)
                                                             .Where(a => a.Anlagenart == anlagenart)
                                                             .Where(a => a.Id == id)
                                                             .FirstOrDefaultAsync();

            // DbUpdateException from the save, for example when the database rejects the delete,
            // is rethrown as AlvedorInvalidOperationException with the original as inner
            // exception.
            try
            {
                // A missing row throws AlvedorDataException from inside the try block.
                if (zuordnung == null)
                {
                    throw new AlvedorDataException($"AdressBenutzerZuordnung mit der id {id} konnte nicht gefunden werden.");
                }

                // The row is removed and saved at once, so it is gone before callers such as
                // BenutzerZuordnungToPrimaerIfVorhandenAsync write the replacement primary.
                _ctx.WartungAdresszuordnungen.Remove(zuordnung);
                await _ctx.SaveChangesAsync();
            }
            catch (DbUpdateException ex)
            {
                throw new AlvedorInvalidOperationException($"AdressBenutzerZuordnung {id} kann nicht gelöscht werden.", ex);
            }
        }

        /// <summary>
        /// Löscht die StandardAdresszuordnung einer Anlage und übernimmt eine vorhandene Benutzerzuordnung dieser Rolle als Standardzuordnung.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="adressart">Die Standard-Rollenzuordnung.</param>
        /// <exception cref="AlvedorInvalidOperationException">Wenn die Standardzuordnung nicht gelöscht werden darf.</exception>
        public async Task DeleteAdressPrimaerZuordnungAsync(Anlagenart anlagenart, string anlagenNr, WartungsadresseStandardrollen adressart)
        {
            // Clears one standard role on the installation and promotes a matching user row, if
            // any.
            _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr}, {adressart})", nameof(DeleteAdressPrimaerZuordnungAsync), anlagenart, anlagenNr, adressart);

            // Anlage and Rechnung can never be cleared here. This check comes before the rights
            // check, so the exception is thrown even for callers without rights.
            if (adressart == WartungsadresseStandardrollen.Anlage || adressart == WartungsadresseStandardrollen.Rechnung)
            {
                throw new AlvedorInvalidOperationException($"AdressStandardZuordnung {adressart} darf nicht gelöscht werden.");
            }

            // Full rights and the lock are required before the installation row is touched.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Full);
            await _wartungLockService.EnsureLockingAsync(anlagenNr, anlagenart);

            // Each helper loads the installation, clears the role and saves on its own. An unknown
            // kind matches no case, and only the promotion below runs.
            switch (anlagenart)
            {
                case Anlagenart.Gruppenanlage:
                    await DeleteAdressPrimaerZuordnungGruppenanlageAsync(anlagenNr, adressart);

                    break;

                case Anlagenart.WartungsAnlage:
                    await DeleteAdressPrimaerZuordnungAnlageAsync(anlagenNr, adressart);

                    break;

                case Anlagenart.Rahmenanlage:
                    await DeleteAdressPrimaerZuordnungRahmenanlageAsync(anlagenNr, adressart);

                    break;
            }

            // The enum value is cast to int so it matches Rolle.Id of user rows. Example: clearing
            // Hausmeister on a WartungsAnlage that has a user row with the Hausmeister role id
            // deletes that row and writes its address and contact as the new Hausmeister primary.
            await BenutzerZuordnungToPrimaerIfVorhandenAsync(anlagenart, anlagenNr, (int)adressart);
        }

        /// <summary>
        /// Speichert die Benutzerzuordnung einer Adresse zu einer Anlage, sofern eine vorhanden ist.
        /// </summary>
        private async Task BenutzerZuordnungToPrimaerIfVorhandenAsync(Anlagenart anlagenart, string anlagenNr, int? rolleId)
        {
            // Finds the first user row whose role id equals rolleId. A null rolleId matches rows
            // whose Rolle.Id is null.
            DtoAdresszuordnung? primaer = await GetBenutzerZuordnungIfVorhandenAsync(anlagenart, anlagenNr, rolleId);

            // Without a row, or when the row has no Id, nothing happens and the role stays as it
            // is.
            if (primaer != null && primaer.Id != null)
            {
                // Address code and contact are copied out before the row is deleted.
                string adressKuerzel = primaer.Adresse.AdrNrGes;
                long? ansprechpartnerId = primaer.AnsprechpartnerId;
                // The row's role id is cast directly to a standard role. It is only meaningful
                // when the id is one of WartungsadresseStandardrollen, which callers pass in as
                // rolleId.
                WartungsadresseStandardrollen rolle = (WartungsadresseStandardrollen)primaer.Rolle.Id!.Value;

                // The row is deleted and saved first, and only then is the primary written. Each
                // step saves separately, so if the second step throws, the row is already gone.
                await DeleteAdressBenutzerZuordnungAsync(anlagenart, anlagenNr, (int)primaer.Id!);
                await SaveAdressPrimaerZuordnungAsync(adressKuerzel, anlagenart, anlagenNr, rolle, ansprechpartnerId);
            }
        }

        /// <summary>
        /// Speichert die Primaerzuordnung einer Adresse zu einer Anlage, sofern eine vorhanden ist.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="rolleId">Rolle</param>
        private async Task PrimaerZuordnungToBenutzerIfVorhandenAsync(Anlagenart anlagenart, string anlagenNr, int? rolleId)
        {
            // Copies the current primary of a role into a new user row. The primary itself is not
            // cleared here; callers overwrite it right after with the incoming address.
            DtoAdresszuordnung? primaer = await GetPrimaerZuordnungIfVorhandenAsync(anlagenart, anlagenNr, rolleId);

            // When the role has no primary, nothing is created.
            if (primaer != null && primaer.Rolle.Id.HasValue)
            {
                // The new DTO has no Id, so SaveAdressBenutzerZuordnungAsync inserts a row. Its
                // Rolle is a fresh copy, which keeps the role id check in that method from
                // altering the primary's DTO.
                await SaveAdressBenutzerZuordnungAsync(new DtoAdresszuordnung
                {
                    AnlagenNr = anlagenNr,
                    Adresse = primaer.Adresse,
                    Anlagenart = anlagenart,
                    AnsprechpartnerId = primaer.AnsprechpartnerId,
                    Ansprechpartner = primaer.Ansprechpartner,
                    Rolle = new DtoAdresszuordnungArt
                    {
                        Id = primaer.Rolle.Id,
                        Rolle = primaer.Rolle.Rolle,
                        StandardRolle = primaer.Rolle.StandardRolle
                    }
                });
            }
        }

        /// <summary>
        /// Durchläuft die angegebenen Änderungen, die für eine Adresszuordnung durchgeführt werden sollen.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="adresszuordnungId">Die id der Adresszuordnung, die geändert wird.</param>
        /// <param name="actions">Die Änderungsdaten.</param>
        public async Task ChangeAdresszuordnungAsync(Anlagenart anlagenart, string anlagenNr, int adresszuordnungId, IEnumerable<DtoAdresszuordnungChangeAction> actions)
        {
            // Rights and the lock are checked once for the whole batch. The helpers called below
            // check them again for each step.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Full);
            await _wartungLockService.EnsureLockingAsync(anlagenNr, anlagenart);

            // Actions run in order. Each pass reloads the row by adresszuordnungId, so a row
            // deleted or created by an earlier action changes what later actions see.
            foreach (var item in actions)
            {
                // Primary assignments have no row here, so a missing row is how an action is
                // recognised as targeting a primary.
                WartungAdresszuordnungen? entity = await _ctx.WartungAdresszuordnungen
                                                            .Where(z => z.AnlagenNr == anlagenNr)
                                                            .Where(z => z.Anlagenart == anlagenart)
                                                            .FirstOrDefaultAsync(z => z.Id == adresszuordnungId);

                // True when the id matches no user row of this installation and kind. The code
                // then treats the action as one on a primary assignment.
                bool neueAdresszuordnung = entity == null;

                switch (item.Typ)
                {
                    // On a primary this replaces the address and contact of the role named in
                    // Parameter.Rolle. On a user row only the address changes, and the contact
                    // changes only when a usable id is given.
                    case AdresszuordnungChangeTyp.Adresse:
                        if (neueAdresszuordnung)
                        {
                            // The role id must be set and must be a standard role value, because
                            // it is cast to the enum without a check.
                            await SaveAdressPrimaerZuordnungAsync(item.Parameter.AdrNrGes, anlagenart, anlagenNr, (WartungsadresseStandardrollen)item.Parameter.Rolle.Id!.Value, item.Parameter.AnsprechpartnerId);
                        }
                        else
                        {
                            // The new code is set on the tracked row and persisted by the save at
                            // the end of this pass.
                            entity.AdrNrGes = item.Parameter.AdrNrGes;

                            // Null or -1 keep the current contact. Zero passes this check,
                            // EnsureAnsprechpartnerExistsAsync skips it, and 0 is stored.
                            if (item.Parameter.AnsprechpartnerId != null && item.Parameter.AnsprechpartnerId != KeineAnsprechpartnerId)
                            {
                                await EnsureAnsprechpartnerExistsAsync(item.Parameter.AnsprechpartnerId);
                                entity.AnsprechpartnerId = item.Parameter.AnsprechpartnerId;
                            }
                        }

                        break;

                    // For a primary, the role change takes five steps: find the primary of the
                    // previous role, clear it, promote a user row of the previous role, demote the
                    // current primary of the new role, then write the saved address into the new
                    // role.
                    case AdresszuordnungChangeTyp.Rolle:
                        if (neueAdresszuordnung)
                        {
                            // Looks up the primary by the previous role. A null RollePrevious
                            // yields a null role id, which matches no primary and leads to the
                            // exception below.
                            DtoAdresszuordnung? primaer = await GetPrimaerZuordnungIfVorhandenAsync(
                                                                                                    anlagenart,
                                                                                                    anlagenNr,
                                                                                                    item.Parameter.RollePrevious?.Id);

                            // Without a primary for the previous role there is nothing to move, so
                            // this throws AlvedorInvalidOperationException.
                            if (primaer == null || primaer.Rolle.Id == null)
                            {
                                throw new AlvedorInvalidOperationException(
                                    "Fehler beim Ändern der Adresszuordnung: Es ist keine primäre Adresszuordnung mit dieser Rolle definiert.");
                            }

                            // Address code and contact are kept before the previous role's columns
                            // are cleared.
                            string adressKuerzel = primaer.Adresse.AdrNrGes;
                            long? ansprechpartnerId = primaer.AnsprechpartnerId;

                            // A null code and null contact clear the previous role. Propagation
                            // then keeps the RegieWartung values, and for the Anlage role it sets
                            // street, postcode and city to empty strings, because no Anlage
                            // primary is left.
                            await SaveAdressPrimaerZuordnungAsync(null!, anlagenart, anlagenNr, (WartungsadresseStandardrollen)primaer.Rolle.Id.Value, null);

                            // If a user row holds the previous role, it fills the slot that was
                            // just cleared.
                            await BenutzerZuordnungToPrimaerIfVorhandenAsync(
                                                                              anlagenart,
                                                                              anlagenNr,
                                                                              item.Parameter.RollePrevious?.Id);

                            // An existing primary of the new role is kept as a user row before it
                            // is overwritten.
                            await PrimaerZuordnungToBenutzerIfVorhandenAsync(anlagenart, anlagenNr, item.Parameter.Rolle.Id);
                            // Example: primary Mieter A moves to Eigentuemer, where B is primary
                            // and user row C has the Mieter role. Mieter is cleared, C becomes the
                            // Mieter primary and its row is deleted, B is copied into a new
                            // Eigentuemer user row, and A becomes the Eigentuemer primary.
                            await SaveAdressPrimaerZuordnungAsync(adressKuerzel, anlagenart, anlagenNr, (WartungsadresseStandardrollen)item.Parameter.Rolle.Id!.Value, ansprechpartnerId);
                        }
                        else
                        {
                            // Prüfen, ob es für die neue Rolle bereits eine Primaerzuordnung gibt.
                            DtoAdresszuordnung? primaer = await GetPrimaerZuordnungIfVorhandenAsync(
                                                                                                    anlagenart,
                                                                                                    anlagenNr,
                                                                                                    item.Parameter.Rolle.Id);

                            // A user row moved to a standard role that has no primary yet becomes
                            // that primary. In every other case, including a standard role that
                            // already has a primary, only RolleId changes and the row stays a user
                            // assignment.
                            if (item.Parameter.Rolle.StandardRolle && (primaer == null || primaer.Rolle.Id == null))
                            {
                                // Benutzerzuordnung in Primaerzuordnung speichern
                                string adressKuerzel = entity.AdrNrGes;
                                // The row's address and contact are copied before the row is
                                // deleted.
                                long? ansprechpartnerId = entity.AnsprechpartnerId;

                                // The row is deleted before the primary is written, so the same
                                // address does not appear twice in later loads.
                                await DeleteAdressBenutzerZuordnungAsync(anlagenart, anlagenNr, adresszuordnungId);

                                await SaveAdressPrimaerZuordnungAsync(
                                                                       adressKuerzel,
                                                                       anlagenart,
                                                                       anlagenNr,
                                                                       (WartungsadresseStandardrollen)item.Parameter.Rolle.Id!.Value,
                                                                       ansprechpartnerId);
                            }
                            else
                            {
                                // A null role id is stored as -1. The change is saved at the end
                                // of this pass.
                                entity.RolleId = item.Parameter.Rolle.Id ?? KeineRolleId;
                            }
                        }

                        break;

                    // Makes an existing user row the primary of its role. Nothing happens when the
                    // row is missing or when its RolleId is not a defined standard role value,
                    // such as -1.
                    case AdresszuordnungChangeTyp.Primaer:
                        if (!neueAdresszuordnung && Enum.IsDefined(typeof(WartungsadresseStandardrollen), entity.RolleId))
                        {
                            // All values are read from the tracked row before it is deleted.
                            int rolleId = entity.RolleId;
                            string adressKuerzel = entity.AdrNrGes;
                            long? ansprechpartnerId = entity.AnsprechpartnerId;
                            WartungsadresseStandardrollen rolle = (WartungsadresseStandardrollen)rolleId;

                            // The order matters: the row is deleted, then the current primary of
                            // the role is copied to a user row, then the row's address overwrites
                            // the primary. Example: user row Hausmeister X over primary Y ends
                            // with primary X and user row Y.
                            await DeleteAdressBenutzerZuordnungAsync(anlagenart, anlagenNr, adresszuordnungId);
                            await PrimaerZuordnungToBenutzerIfVorhandenAsync(anlagenart, anlagenNr, rolleId);
                            await SaveAdressPrimaerZuordnungAsync(adressKuerzel, anlagenart, anlagenNr, rolle, ansprechpartnerId);
                        }

                        break;

                    // Creates a new assignment from Parameter.ZuordnungNeuanlage, as a primary or
                    // a user row.
                    case AdresszuordnungChangeTyp.Neuanlage:
                        DtoAdresszuordnung? neu = item.Parameter.ZuordnungNeuanlage;

                        // A missing payload throws AlvedorArgumentException before anything is
                        // written.
                        if (neu == null)
                        {
                            throw new AlvedorArgumentException("Fehler beim Anlegen der Adresszuordnung: Der Parameter ZuordnungNeuanlage darf nicht NULL sein.");
                        }

                        // Checks whether the new assignment's role already has a primary.
                        DtoAdresszuordnung? primaerZuordnung = await GetPrimaerZuordnungIfVorhandenAsync(anlagenart, anlagenNr, neu.Rolle.Id);

                        // A standard role without a primary becomes the primary directly.
                        // Otherwise, including all non-standard roles, a user row is inserted.
                        if (neu.Rolle.StandardRolle && (primaerZuordnung == null || primaerZuordnung.Rolle.Id == null))
                        {
                            await SaveAdressPrimaerZuordnungAsync(neu.Adresse.AdrNrGes, anlagenart, anlagenNr, (WartungsadresseStandardrollen)neu.Rolle.Id!.Value, neu.AnsprechpartnerId);
                        }
                        else
                        {
                            // adresszuordnungId is replaced with the new row's id, so later
                            // actions in the same batch act on the new row. When a primary is
                            // written instead, the id stays unchanged.
                            adresszuordnungId = await SaveAdressBenutzerZuordnungAsync(neu);
                        }

                        break;
                }

                // Saved after every action. This is what persists the direct edits on the tracked
                // row (AdrNrGes, AnsprechpartnerId, RolleId), which no helper saves.
                await _ctx.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Liest eine vorhandene Primaerzuordnung.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="rolleId">Rolle</param>
        /// <returns>Die Zuordnung</returns>
        private async Task<DtoAdresszuordnung> GetPrimaerZuordnungIfVorhandenAsync(Anlagenart anlagenart, string anlagenNr, int? rolleId)
        {
            // Builds the full list of primaries from the installation row. This also checks the
            // read right and yields an empty list for an unknown installation.
            var adressen = await LoadStandardAdresszuordnungAsync(anlagenart, anlagenNr);

            // Every entry from CreateAdresszuordnung has Primaer and StandardRolle set, so in
            // effect only the role id decides. A null rolleId never matches. The declared return
            // type is non-nullable, yet null comes back when nothing matches.
            return adressen.FirstOrDefault(z => z.Primaer && z.Rolle.StandardRolle && z.Rolle.Id == rolleId);
        }

        /// <summary>
        /// Liest eine vorhandene Benutzerzuordnung
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">Die AnlagenNr.</param>
        /// <param name="rolleId">Rolle</param>
        /// <returns>Die Zuordnung</returns>
        private async Task<DtoAdresszuordnung> GetBenutzerZuordnungIfVorhandenAsync(Anlagenart anlagenart, string anlagenNr, int? rolleId)
        {
            // The same mapping as in LoadAdresszuordnungAsync, so the rows are shaped the same way
            // as in the loaded list.
            IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
                                                                                {
                                                                                    cfg.MapAdresse<DtoAdresse>();
                                                                                    cfg.MapAnsprechpartner();
                                                                                    cfg.CreateMap<WartungAdresszuordnungen, DtoAdresszuordnung>();
                                                                                    cfg.CreateMap<WartungAdresszuordnungArten, DtoAdresszuordnungArt>();
                                                                                });

            // All rows of the installation are loaded and then filtered in memory. Unlike the
            // other read paths, no rights check is made here.
            var adressen = await _ctx.WartungAdresszuordnungen
                                      .Where(z => z.AnlagenNr == anlagenNr && z.Anlagenart == anlagenart)
                                      .ProjectTo<DtoAdresszuordnung>(mapper)
                                      .ToListAsync();

            // Takes the first projected row not flagged Primaer whose role id equals rolleId. A
            // null rolleId matches rows without a role id.
            return adressen.FirstOrDefault(z => !z.Primaer && z.Rolle.Id == rolleId);
        }

        /// <summary>
        /// Löscht die StandardAdresszuordnung einer Anlage.
        /// </summary>
        /// <param name="anlagenNr">Die Anlagennummer.</param>
        /// <param name="adressart">Die Standard-Rollenzuordnung.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception>
        private async Task DeleteAdressPrimaerZuordnungAnlageAsync(string anlagenNr, WartungsadresseStandardrollen adressart)
        {
            // Loads the tracked installation row for clearing a role.
            WartungAnlage? entity = await _ctx.WartungAnlagen
                                              .Where(a => a.AnlagenNr == anlagenNr)
                                              .FirstOrDefaultAsync();

            // A missing installation throws before the role is cleared.
            if (entity == null)
            {
                throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            }

            // Only the address-code column is set to null. The matching contact-id column keeps
            // its value.
            SetEntityAdressKuerzelEmpty(adressart, entity);

            // Saved immediately, so the following promotion in DeleteAdressPrimaerZuordnungAsync
            // reads the cleared state.
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Löscht die Standardzuordnung der Adresse zu einer Anlage.
        /// </summary>
        /// <param name="anlagenNr">Die Anlagennummer.</param>
        /// <param name="adressart">Die Standard-Rollenzuordnung.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception>
        private async Task DeleteAdressPrimaerZuordnungGruppenanlageAsync(string anlagenNr, WartungsadresseStandardrollen adressart)
        {
            // Same as for a WartungsAnlage, applied to a Gruppenanlage row.
            WartungGruppenanlage? entity = await _ctx.WartungGruppenanlagen
                                                     .Where(a => a.AnlagenNr == anlagenNr)
                                                     .FirstOrDefaultAsync();

            // A missing Gruppenanlage throws before the role is cleared.
            if (entity == null)
            {
                throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            }

            // Clears the code column only; the contact id stays.
            SetEntityAdressKuerzelEmpty(adressart, entity);

            // Saved before the caller promotes a user row.
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Löscht die Standardzuordnung der Adresse zu einer Rahmenanlage.
        /// </summary>
        /// <param name="anlagenNr">Die Anlagennummer.</param>
        /// <param name="adressart">Die Standard-Rollenzuordnung.</param>
        /// <exception cref="AlvedorDataException">Datenbankfehler.</exception>
        private async Task DeleteAdressPrimaerZuordnungRahmenanlageAsync(string anlagenNr, WartungsadresseStandardrollen adressart)
        {
            // Loads the tracked Rahmenanlage row.
            WartungRahmenanlage? entity = await _ctx.WartungRahmenanlagen
                                                    .Where(a => a.AnlagenNr == anlagenNr)
                                                    .FirstOrDefaultAsync();

            // A missing Rahmenanlage throws AlvedorDataException.
            if (entity == null)
            {
                throw new AlvedorDataException($"Gewählte Anlage \"{anlagenNr}\" exisitert nicht.");
            }

            // Eigentuemer is the only role cleared for a Rahmenanlage. Anlage and Rechnung were
            // already rejected by the caller, and any other role leaves the row unchanged while
            // the caller still runs the promotion.
            if (adressart == WartungsadresseStandardrollen.Eigentuemer)
            {
                entity.AdresseEigentuemerKuerzel = null;
            }

            // Saved even when nothing changed. The cost is a tracked save with no pending edits.
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Turns the installation row's role columns into a list of primary assignments, one per
        /// role whose address is set.
        /// </summary>
        private async Task<IEnumerable<DtoAdresszuordnung>> LoadStandardAdresszuordnungAsync(Anlagenart anlagenart, string anlagenNr)
        {
            _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr})", nameof(LoadStandardAdresszuordnungAsync), anlagenart, anlagenNr);

            // Read-only rights are required here as well, so every write path that looks up
            // primaries also passes this check.
            await _rechtService.EnsureZugriffAsync(Recht.GLOOB__TAB39_Wartungsverwaltung, RechtLevel.Readonly);

            // Each of the three installation types maps onto the same DtoAnlagenAdressen shape, so
            // the checks below work for every kind.
            IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
                                                                                {
                                                                                    cfg.MapAdresse<DtoAdresse>();
                                                                                    cfg.MapAnsprechpartner();
                                                                                    cfg.CreateMap<WartungAnlage, DtoAnlagenAdressen>();
                                                                                    cfg.CreateMap<WartungGruppenanlage, DtoAnlagenAdressen>();
                                                                                    cfg.CreateMap<WartungRahmenanlage, DtoAnlagenAdressen>();
                                                                                });

            // The list stays empty when the kind is unknown or the installation does not exist.
            var anlagenadressenfuerart = new List<DtoAdresszuordnung>();

            DtoAnlagenAdressen? anlagenAdressen = null;

            // Exactly one kind is queried. Any other Anlagenart leaves anlagenAdressen null.
            switch (anlagenart)
            {
                case Anlagenart.WartungsAnlage:
                    anlagenAdressen = await _ctx.WartungAnlagen
                                                .Where(a => a.AnlagenNr == anlagenNr)
                                                .ProjectTo<DtoAnlagenAdressen>(mapper)
                                                .FirstOrDefaultAsync();

                    break;

                case Anlagenart.Gruppenanlage:
                    anlagenAdressen = await _ctx.WartungGruppenanlagen
                                                .Where(a => a.AnlagenNr == anlagenNr)
                                                .ProjectTo<DtoAnlagenAdressen>(mapper)
                                                .FirstOrDefaultAsync();

                    break;

                case Anlagenart.Rahmenanlage:
                    anlagenAdressen = await _ctx.WartungRahmenanlagen
                                                .Where(a => a.AnlagenNr == anlagenNr)
                                                .ProjectTo<DtoAnlagenAdressen>(mapper)
                                                .FirstOrDefaultAsync();

                    break;
            }

            // Each set address produces one primary in a fixed order. Roles whose address is null
            // are skipped, and each entry carries that role's contact id and contact.
            if (anlagenAdressen?.AdresseAnlage != null)
            {
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Anlage, anlagenAdressen.AdresseAnlage, anlagenAdressen.AnsprechpartnerIdAnlage, anlagenAdressen.AnsprechpartnerAnlage));
            }

            if (anlagenAdressen?.AdresseHausmeister != null)
            {
                // Hausmeister entry, built from the Hausmeister address and contact columns.
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Hausmeister, anlagenAdressen.AdresseHausmeister, anlagenAdressen.AnsprechpartnerIdHausmeister, anlagenAdressen.AnsprechpartnerHausmeister));
            }

            if (anlagenAdressen?.AdresseHausverwalter != null)
            {
                // The Hausverwaltung role is built from the Hausverwalter address and contact
                // fields.
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Hausverwaltung, anlagenAdressen.AdresseHausverwalter, anlagenAdressen.AnsprechpartnerIdHausverwalter, anlagenAdressen.AnsprechpartnerHausverwalter));
            }

            if (anlagenAdressen?.AdresseMieter != null)
            {
                // Mieter entry, built the same way as the others.
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Mieter, anlagenAdressen.AdresseMieter, anlagenAdressen.AnsprechpartnerIdMieter, anlagenAdressen.AnsprechpartnerMieter));
            }

            if (anlagenAdressen?.AdressePaechter != null)
            {
                // Built in two steps, but with the same result as the other roles.
                DtoAdresszuordnung zuordnung = CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Paechter, anlagenAdressen.AdressePaechter, anlagenAdressen.AnsprechpartnerIdPaechter, anlagenAdressen.AnsprechpartnerPaechter);
                anlagenadressenfuerart.Add(zuordnung);
            }

            if (anlagenAdressen?.AdresseLeistungsempfaenger != null)
            {
                // Leistungsempfaenger entry, built from its own address and contact columns.
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Leistungsempfaenger, anlagenAdressen.AdresseLeistungsempfaenger, anlagenAdressen.AnsprechpartnerIdLeistungsempfaenger, anlagenAdressen.AnsprechpartnerLeistungsempfaenger));
            }

            if (anlagenAdressen?.AdresseEigentuemer != null)
            {
                // Eigentuemer appears after the other tenant-side roles and before Rechnung.
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Eigentuemer, anlagenAdressen.AdresseEigentuemer, anlagenAdressen.AnsprechpartnerIdEigentuemer, anlagenAdressen.AnsprechpartnerEigentuemer));
            }

            if (anlagenAdressen?.AdresseRechnung != null)
            {
                // Rechnung comes last, so in the loaded list it is the final primary before the
                // user rows.
                anlagenadressenfuerart.Add(CreateAdresszuordnung(anlagenart, anlagenNr, WartungsadresseStandardrollen.Rechnung, anlagenAdressen.AdresseRechnung, anlagenAdressen.AnsprechpartnerIdRechnung, anlagenAdressen.AnsprechpartnerRechnung));
            }

            return anlagenadressenfuerart;
        }

        /// <summary>
        /// Erstellt eine Adresszuordnung.
        /// </summary>
        /// <param name="anlagenart">Art der Anlage.</param>
        /// <param name="anlagenNr">Nummer der Anlage.</param>
        /// <param name="standardrolle">Standardrolle</param>
        /// <param name="adresse">Adresse</param>
        /// <param name="ansprechpartnerId">Id des Ansprechpartner, wenn einer vorhanden.</param>
        /// <returns>Die Adresszuordnung</returns>
        private static DtoAdresszuordnung CreateAdresszuordnung(
            Anlagenart anlagenart,
            string anlagenNr,
            WartungsadresseStandardrollen standardrolle,
            DtoAdresse? adresse,
            long? ansprechpartnerId,
            DtoAnsprechpartnerBase? ansprechpartner)
        {
            // Id stays unset, which is how primaries differ from user rows. Primaer and
            // StandardRolle are always true. Example: Hausmeister gives Rolle.Id
            // (int)WartungsadresseStandardrollen.Hausmeister and the label "Hausmeister". An
            // undefined role makes GetRollenbezeichnung throw AlvedorArgumentException.
            return new DtoAdresszuordnung
            {
                AnlagenNr = anlagenNr,
                Adresse = adresse,
                Anlagenart = anlagenart,
                Primaer = true,
                AnsprechpartnerId = ansprechpartnerId,
                Ansprechpartner = ansprechpartner,
                Rolle = new DtoAdresszuordnungArt
                {
                    Id = (int)standardrolle,
                    Rolle = GetRollenbezeichnung(standardrolle),
                    StandardRolle = true
                }
            };
        }

        /// <summary>
        /// Ermittelt die Rollenbezeichnung.
        /// </summary>
        /// <param name="rolle">Die Standardrolle.</param>
        /// <returns>Die Rollenbezeichnung</returns>
        /// <exception cref="AlvedorArgumentException">Wenn die Standardrolle ungültig ist.</exception>
        private static string GetRollenbezeichnung(

            WartungsadresseStandardrollen rolle) => rolle switch
            {
                WartungsadresseStandardrollen.Rechnung => AdressRolleRechnungBezeichnung,
                WartungsadresseStandardrollen.Hausmeister => AdressRolleHausmeisterBezeichnung,
                WartungsadresseStandardrollen.Anlage => AdressRolleAnlageBezeichnung,
                WartungsadresseStandardrollen.Hausverwaltung => AdressRolleHausverwaltungBezeichnung,
                WartungsadresseStandardrollen.Paechter => AdressRollePaechterBezeichnung,
                WartungsadresseStandardrollen.Mieter => AdressRolleMieterBezeichnung,
                WartungsadresseStandardrollen.Eigentuemer => AdressRolleEigentuemerBezeichnung,
                WartungsadresseStandardrollen.Leistungsempfaenger => AdressRolleLeistungsempfaengerBezeichnung,
                _ => throw new AlvedorArgumentException($"{nameof(WartungsadresseStandardrollen)} \"{rolle}\"ist nicht definiert.", nameof(rolle)),
            };

        /// <summary>
        /// Löscht eine StandardZuordnung.
        /// </summary>
        /// <param name="adressart">Die Adressart.</param>
        /// <param name="entity">Die Anlage.</param>
        private void SetEntityAdressKuerzelEmpty(WartungsadresseStandardrollen adressart, PhysicalAnlageBase entity)
        {
            // Works on the PhysicalAnlageBase base type that both WartungAnlage and
            // WartungGruppenanlage are passed as. Only the code column of the given role is set to
            // null; contact columns keep their values, and a role outside these cases changes
            // nothing.
            switch (adressart)
            {
                case WartungsadresseStandardrollen.Anlage:
                    entity.AdresseAnlageKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Eigentuemer:
                    entity.AdresseEigentuemerKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Hausmeister:
                    entity.AdresseHausmeisterKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Hausverwaltung:
                    entity.AdresseHausverwalterKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Mieter:
                    entity.AdresseMieterKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Paechter:
                    entity.AdressePaechterKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Rechnung:
                    entity.AdresseRechnungKuerzel = null;

                    break;

                case WartungsadresseStandardrollen.Leistungsempfaenger:
                    entity.AdresseLeistungsempfaengerKuerzel = null;

                    break;
            }
        }

        /// <summary>
        /// Schreibt die Adresse einer Anlage in alle Wartungsverträge dieser Anlage zurück. (wird beim Speichern einer Primäradresse aufgerufen)
        /// </summary>
        /// <param name="adressKuerzelRechnung">Adresskürzel für die Spalten ProjAdr und RechAdr.</param>
        /// <param name="adressKuerzelAnlage">AdressKürzel.</param>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">AnlagenNr.</param>
        public async Task AdressenInVertraegeZurueckschreibenAsync(string adressKuerzelRechnung, string adressKuerzelAnlage, string adressKuerzelEigentuemer, Anlagenart anlagenart, string anlagenNr)
        {
            // Public and also called after primary saves. A null code argument means that column
            // keeps its current value in every record.
            _logger.LogTrace(
                "{Method} ({adressKuerzelRechnung}, {adressKuerzelAnlage}, {adressKuerzelEigentuemer}, {anlagenart}, {anlagenNr})", nameof(AdressenInVertraegeZurueckschreibenAsync), adressKuerzelRechnung, adressKuerzelAnlage, adressKuerzelEigentuemer, anlagenart, anlagenNr);
            
            // Collects the ids of all contracts for this installation. Both kind values are
            // compared as int.
            List<int> vertraegeIds = await _ctx.WartungVertraege
                                               .Where(v => (int)v.Anlagenart == (int)anlagenart && v.AnlagenNummer == anlagenNr)
                                               .Select(v => v.Id)
                                               .ToListAsync();

            (await _ctx.RegieWartung
                       .Where(r => (int?)r.Herkunft == (int?)Herkunft.Wartung)
                       .Where(r => r.HerkunftId != null &&
                                   vertraegeIds.Contains(r.HerkunftId.GetValueOrDefault()))
                       .ToListAsync()).ForEach(a =>
                                                       {
                                                           // ProjAdr takes only the Rechnung code.
                                                           a.ProjAdr = adressKuerzelRechnung ?? a.ProjAdr;
                                                           // RechAdr prefers the Eigentuemer code and falls
                                                           // back to the Rechnung code. Example: ("R1", null,
                                                           // null) sets ProjAdr and RechAdr to R1, while (null,
                                                           // null, "E1") sets only RechAdr to E1.
                                                           a.RechAdr = adressKuerzelEigentuemer ?? adressKuerzelRechnung ?? a.RechAdr;
                                                           // BauHrAdr takes only the Anlage code.
                                                           a.BauHrAdr = adressKuerzelAnlage ?? a.BauHrAdr;
                                                       });

            // The changed RegieWartung records are saved here, together with any other pending
            // changes in the shared context.
            await _ctx.SaveChangesAsync();
        }

        /// <summary>
        /// Schreibt die primaere Anlagenadresse in die Anlagetabelle zurueck.
        /// </summary>
        /// <param name="anlagenart">Typ der Anlage.</param>
        /// <param name="anlagenNr">AnlagenNr.</param>
        private async Task AnlagenAdresseInAnlageZurueckschreibenAsync(Anlagenart anlagenart, string anlagenNr)
        {
            // Copies street, postcode and city of the primary Anlage address into the installation
            // row.
            _logger.LogTrace("{Method} ({anlagenart}, {anlagenNr})", nameof(AnlagenAdresseInAnlageZurueckschreibenAsync), anlagenart, anlagenNr);

            PhysicalAnlageBase? entity = null;

            // Only Gruppenanlage and WartungsAnlage are handled. For a Rahmenanlage or any other
            // kind, entity stays null and nothing is written.
            switch (anlagenart)
            {
                case Anlagenart.Gruppenanlage:
                    entity = await _ctx.WartungGruppenanlagen
                                       .Where(a => a.AnlagenNr == anlagenNr)
                                       .FirstOrDefaultAsync();

                    break;

                case Anlagenart.WartungsAnlage:
                    entity = await _ctx.WartungAnlagen
                                       .Where(a => a.AnlagenNr == anlagenNr)
                                       .FirstOrDefaultAsync();

                    break;
            }

            if (entity != null)
            {
                // The primary Anlage address is read with a fresh projection from the database, so
                // it reflects the save in SaveAdressPrimaerZuordnungAsync, or nothing when the
                // role was cleared.
                DtoAdresse? adresse = (await GetPrimaerZuordnungIfVorhandenAsync(anlagenart, anlagenNr, (int)WartungsadresseStandardrollen.Anlage))?.Adresse;

                // Without an Anlage primary, all three fields become empty strings rather than
                // null.
                entity.AnlagenStrasse = adresse?.Strasse ?? string.Empty;
                entity.AnlagenPlz = adresse?.Ort.Plz ?? string.Empty;
                entity.AnlagenStadt = adresse?.Ort.Ort ?? string.Empty;

                // Persists the three address fields on the tracked installation row.
                await _ctx.SaveChangesAsync();
            }
        }
    }
}
