/*
 * Fills in missing coordinates for the addresses of a list of mobile-fitter orders, and also holds
 * label lookups, AutoMapper setup and persistence of storage booking positions.
 * PatchGeolocationAsync takes the addresses whose Latitude and Longitude are both 0, asks the
 * geocoding service for each one and writes the result onto the address DTO, which
 * UpdateGeoLocationAdresseAsync then saves through the EF context. When geocoding fails,
 * SetInvalidGeolocations and GetInvalideAuftraege reset coordinates and set a status code on the
 * affected DTOs, in memory only. AddPositionLagerbuchungAsync and UpdatePositionLagerbuchungAsync
 * create or change a MontJournPosLager row and return its Id after saving.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Enums.GeoLocation;
using Alvedor.Api.Service.Services.GeoLocation.Contracts;
using Alvedor.Api.Service.Services.GeoLocation.Exceptions;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;


namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    /// <inheritdoc cref="Alvedor.Api.Service.Services.MobilerMonteur.Contracts.IMobilerMonteurService"/>
    internal partial class MobilerMonteurService : Alvedor.Api.Service.Services.MobilerMonteur.Contracts.IMobilerMonteurService
    {
        /// <summary>
        /// Erstellt die Geolocation für alle Aufträge
        /// Ermittelt die Adressen für die die Geolocation ermittelt werden soll
        /// ermittelt die Geolocation für die Adressen
        /// aktuallisiert die Geolocation für die Adressen in der Datenbank
        /// </summary>
        /// <param name="auftraege">Die Liste der Aufträge für die die Geolocation ermittelt werden soll</param>
        private async Task PatchGeolocationAsync(IEnumerable<DtoMobilerMonteurAuftragInfo> auftraege)
        {
            // Materialized once because the orders are enumerated several times: for logging, for
            // filtering and again when failures are marked.
            var listAuftraege = auftraege.ToList();
            
            _logger.LogTrace("{Method} ({auftraege})", nameof(PatchGeolocationAsync), listAuftraege.Select(a => a.MontageauftragNummer));


            // Several orders can reference the same address, so Distinct limits the lookups to one
            // per distinct address. Coordinates written to an address object are seen by every
            // order that holds that same instance.
            var adressenOhneGeolocation = AuftraegeOhneGeolocation(listAuftraege)
                .Select(a => a.Adresse).Distinct().ToList();

            // The filter is evaluated lazily during the loop. An address that an earlier iteration
            // marked with a status other than Ok is therefore skipped, and so is any address
            // without a street.
            foreach (var adresse in adressenOhneGeolocation.Where(adresse => adresse is { Strasse: not null } && adresse.GeoCodingStatusCodes == GeoCodingStatusCodes.Ok))
            {
                try
                {
                    if (adresse?.Strasse == null)
                    {
                        continue;
                    }
                    // Only street and place are sent. A failure here skips the writes and the save
                    // below for this address.
                    var dtoGeoLocation = await _geoCodingService.GetCoordinatesFromAddressAsync(adresse.Strasse, adresse.Ort);
                    adresse.Latitude = dtoGeoLocation.Latitude;
                    adresse.Longitude = dtoGeoLocation.Longitude;
                    // Saves right away for each address. Errors inside the save are logged there
                    // and not rethrown, so the catch blocks below never see them.
                    await UpdateGeoLocationAdresseAsync(adresse);
                }
                catch (AlvedorServerConfigurationException)
                {
                    // A configuration error ends the whole run. It resets the coordinates of every
                    // order in the list to 0, including addresses already geocoded and saved
                    // earlier in this loop, and marks them RequestDenied in memory.
                    SetInvalidGeolocations(listAuftraege, GeoCodingStatusCodes.RequestDenied);
                    return;
                }
                catch (AlvedorDataGoogleException geoEx)
                {
                    // Marks only the orders whose address has this AdrNrGes and still has 0/0,
                    // using the status code from the exception. The loop then continues with the
                    // next address.
                    if (adresse != null)
                        SetInvalidGeolocations(GetInvalideAuftraege(listAuftraege, adresse.AdrNrGes), geoEx.StatusCode);
                }
                catch (Exception ex)
                {
                    if (adresse != null)
                        SetInvalidGeolocations(GetInvalideAuftraege(listAuftraege, adresse.AdrNrGes), GeoCodingStatusCodes.UnknownError);
                    // Only the message is logged, not the stack trace.
                    _logger.LogError(ex.Message);
                }
            }
        }
        
        /// <summary>
        /// Ermittelt die Aufträge auf Basis der übergebenen Liste, deren Adresse keine Geolocation (Latitude und Longitude 0) hat.
        /// </summary>
        /// <param name="auftraege"></param>
        private static IEnumerable<DtoMobilerMonteurAuftragInfo> AuftraegeOhneGeolocation(IEnumerable<DtoMobilerMonteurAuftragInfo> auftraege)
        {
            // The property pattern fails on a null Adresse, so orders without an address are never
            // returned. The comparison is exact, so a real coordinate of exactly 0/0 also counts
            // as missing.
            return auftraege.Where(a => a.Adresse is { Latitude: 0, Longitude: 0 });
        }

        /// <summary>
        /// Setzt die Geolocations für die Adressen der übergebenen Aufträge zurück
        /// </summary>
        /// <param name="auftraege">Die Liste der Aufträge deren Geolocation gesetzt werden soll</param>
        /// <param name="statusCode">Der Code mit dem die Geolocation geupdatet werden soll</param>
        private static void SetInvalidGeolocations(IEnumerable<DtoMobilerMonteurAuftragInfo> auftraege, GeoCodingStatusCodes statusCode)
        {
            foreach (var auftrag in auftraege)
            {
                // Orders without an address have nothing to reset and are skipped.
                if (auftrag.Adresse == null) continue;
                
                // Coordinates go back to 0 so that AuftraegeOhneGeolocation treats the address as
                // missing again.
                auftrag.Adresse.Latitude = 0;
                auftrag.Adresse.Longitude = 0;
                auftrag.Adresse.GeoCodingStatusCodes = statusCode;
            }
        }

        /// <summary>
        /// Ermittelt die Liste der Aufträge die ungültige Geolocations haben
        /// </summary>
        /// <param name="auftraege">Die Liste der Aufträge aus der die ungültigen Aufträge ermittelt werden sollen.</param>
        /// <param name="adresskuerzel">Im Kuzelformat (PLZ-Ort-Strasse)</param>
        private static List<DtoMobilerMonteurAuftragInfo> GetInvalideAuftraege(List<DtoMobilerMonteurAuftragInfo> auftraege, string adresskuerzel)
        {
            // With a non-empty key, for example "X", only orders whose address has AdrNrGes "X"
            // and coordinates 0/0 are returned. With a null or empty key it falls back to every
            // order without a geolocation.
            return (
                    !string.IsNullOrEmpty(adresskuerzel) 
                    ? auftraege.Where(a => a.Adresse != null && a.Adresse.AdrNrGes == adresskuerzel && a.Adresse is { Latitude: 0, Longitude: 0 }) 
                    : AuftraegeOhneGeolocation(auftraege)
                )
                .ToList();
        }
        

        private async Task UpdateGeoLocationAdresseAsync(DtoAdresseGeolocation adresse)
        {
            _logger.LogTrace("{Method}({adresse})", nameof(UpdateGeoLocationAdresseAsync), adresse.AdrNrGes);
            try
            {
                // Attaching a new instance that carries only AdrNrGes makes EF Core track it as
                // unchanged. Only the two properties set afterwards are then marked modified and
                // written, and the row is never loaded first.
                var adresseToUpdate = new AdrAdressen { AdrNrGes = adresse.AdrNrGes };
                _ctx.Attach(entity: adresseToUpdate);

                adresseToUpdate.Latitude = adresse.Latitude;
                adresseToUpdate.Longitude = adresse.Longitude;
           
                await _ctx.SaveChangesAsync();
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so the DTO keeps its new coordinates even
                // though they were not stored.
                _logger.LogError("Fehler beim setzen der Geolocation der Adresse: {message}", e.Message);
            }
        }
        
        private IDictionary<Status, string> GetStatusBezeichnungLookup()
        {
            // A new dictionary is built on each call. A Status value not listed here has no entry.
            return new Dictionary<Status, string>
            {
                {Status.Create, "Erzeugt"},
                {Status.SentToFieldService, "An Monteur ausgegeben"},
                {Status.SentToMobileFieldService, "An Mobilen Monteur ausgegeben"},
                {Status.Done, "Erledigt/Storniert"},
                {Status.Reported, "Rückgemeldet"},
                {Status.ReadyForInvoice, "Zur Abrechnung freigegeben"}
            };
        }
        
        
        private IDictionary<AnhangArt, string> GetAnhangArtLookup()
        {
            // Built on each call like the status lookup. Only these nine AnhangArt values have
            // labels.
            return new Dictionary<AnhangArt, string>
            {
                 {AnhangArt.Default, "k.A."},
                 {AnhangArt.CustomerSignature, "Unterschrift Kunde"},
                 {AnhangArt.HandymanSignature, "Unterschrift Monteur"},
                 {AnhangArt.ConstructionSitePicture, "Baustellenbild"},
                 {AnhangArt.Note, "Notiz"},
                 {AnhangArt.AnyAttachment, "sonst. Anhang"},
                 {AnhangArt.MontageReport, "Montagebericht"},
                 {AnhangArt.DailyReport, "Tagesbericht"},
                 {AnhangArt.Measurement, "Aufmass"}
            };
        }
        

        internal static void ConfigureMappings(global::AutoMapper.IMapperConfigurationExpression cfg)
        {
            // Both maps are registered but ignore every member, so mapping copies nothing and the
            // destination values must be filled elsewhere.
            cfg.CreateMap<MontJournPos, DtoMobilerMonteurPositionBase>().ForAllMembers(opt => opt.Ignore());
            cfg.CreateMap<MontJournBase64Items, DtoMobilerMonteurAnhang>().ForAllMembers(opt => opt.Ignore());
        }
        
        
        private async Task<long?> AddPositionLagerbuchungAsync(string montageauftragsnummer, DtoMontageauftragPositionLager dtoSaveDataInfoPositionLagerbuchung)
        {
            _logger.LogTrace("{Method} ({montageauftragsnummer}, {dtoSaveDataInfoPositionLagerbuchung})", nameof(AddPositionLagerbuchungAsync), montageauftragsnummer, dtoSaveDataInfoPositionLagerbuchung);
           
            // A missing BaustellenlagerBuchungsid is stored as -1, and the transfer flag always
            // starts at 0. The quantity is converted to double for the entity.
            var newMontjournPositionLagerbuchung = new MontJournPosLager
            {
                PosKey = dtoSaveDataInfoPositionLagerbuchung.Positionkey,
                PosProj = montageauftragsnummer,
                BuchungsArt = dtoSaveDataInfoPositionLagerbuchung.Buchungsart,
                BuchungsMenge = (double)dtoSaveDataInfoPositionLagerbuchung.Buchungsmenge,
                BstLagerProjektBeleg = dtoSaveDataInfoPositionLagerbuchung.Baustellenlagerbeleg,
                BstLagerBuchungId = dtoSaveDataInfoPositionLagerbuchung.BaustellenlagerBuchungsid ?? -1,
                BstLagerBuchungUebertragen = 0,
                Bemerkung = dtoSaveDataInfoPositionLagerbuchung.Bemerkung
            };
            _ctx.MontJournPosLager.Add(newMontjournPositionLagerbuchung);
            
            await _ctx.SaveChangesAsync();

            // Id is read only after SaveChangesAsync, so it holds whatever value the save
            // assigned.
            return newMontjournPositionLagerbuchung.Id;
        }
        
        private async Task<long?> UpdatePositionLagerbuchungAsync(string montageauftragsnummer, DtoMontageauftragPositionLager dtoSaveDataInfoPositionLagerbuchung)
        {
            _logger.LogTrace("{Method} ({montageauftragsnummer}, {dtoSaveDataInfoPositionLagerbuchung})", nameof(UpdatePositionLagerbuchungAsync), montageauftragsnummer, dtoSaveDataInfoPositionLagerbuchung);

            // The row is found by order number plus position key, not by the DTO's Id. If several
            // rows match, the first one returned is changed.
            var positionToUpdate = await _ctx.MontJournPosLager
                .FirstOrDefaultAsync(m => m.PosProj == montageauftragsnummer && m.PosKey == dtoSaveDataInfoPositionLagerbuchung.Positionkey);

            if (positionToUpdate != null)
            {
                positionToUpdate.PosProj = montageauftragsnummer;
                positionToUpdate.BuchungsArt = dtoSaveDataInfoPositionLagerbuchung.Buchungsart;
                positionToUpdate.BuchungsMenge = (double) dtoSaveDataInfoPositionLagerbuchung.Buchungsmenge;
                positionToUpdate.BstLagerProjektBeleg = dtoSaveDataInfoPositionLagerbuchung.Baustellenlagerbeleg;
                positionToUpdate.BstLagerBuchungId = dtoSaveDataInfoPositionLagerbuchung.BaustellenlagerBuchungsid ?? -1;
                // Each update resets the transfer flag to 0, the same as a newly added row.
                positionToUpdate.BstLagerBuchungUebertragen = 0;
                positionToUpdate.Bemerkung = dtoSaveDataInfoPositionLagerbuchung.Bemerkung;

                await _ctx.SaveChangesAsync();
                return positionToUpdate.Id;
            }

            // The message names the DTO's Id, although the lookup used the order number and
            // position key.
            throw new AlvedorInvalidOperationException($"LagerbuchungPosition mit der Id {dtoSaveDataInfoPositionLagerbuchung.Id} ist nicht vorhanden!");
        }
        
        /// <summary>
        /// A static readonly value, created once for the class and shared by all instances.
        /// </summary>
        private static readonly DateTime TerminMinDate = new DateTime(1900, 1, 1);
    }
}
