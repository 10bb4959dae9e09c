/*
 * Declares the public contract that returns a DtoProjektSetup and, for a given projektnummer, its
 * DtoProjektInfo, positions and material.
 */
using Alvedor.Api.Service.Dto.MyTga;
using Alvedor.Api.Service.Dto.Projekte;

namespace Alvedor.Api.Service.Services.MyTga.Contracts;

public interface IProjektService
{
    Task<DtoProjektSetup> GetSetupAsync();
    Task<DtoProjektInfo> LoadProjektInfosAsync(string projektnummer);
    Task<IEnumerable<DtoProjektPosition>> LoadProjektPositionenAsync(string projektnummer);
    Task<IEnumerable<DtoProjektMaterial>> LoadProjektMaterialAsync(string projektnummer);
}
