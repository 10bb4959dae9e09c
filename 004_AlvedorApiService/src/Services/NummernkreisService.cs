/*
 * Produces the next free process number for maintenance records and checks whether a given number
 * is already taken. GetNextVorgangsNummer first reads the numbering mode and the start value or
 * mask from Grunddaten through GetVergabeart. It turns that value into a search pattern with
 * GetPatternFromStartNummer or GetPatternFromMaske, asks the pattern service for the highest
 * stored key matching it, and increments that key. It then calls ValidateVorgangsNummer again and
 * again, incrementing each time, until no checked table holds the candidate. The fields are
 * readonly, so each call reads configuration and existing keys anew.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

using LinqKit;
using VorgangsArt = Alvedor.Api.Service.Enums.Nummernkreis.VorgangsArt;

namespace Alvedor.Api.Service.Services
{
    /// <inheritdoc cref="Contracts.INummernkreisService"/>
    internal class NummernkreisService : INummernkreisService
    {
        private readonly ILogger<NummernkreisService> _logger;
        /// <summary>
        /// Only ValidateVorgangsNummer uses the context, for existence lookups; the highest
        /// existing key comes from the pattern service instead.
        /// </summary>
        private readonly IAlvedorContext _ctx;
        private readonly IGrunddatenService _grunddatenService;
        private readonly INumberIncrementService _numberIncrementService;
        private readonly INummernkreisPatternService _nummernkreisPatternService;

        // NUMMERNKREIS --------------------------------   Grddaten-Values (Grddatenschlüssel)
        private const string WartungsanlagenNummerArt = "GLOBALWARTNR01";
        /// <summary>
        /// Each VorgangsArt uses one pair of keys: the ...NummerArt entry's content is parsed as
        /// the numbering mode in GetVergabeart, and the ...NummerInhalt entry's content is the
        /// start number or date mask.
        /// </summary>
        private const string WartungsauftragNummerArt = "GLOBALWARTNR03";
        private const string WartungsvetragNummerArt = "GLOBALWARTNR05";
        private const string WartungsgruppenanlagenNummerArt = "GLOBALWARTNR07";
        private const string WartungsrahmenanlagenNummerArt = "GLOBALWARTNR09";
        private const string WartungsanlagenNummerInhalt = "GLOBALWARTNR02";
        private const string WartungsauftragNummerInhalt = "GLOBALWARTNR04";
        private const string WartungsvetragNummerInhalt = "GLOBALWARTNR06";
        private const string WartungsgruppenNummerInhalt = "GLOBALWARTNR08";
        private const string WartungsrahmenNummerInhalt = "GLOBALWARTNR10";
        /// <summary>
        /// These letters filter Rechnung.RechArt and Angebot.AngArt in ValidateVorgangsNummer, so
        /// only invoices of kind "V" or "W" and offers of kind "W" block a number.
        /// </summary>
        private const string WartungsRechnungsArtVertrag = "V";
        private const string WartungsRechnungsArtAuftrag = "W";
        private const string WartungsAngebotsArtAuftrag = "W";
        // ---------------------------------------------

        public NummernkreisService(ILogger<NummernkreisService> logger, IAlvedorContext ctx, IGrunddatenService grunddatenService, INumberIncrementService numberIncrementService, INummernkreisPatternService nummernkreisPatternService)
        {
            _logger = logger;
            _ctx = ctx;
            _grunddatenService = grunddatenService;
            _numberIncrementService = numberIncrementService;
            _nummernkreisPatternService = nummernkreisPatternService;
        }

        /// <inheritdoc cref="Contracts.INummernkreisService"/>
        public async Task<string> GetNextVorgangsNummer(VorgangsArt vorgangsart)
        {
            _logger.LogTrace("{Method} ({vorgangsart})", nameof(GetNextVorgangsNummer), vorgangsart);

            // check for incrementation pattern
            var (vergabeart, startnummer) = await GetVergabeart(vorgangsart).ConfigureAwait(false);

            // before incrementation the pattern has to be determined
            string pattern;
            int laengeNummerischerAnteil;

            string maxKeyFromDatabase;

            switch (vergabeart)
            {
                // no automatic generation
                case Nummernkreisart.Manuell:
                    // No number is generated in manual mode; the caller gets an empty string.
                    return string.Empty;
                // next Number == Number in Database (or startnummer if datanbase contains no values) 
                case Nummernkreisart.Startnummer:
                    (pattern, laengeNummerischerAnteil) = GetPatternFromStartNummer(startnummer);
                    // For a start number "V10003" the pattern is "V" followed by five "[0-9]", and
                    // the numeric length is 5.
                    maxKeyFromDatabase = await _nummernkreisPatternService.GetMaxKeyByPatternFromDatabaseAsync(vorgangsart, pattern).ConfigureAwait(false);
                    // If no stored key matches, the configured start number itself is the first
                    // candidate; otherwise the highest key is passed to InkrementKey together with
                    // the numeric length.
                    maxKeyFromDatabase = string.IsNullOrWhiteSpace(maxKeyFromDatabase) ? startnummer : _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);
                    // The loop keeps incrementing while ValidateVorgangsNummer reports the
                    // candidate as taken in any checked source. There is no attempt limit here,
                    // and each attempt costs up to three queries.
                    while (!await ValidateVorgangsNummer(vorgangsart, maxKeyFromDatabase).ConfigureAwait(false))
                    {
                        // inkrement numeric part of key
                        maxKeyFromDatabase = _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);
                    }

                    return maxKeyFromDatabase;
                // next Number == Number in Database  (or startnummer if datanbase contains no values) 
                case Nummernkreisart.Maske:
                    // convert masque into pattern and range of numeric values
                    (pattern, laengeNummerischerAnteil) = GetPatternFromMaske(startnummer);
                    // In mask mode the pattern already contains today's date parts, so the lookup
                    // only sees keys of the current date period.
                    maxKeyFromDatabase = await _nummernkreisPatternService.GetMaxKeyByPatternFromDatabaseAsync(vorgangsart, pattern).ConfigureAwait(false);
                    // When nothing matches, the candidate is startnummer, which is the unformatted
                    // configured mask string and not the formatted pattern.
                    maxKeyFromDatabase = string.IsNullOrWhiteSpace(maxKeyFromDatabase) ? startnummer : _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);
                    // The per-type table check is skipped only while the candidate still equals
                    // that configured string; invoices, offers and the archive are checked in
                    // every case.
                    while (!await ValidateVorgangsNummer(vorgangsart, maxKeyFromDatabase, maxKeyFromDatabase == startnummer).ConfigureAwait(false))
                    {
                        // inkrement numeric part of key
                        maxKeyFromDatabase = _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);
                    }
                    return maxKeyFromDatabase;

                // This branch also covers a mode value cast from unexpected Grunddaten content,
                // and it returns an empty string as well.
                default:
                    return string.Empty;
            }
        }

        /// <inheritdoc cref="Contracts.INummernkreisService"/>
        public async Task<bool> ValidateVorgangsNummer(VorgangsArt vorgangsart, string vorgangsNummer, bool skipTestAufVorgang = false)
        {
            // Returns true only when the number is found in none of the checked sources. The first
            // hit returns false, and the later queries do not run.
            _logger.LogTrace("{Method} ({vorgangsart}, {vorgangsNummer}, {skipTestAufVorgang})", nameof(ValidateVorgangsNummer), vorgangsart, vorgangsNummer, skipTestAufVorgang);

            // test for existence in vorgang -tables
            switch (vorgangsart)
            {
                // Each case compares only the number column of the matching maintenance table.
                // Wartungsauftrag has no case, so for it only invoices, offers and the archive are
                // checked. skipTestAufVorgang turns off just this step.
                case VorgangsArt.Wartungsvertrag:
                    if (!skipTestAufVorgang && (await _ctx.WartungVertraege.Where(a => a.VertragsNr == vorgangsNummer).Select(a => a.VertragsNr).FirstOrDefaultAsync().ConfigureAwait(false)) != null)
                        return false;
                    break;
                case VorgangsArt.Wartungsgruppenanlage:
                    if (!skipTestAufVorgang && (await _ctx.WartungGruppenanlagen.Where(a => a.AnlagenNr == vorgangsNummer).Select(a => a.AnlagenNr).FirstOrDefaultAsync().ConfigureAwait(false)) != null)
                        return false;
                    break;
                case VorgangsArt.Wartungsrahmenanlage:
                    if (!skipTestAufVorgang && (await _ctx.WartungRahmenanlagen.Where(a => a.AnlagenNr == vorgangsNummer).Select(a => a.AnlagenNr).FirstOrDefaultAsync().ConfigureAwait(false)) != null)
                        return false;
                    break;
                case VorgangsArt.Wartungsanlage:
                    if (!skipTestAufVorgang && (await _ctx.WartungAnlagen.Where(a => a.AnlagenNr == vorgangsNummer).Select(a => a.AnlagenNr).FirstOrDefaultAsync().ConfigureAwait(false)) != null)
                        return false;
                    break;
            }

            // test for existence in Projektnr (Vertrag ist nicht erfasst)
            var q = _ctx.Rechnung
                .Where(r => r.ProjNr == vorgangsNummer)
                .Where(r => r.RechArt == WartungsRechnungsArtAuftrag || r.RechArt == WartungsRechnungsArtVertrag)
                .Select(a => a.ProjNr)
                .Union(_ctx.Angebot
                    .Where(r => r.ProjektNr == vorgangsNummer)
                    .Where(r => r.AngArt == WartungsAngebotsArtAuftrag)
                    .Select(a => a.ProjektNr));

            // Invoice project numbers and offer project numbers are combined with Union into one
            // query, and any returned row makes the number unavailable.
            if ((await q.FirstOrDefaultAsync().ConfigureAwait(false)) != null)
                return false;

            // test for existence in archiv
            if ((await _ctx.ArchivHeader
                .Where(a => a.HVorgangsNr == vorgangsNummer)
                .Where(r => r.HVorgangsArt == (int?)Bezugsart.Wartungsvertrag)
                .Select(a => a.HVorgangsNr)
                .FirstOrDefaultAsync().ConfigureAwait(false)) != null)
                return false;

            // Reaching this line means the archive check also found nothing. That check only looks
            // at headers whose HVorgangsArt is Bezugsart.Wartungsvertrag, whatever vorgangsart was
            // passed in.
            return true;

        }

        /// <summary>
        /// Extract Pattern and length-of-value-of-numeric-part out of a string.
        ///
        /// <para>eg.: 
        ///     <para>
        ///         V10003 => V[0-9][0-9][0-9][0-9][0-9] (and 5 because of "10003")
        ///     </para>
        ///     <para>
        ///         A2020003 => A followed by [0-9] seven times (and 7)
        ///     </para>
        /// </para>
        /// </summary>
        private (string, int) GetPatternFromStartNummer(string nummer)
        {
            var prefix = string.Empty;
            var suffix = string.Empty;
            var prefixxed = false;
            var cntNumeric = 0;
            // Walking the characters backwards, the trailing run of digits goes into the suffix.
            // The first non-digit sets prefixxed, and from then on every character, digits
            // included, is put in front of the prefix, so the prefix keeps its original order.
            // Example "AB12C34": 4 and 3 give two "[0-9]", then C, 2, 1, B, A rebuild "AB12C", so
            // the result is ("AB12C[0-9][0-9]", 2).
            foreach (var c in nummer.ToCharArray().Reverse())
            {
                // Each character is parsed on its own, so only a single digit character passes
                // this test.
                if (int.TryParse(c.ToString(), out _) && !prefixxed)
                {
                    suffix += "[0-9]";
                    cntNumeric++;
                }
                else
                {
                    prefixxed = true;
                    prefix = c + prefix;
                }
            }
            // A string with no trailing digits returns the prefix unchanged with a count of 0, and
            // an empty string gives ("", 0). A null input throws at ToCharArray. The count becomes
            // the numeric length passed to InkrementKey.
            return (prefix + suffix, cntNumeric);
        }

        /// <summary>
        /// Extract Pattern and length-of-value-of-numeric-part out of a string that has
        /// the form of DateTime.format(). 
        ///
        /// <para>
        ///     The date parts of the mask are filled with today's date, every trailing "N"
        ///     becomes [0-9] and is counted as numeric char.
        /// </para>
        /// </summary>
        private (string, int) GetPatternFromMaske(string nummer)
        {
            // Surrounding '#' characters are removed before the mask is interpreted.
            nummer = nummer.Trim('#');
            // Quoted letters "J", "M", "T" and "Q" are swapped for lowercase markers before
            // formatting and turned back to uppercase afterwards.
            nummer = nummer.Replace("\"J\"", "j");
            nummer = nummer.Replace("\"M\"", "m");
            nummer = nummer.Replace("\"T\"", "t");
            nummer = nummer.Replace("\"Q\"", "q");
            // Unquoted J and T become the .NET year and day specifiers y and d. M is already the
            // month specifier, and N is not a specifier, so the run of N characters is copied
            // through unchanged.
            nummer = nummer.Replace('J', 'y');
            nummer = nummer.Replace('T', 'd');

            // The format uses today's date and the current culture. For example, mask "JJJJNNNN"
            // becomes "yyyyNNNN" and then the four-digit current year followed by "NNNN".
            nummer = DateTime.Today.ToString(nummer);

            var datePattern = nummer.TrimEnd('N');
            var suffix = string.Empty;
            var cntNumeric = 0;
            // The loop runs once per trailing N. The substring starts one character before the N
            // run, and the extra -1 removes that character. For a formatted "<year>NNNN" (length
            // 8, datePattern length 4) the substring has length 5, so four passes give four
            // "[0-9]" and a count of 4. A mask made only of N characters leaves datePattern empty,
            // and Substring(-1) then throws.
            for (var i = 0; (i < nummer.Substring(datePattern.Length - 1).Length - 1); i++)
            {
                suffix += "[0-9]";
                cntNumeric++;
            }
            // This turns every lowercase j, m, t or q in the formatted text back to uppercase, not
            // only the markers set before formatting.
            datePattern = datePattern.Replace("j", "J");
            datePattern = datePattern.Replace("m", "M");
            datePattern = datePattern.Replace("t", "T");
            datePattern = datePattern.Replace("q", "Q");

            return (datePattern + suffix, cntNumeric);
        }

        /// <summary>
        /// Retrieve information about the required Nummernkreis. 
        /// </summary>
        private async Task<(Nummernkreisart, string)> GetVergabeart(VorgangsArt vorgangsart)
        {
            // Each case loads both keys in one call and then picks each entry by GrdNummer,
            // comparing case-insensitively under the current culture.
            int vergabeart;
            DtoGrunddaten vaData, startNummer;
            switch (vorgangsart)
            {
                case VorgangsArt.Wartungsanlage:
                    var gAnlage = (await _grunddatenService.LoadAllgemeinAsync(WartungsanlagenNummerArt, WartungsanlagenNummerInhalt).ConfigureAwait(false)).ToList();
                    vaData = gAnlage.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsanlagenNummerArt, StringComparison.CurrentCultureIgnoreCase));
                    startNummer = gAnlage.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsanlagenNummerInhalt, StringComparison.CurrentCultureIgnoreCase));
                    // For Wartungsanlage, and likewise Wartungsauftrag and Wartungsvertrag, a
                    // missing mode or start entry throws InvalidOperationException.
                    if (vaData == null || startNummer == null)
                        throw new InvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                    // If GrdInhalt is not an integer, TryParse leaves 0 and the cast goes ahead
                    // with that value.
                    int.TryParse(vaData.GrdInhalt, out vergabeart);
                    return ((Nummernkreisart)vergabeart, startNummer.GrdInhalt);
                case VorgangsArt.Wartungsgruppenanlage:
                    var gGruppe = (await _grunddatenService.LoadAllgemeinAsync(WartungsgruppenanlagenNummerArt, WartungsgruppenNummerInhalt).ConfigureAwait(false)).ToList();
                    vaData = gGruppe.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsgruppenanlagenNummerArt, StringComparison.CurrentCultureIgnoreCase));
                    startNummer = gGruppe.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsgruppenNummerInhalt, StringComparison.CurrentCultureIgnoreCase));
                    // Group installations fall back to defaults instead of throwing. In
                    // Startnummer mode the default "G00001" gives the pattern G followed by five
                    // "[0-9]" and a numeric length of 5.
                    if (vaData == null)
                    {
                        // Nummernkreis is not set; but we do not need them on Gruppenanlagen ==> Set default values
                        vaData = new DtoGrunddaten { Id = -1, GrdInhalt = "1", GrdNummer = WartungsgruppenanlagenNummerArt };
                    }
                    if (startNummer == null)
                    {
                        // Nummernkreis is not set; but we do not need them on Gruppenanlagen ==> Set default values
                        startNummer = new DtoGrunddaten {Id = -2, GrdInhalt = "G00001", GrdNummer = WartungsgruppenNummerInhalt};
                    }
                    int.TryParse(vaData.GrdInhalt, out vergabeart);
                    return ((Nummernkreisart)vergabeart, startNummer.GrdInhalt);
                case VorgangsArt.Wartungsrahmenanlage:
                    var gRahmen = (await _grunddatenService.LoadAllgemeinAsync(WartungsrahmenanlagenNummerArt, WartungsrahmenNummerInhalt).ConfigureAwait(false)).ToList();
                    vaData = gRahmen.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsrahmenanlagenNummerArt, StringComparison.CurrentCultureIgnoreCase));
                    startNummer = gRahmen.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsrahmenNummerInhalt, StringComparison.CurrentCultureIgnoreCase));
                    // Frame installations use the same fallback, with "R00001" as the default
                    // start number.
                    if (vaData == null)
                    {
                        // Nummernkreis is not set; but we do not need them on Rahmenanlagen ==> Set default values
                        vaData = new DtoGrunddaten { Id = -1, GrdInhalt = "1", GrdNummer = WartungsgruppenanlagenNummerArt };
                    }
                    if (startNummer == null)
                    {
                        // Nummernkreis is not set; but we do not need them on Rahmenanlagen ==> Set default values
                        startNummer = new DtoGrunddaten { Id = -2, GrdInhalt = "R00001", GrdNummer = WartungsgruppenNummerInhalt };
                    }
                    int.TryParse(vaData.GrdInhalt, out vergabeart);
                    return ((Nummernkreisart)vergabeart, startNummer.GrdInhalt);
                case VorgangsArt.Wartungsauftrag:
                    var gAuftrag = (await _grunddatenService.LoadAllgemeinAsync(WartungsauftragNummerArt, WartungsauftragNummerInhalt).ConfigureAwait(false)).ToList();
                    vaData = gAuftrag.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsauftragNummerArt, StringComparison.CurrentCultureIgnoreCase));
                    startNummer = gAuftrag.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsauftragNummerInhalt, StringComparison.CurrentCultureIgnoreCase));
                    if (vaData == null || startNummer == null)
                        throw new InvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                    int.TryParse(vaData.GrdInhalt, out vergabeart);
                    // For Wartungsauftrag the stored integer is raised by one before the cast, so
                    // a stored 0, or content that cannot be parsed, maps to enum value 1.
                    return ((Nummernkreisart)(vergabeart+1), startNummer.GrdInhalt);
                case VorgangsArt.Wartungsvertrag:
                    var gVertrag = (await _grunddatenService.LoadAllgemeinAsync(WartungsvetragNummerArt, WartungsvetragNummerInhalt).ConfigureAwait(false)).ToList();
                    vaData = gVertrag.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsvetragNummerArt, StringComparison.CurrentCultureIgnoreCase));
                    startNummer = gVertrag.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsvetragNummerInhalt, StringComparison.CurrentCultureIgnoreCase));
                    if (vaData == null || startNummer == null)
                        throw new InvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                    int.TryParse(vaData.GrdInhalt, out vergabeart);
                    return ((Nummernkreisart)vergabeart, startNummer.GrdInhalt);
                // Any other VorgangsArt throws the same exception as a missing Grunddaten key.
                default:
                    throw new InvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
            }
        }
    }
}
