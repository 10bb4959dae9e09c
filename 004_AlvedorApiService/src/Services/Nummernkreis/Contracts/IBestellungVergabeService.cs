/*
 * Declares an internal contract returning a Nummernkreisart together with a table name as a named
 * tuple.
 */
using Alvedor.Api.Service.Enums.Nummernkreis;

namespace Alvedor.Api.Service.Services.Nummernkreis.Contracts;

internal interface IBestellungVergabeService
{
    Task<(Nummernkreisart Nummernkreisart, string TableName)> LoadVergabeartAsync();
}
