/*
 * Declares the public contract that returns a Vorgangsnummer string for a given VorgangsArt.
 */
using Alvedor.Api.Service.Enums.Nummernkreis;

namespace Alvedor.Api.Service.Services.Nummernkreis.Contracts;

public interface INummernkreisService
{
    Task<string> GetNextVorgangsNummerAsync(VorgangsArt vorgangsart);
}
