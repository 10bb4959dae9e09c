/*
 * Internal contract for deleting Anhaenge of a montJournId: either all except the OneWay ones, or
 * those of one AnhangArt.
 */
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Services.Contracts;
using System.Text.Json;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    internal interface IMobilerMonteurAnhangService
    {
        Task DeleteAllMobilerMonteurAnhaengeExceptOneWayAsync(int montJournId);
        Task DeleteAnhangArtAsync(int montJournId, AnhangArt anhangArt);
    }
}
