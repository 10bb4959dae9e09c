/*
 * Increments a key, given the length of its numeric part.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    internal interface INumberIncrementService
    {
        string InkrementKey(string key, int laengeNummerischerAnteil);
    }
}
