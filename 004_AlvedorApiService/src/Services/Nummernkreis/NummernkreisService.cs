/*
 * Hands out the next free document number for a given VorgangsArt. GetNextVorgangsNummerAsync runs
 * under one static AsyncLock and first asks GetVergabeartAsync for the numbering mode and its
 * start value. That value comes from pairs of Grunddaten keys or from the Wartungsauftrag and
 * Bestellung Vergabe services. A [0-9] pattern is built from it with GetPatternFromStartNummer or
 * GetPatternFromMaske, and the highest stored key matching that pattern is fetched. That key is
 * advanced by the increment service, then stepped further until the validator accepts it; manual
 * mode yields an empty string or an exception.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.Nummernkreis;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Nummernkreis.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Nummernkreis;

/// <summary>
/// Keeps no per-call state in fields; the only shared state is the static Lock, so separate
/// instances still queue behind one another.
/// </summary>
internal class NummernkreisService : INummernkreisService
{
    /// <summary>
    /// Each pair names two Grunddaten keys: the ...Art key holds the numbering mode as an integer
    /// string, the ...Inhalt key holds the start number or mask that GetVergabeartAsync returns
    /// with it.
    /// </summary>
    private const string WartungsanlagenNummerArt = "GLOBALWARTNR01";
    private const string WartungsanlagenNummerInhalt = "GLOBALWARTNR02";

    private const string WartungsgruppenanlagenNummerArt = "GLOBALWARTNR07";
    private const string WartungsgruppenNummerInhalt = "GLOBALWARTNR08";

    private const string WartungsrahmenanlagenNummerArt = "GLOBALWARTNR09";
    private const string WartungsrahmenNummerInhalt = "GLOBALWARTNR10";

    private const string WartungsvetragNummerArt = "GLOBALWARTNR05";
    private const string WartungsvetragNummerInhalt = "GLOBALWARTNR06";

    private const string WartungsauftragNummerArt = "GLOBALWARTNR03";
    private const string WartungsauftragNummerInhalt = "GLOBALWARTNR04";

    /// <summary>
    /// Art and Inhalt name the same key, because for Montageauftrag a single record carries the
    /// start number and, from character index 16 on, an optional mask.
    /// </summary>
    private const string MontageauftragNummerArt = "GLOBAL0002";
    private const string MontageauftragNummerInhalt = "GLOBAL0002";

    private readonly ILogger<NummernkreisService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    /// <summary>
    /// Called with a key and the length of its numeric tail to get the next candidate key.
    /// </summary>
    private readonly INumberIncrementService _numberIncrementService;
    /// <summary>
    /// Supplies the highest stored key of a VorgangsArt that matches a [0-9] pattern, or null/blank
    /// when there is none.
    /// </summary>
    private readonly INummernkreisPatternService _nummernkreisPatternService;
    /// <summary>
    /// Decides whether a candidate number may be used; GetNextVorgangsNummerAsync keeps
    /// incrementing until it does.
    /// </summary>
    private readonly INummernkreisValidatorService _nummernkreisValidatorService;
    /// <summary>
    /// For WartungsauftragWwNeu and Bestellung the mode and start value come from these two
    /// services instead of Grunddaten keys.
    /// </summary>
    private readonly IWartungsauftragVergabeService _wartungsauftragVergabeService;
    private readonly IBestellungVergabeService _bestellungVergabeService;

    public NummernkreisService(ILogger<NummernkreisService> logger, IGrunddatenService grunddatenService, INumberIncrementService numberIncrementService, INummernkreisPatternService nummernkreisPatternService, INummernkreisValidatorService nummernkreisValidatorService, IWartungsauftragVergabeService wartungsauftragVergabeService, IBestellungVergabeService bestellungVergabeService)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _numberIncrementService = numberIncrementService;
        _nummernkreisPatternService = nummernkreisPatternService;
        _nummernkreisValidatorService = nummernkreisValidatorService;
        _wartungsauftragVergabeService = wartungsauftragVergabeService;
        _bestellungVergabeService = bestellungVergabeService;
    }

    public async Task<string> GetNextVorgangsNummerAsync(VorgangsArt vorgangsart)
    {
        _logger.LogTrace("{Method} ({vorgangsart})", nameof(GetNextVorgangsNummerAsync), vorgangsart);

        // To lock the process we use a asynchron Nito Lock. Alternatively you can use C#'s lock statement, but you can't await in a lock statement, then.
        using (await Lock.LockAsync())
        {
            // startnummer holds the start number in Startnummer mode and the mask text in Maske
            // mode.
            var (vergabeArt, startnummer) = await GetVergabeartAsync(vorgangsart);

            switch (vergabeArt)
            {
                // Manual numbering leaves the number to the user, so an empty string is returned;
                // the new maintenance kinds listed here need generated numbers and throw instead.
                case Nummernkreisart.Manuell:
                    if (vorgangsart is VorgangsArt.Wartungsanlage or VorgangsArt.Wartungsgruppenanlage or VorgangsArt.Wartungsrahmenanlage or VorgangsArt.WartungsauftragWwNeu or VorgangsArt.WartungsvertragWwNeu)
                    {
                        throw new AlvedorInvalidOperationException($"Für das neue Wartungswesen darf keine manuelle Nummer" +
                            $" für die Vorgangsart {vorgangsart} vergeben werden!" +
                            $" Bitte prüfen Sie im Firmenstamm Ihre Nummernkreise.");
                    }

                    return string.Empty;
                // Example: start "W00100" gives pattern "W[0-9][0-9][0-9][0-9][0-9]" and a tail
                // length of 5; with no stored match the start itself is the first candidate.
                case Nummernkreisart.Startnummer:
                    {
                        var (pattern, laengeNummerischerAnteil) = GetPatternFromStartNummer(startnummer);
                        var maxKeyFromDatabase = await _nummernkreisPatternService.GetMaxKeyByPatternFromDatabaseAsync(vorgangsart, pattern);

                        maxKeyFromDatabase = string.IsNullOrWhiteSpace(maxKeyFromDatabase) ? startnummer : _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);

                        // Compares only the numeric tails. A stored maximum "W00042" is first
                        // incremented to a candidate with tail 43. Since 43 is below the start's
                        // 100, the candidate jumps to "W00100", so the start number acts as a
                        // lower bound. A start without trailing digits gives length 0, and
                        // int.Parse of the empty tail throws.
                        var nummerischerAnteilMaxKeyFromDatabase = int.Parse(maxKeyFromDatabase.Substring(maxKeyFromDatabase.Length - laengeNummerischerAnteil));
                        var nummerischerAnteilStartnummer = int.Parse(startnummer.Substring(startnummer.Length - laengeNummerischerAnteil));
                        if (nummerischerAnteilMaxKeyFromDatabase < nummerischerAnteilStartnummer)
                        {
                            maxKeyFromDatabase = startnummer;
                        }

                        // Steps past numbers the validator rejects, one increment at a time, so
                        // the result is the first accepted number at or after the candidate.
                        while (!(await _nummernkreisValidatorService.ValidateVorgangsNummerAsync(vorgangsart, maxKeyFromDatabase, false)))
                        {
                            maxKeyFromDatabase = _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);
                        }

                        return maxKeyFromDatabase;
                    }

                // In Maske mode the mask is first resolved against today's date, so each
                // date-dependent prefix gets its own pattern and its own sequence.
                case Nummernkreisart.Maske:
                    {
                        var (pattern, laengeNummerischerAnteil) = GetPatternFromMaske(startnummer);
                        var maxKeyFromDatabase = await _nummernkreisPatternService.GetMaxKeyByPatternFromDatabaseAsync(vorgangsart, pattern);
                        // With no stored match, the start becomes the pattern with every [0-9]
                        // replaced by "0", e.g. "AB-[0-9][0-9][0-9]" becomes "AB-000". That
                        // zero-filled value is then incremented below rather than issued itself.
                        if (startnummer == maxKeyFromDatabase || maxKeyFromDatabase == null)
                        {
                            startnummer = pattern.Replace("[0-9]", "0");
                            maxKeyFromDatabase = startnummer;
                        }

                        maxKeyFromDatabase = string.IsNullOrWhiteSpace(maxKeyFromDatabase) ? startnummer : _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);

                        // The third argument is true only while the candidate still equals that
                        // zero-filled start; in Startnummer mode it is always false.
                        while (!(await _nummernkreisValidatorService.ValidateVorgangsNummerAsync(vorgangsart, maxKeyFromDatabase, maxKeyFromDatabase == startnummer)))
                        {
                            maxKeyFromDatabase = _numberIncrementService.InkrementKey(maxKeyFromDatabase, laengeNummerischerAnteil);
                        }

                        return maxKeyFromDatabase;
                    }

                // Any mode value not handled above, for example one produced by casting unparsable
                // stored data, returns an empty string like manual mode.
                default:
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// Turns a start number into a pattern by keeping everything up to the last non-digit and
    /// replacing each trailing digit with "[0-9]"; the count of trailing digits is returned too.
    /// Leading whitespace is dropped first.
    /// </summary>
    private (string, int) GetPatternFromStartNummer(string nummer)
    {
        nummer = nummer.TrimStart();
        string resultPart1 = string.Empty;
        string resultPart2 = string.Empty;
        bool isNumeric = false;
        int nummerLength = 0;

        // Walks the characters from the right. Once the first non-digit is met, isNumeric turns
        // true and all remaining characters, digits included, are kept literally. Example: "A1B23"
        // gives "A1B[0-9][0-9]" and 2.
        foreach (char zeichen in nummer.ToCharArray().Reverse())
        {
            if (Int32.TryParse(zeichen.ToString(), out _) && !isNumeric)
            {
                resultPart2 += "[0-9]";
                nummerLength++;
            }
            else
            {
                isNumeric = true;
                resultPart1 = zeichen.ToString() + resultPart1;
            }
        }

        return (resultPart1 + resultPart2, nummerLength);
    }

    /// <summary>
    /// Resolves a mask against DateTime.Today and returns a pattern plus the numeric length.
    /// Trailing N characters are counted and each becomes "[0-9]". The date letters T, Q and J map
    /// to .NET custom format letters, while M is used as is. The result therefore depends on the
    /// current date and culture.
    /// </summary>
    private (string, int) GetPatternFromMaske(string nummer)
    {
        // '#' characters are stripped from both ends only, not from the middle.
        nummer = nummer.Trim('#');
        bool texteGefunden = false;
        bool nIstInText = false;
        List<Tuple<string, string>> replaceList = new();
        int count = 0;

        // Quoted texts holding M, T, Q, J or N are swapped for "~0", "~1", … so the date
        // formatting below cannot touch them. Their original text, with N lowered to n, is kept in
        // replaceList.
        if (nummer.Contains("\""))
        {
            Regex regex = new Regex("\".*?\"");
            foreach (Match match in regex.Matches(nummer))
            {
                if (match.Value.Contains('M') || match.Value.Contains('T') || match.Value.Contains('Q') || match.Value.Contains('J') || match.Value.Contains('N'))
                {
                    //ist aufgrund interner Ersetzungen nicht erlaubt
                    string t = match.Value;
                    if (t.Contains('N'))
                    {
                        t = t.Replace('N', 'n');
                        nIstInText = true;
                    }

                    replaceList.Add(new Tuple<string, string>(t, '~' + count.ToString()));
                    nummer = nummer.Replace(match.Value, "~" + count.ToString());
                    count++;
                    texteGefunden = true;
                }
            }
        }

        // T becomes d for day, J becomes y for year and Q becomes q. For example "JJ-TT-NNN" turns
        // into "yy-dd-NNN" before formatting.
        nummer = nummer.Replace('T', 'd');
        nummer = nummer.Replace('Q', 'q');
        nummer = nummer.Replace('J', 'y');
        char[] startTags = {'j', 'm', 'M', 't', 'q', 'd', 'y'};
        // Text before the first date letter is kept literally with its quotes removed; only the
        // rest goes through DateTime formatting. Without any date letter the whole string is
        // formatted.
        int indexOfStartTag = nummer.IndexOfAny(startTags);
        if (indexOfStartTag < 0)
        {
            indexOfStartTag = 0;
        }

        if (indexOfStartTag > 0)
        {
            nummer = nummer.Substring(0, indexOfStartTag).Replace("\"", "") + DateTime.Today.ToString(nummer.Substring(indexOfStartTag));
        }
        else
        {
            nummer = DateTime.Today.ToString(nummer);
        }

        // Puts the protected quoted texts back in place of their "~n" placeholders and removes any
        // quotes still left.
        if (texteGefunden)
        {
            nummer = replaceList.Aggregate(nummer, (current, tuple) => current.Replace(tuple.Item2, tuple.Item1)).Replace("\"", "");
        }

        // The trailing Ns give the numeric length. For "yy-NNNN" formatted to a two-digit year
        // plus "-NNNN", formatString is 3 characters long, so indexOfLastZero is 2. The substring
        // from index 2 is "-NNNN" (5 characters), and the loop therefore runs 4 times. A mask
        // without trailing N gives length 0.
        var formatString = nummer.TrimEnd('N');
        string resultPart2 = string.Empty;
        int laengeNummerischerAnteil = 0;
        int indexOfLastZero = formatString.Length - 1;

        for (int i = 0; i < nummer.Substring(indexOfLastZero, nummer.Length - indexOfLastZero).Length - 1; i++)
        {
            resultPart2 += "[0-9]";
            laengeNummerischerAnteil++;
        }

        // Restores upper case for letters lowered for formatting. It applies to the whole string,
        // so any other lower-case j, m, t or q in the output is raised as well.
        formatString = formatString.Replace("j", "J");
        formatString = formatString.Replace("m", "M");
        formatString = formatString.Replace("t", "T");
        formatString = formatString.Replace("q", "Q");

        // Undoes the N-to-n change made for quoted texts. It also affects every other lower-case n
        // in the result.
        if (nIstInText)
            formatString = formatString.Replace("n", "N");
        
        return (formatString + resultPart2, laengeNummerischerAnteil);
    }

    /// <summary>
    /// Maps a VorgangsArt to its numbering mode and its start number or mask. Grunddaten records
    /// are matched by GrdNummer, ignoring case under the current culture. When the mode text does
    /// not parse, TryParse leaves 0, which is cast as is.
    /// </summary>
    private async Task<(Nummernkreisart, string)> GetVergabeartAsync(VorgangsArt vorgangsart)
    {
        switch (vorgangsart)
        {
            case VorgangsArt.Wartungsanlage:
                
                var wartungsanlageGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(WartungsanlagenNummerArt, WartungsanlagenNummerInhalt)).ToList();
                var wartungsanlageVergabeartGrunddaten = wartungsanlageGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsanlagenNummerArt, StringComparison.CurrentCultureIgnoreCase));
                var wartungsanlageStartnummerGrunddaten = wartungsanlageGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsanlagenNummerInhalt, StringComparison.CurrentCultureIgnoreCase));

                // Both keys are required here; a missing one throws rather than falling back to
                // defaults.
                if (wartungsanlageVergabeartGrunddaten == null || wartungsanlageStartnummerGrunddaten == null)
                {
                    throw new AlvedorInvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                }

                int.TryParse(wartungsanlageVergabeartGrunddaten.GrdInhalt, out var nkArt);

                return ((Nummernkreisart)nkArt, wartungsanlageStartnummerGrunddaten.GrdInhalt);
            
            case VorgangsArt.Wartungsgruppenanlage:
                
                var wartungsgruppenanlageGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(WartungsgruppenanlagenNummerArt, WartungsgruppenNummerInhalt)).ToList();
                var wartungsgruppenanlageVergabeartGrunddaten = wartungsgruppenanlageGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsgruppenanlagenNummerArt, StringComparison.CurrentCultureIgnoreCase));
                var wartungsgruppenanlageStartnummerGrunddaten = wartungsgruppenanlageGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsgruppenNummerInhalt, StringComparison.CurrentCultureIgnoreCase));

                // Unlike the Wartungsanlage case, missing keys fall back to built-in defaults:
                // mode "1" and start "G00001". The negative Ids mark these records as not loaded
                // from storage.
                if (wartungsgruppenanlageVergabeartGrunddaten == null)
                {
                    wartungsgruppenanlageVergabeartGrunddaten = new DtoGrunddaten
                    {
                        Id = -1,
                        GrdInhalt = "1",
                        GrdNummer = WartungsgruppenanlagenNummerArt
                    };
                }

                if (wartungsgruppenanlageStartnummerGrunddaten == null)
                {
                    wartungsgruppenanlageStartnummerGrunddaten = new DtoGrunddaten
                    {
                        Id = -2,
                        GrdInhalt = "G00001",
                        GrdNummer = WartungsgruppenNummerInhalt
                    };
                }

                int.TryParse(wartungsgruppenanlageVergabeartGrunddaten.GrdInhalt, out nkArt);

                return ((Nummernkreisart)nkArt, wartungsgruppenanlageStartnummerGrunddaten.GrdInhalt);

            case VorgangsArt.Wartungsrahmenanlage:

                var wartungsrahmenanlageGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(WartungsrahmenanlagenNummerArt, WartungsrahmenNummerInhalt)).ToList();
                var wartungsrahmenanlageVergabeartGrunddaten = wartungsrahmenanlageGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsrahmenanlagenNummerArt, StringComparison.CurrentCultureIgnoreCase));
                var wartungsrahmenanlageStartnummerGrunddaten = wartungsrahmenanlageGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsrahmenNummerInhalt, StringComparison.CurrentCultureIgnoreCase));

                // Same fallback as for Wartungsgruppenanlage, with "R00001" as the default start.
                if (wartungsrahmenanlageVergabeartGrunddaten == null)
                {
                    wartungsrahmenanlageVergabeartGrunddaten = new DtoGrunddaten
                    {
                        Id = -1,
                        GrdInhalt = "1",
                        GrdNummer = WartungsgruppenanlagenNummerArt
                    };
                }

                if (wartungsrahmenanlageStartnummerGrunddaten == null)
                {
                    wartungsrahmenanlageStartnummerGrunddaten = new DtoGrunddaten
                    {
                        Id = -2,
                        GrdInhalt = "R00001",
                        GrdNummer = WartungsgruppenNummerInhalt
                    };
                }

                int.TryParse(wartungsrahmenanlageVergabeartGrunddaten.GrdInhalt, out nkArt);

                return ((Nummernkreisart)nkArt, wartungsrahmenanlageStartnummerGrunddaten.GrdInhalt);

            case VorgangsArt.Wartungsauftrag:

                var wartungsauftragGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(WartungsauftragNummerArt, WartungsauftragNummerInhalt)).ToList();
                var wartungsauftragVergabeartGrunddaten = wartungsauftragGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsauftragNummerArt, StringComparison.CurrentCultureIgnoreCase));
                var wartungsauftragStartnummerGrunddaten = wartungsauftragGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsauftragNummerInhalt, StringComparison.CurrentCultureIgnoreCase));

                if (wartungsauftragVergabeartGrunddaten == null || wartungsauftragStartnummerGrunddaten == null)
                {
                    throw new AlvedorInvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                }

                int.TryParse(wartungsauftragVergabeartGrunddaten.GrdInhalt, out nkArt);

                // Here the stored mode is one lower than the Nummernkreisart value it stands for,
                // so it is incremented before the cast; a stored "0" becomes (Nummernkreisart)1.
                return ((Nummernkreisart)(++nkArt), wartungsauftragStartnummerGrunddaten.GrdInhalt);

            case VorgangsArt.WartungsauftragWwNeu:
                
                return await _wartungsauftragVergabeService.LoadVergabeartAsync();

            case VorgangsArt.Wartungsvertrag:

                var wartungsvertragGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(WartungsvetragNummerArt, WartungsvetragNummerInhalt)).ToList();
                var wartungsvertragVergabeartGrunddaten = wartungsvertragGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsvetragNummerArt, StringComparison.CurrentCultureIgnoreCase));
                var wartungsvertragStartnummerGrunddaten = wartungsvertragGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsvetragNummerInhalt, StringComparison.CurrentCultureIgnoreCase));

                if (wartungsvertragVergabeartGrunddaten == null || wartungsvertragStartnummerGrunddaten == null)
                {
                    throw new AlvedorInvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                }

                int.TryParse(wartungsvertragVergabeartGrunddaten.GrdInhalt, out nkArt);

                return ((Nummernkreisart)nkArt, wartungsvertragStartnummerGrunddaten.GrdInhalt);

            case VorgangsArt.WartungsvertragWwNeu:

                // Reads the same keys as Wartungsvertrag, so both kinds share one mode and start
                // value.
                var wartungsvertragWwNeuGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(WartungsvetragNummerArt, WartungsvetragNummerInhalt)).ToList();
                var wartungsvertragWwNeuVergabeartGrunddaten = wartungsvertragWwNeuGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsvetragNummerArt, StringComparison.CurrentCultureIgnoreCase));
                var wartungsvertragWwNeuStartnummerGrunddaten = wartungsvertragWwNeuGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, WartungsvetragNummerInhalt, StringComparison.CurrentCultureIgnoreCase));

                if (wartungsvertragWwNeuVergabeartGrunddaten == null || wartungsvertragWwNeuStartnummerGrunddaten == null)
                {
                    throw new AlvedorInvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                }

                int.TryParse(wartungsvertragWwNeuVergabeartGrunddaten.GrdInhalt, out nkArt);

                return ((Nummernkreisart)nkArt, wartungsvertragWwNeuStartnummerGrunddaten.GrdInhalt);

            case VorgangsArt.Montageauftrag:
                var montageauftragGrunddaten = (await _grunddatenService.LoadAllgemeinAsync(MontageauftragNummerArt, MontageauftragNummerInhalt)).ToList();
                var montageauftragGrunddatenInhalt = montageauftragGrunddaten.FirstOrDefault(g => string.Equals(g.GrdNummer, MontageauftragNummerArt, StringComparison.CurrentCultureIgnoreCase));

                if (montageauftragGrunddatenInhalt == null)
                {
                    throw new AlvedorInvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
                }

                Nummernkreisart art;
                string nummer;
                // If the record is longer than 16 characters, the text from index 16 is the mask.
                // A record of exactly 16 characters has an empty tail and falls to Startnummer. A
                // tail of only spaces still counts as a mask, since only null or empty is checked.
                if (montageauftragGrunddatenInhalt.GrdInhalt.Length > 15 && !string.IsNullOrEmpty(montageauftragGrunddatenInhalt.GrdInhalt.Substring(16)))
                {
                    art = Nummernkreisart.Maske;
                    nummer = montageauftragGrunddatenInhalt.GrdInhalt.Substring(16);
                }
                else
                {
                    art = Nummernkreisart.Startnummer;
                    // Otherwise the whole record, with trailing spaces removed, is the start
                    // number.
                    nummer = montageauftragGrunddatenInhalt.GrdInhalt.TrimEnd();
                }

                return (art, nummer);

            case VorgangsArt.Bestellung:

                return await _bestellungVergabeService.LoadVergabeartAsync();

            default:
                // Any VorgangsArt without its own case has no number configuration and throws.
                throw new AlvedorInvalidOperationException("Grunddatenschlüssel nicht gesetzt.");
        }
    }

    /// <summary>
    /// Static, so one lock covers every instance; AsyncLock lets the holder await inside the using
    /// block.
    /// </summary>
    private static readonly AsyncLock Lock = new();
}
