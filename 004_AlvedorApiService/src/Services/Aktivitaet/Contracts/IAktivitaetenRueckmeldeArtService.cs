/*
 * Contract that returns a lookup from AktiveRueckmeldungArt values to strings.
 */
using Alvedor.Api.Model.Values;

namespace Alvedor.Api.Service.Services.Aktivitaet.Contracts
{
    public interface IAktivitaetenRueckmeldeArtService
    {
        IDictionary<AktiveRueckmeldungArt, string> GetRueckmeldeArtLookup();
    }
}
