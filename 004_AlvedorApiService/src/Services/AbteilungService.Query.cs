/*
 * Builds option lists from the ErlGrp rows and flags the row whose AbtNr matches a default number.
 * That number is read from the general base data through IGrunddatenService. Each list method
 * first awaits LoadDefaultAbteilungAsync and then queries the context, ordered by AbtNr. Rows with
 * a blank or whitespace-only Bezeichnung are skipped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Alvedor.Api.Service.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services
{
    internal class AbteilungService : IAbteilungService
    {
        private readonly ILogger<AbteilungService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IGrunddatenService _grunddatenService;

        /// <summary>
        /// Key of the base-data entry whose GrdInhalt holds the default AbtNr as text.
        /// </summary>
        private const string GrdKeyStandardAbteilung = "GLOBAL_ABTNR";

        public AbteilungService(
            ILogger<AbteilungService> logger,
            IAlvedorContext ctx,
            IGrunddatenService grunddatenService
        )
        {
            _logger = logger;
            _ctx = ctx;
            _grunddatenService = grunddatenService;
        }

        public async Task<IEnumerable<IOptionItem<int>>> LoadAbteilungenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAbteilungenAsync));
            var stdAbtNr = await LoadDefaultAbteilungAsync();

            // Each label joins number and name: AbtNr 5 with Bezeichnung "Verkauf" gives "(5)
            // Verkauf". The last argument is true only for the default number.
            return await _ctx.ErlGrp
                .OrderBy(p => p.AbtNr)
                .Where(a => !string.IsNullOrWhiteSpace(a.Bezeichnung))
                .Select(a => new DtoOptionItem<int>(a.AbtNr, $"({a.AbtNr}) {a.Bezeichnung}", false, a.AbtNr == stdAbtNr))
                .ToListAsync();
        }

        public async Task<IEnumerable<IOptionItem<int>>> LoadAktiveAbteilungenAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadAktiveAbteilungenAsync));
            var stdAbtNr = await LoadDefaultAbteilungAsync();

            // Same shape as the full list, but it also keeps only rows whose Inaktiv equals false.
            return await _ctx.ErlGrp
                .OrderBy(p => p.AbtNr)
                .Where(a => !string.IsNullOrWhiteSpace(a.Bezeichnung) && a.Inaktiv == false)
                .Select(a => new DtoOptionItem<int>(a.AbtNr, $"({a.AbtNr}) {a.Bezeichnung}", false, a.AbtNr == stdAbtNr))
                .ToListAsync();
        }

        public async Task<int> LoadDefaultAbteilungAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(LoadDefaultAbteilungAsync));

            // Asks for just this key, then still picks the entry whose GrdNummer matches it
            // exactly.
            var defaultAbt = (await _grunddatenService
                .LoadAllgemeinAsync(new[] { GrdKeyStandardAbteilung }))
                .FirstOrDefault(g => g.GrdNummer == GrdKeyStandardAbteilung);

            // A missing entry or non-numeric content gives 0: "12" yields 12, "abc" yields 0. With
            // 0, only a row whose AbtNr is 0 would be flagged.
            return (defaultAbt != null && int.TryParse(defaultAbt.GrdInhalt, out int stdAbtNr)) ? stdAbtNr : 0;
        }
    }
}
