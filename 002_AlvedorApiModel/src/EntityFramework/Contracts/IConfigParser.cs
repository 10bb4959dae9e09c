/*
 * Internal contract that looks up the DbFamilieSection for a given mandantname and DatabaseFamily.
 */
using Alvedor.Api.Model.BnSettings;

namespace Alvedor.Api.Model.EntityFramework.Contracts;

internal interface IConfigParser
{
    DbFamilieSection GetDbFamilySection(string mandantname, DatabaseFamily family);
}
