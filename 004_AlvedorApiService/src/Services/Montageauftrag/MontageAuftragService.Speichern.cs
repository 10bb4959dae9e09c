using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService : IMontageAuftragService
    {
        public async Task<TResult> LoadMontageauftragAsync<TResult>(int montageauftragId, params Action<IMapperConfigurationExpression>[] zusaetzlicheMappings)
            where TResult : DtoMontageauftrag
        {
            _logger.LogTrace("{Method}<{TResult}> ({montageauftragId})", nameof(LoadMontageauftragAsync), typeof(TResult), montageauftragId);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.MontagejournalNEU, RechtLevel.Einsehen);

            var mapper = _mapperconfigurationFactory.Create(x =>
            {
                foreach (var action in zusaetzlicheMappings)
                    action(x);

                x.CreateMap<MontJourn, TResult>()
#if OTHER_VERSION // andere Version: DtoMontageauftrag hat kein PersonalNrBearb/DokumentationVollstaendigkeitGeprueft, MontJourn keinen Bearbeiter
                    .ForMember(m => m.PersonalNrBearb, b => b.MapFrom(m => m.Bearbeiter.PersonalNummerMontage))
                    .ForMember(m => m.DokumentationVollstaendigkeitGeprueft, b => b.Ignore())
#endif
                    ;
            });

            var result = await _ctx.MontJourn
                .Where(m => m.MontJournId == montageauftragId)
                .ProjectTo<TResult>(mapper)
                .FirstOrDefaultAsync();

            if (result is null)
            {
                throw new AlvedorArgumentException($"Der gesuchte Montageauftrag mit der ID: {montageauftragId} konnte nicht gefunden werden!");
            }

            return result;
        }

        public async Task<int> SaveMontageauftragAsync(DtoMontageauftrag montageauftrag)
        {
            _logger.LogTrace("{Method} ({montageauftrag})", nameof(SaveMontageauftragAsync), montageauftrag);

            await _rechtService.EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht.MontagejournalNEU, RechtLevel.Bearbeiten);

            if (_iniHelper.GetIniValue(_configuration.BnContrlIniFilePath, IniSectionMontageauftragjournal, IniValueNeuanlageSperre) == "1")
            {
                if (montageauftrag.Vorgangsnr is not null)
                {
                    var isError = await CheckAuftragBereitsAbgeschlossenAsync(montageauftrag.Vorgangsart, montageauftrag.Vorgangsnr);
                    if (isError)
                    {
                        throw new AlvedorArgumentException("Der gewählte Vorgang mit der Vorgangsnummer: " + montageauftrag.Vorgangsnr + " ist bereit abgeschlossen!");
                    }
                }
            }

            if (string.IsNullOrEmpty(montageauftrag.Auftragsnr))
            {
                montageauftrag.Auftragsnr = await _nummernkreisService.GetNextVorgangsNummerAsync(VorgangsArt.Montageauftrag);
            }

            if (montageauftrag.Auftragsnr == null)
            {
                throw new AlvedorArgumentException("Die nächste Montageauftragsnummer konnte nicht ermittelt werden! Bitte Überprüfen Sie Ihren Nummernkreis.");
            }

            //Laden des Auftrags aus DB oder Neuanlage
            var id = await _ctx.MontJourn.Where(a => a.Montageauftragsnummer == montageauftrag.Auftragsnr)
                .Select(a => a.MontJournId).FirstOrDefaultAsync();

        using var transaction = _ctx.OpenSerializableTransaction();

        MontJourn montJourn;
        if (montageauftrag.Vorgangsart == Vorgangsart.Angebot)
        {
            montJourn = new MontJournRegie();
        }
        else
        {
            montJourn = new MontJourn();
        }

        if (id == 0)
        {
            montJourn.Montageauftragsnummer = montageauftrag.Auftragsnr;
            montJourn.CreateDate = DateTime.Now;
            montJourn.CreateUser = _benutzerContext.Anmeldekuerzel;
            montJourn.AuftrErledigt = Abschlussart.Offen;
            montJourn.Folgeauftrag = 0;
            montJourn.MobBedarfsmeldung = 0;
            montJourn.Hauptmonteur = -1;
            montJourn.AnLevatisUebertragen = false;
            _ctx.MontJourn.Add(montJourn);
        }
        else
        {
            montJourn.MontJournId = id;
            montJourn.Montageauftragsnummer = montageauftrag.Auftragsnr;
            montJourn.EditDate = DateTime.Now;
            montJourn.EditUser = _benutzerContext.Anmeldekuerzel;
            _ctx.MontJourn.Attach(montJourn);
        }

            montJourn.Montageauftragsnummer = montageauftrag.Auftragsnr;
            montJourn.AbtNr = montageauftrag.Abteilungsnummer;
            montJourn.KategorieId = montageauftrag.KategorieId;
            montJourn.MontageauftragsArt = montageauftrag.Art;
            montJourn.PlanStunden = montageauftrag.Planstunden;
            montJourn.Qualifikation = montageauftrag.Qualifikation;
            montJourn.Vorgangsart = montageauftrag.Vorgangsart;
            montJourn.RechAdrNrGes = montageauftrag.RechnungAdressKuerzel;
            montJourn.AdrNrGes = montageauftrag.LieferAdressKuerzel;
            montJourn.Status = montageauftrag.Status;
            montJourn.TerminId = montageauftrag.TerminId;
            montJourn.Betreff = montageauftrag.Betreff;
            montJourn.Bemerkung = montageauftrag.Bemerkung;
            montJourn.RegiezuProjekt = montageauftrag.RegieZuProjekt;
            montJourn.LieferAdresseAnsprechpartnerId = montageauftrag.LieferAdressAnsprechpartnerId;
            montJourn.RechnungAdresseAnsprechpartnerId = montageauftrag.RechnungAdressAnsprechpartnerId;
            montJourn.NachUnternehmerKonditionstext = montageauftrag.NachUnternehmerKonditionstext;
            montJourn.NachUnternehmerLeistungstext = montageauftrag.NachUnternehmerLeistungstext;
            montJourn.NachunternehmerAdrKuerzel = montageauftrag.NachunternehmerAdrKuerzel;
            montJourn.Anlagenart = montageauftrag.Anlagenart;
            montJourn.AuftrGeber = montageauftrag.AuftrGeber;
            montJourn.Hauptmonteur = montageauftrag.Hauptmonteur ?? -1;
            montJourn.Name = montageauftrag.Name;
            montJourn.Vorname = montageauftrag.Vorname;
            montJourn.Zusatz = montageauftrag.Zusatz;
            montJourn.Strasse = montageauftrag.Strasse;
            montJourn.PLZ = montageauftrag.PLZ;
            montJourn.Ort = montageauftrag.Ort;
            montJourn.Kontakt1 = montageauftrag.Kontakt1;
            montJourn.Kontakt2 = montageauftrag.Kontakt2;
            montJourn.Kontakt3 = montageauftrag.Kontakt3;
            montJourn.RechName = montageauftrag.RechName;
            montJourn.RechVorname = montageauftrag.RechVorname;
            montJourn.RechZusatz = montageauftrag.RechZusatz;
            montJourn.RechStrasse = montageauftrag.RechStrasse;
            montJourn.RechPLZ = montageauftrag.RechPLZ;
            montJourn.RechOrt = montageauftrag.RechOrt;
            montJourn.InfoFuerMonteur = montageauftrag.InfoFuerMonteur;

            if (montageauftrag.Vorgangsart == Vorgangsart.Rahmenauftrag)
            {
                montJourn.VorgangsNr = montageauftrag.Vorgangsnr;
                montJourn.WAnlagenNr = montageauftrag.WartungsanlagenNr;
            }
            else
            {
                montJourn.VorgangsNr = montageauftrag.Vorgangsnr;
            }

            await _ctx.SaveChangesAsync();

            if (montageauftrag.Druckumfang != 0)
            {
                //alle angeforderten Vorgangspositionen laden und in den Montageauftrag schreiben
                await WriteVorgangPositionenToMontageauftragAsync(montJourn.MontJournId, montJourn.VorgangsNr, montageauftrag.Vorgangsart, montJourn.Montageauftragsnummer,
                    montageauftrag.DruckumfangPosKeys);
            }

            transaction.Commit();

            return montJourn.MontJournId;
        }

        public async Task<bool> CheckAuftragBereitsAbgeschlossenAsync(Vorgangsart vorgangsart, string montageauftragVorgangsnummer)
        {

            _logger.LogTrace("{Method} ({vorgangsart}, {montageauftragVorgangsnummer})", nameof(CheckAuftragBereitsAbgeschlossenAsync), vorgangsart, montageauftragVorgangsnummer);

            bool result;

            if (vorgangsart != Vorgangsart.Rahmenauftrag && vorgangsart != Vorgangsart.Angebot && vorgangsart != Vorgangsart.Serviceauftrag)
            {
                result = false;
            }
            else if (vorgangsart is Vorgangsart.Rahmenauftrag or Vorgangsart.Angebot)
            {
                result = await _ctx.Regie.Where(r => r.ProjNr == montageauftragVorgangsnummer)
                    .AnyAsync(r => r.AuftragStatus == RegieHauptStatus.Geschlossen);
            }
            else
            {
                result = await _ctx.Projekt.Where(r => r.ProjNr == montageauftragVorgangsnummer)
                    .AnyAsync(r => r.AuftragStatus == ProjektHauptstatus.Ausgearbeitet);
            }

            return result;
        }
    }
}
