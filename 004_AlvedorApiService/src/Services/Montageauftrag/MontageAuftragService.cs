using AutoMapper;
using Azure.Core;
using Alvedor.Api.Model;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Montageauftrag;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Montageauftrag.Contracts;
using Alvedor.Api.Service.Services.MfrConnect;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Service.Services.Termin.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Montageauftrag
{
    internal partial class MontageAuftragService : IMontageAuftragService
    {
        private readonly IAlvedorContext _ctx;
        private readonly IRechtService _rechtService;
        private readonly ILogger<MfrConnectService> _logger;
        private readonly IBenutzerContext _benutzerContext;
        private readonly INummernkreisService _nummernkreisService;
        private readonly IIniHelper _iniHelper;
        private readonly IBnSettingsConfiguration _configuration;
        private readonly IMapperConfigurationFactory _mapperconfigurationFactory;
        private readonly IPositionHelper _positionHelper;
        private readonly IPersonalHelper _personalHelper;
        private readonly IWartungIntervallService _wartungIntervallService;
        private readonly IAdresseService _adresseService;
        private readonly IWartungGeraeteService _wartungGeraeteService;
        private readonly IWartungMessdatenService _messdatenService;
        private readonly ITerminService _terminService;
        private readonly IWartungVertragService _vertragService;


        private const string IniSectionMontageauftragjournal = "Montageauftragsjournal";
        private const string IniValueNeuanlageSperre = "NeuanlageSperre";
        private const string Messdatum = "[Messdatum] :";
        private const int DefaultValueZero = 0;
        private const int DefaultValueMinusOne = -1;
        private const string PosAztEhMinuten = "Minuten"; // Siehe auch den SQL-Wert in Tabelle _Positionsart
        private const string PosAztEhStunden = "Stunden"; // Siehe auch den SQL-Wert in Tabelle _Positionsart
        private const string PosAztEhArbEhn = "Arb.Einh"; // Siehe auch den SQL-Wert in Tabelle _Positionsart
        private const int EineStundeInMinuten = 60;

        public MontageAuftragService(
           IAlvedorContext ctx
          , IRechtService rechtService
          , ILogger<MfrConnectService> logger
          , IBenutzerContext benutzerContext
          , INummernkreisService nummernkreisService
          , IIniHelper iniHelper
          , IBnSettingsConfiguration configuration
          , IMapperConfigurationFactory mapperconfigurationFactory
          , IPositionHelper positionHelper,
            IPersonalHelper personalHelper,
            IWartungIntervallService wartungIntervallService,
          IAdresseService adresseService, IWartungGeraeteService wartungGeraeteService, IWartungMessdatenService messdatenService, ITerminService terminService, IWartungVertragService vertragService)
        {
            _ctx = ctx;
            _rechtService = rechtService;
            _logger = logger;
            _benutzerContext = benutzerContext;
            _nummernkreisService = nummernkreisService;
            _iniHelper = iniHelper;
            _configuration = configuration;
            _mapperconfigurationFactory = mapperconfigurationFactory;
            _positionHelper = positionHelper;
            _personalHelper = personalHelper;
            _wartungIntervallService = wartungIntervallService;
            _adresseService = adresseService;
            _wartungGeraeteService = wartungGeraeteService;
            _messdatenService = messdatenService;
            _terminService = terminService;
            _vertragService = vertragService;
        }
#if OTHER_VERSION // Andere Version von LoadMontageauftragAsync (liest _ctx.Montageauftrag, das es nicht gibt); gebaut wird die aus src/Services/Montageauftrag/MontageAuftragService.Speichern.cs.
    public async Task<TResult> LoadMontageauftragAsync<TResult>(int montageauftragId,
        params Action<IMapperConfigurationExpression>[] zusaetzlicheMappings)
        where TResult : DtoMontageauftrag
    {
         await this._rechtService.CheckFunctions(AuthorizeFunction.Montageauftrag.Anzeigen);

        var auftrag = await _ctx.Montageauftrag
                            .Include(a => a.AdresseEinsatzort)
                            .Include(a => a.KundeAnsprechpartnerFk)
                            .Include(a => a.KundeGeraet)
                            .ThenInclude(b => b.Anlageart)
                            .Include(a => a.AdresseHauptaufträge)
                            .Include(a => a.MontageauftragPositions).ThenInclude(b => b.FkPositionNavigation)
                            .Include(a => a.MontageauftragPositions).ThenInclude(c => c.FkLeistungstextNavigation)
                            .Include(a => a.MontageAuftAnlagen)
                            .Include(a => a.FkAdresseMonteurNavigation)
                            .Include(a => a.FkFolgeMontageauftragNavigation)
                            .Include(a => a.FkKundeLieferant.AdresseNavigation)
                            .Include(a => a.FkAnlage.Geraetemodell).ThenInclude(f => f.Geraetetyp)
                            .Include(a => a.FkAnlage.Geraetemodell).ThenInclude(f => f.Hersteller)
                            .Include(a => a.FkAnlageart)
                            .Include(a => a.FkAnlage.AuftragEinsatzzweck)
                            .Include(a => a.Montageauftragspositionsgruppe)
                            .FirstOrDefaultAsync(x => x.Id == montageauftragId)
                      ?? throw new NotFoundException($"Der Montageauftrag mit der Id {montageauftragId} konnte nicht geladen werden.");

        // Jahr, wenn keins, dann aktuelles holen
        if (string.IsNullOrEmpty(auftrag.Jahr))
        {
            auftrag.Jahr = DateTime.Now.Year.ToString();
        }

        Alvedor.Api.Model.Montageauftrag? lastAuftrag = null;
        if (auftrag.FkFolgeMontageauftragNavigation is { Id: <= 0 })
        {
            auftrag.FkFolgeMontageauftragNavigation = null;
            auftrag.FkFolgeMontageauftrag = null;
        }

        if (auftrag.FkFolgeMontageauftragNavigation == null)
        {
            lastAuftrag = await _ctx.Montageauftrag.OrderBy(x => x.Id)
                .LastOrDefaultAsync(x => x.FkFolgeMontageauftrag == montageauftragId);
        }

        var mapper = _mapperconfigurationFactory.Create(zusaetzlicheMappings).CreateMapper();
        return mapper.Map<TResult>(auftrag);
    }
#endif
}
}
