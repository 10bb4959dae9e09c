using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using evrilix.Reporting;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Adressen;
using Alvedor.Api.Service.Dto.MobilerMonteur.MontageauftragDruck;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Druck;
using Alvedor.Api.Service.Services.Druck.Contracts;
using Alvedor.Api.Service.Services.Firmenstamm.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MobilerMonteur
{
    internal partial class MobilerMonteurDruckService : DruckService, IMobilerMonteurDruckService
    {
        private const string GedruckterBerichtText = "Gedruckter Bericht";
        private const string PdfEndung = ".pdf";
        private const string MontageauftragDisplayName = "Montageauftrag";

        private readonly IAlvedorContext _ctx;

        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        private readonly IMobilerMonteurDruckEinstellungService _mobilerMonteurDruckEinstellungService;

        private readonly IBenutzerContext _benutzerContext;

        private readonly IAdresseService _adresseService;

        private readonly IRechtService _rechtService;

        public MobilerMonteurDruckService(
            ILogger<MobilerMonteurDruckService> logger,
            IAlvedorContext ctx,
            IMapperConfigurationFactory mapperConfigurationFactory,
            IListLabelFactory listLabelFactory,
            IMobilerMonteurDruckEinstellungService mobilerMonteurDruckEinstellungService,
            IFirmenstammService firmenstammService,
            IBenutzerContext benutzerContext,
            IAdresseService adresseService,
            IRechtService rechtService) : base(logger, listLabelFactory, firmenstammService)
        {
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
            _mobilerMonteurDruckEinstellungService = mobilerMonteurDruckEinstellungService;
            _benutzerContext = benutzerContext;
            _adresseService = adresseService;
            _rechtService = rechtService;
        }

        public async Task<Stream> PrintMontageberichtAsync(string formularname,
            string montageauftragNr, bool archivieren = true)
        {
            Logger.LogTrace("{Method} ({formularname}, {montageauftragNr}, {archivieren})", nameof(PrintMontageberichtAsync), formularname, montageauftragNr, archivieren);

            if (string.IsNullOrEmpty(formularname))
            {
                throw new AlvedorClientConfigurationException("Es wurde kein Formular gewählt.");
            }

            if (!File.Exists(formularname))
            {
                throw new AlvedorDataException(
                    $"Das Formular \"{formularname}\" konnte nicht im Dateisystem gefunden werden.");
            }

            string projectFileStream = _mobilerMonteurDruckEinstellungService.GetProjectFile(formularname);
            List<DtoMontageauftrag> dtoMontageauftraege = (await LoadMontageauftragAsync(montageauftragNr)).ToList();
            if (dtoMontageauftraege.Any() && dtoMontageauftraege[0].Positionen.Any())
            {
                dtoMontageauftraege[0].Positionen = dtoMontageauftraege[0].Positionen.Where(p => !p.NichtDrucken);
            }

            ListLabel.DataSource = dtoMontageauftraege;
            ListLabel.AutoMasterMode = LlAutoMasterMode.AsFields;
            ListLabel.DataMember = "DtoMontageauftrag";

            ListLabel.Dictionary.Tables.Add("DtoMontageauftrag", MontageauftragDisplayName);

            MemoryStream stream = await DruckeAsync(projectFileStream);

            if (!archivieren)
            {
                return stream;
            }

            byte[] fileContent = stream.ToArray();
            string fileContentAsBase64 = System.Convert.ToBase64String(fileContent);

            int montJournId = await _ctx.MontJourn.Where(m => m.Montageauftragsnummer == montageauftragNr)
                .Select(m => m.MontJournId)
                .FirstAsync();

            _ctx.MontJournBase64Items.Add(new MontJournBase64Items
            {
                MontJournId = montJournId,
                Art = (int)AnhangArt.Montageberichte,
                ItemDateiname = montageauftragNr + PdfEndung,
                CreateDate = DateTime.Now,
                CreateUser = _benutzerContext.Anmeldekuerzel,
                ItemBase64 = fileContentAsBase64,
                ItemEndung = PdfEndung.TrimStart('.'),
                ItemBeschreibung = GedruckterBerichtText,
                DokumentTyp = string.Empty
            });
            await _ctx.SaveChangesAsync();

            stream.Position = 0;

            return stream;
        }

#if OTHER_VERSION // andere Version (DtoMontageauftrag ohne Adressen/Unterschriften); gebaut wird LoadMontageauftragAsync aus src/Services/MobilerMonteur/MobilerMonteurDruckService.Montageauftrag.cs
        private async Task<IEnumerable<DtoMontageauftrag>> LoadMontageauftragAsync(string montageauftragNr)
        {
            Logger.LogTrace("{Method} ({montageauftragNr})", nameof(LoadMontageauftragAsync), montageauftragNr);

            List<DtoMontageauftrag> dtoMontageaufträge = await _ctx.MontJourn.Where(ja =>
                    ja.Montageauftragsnummer == montageauftragNr)
                .ProjectTo<DtoMontageauftrag>(_mapperConfigurationFactory.Create(cfg =>
                    cfg.CreateMap<MontJourn, DtoMontageauftrag>()
                        .ForMember(dest => dest.MonteurName, options => options.Ignore())
                        .ForMember(dest => dest.Adressen, options => options.Ignore())
                        .ForMember(dest => dest.Unterschriften, options => options.Ignore())
                ))
                .ToListAsync();

            if (!dtoMontageaufträge.Any())
            {
                throw new AlvedorDataException(
                    $"Der Montageauftrag \"{montageauftragNr}\" konnte nicht gefunden werden.");
            }

            await dtoMontageaufträge.ForEachAsync(async dto =>
            {
                await Task.WhenAll(
                    PatchAdressenAsync(dto), PatchMonteurNameAsync(dto), PatchZeitstempelAsync(dto),
                    PatchWartungsInformationAsync(dto));
                dto.Unterschriften = ((IEnumerable<Image>)await Task.WhenAll(Enum
                        .GetValues<AnhangArt>().Where(a => a != AnhangArt.Unterschrift)
                        .Select(a => LoadUnterschriftAsync(montageauftragNr, a))))
                    .Where(i => i != null);
            });

            return dtoMontageaufträge;
        }
#endif

        private async Task PatchWartungsInformationAsync(DtoMontageauftrag montageAuftrag)
        {
            Logger.LogTrace("{Method} ({montageAuftrag})", nameof(PatchWartungsInformationAsync), montageAuftrag.Montageauftragsnummer);

            IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<Model.Entities.Wartungswesen.WartungAnlage, DtoAnlagenWartungInfo>();

                cfg.CreateMap<Model.Entities.Wartungswesen.WartungGruppenanlage, DtoAnlagenWartungInfo>();
            });

            Model.Values.Wartungswesen.Anlagenart anlagenart = await _ctx.MontJourn.Where(a =>
                    a.Montageauftragsnummer == montageAuftrag.Montageauftragsnummer)
                .Select(p => p.Anlagenart ?? Model.Values.Wartungswesen.Anlagenart.None).SingleAsync();
            var wartungsInfo = new DtoWartungInfo { Anlagenart = anlagenart };

            Model.Values.Wartungswesen.Anlagenart num = wartungsInfo.Anlagenart;

            DtoAnlagenWartungInfo wartungsAnlage;
            if (num != Model.Values.Wartungswesen.Anlagenart.Gruppenanlage &&
                num != Model.Values.Wartungswesen.Anlagenart.Einzelanlage)
            {
                throw new AlvedorDataException("Die angeforderte Wartungsanlage \"" +
                                           montageAuftrag.WartungsAnlagenNr + "\" ist keiner Anlagenart zugeordnet.");
            }

            wartungsAnlage = ((num != Model.Values.Wartungswesen.Anlagenart.Einzelanlage) ? await _ctx.WartungGruppenanlagen.Where(p => p.AnlagenNr == montageAuftrag.WartungsAnlagenNr).ProjectTo<DtoAnlagenWartungInfo>(mapper).FirstOrDefaultAsync() : await _ctx.WartungAnlagen.Where(p => p.AnlagenNr == montageAuftrag.WartungsAnlagenNr).ProjectTo<DtoAnlagenWartungInfo>(mapper).FirstOrDefaultAsync()) ?? throw new AlvedorDataException("Die angeforderte Wartungsanlage \"" + montageAuftrag.WartungsAnlagenNr + "\" existiert nicht.");
            var adressKuerzel = new string[]
                {
                    wartungsAnlage.AdresseAnlageKuerzel, 
                    wartungsAnlage.AdresseRechnungKuerzel, 
                    wartungsAnlage.AdresseEigentuemerKuerzel,
                    wartungsAnlage.AdresseHausmeisterKuerzel,
                    wartungsAnlage.AdresseHausverwalterKuerzel,
                    wartungsAnlage.AdresseMieterKuerzel,
                    wartungsAnlage.AdressePaechterKuerzel,
                    wartungsAnlage.AdresseLeistungsempfaengerKuerzel
                }.Where(k => k != null)
                .Select(k => k).ToList();
            List<DtoAdresseDetails> wartungsAdressen =
                (await _adresseService.LoadAdressenDetailsAsync(adressKuerzel)).ToList();

            wartungsInfo.Anlage = wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdresseAnlageKuerzel);
            wartungsInfo.Rechnung =
                wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdresseRechnungKuerzel);
            wartungsInfo.Eigentuemer =
                wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdresseEigentuemerKuerzel);
            wartungsInfo.Hausmeister =
                wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdresseHausmeisterKuerzel);
            wartungsInfo.Hausverwalter =
                wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdresseHausverwalterKuerzel);
            wartungsInfo.Mieter = wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdresseMieterKuerzel);
            wartungsInfo.Paechter =
                wartungsAdressen.FirstOrDefault(h => h.AdrNrGes == wartungsAnlage.AdressePaechterKuerzel);

            wartungsInfo.AnlagenNr = wartungsAnlage.AnlagenNr;
            wartungsInfo.AnlagenBezeichnung = wartungsAnlage.Bezeichnung;
            montageAuftrag.Wartung = wartungsInfo;
        }

#if OTHER_VERSION // andere Version (Personenstamm, DtoMontageauftrag.DtoAdressdaten, MontJournBase64ItemsId, MonteurSchichten gibt es nicht); gebaut werden PatchMonteurNameAsync aus src/Services/MobilerMonteur/MobilerMonteurDruckService.MonteurName.cs, PatchAdressenAsync aus src/Services/MobilerMonteur/MobilerMonteurDruckService.Adressen.cs, LoadUnterschriftAsync aus src/Services/MobilerMonteur/MobilerMonteurDruckService.Montageauftrag.cs, PatchZeitstempelAsync aus src/Services/MobilerMonteur/MobilerMonteurDruckService.Zeitstempel.cs
        private async Task PatchMonteurNameAsync(DtoMontageauftrag montageAuftrag)
        {
            Logger.LogTrace("{Method} ({montageAuftrag})", nameof(PatchMonteurNameAsync), montageAuftrag.Montageauftragsnummer);

            DtoPersonenstamm monteur = await _ctx.MontJourn
                .Where(j => j.Montageauftragsnummer == montageAuftrag.Montageauftragsnummer)
                .SelectMany(j => _ctx.Personenstamm.Where(p => p.Personalnummer == j.MonteurPersonalnummer))
                .ProjectTo<DtoPersonenstamm>(_mapperConfigurationFactory.Create(cfg =>
                    cfg.CreateMap<Model.Entities.Firma.Personenstamm, DtoPersonenstamm>()
                        .ForMember(dest => dest.WochenlohnVerrechnung, opt => opt.Ignore())
                        .ForMember(dest => dest.BildInfo, opt => opt.Ignore())
                        .ForMember(dest => dest.BildUrl, opt => opt.Ignore())
                        .ForMember(dest => dest.MonteurBild, opt => opt.Ignore())
                )).FirstOrDefaultAsync() ?? throw new AlvedorDataException(
                $"Der Monteur für den Montageauftrag \"{montageAuftrag.Montageauftragsnummer}\" konnte nicht gefunden werden.");
            montageAuftrag.MonteurName = monteur.Vorname + " " + monteur.Nachname;
            montageAuftrag.MonteurKuerzel = monteur.Personalkuerzel;
        }

        private async Task PatchAdressenAsync(DtoMontageauftrag montageAuftrag)
        {
            Logger.LogTrace("{Method} ({montageauftragNr})", nameof(PatchAdressenAsync), montageAuftrag.Montageauftragsnummer);

            List<string> kuerzel = new List<string>
            {
                montageAuftrag.AdresseAnlageKuerzel, montageAuftrag.AdresseRechnungsempfaengerKuerzel,
                montageAuftrag.AdresseSonstigeKuerzel
            };

            if (!_rechtService.IstMontageberichtPreisDrucken)
            {
                kuerzel.Add(montageAuftrag.AdresseMonteurKuerzel);
            }

            IList<DtoAdresseDetails> adressen = await _adresseService.LoadAdressenDetailsAsync(kuerzel);
            montageAuftrag.Adressen = new DtoMontageauftrag.DtoAdressdaten(adressen.FirstOrDefault(a =>
                    a.AdrNrGes == montageAuftrag.AdresseAnlageKuerzel),
                adressen.FirstOrDefault(a => a.AdrNrGes == montageAuftrag.AdresseSonstigeKuerzel),
                adressen.FirstOrDefault(a => a.AdrNrGes == montageAuftrag.AdresseMonteurKuerzel),
                adressen.FirstOrDefault(a => a.AdrNrGes == montageAuftrag.AdresseRechnungsempfaengerKuerzel));
        }

        private async Task<Image> LoadUnterschriftAsync(string montageauftragNr, AnhangArt anhangArt)
        {
            Logger.LogTrace("{Method} ({montageauftragNr}, {anhangsart})", nameof(LoadUnterschriftAsync), montageauftragNr, anhangArt);

            MontJournBase64Items unterschrift = await _ctx.MontJournBase64Items
                .Where(item => EF.Functions.Like(item.MontJourn.Montageauftragsnummer, montageauftragNr) &&
                               item.Art.Value == (int)anhangArt)
                .OrderByDescending(item => item.MontJournBase64ItemsId).FirstOrDefaultAsync();

            if (unterschrift == null) return null;

            byte[] bytes = Convert.FromBase64String(unterschrift.ItemBase64);
            var stream = new MemoryStream(bytes);
            return Image.FromStream(stream);
        }

        private async Task PatchZeitstempelAsync(DtoMontageauftrag montageauftrag)
        {
            MontJourn journ = await _ctx.MontJourn.Where(m => m.Montageauftragsnummer == montageauftrag.Montageauftragsnummer).Include(m => m.MonteurSchichten).FirstOrDefaultAsync(m => m.Montageauftragsnummer == montageauftrag.Montageauftragsnummer) ?? throw new AlvedorDataException("Der angeforderte Journaleintrag von \"" + montageauftrag.Montageauftragsnummer + "\" konnte nicht gefunden werden.");
            MonteurSchicht monteurSchicht = journ.MonteurSchichten.FirstOrDefault() ?? throw new AlvedorDataException("Bitte machen Sie einen Neustart des ALVEDOR Apps auf dem Tablet.");
            montageauftrag.ZeitstempelBericht = AuslesenZeitstempel(monteurSchicht);
            montageauftrag.ZeitstempelWartung = AuslesenZeitstempelWartung(montageauftrag);
        }
#endif
    }
}
