using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Model.Values.Wartungswesen;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using System.Linq;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Adressen;
using System.Collections.Generic;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Termin;
using Alvedor.Api.Service.Dto.Wartungswesen;
using DtoTermin = Alvedor.Api.Service.Dto.Termin.DtoTermin;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    partial class MontageAuftragService : IMontageAuftragService
    {
        public async Task<DtoMontageauftragDruckInfos> LoadMontageauftragDruckInfosAsync(int? montageauftragId, Anlagenart? anlagenart, string wartungsauftragsnummer)
        {
            _logger.LogTrace("{Method} ({montageauftragId}, {anlagenart}, {wartungsauftragsnummer})", nameof(LoadMontageauftragDruckInfosAsync), montageauftragId, anlagenart, wartungsauftragsnummer);
            await _rechtService.EnsureZugriffAsync(Recht.Wartungsauftrag_Druck, RechtLevel.Lesen);
            var mapper = _mapperconfigurationFactory.Create(cfg =>
            {
                cfg.MapAdresse<DtoAdresse>();                
                cfg.CreateMap<Model.Entities.Journal.ErlGrp, DtoAbteilung>();
                cfg.MapTermin<DtoTermin>();
                cfg.MapTerminTeilnehmer();


                cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJourn, DtoMontageauftragDruckInfos>()
                    .ForMember(m => m.Id, opt => opt.MapFrom(m => m.MontJournId))
                    .ForMember(m => m.Auftragsnr, opt => opt.MapFrom(m => m.Montageauftragsnummer))
                    .ForMember(m => m.WartungsanlagenNr, opt => opt.MapFrom(m => m.WAnlagenNr))
                    .ForMember(m => m.AuftraggeberAdresse, opt => opt.MapFrom(m => m.Adresse))
                    .ForMember(m => m.TerminVon, opt => opt.MapFrom(m => m.Termin))
                    .ForMember(m => m.NachUnternehmerKonditionstext, opt => opt.MapFrom(m => m.NachUnternehmerKonditionstext))
                    .ForMember(m => m.NachUnternehmerLeistungstext, opt => opt.MapFrom(m => m.NachUnternehmerLeistungstext))
                    .ForMember(m => m.NachunternehmerAdrKuerzel, opt => opt.MapFrom(m => m.NachunternehmerAdrKuerzel))
                    .ForMember(m => m.LieferAdressKuerzel, opt => opt.MapFrom(m => m.AdrNrGes))
                    .ForMember(m => m.RechnungAdressKuerzel, opt => opt.MapFrom(m => m.RechAdrNrGes))
                    .ForMember(m => m.Anlagenart, opt => opt.MapFrom(m => m.Anlagenart.GetValueOrDefault(Model.Values.Wartungswesen.Anlagenart.Unbekannt)))
                    .ForMember(m => m.LieferAdressAnsprechpartnerId, opt => opt.MapFrom(m => m.LieferAdresseAnsprechpartnerId))
                    .ForMember(m => m.RechnungAdressAnsprechpartnerId, opt => opt.MapFrom(m => m.RechnungAdresseAnsprechpartnerId));


                cfg.CreateMap<Model.Entities.Montageauftragsjournal.MontJournPos, DtoMontageauftragPosition>()
                    .ForMember(m => m.ArtNr, opt => opt.MapFrom(m => m.PosArtNr))
                    .ForMember(m => m.Einheit, opt => opt.MapFrom(m => m.PosEinh))
                    .ForMember(m => m.Einzelpreis, opt => opt.MapFrom(m => m.PosEP))
                    .ForMember(m => m.Kurztext1, opt => opt.MapFrom(m => m.PosText1))
                    .ForMember(m => m.Kurztext2, opt => opt.MapFrom(m => m.PosText2))
                    .ForMember(m => m.Materialanteil, opt => opt.MapFrom(m => m.PosMat))
                    .ForMember(m => m.MaterialanteilNetto, opt => opt.MapFrom(m => m.PosNMat))
                    .ForMember(m => m.PreisEinheit, opt => opt.MapFrom(m => m.PosPEinh))
                    .ForMember(m => m.Menge, opt => opt.MapFrom(m => m.PosMenge))
                    .ForMember(m => m.Titel, opt => opt.MapFrom(m => m.PosTitel))
                    .ForMember(m => m.Verkaufspreis1, opt => opt.MapFrom(m => m.PosVK1))
                    .ForMember(m => m.Verkaufspreis2, opt => opt.MapFrom(m => m.PosVK2))
                    .ForMember(m => m.Verkaufspreis3, opt => opt.MapFrom(m => m.PosVK3))
                    .ForMember(m => m.Positionsart, opt => opt.MapFrom(m => m.PosSaSZ))
                    .ForMember(m => m.LangtextRtf, opt => opt.MapFrom(m => string.Empty))                    
                    .ForMember(m => m.Langtext, opt => opt.MapFrom(m => m.PosLText))
                    .ForMember(m => m.PosNr, opt => opt.MapFrom(m => m.PosNr))
                    .ForMember(m => m.PosUnr, opt => opt.MapFrom(m => m.PosUNr))
                    .ForMember(m => m.PosInfotext, opt => opt.MapFrom(m => m.PosInfo))
                    .ForMember(m => m.VertragId, opt => opt.MapFrom(m => m.FkVertragId))
                    .ForMember(m => m.Seriennummer, opt => opt.MapFrom(m => m.SerienNrGUID))
                    .ForMember(m => m.WertMaterial, opt => opt.MapFrom(m => m.PosMatM))
                    .ForMember(m => m.WertLohn, opt => opt.MapFrom(m => m.PosLohn))
                    .ForMember(m => m.Kostenart, opt => opt.MapFrom(m => m.PosKoArt))
                    .ForMember(m => m.PosArbeitszeit, opt => opt.MapFrom(m => m.PosAZt)); ;

                

                #region Mapping Regie

                cfg.CreateMap<Regie, DtoMontageauftragDruckInfos>()
                    .ForMember(m => m.Auftragsnr, opt => opt.MapFrom(m => ""))                    
                    .ForMember(m => m.AuftraggeberAdresse, opt => opt.MapFrom(m => m.ProjektAdresse))
                    .ForMember(m => m.AuftrGeber, opt => opt.MapFrom(m => m.Auftraggeber))
                    .ForMember(m => m.ExtAuftragsNummer, opt => opt.MapFrom(m => m.ExterneAuftragsnr))
                    .ForMember(m => m.Betreff, opt => opt.MapFrom(m => m.ProjBezeichnung))
                    .ForMember(m => m.LieferAdressKuerzel, opt => opt.MapFrom(m => m.BauHrAdr))
                    .ForMember(m => m.RechnungAdressKuerzel, opt => opt.MapFrom(m => m.ProjAdr)) 
#if OTHER_VERSION // Regie hat kein ProjStart/MontStrgtermin (andere Version der Regie)
                    .ForMember(m => m.TerminVon, opt => opt.MapFrom(m => m.ProjStart))
                    .ForMember(m => m.MontStrgTermin, opt => opt.MapFrom(m => m.MontStrgtermin))
#endif
                    .ForMember(m => m.LieferAdressAnsprechpartnerId, opt => opt.MapFrom(m => m.LieferAdresseAnsprechpartnerId))
                    .ForMember(m => m.RechnungAdressAnsprechpartnerId, opt => opt.MapFrom(m => m.RechnungAdresseAnsprechpartnerId));

                cfg.CreateMap<RegieWartung, DtoMontageauftragDruckInfos>()
                    .ForMember(m => m.Auftragsnr, opt => opt.MapFrom(m => ""))
                    .ForMember(m => m.AuftraggeberAdresse, opt => opt.MapFrom(m => m.ProjektAdresse))
                    .ForMember(m => m.AuftrGeber, opt => opt.MapFrom(m => m.Auftraggeber))
                    .ForMember(m => m.ExtAuftragsNummer, opt => opt.MapFrom(m => m.ExterneAuftragsnr))
                    .ForMember(m => m.Betreff, opt => opt.MapFrom(m => m.ProjBezeichnung))
                    .ForMember(m => m.LieferAdressKuerzel, opt => opt.MapFrom(m => m.BauHrAdr))
                    .ForMember(m => m.RechnungAdressKuerzel, opt => opt.MapFrom(m => m.ProjAdr))
                    .ForMember(m => m.WartungsanlagenNr, opt => opt.MapFrom(m => m.Anlagennummer))
                    .ForMember(m => m.NachUnternehmerKonditionstext, opt => opt.MapFrom(m => m.NachUnternehmerKonditionstext))
                    .ForMember(m => m.NachUnternehmerLeistungstext, opt => opt.MapFrom(m => m.NachUnternehmerLeistungstext))
                    .ForMember(m => m.NachunternehmerAdrKuerzel, opt => opt.MapFrom(m => m.NachunternehmerAdrKuerzel))
                    .ForMember(m => m.LieferAdressAnsprechpartnerId, opt => opt.MapFrom(m => m.LieferAdresseAnsprechpartnerId))
                    .ForMember(m => m.RechnungAdressAnsprechpartnerId, opt => opt.MapFrom(m => m.RechnungAdresseAnsprechpartnerId));

                cfg.CreateMap<RegiePos, DtoMontageauftragPosition>()
                    .ForMember(m => m.ArtNr, opt => opt.MapFrom(m => m.PosArtNr))
                    .ForMember(m => m.Einheit, opt => opt.MapFrom(m => m.PosEinh))
                    .ForMember(m => m.Einzelpreis, opt => opt.MapFrom(m => m.PosEP))
                    .ForMember(m => m.Kurztext1, opt => opt.MapFrom(m => m.PosText1))
                    .ForMember(m => m.Kurztext2, opt => opt.MapFrom(m => m.PosText2))
                    .ForMember(m => m.Materialanteil, opt => opt.MapFrom(m => m.PosMat))
                    .ForMember(m => m.MaterialanteilNetto, opt => opt.MapFrom(m => m.PosNMat))
                    .ForMember(m => m.Menge, opt => opt.MapFrom(m => m.PosMenge))
                    .ForMember(m => m.PreisEinheit, opt => opt.MapFrom(m => m.PosPEinh))
                    .ForMember(m => m.Titel, opt => opt.MapFrom(m => m.PosTitel))
                    .ForMember(m => m.Verkaufspreis1, opt => opt.MapFrom(m => m.PosVK1))
                    .ForMember(m => m.Verkaufspreis2, opt => opt.MapFrom(m => m.PosVK2))
                    .ForMember(m => m.Verkaufspreis3, opt => opt.MapFrom(m => m.PosVK3))
                    .ForMember(m => m.Positionsart, opt => opt.MapFrom(m => m.PosSaSZ))
                    .ForMember(m => m.Langtext, opt => opt.MapFrom(m => m.PosLText))
                    .ForMember(m => m.LangtextRtf, opt => opt.MapFrom(m => string.Empty))                    
                    .ForMember(m => m.PosNr, opt => opt.MapFrom(m => m.PosNr))
                    .ForMember(m => m.PosUnr, opt => opt.MapFrom(m => m.PosUNr))
                    .ForMember(m => m.PosInfotext, opt => opt.MapFrom(m => m.PosInfo))
                    .ForMember(m => m.VertragId, opt => opt.MapFrom(m => m.FkVertragId))
                    .ForMember(m => m.Seriennummer, opt => opt.MapFrom(m => m.SerienNrGUID))
                    .ForMember(m => m.WertMaterial, opt => opt.MapFrom(m => m.PosMatM))
                    .ForMember(m => m.WertLohn, opt => opt.MapFrom(m => m.PosLohn))
                    .ForMember(m => m.Kostenart, opt => opt.MapFrom(m => m.PosKoArt))
                    .ForMember(m => m.PosArbeitszeit, opt => opt.MapFrom(m => m.PosAZt));

                #endregion
            });

            DtoMontageauftragDruckInfos? montageauftrag;
            if (montageauftragId.HasValue)
            {
                montageauftrag = await _ctx.MontJourn.Where(m => m.MontJournId == montageauftragId).ProjectTo<DtoMontageauftragDruckInfos>(mapper).FirstOrDefaultAsync();
            }
            else
            {
                montageauftrag = await _ctx.RegieWartung.Where(m => m.ProjNr == wartungsauftragsnummer).ProjectTo<DtoMontageauftragDruckInfos>(mapper).FirstOrDefaultAsync();
            }

            if (montageauftrag == null)
            {
                if (montageauftragId.HasValue)
                {
                    throw new AlvedorDataException($"Der gesuchte Montageauftrag mit der ID: {montageauftragId} konnte nicht gefunden werden!");
                }

                throw new AlvedorDataException($"Der gesuchte Wartungsauftrag mit der Auftragsnummer: {wartungsauftragsnummer} konnte nicht gefunden werden!");
            }

            if (string.IsNullOrEmpty(montageauftrag.Vorgangsnr) && !string.IsNullOrEmpty(wartungsauftragsnummer))
            {
                montageauftrag.Vorgangsnr = wartungsauftragsnummer;
            }

            if (montageauftrag.Vorgangsart == Vorgangsart.Wartung || montageauftrag.Vorgangsart == Vorgangsart.Unbekannt)
            {
                if (montageauftrag.WartungsanlagenNr != null)
                {
                    await SetAnlageInfosAsync(montageauftrag);

                    var monatsbasis = await SetWartauftragInfosAsync(montageauftrag);

                    await SetIntervallInfosAsync(montageauftrag, monatsbasis);


                    montageauftrag.Geraete = await _rechtService.IsZugriffErlaubtAsync(Recht.Vertrag_Geraete, RechtLevel.Lesen)
                        ? (await _wartungGeraeteService.LoadGeraeteAsync(montageauftrag.WartungsanlagenNr)).Where(g => g.Drucken).ToList()
                        : new List<DtoGeraet>();

                    var messdaten = await _rechtService.IsZugriffErlaubtAsync(Recht.Vertrag_Messdaten, RechtLevel.Lesen)
                        ? (await _messdatenService.LoadMessdatenAsync(montageauftrag.WartungsanlagenNr)).ToList()
                        : new List<DtoMessdaten>();

                    SetMessdaten(messdaten, montageauftrag);


                    if (montageauftrag.MontStrgTermin == null && !string.IsNullOrEmpty(montageauftrag.Vorgangsnr))
                    {
                        montageauftrag.MontStrgTermin = await GetAktuellstenWartungAuftragTerminDruckInfosAsync(montageauftrag.Vorgangsnr);
                        montageauftrag.TerminId = montageauftrag.MontStrgTermin?.TerminId;
                        montageauftrag.TerminVon = montageauftrag.MontStrgTermin?.TerminVon;
                        montageauftrag.TerminBis = montageauftrag.MontStrgTermin?.TerminBis;

                    }

                    await SetWartauftragHistorieAsync(montageauftrag);

                    if (anlagenart != null)
                    {
                        montageauftrag.Vertraege = (await _vertragService.LoadAktiveVertraegeAsync(montageauftrag.WartungsanlagenNr, anlagenart.Value)).ToList();
                    }

                }
            }

            if (montageauftrag.MontStrgTermin != null && montageauftrag.MontStrgTermin.MontStrgPers.Any())
            {


                if (montageauftrag.MontStrgTermin.MontStrgPers.Any(p => p.PersArt == Persart.Mitarbeiter))
                {
                    await SetMonteurNamenAsync(montageauftrag);
                    await SetMonteurnamenInclPersonalnummernAsync(montageauftrag);
                    if (!montageauftrag.TerminVon.HasValue)
                    {
                        montageauftrag.TerminVon = montageauftrag.MontStrgTermin.TerminVon;
                        montageauftrag.TerminBis = montageauftrag.MontStrgTermin.TerminBis;
                    }
                }
            }                            


            return montageauftrag;
        }
    }
}
