/*
 * Serves maintenance data by delegating to other services. Positions of a maintenance order are
 * loaded through the regie service with the RegieWartung type. Devices of a plant are loaded from
 * IWartungGeraeteService. The class holds no state of its own beyond the injected services.
 */
using AutoMapper;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.MyTga;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.MyTga.Contracts;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Regie;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.MyTga
{
    internal class WartungService : MyTga.Contracts.IWartungService
    {
        private readonly IWartungGeraeteService _wartungGeraeteService;
        private readonly Contracts.IRegieService _regieService;
        private readonly ILogger _logger;

        public WartungService(
            ILogger<WartungService> logger,
            IWartungGeraeteService wartungGeraeteService,
            Contracts.IRegieService regieService)
        {
            _wartungGeraeteService = wartungGeraeteService;
            _regieService = regieService;
            _logger = logger;
        }

        /// <summary>
        /// The maintenance order number is used as the regienummer. The access check therefore runs
        /// for RegieWartung, while the positions still come from RegiePos.
        /// </summary>
        public async Task<IEnumerable<DtoRegiePosition>> LoadWartungPositionenAsync(string wartauftragNummer)
        {
            _logger.LogTrace("{Method} ({wartauftragNummer})", nameof(LoadWartungPositionenAsync), wartauftragNummer);
            return await _regieService.LoadRegiePositionenAsync<RegieWartung>(wartauftragNummer);
        }

        /// <summary>
        /// The inner task is returned without await, and the two -1 arguments are passed unchanged
        /// to IWartungGeraeteService.
        /// </summary>
        public Task<IEnumerable<DtoGeraet>> LoadGeraeteAsync(string anlagenNr)
        {
            _logger.LogTrace("{Method} ({anlagenNr})", nameof(LoadGeraeteAsync), anlagenNr);
            return _wartungGeraeteService.LoadGeraeteAsync(anlagenNr, -1, -1);
        }
    }
}
