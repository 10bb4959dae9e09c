/*
 * Maps a formularname to a project file string synchronously and loads the Montagebericht forms as
 * string option items.
 */
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    public interface IMobilerMonteurDruckEinstellungService
    {
        string GetProjectFile(string formularname);
        Task<IEnumerable<DtoOptionItem<string>>> LoadMontageberichtDruckformulareAsync();
    }
}
