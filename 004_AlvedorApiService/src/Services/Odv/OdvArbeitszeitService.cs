/*
 * Turns the regular working-time definitions supplied by an injected service into flat transfer
 * objects, one per definition. Each weekday is spread into three from/until time blocks and a
 * daily working-time figure. The single public method awaits the load, then projects the loaded
 * values with a LINQ Select. No state is shared between calls beyond the two injected
 * dependencies, and no call order is required.
 */
using Alvedor.Api.Service.Dto.Odv;
using Alvedor.Api.Service.Dto.Personal;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Odv.Contracts;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Odv
{

    /// <summary>
    /// Internal implementation of the contract; instances depend only on a logger and the regular
    /// working-time service passed to the constructor.
    /// </summary>
    internal class OdvArbeitszeitService : IOdvArbeitszeitService
    {

        /// <summary>
        /// Written to only once per call, as a trace-level entry when loading starts.
        /// </summary>
        private readonly ILogger<OdvArbeitszeitService> _logger;

        /// <summary>
        /// Source of the working-time definitions; each call to the load method queries it again,
        /// since nothing is cached in this class.
        /// </summary>
        private readonly IRegelarbeitzeitService _regelarbeitzeitService;

        /// <summary>
        /// Stores both dependencies exactly as given; a null argument is not rejected at
        /// construction.
        /// </summary>
        public OdvArbeitszeitService(ILogger<OdvArbeitszeitService> logger,
            IRegelarbeitzeitService regelarbeitzeitService)
        {
            _logger = logger;
            // Kept for every later call, so one instance of this class serves all loads made
            // through it.
            _regelarbeitzeitService = regelarbeitzeitService;
        }


        /// <summary>
        /// Returns a lazily evaluated sequence. The awaited load completes before the method
        /// returns, but the projection of each definition runs only when the caller enumerates the
        /// result, and again on every further enumeration.
        /// </summary>
        public async Task<IEnumerable<DtoArbeitszeit>> LoadRegelarbeitszeitAsync()
        {

            // Logs the method name followed by empty parentheses, because the method takes no
            // arguments.
            _logger.LogTrace("{Method} ()", nameof(LoadRegelarbeitszeitAsync));

            // Each definition's Wochentag collection must hold an entry for all seven days,
            // because Enumerable.First throws InvalidOperationException when no entry matches.
            // That exception appears when the result is enumerated, not inside this method. If a
            // day occurs twice, the first match wins. Every field repeats its own First lookup for
            // its day. Block times are copied unchanged, nulls included, while the daily working
            // time falls back to 0m when null: a Monday entry with Regelarbeitszeit null yields
            // MonArbzt 0, and one with 7.5 yields 7.5.
            IEnumerable<DtoArbeitszeit> result =
                (await _regelarbeitzeitService.LoadRegelarbeitszeitenAsync()).Values.Select(regelarbeitszeit =>
                    new DtoArbeitszeit
                    {
                        Id = regelarbeitszeit.Id,
                        Bezeichnung = regelarbeitszeit.Bezeichnung,
                        MonVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Block1Von,
                        MonVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Block2Von,
                        MonVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Block3Von,
                        MonBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Block1Bis,
                        MonBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Block2Bis,
                        MonBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Block3Bis,
                        MonArbzt =
                            regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Monday).Regelarbeitszeit ?? 0m,
                        DieVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Block1Von,
                        DieVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Block2Von,
                        DieVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Block3Von,
                        DieBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Block1Bis,
                        DieBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Block2Bis,
                        DieBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Block3Bis,
                        DieArbzt = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Tuesday).Regelarbeitszeit ??
                                   0m,
                        MitVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Block1Von,
                        MitVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Block2Von,
                        MitVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Block3Von,
                        MitBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Block1Bis,
                        MitBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Block2Bis,
                        MitBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Block3Bis,
                        MitArbzt =
                            regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Wednesday).Regelarbeitszeit ??
                            0m,
                        DonVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday).Block1Von,
                        DonVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday).Block2Von,
                        DonVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday).Block3Von,
                        DonBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday).Block1Bis,
                        DonBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday).Block2Bis,
                        DonBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday).Block3Bis,
                        DonArbzt = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Thursday)
                                       .Regelarbeitszeit ?? 0m,
                        FreVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Block1Von,
                        FreVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Block2Von,
                        FreVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Block3Von,
                        FreBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Block1Bis,
                        FreBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Block2Bis,
                        FreBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Block3Bis,
                        FreArbzt =
                            regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Friday).Regelarbeitszeit ?? 0m,
                        SamVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Block1Von,
                        SamVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Block2Von,
                        SamVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Block3Von,
                        SamBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Block1Bis,
                        SamBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Block2Bis,
                        SamBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Block3Bis,
                        SamArbzt =
                            regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Saturday).Regelarbeitszeit ??
                            0m,
                        SonVon1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Block1Von,
                        SonVon2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Block2Von,
                        SonVon3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Block3Von,
                        SonBis1 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Block1Bis,
                        SonBis2 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Block2Bis,
                        SonBis3 = regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Block3Bis,
                        SonArbzt =
                            regelarbeitszeit.Wochentag.First(w => w.Wochentag == DayOfWeek.Sunday).Regelarbeitszeit ?? 0m
                    });

            // Returned without materialising, so the output order follows the enumeration order of
            // the loaded collection's Values. A caller that enumerates twice gets freshly built
            // DTO instances each time.
            return result;

        }

    }

}
