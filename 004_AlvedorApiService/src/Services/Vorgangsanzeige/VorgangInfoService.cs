/*
 * Routes a request for process display data to one of the injected IVorgangInfoBase
 * implementations. The implementation is chosen by the process kind and, for Wartungsauftrag, by
 * the WartungV2 option. The chosen implementation does the actual loading; this class only selects
 * it and returns its task without awaiting it.
 */
using Alvedor.Api.Service.Dto.Vorgangsanzeige;
using Alvedor.Api.Service.Enums.Vorgangsanzeige;
using Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige
{
    internal class VorgangInfoService : IVorgangInfoService
    {
        private readonly ILogger<VorgangInfoService> _logger;
        private readonly IEnumerable<IVorgangInfoBase> _services;
        private readonly DtoVorgangInfoOptions _vorgangInfoOptions;

        public VorgangInfoService(ILogger<VorgangInfoService> logger, IEnumerable<IVorgangInfoBase> services, DtoVorgangInfoOptions vorgangInfoOptions)
        {
            _logger = logger;
            _services = services;
            _vorgangInfoOptions = vorgangInfoOptions;
        }

        /// <summary>
        /// Selection compares exact runtime types, so a subclass of a listed service would not be
        /// found. For Wartungsauftrag, WartungV2 set to true picks VorgangInfoServiceWartungV2;
        /// otherwise VorgangInfoServiceWartungV1 is picked.
        /// </summary>
        public Task<DtoVorgangInfo> LoadVorgangInfoAsync(VorgangArt vorgangArt, string vorgangNr)
        {
            _logger.LogTrace("{Method} ({vorgangArt}, {vorgangNr})", nameof(LoadVorgangInfoAsync), vorgangArt, vorgangNr);

            var sourceService = vorgangArt switch
            {
                VorgangArt.Projekt => _services.FirstOrDefault(s => s.GetType() == typeof(VorgangInfoServiceProjekt)),
                VorgangArt.Regie => _services.FirstOrDefault(s => s.GetType() == typeof(VorgangInfoServiceRegie)),
                VorgangArt.Wartungsauftrag => _vorgangInfoOptions.WartungV2
                    ? _services.FirstOrDefault(s => s.GetType() == typeof(VorgangInfoServiceWartungV2))
                    : _services.FirstOrDefault(s => s.GetType() == typeof(VorgangInfoServiceWartungV1)),
                _ => null,
            };

            // Null covers two cases: an enum value without a case, and a matched kind whose
            // service is not among the injected ones. Both raise the same argument exception.
            if (sourceService is null) 
            {
                throw new AlvedorArgumentException($"Vorgangsart \"{vorgangArt}\" ist nicht definiert.", nameof(vorgangArt));
            }

            return sourceService.LoadVorgangInfoAsync(vorgangNr);
        }
    }
}
