/*
 * Declares the public contract for Montageauftrag data: building a searchable IQueryable of
 * MontJourn, saving a DtoMontageauftrag for an int result, and loading it or its print infos.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Montageauftrag;

namespace Alvedor.Api.Service.Services.Montageauftrag.Contracts;

public interface IMontageAuftragService
{
    Task<IQueryable<MontJourn>> CreateSearchQueryAsync(string searchTerm);

    Task<int> SaveMontageauftragAsync(DtoMontageauftrag montageauftrag);

    /// <summary>
    /// TResult must derive from DtoMontageauftrag; extra AutoMapper configuration actions are
    /// passed as params, so callers may pass none.
    /// </summary>
    Task<TResult> LoadMontageauftragAsync<TResult>(int montageauftragId, params Action<IMapperConfigurationExpression>[] zusaetzlicheMappings) where TResult : DtoMontageauftrag;

    /// <summary>
    /// Both montageauftragId and anlagenart are nullable, and wartungsauftragsnummer defaults to an
    /// empty string.
    /// </summary>
    Task<DtoMontageauftragDruckInfos> LoadMontageauftragDruckInfosAsync(int? montageauftragId, Anlagenart? anlagenart, string wartungsauftragsnummer = "");
}
