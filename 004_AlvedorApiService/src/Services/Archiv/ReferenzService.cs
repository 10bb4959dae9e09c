/*
 * Returns reference numbers linked to given stock numbers, filtered by catalogue prefix, through
 * one query on the context's Referenzen set.
 */
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Referenzdaten;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Archiv
{
    internal class ReferenzService : IReferenzService
    {
        private readonly ILogger<ReferenzService> _logger;
        private readonly IAlvedorContext _ctx;

        public ReferenzService(ILogger<ReferenzService> logger, IAlvedorContext ctx)
        {
            _logger = logger;
            _ctx = ctx;
        }

        public async Task<IEnumerable<string>> LoadReferenzenAsync(IEnumerable<string> lagernummern, string[] kataloge)
        {
            _logger.LogTrace("{Method} ({lagernummern}, {kataloge})", nameof(LoadReferenzenAsync), lagernummern, kataloge);
            var katKuerzel = kataloge.ToList();
            // Two steps in one query: collect the LinkId of every row whose Nummer is in
            // lagernummern, then return the Nummer of each row sharing one of those LinkIds whose
            // first four characters are in kataloge. For example, "ABCD-17" is kept only if "ABCD"
            // is a catalogue. Input numbers with a matching prefix come back too, since they share
            // their own LinkId.
            return await _ctx.Referenzen
                .Where(r => _ctx.Referenzen
                    .Where(inner => lagernummern.Contains(inner.Nummer))
                    .Select(inner => inner.LinkId)
                    .ToList()
                    .Contains(r.LinkId))
                .Where(n => katKuerzel.Contains(n.Nummer.Substring(0, 4)))
                .Select(r => r.Nummer)
                .ToListAsync();
        }
    }
}
