/*
 * Internal contract for loading the general Mobiler Monteur settings as DtoMobAllgemeineSettings.
 */
using Alvedor.Api.Service.Dto.Mobilermonteur;
using Alvedor.Api.Service.Services.Contracts;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    internal interface IMobilerMonteurEinstellungService
    {
        Task<DtoMobAllgemeineSettings> LoadEinstellungenAllgemeinAsync();
    }
}
