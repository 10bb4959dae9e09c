/*
 * Declares an internal contract returning, from the database, the highest key matching a pattern
 * for a VorgangsArt.
 */
using Alvedor.Api.Service.Enums.Nummernkreis;

namespace Alvedor.Api.Service.Services.Nummernkreis.Contracts;

internal interface INummernkreisPatternService
{
    Task<string> GetMaxKeyByPatternFromDatabaseAsync(VorgangsArt vorgangsart, string pattern);
}
