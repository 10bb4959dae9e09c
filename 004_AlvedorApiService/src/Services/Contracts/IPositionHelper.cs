/*
 * Internal helper for position numbers: the next number after the last one or within a title,
 * updating per-title maxima, and building a position key.
 */
using Alvedor.Api.Service.Dto;

namespace Alvedor.Api.Service.Services.Contracts
{
    internal interface IPositionHelper
    {
        string GetNextPositionsNummer(string letztePositionsNummer);

        string GetNextPositionsNummer(string titel, IEnumerable<DtoTitelMaxPosNr> titelMitMaxPosnummer);

        string CreateNewPoskey(string titel, string posNr, string posUnNr, string vorgangsnummer);
        void UpdatePositionsNummer(string titel, List<DtoTitelMaxPosNr> titelMitMaxPosnummer, string neuePosNr);
    }
}
