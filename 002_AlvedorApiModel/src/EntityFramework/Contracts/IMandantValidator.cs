/*
 * Internal contract that takes a string-keyed map of per-DatabaseFamily DbFamilieSection entries
 * and returns void.
 */
using Alvedor.Api.Model.BnSettings;

namespace Alvedor.Api.Model.EntityFramework.Contracts;

internal interface IMandantValidator
{
    void ValidateMandanten(Dictionary<string, Dictionary<DatabaseFamily, DbFamilieSection>> databaseDictionary);
}
