using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.StaticFiles;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurService : IMobilerMonteurService
    {
#if OTHER_VERSION // andere Version: LoadAuftragInfosAsync<TResult> wird aus src/Services/MobilerMonteur/MobilerMonteurService.cs gebaut; DtoMobilerMonteurAuftrag und PatchAuftragsStatusAsync gibt es nicht, kein Aufrufer
        public async Task<IEnumerable<DtoMobilerMonteurAuftrag>?> LoadAuftragsuebersichtAsync(string bereich, Action<IMapperConfigurationExpression>[] zusaetzlicheMappings)
        {
            _logger.LogTrace("{Method}({bereich})", nameof(LoadAuftragsuebersichtAsync), bereich);

            var result = await LoadAuftragInfosAsync<DtoMobilerMonteurAuftrag>(null, zusaetzlicheMappings);

            await PatchAuftragsStatusAsync(result, bereich);

            return result;
        }

        public async Task<DtoMobilerMonteurAuftrag?> LoadAuftragAsync(int montJournId, Action<IMapperConfigurationExpression>[] zusaetzlicheMappings)
        {
            _logger.LogTrace("{Method}({montJournId})", nameof(LoadAuftragAsync), montJournId);

            var result = await LoadAuftragInfosAsync<DtoMobilerMonteurAuftrag>(montJournId, zusaetzlicheMappings);

            return result?.FirstOrDefault();
        }

        public async Task<IEnumerable<TResult>?> LoadAuftragInfosAsync<TResult>(int? montJournId, Action<IMapperConfigurationExpression>[] zusaetzlicheMappings) where TResult : DtoMobilerMonteurAuftragInfo
        {
            _logger.LogTrace("{Method} <{T}>({montJournId})", nameof(LoadAuftragInfosAsync), typeof(TResult), montJournId);

            var result = await LoadAuftragInfosOhneEinsaetzeAsync<TResult>(montJournId, zusaetzlicheMappings);

            if (montJournId != null && !result.Any())
            {
                throw new AlvedorDataException($"Es wurde keine Auftraginfo für {montJournId} gefunden.");
            }

            await PatchLetzterEinsatzAsync(result);
            await PatchGeolocationAsync(result);

            return result;
        }
#endif

        public async Task<DtoAuftragvorratSumme?> LoadAuftragVorratSummeOhneEinsaetzeAsync(int? personalNummer = null)
        {
            _logger.LogTrace("{Method}({personalNummer})", nameof(LoadAuftragVorratSummeOhneEinsaetzeAsync), personalNummer);

            var summenListe = await _ctx.MontJourn
                .WhereStatusFreigegeben()
                .WhereTermineMitPersonalNummer(personalNummer)
                .Select(x => new { x.PlanStunden })
                .ToListAsync();

            var result = new DtoAuftragvorratSumme
            {
                AnzahlAuftraege = summenListe.Count,
                SummePlanstunden = summenListe.Sum(x => x.PlanStunden),
            };

            return result;
        }

#if OTHER_VERSION // andere Version: passt nicht zu DtoMobilerMonteurAuftragHistorieInfo, kein Aufrufer
        public async Task<List<DtoMobilerMonteurAuftragHistorieInfo>> LoadEinzelauftragHistorieAsync(int montJournId)
        {
            _logger.LogTrace("{Method}({montJournId})", nameof(LoadEinzelauftragHistorieAsync), montJournId);

            var result = await _ctx.MontWmsEintragung
                .WhereMontJournId(montJournId)
                .OrderByDescending(x => x.ErstellungsDatum)
                .Select(x => new DtoMobilerMonteurAuftragHistorieInfo
                {
                    EintragungTyp = x.MontWmsEintragungTyp,
                    Wert = x.WmsEintragungName,
                    ZeitStempel = x.ErstellungsDatum.Value
                })
                .ToListAsync();

            return result;
        }
#endif

        public async Task<DtoImage?> LoadDateiAsync(int anhangId)
        {
            _logger.LogTrace("{Method}({anhangId})", nameof(LoadDateiAsync), anhangId);

            var dbDokument = await _ctx.MontJournBase64Items
                .Where(i => i.Id == anhangId)
                .Select(i => new { i.ItemBase64, i.ItemDateiname })
                .FirstOrDefaultAsync();

            if (dbDokument == null || string.IsNullOrEmpty(dbDokument.ItemBase64))
            {
                throw new AlvedorDataException($@"Fuer Id ""{anhangId}"" wurde kein Dokument gefunden.");
            }

            var dokumentData = Convert.FromBase64String(dbDokument.ItemBase64);
            var contentType = _contentTypeProvider.TryGetContentType(dbDokument.ItemDateiname, out var providedContentType) ? providedContentType : "application/octet-stream";
            var result = new DtoImage
            {
                Bild = new MemoryStream(dokumentData),
                BrokenDummyImage = false,
                ContentType = contentType
            };

            return result;
        }

#if OTHER_VERSION // andere Version: passt nicht zu DtoMobilerMonteurAnhang (die Anhänge lädt LoadListeAnhaengeAsync), kein Aufrufer
        public async Task<IEnumerable<DtoMobilerMonteurAnhang>> LoadDokumenteAsync(string montageauftragNr)
        {
            var result = await _ctx.MontJournBase64Items.Where(owner => owner.MontJournItem.OwnerMontJourn.MontageAuftragNr == montageauftragNr)
                .Select(item => new DtoMobilerMonteurAnhang
                {
                    // ID des Anhangs
                    AnhangId = item.MontJournItem.ItemId,
                    // Pfad zum Server-Anhang, falls vorhanden
                    Pfad = item.MontJournItem.ItemDateiname,
                    // Base64-kodierte Daten des Items
                    Base64 = item.ItemBase64,
                    // Kommentar des Items
                    Kommentar = item.MontJournItem.ItemKommentar,
                    // Anlegedatum des Items
                    Anlegedatum = item.MontJournItem.ErfDatumZzDatum,
                    // Identifiziert ob der Anhang intern verfügbar ist
                    IstIntern = item.MontJournItem.ReleaseDesItems.Value,
                    // Identifiziert ob der Anhang bereits vom Monteur gesehen werden darf
                    IstFreigegeben = item.MontJournItem.ReleaseDesItemAnMonteur.Value,
                    // Der Nachname des Benutzers, der den Anhang angelegt hat
                    AngelegtVon = item.MontJournItem.ReleaseDesItemAnMonteurName
                })
                .ToListAsync();

            return result;
        }
#endif
    }
}
