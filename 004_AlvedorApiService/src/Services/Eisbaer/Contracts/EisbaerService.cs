using Alvedor.Api.Service.Dto.MobilerMonteur;

namespace Alvedor.Api.Service.Services.Eisbaer.Contracts
{
    /// <summary>
    /// Single member. The completion details travel in abschlussInfos alongside the order id.
    /// </summary>
    public interface IEisbaerService
    {
        /// <summary>
        /// Setzt beim Kunden, eisbaer genannt, einen Montageauftrag wieder als rückgemeldet
        /// </summary>
        Task SetMontageauftragRueckgemeldetAsync(int montageauftragId, DtoMobilerMonteurAuftragAbschluss abschlussInfos);
    }
}
