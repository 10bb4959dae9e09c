/*
 * Declares an internal contract that builds a DtoAdresseDetailsRolle from DtoAdresseDetails
 * entries, an adrNrGes and a rolle.
 */
using Alvedor.Api.Service.Dto.Adressen;

namespace Alvedor.Api.Service.Services.Vorgangsanzeige.Contracts;

internal interface IVorgangAnzeigeHelperService
{
    DtoAdresseDetailsRolle GetAdresse(IEnumerable<DtoAdresseDetails> adressen, string adrNrGes, string rolle);
}
