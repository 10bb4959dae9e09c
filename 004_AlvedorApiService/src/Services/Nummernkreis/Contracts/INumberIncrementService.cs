/*
 * Declares an internal contract that takes a key and the length of its numeric part and returns a
 * string.
 */
namespace Alvedor.Api.Service.Services.Nummernkreis.Contracts;

internal interface INumberIncrementService
{
    string InkrementKey(string key, int laengeNummerischerAnteil);
}
