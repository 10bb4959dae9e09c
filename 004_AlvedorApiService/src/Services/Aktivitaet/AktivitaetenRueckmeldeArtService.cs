/*
 * Maps four AktiveRueckmeldungArt values to German display labels, served through the
 * IAktivitaetenRueckmeldeArtService contract.
 */
using System.Collections.Generic;

using Alvedor.Api.Service.Services.Aktivitaet.Contracts;

#pragma warning disable CS0105

using DataModel = Alvedor.Api.Model;
using DataShared = Alvedor.Api.Shared;
using Alvedor.Api.Model.Values;

#pragma warning restore

namespace Alvedor.Api.Service.Services.Aktivitaet
{
    internal class AktivitaetenRueckmeldeArtService : IAktivitaetenRueckmeldeArtService
    {
        /// <summary>
        /// A value without an entry here is absent from the map, so indexing with it throws
        /// KeyNotFoundException.
        /// </summary>
        public IDictionary<AktiveRueckmeldungArt, string> GetRueckmeldeArtLookup()
        {
            // A new dictionary is built on every call, so callers may change the returned map
            // without affecting later lookups.
            var result = new Dictionary<AktiveRueckmeldungArt, string>
            {
                { AktiveRueckmeldungArt.Default, "Keine Rückmeldung" },
                { AktiveRueckmeldungArt.MitAenderung, "Bei Änderung" },
                { AktiveRueckmeldungArt.MitErledigt, "Bei Erledigt" },
                { AktiveRueckmeldungArt.MitAenderungUndErledigt, "Bei Änderung und Erledigt"}
            };

            return result;
        }
    }
}
