/*
 * Determines debtor and creditor numbers for addresses. GetDebitKreditNummer reads the configured
 * scheme from Grunddaten. It then either takes the next sequential number from the context, or
 * builds a prefix from the first character of the address number and counts up a zero-padded
 * suffix until no address of the same type uses the candidate. CheckDebitKreditNummerVergeben
 * separately tells whether a number is free of other addresses of the same type.
 */
using Alvedor.Api.Model;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Enums.Adressen;
using Alvedor.Api.Service.Services.Adresse.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Adresse;

internal class DebitKreditNummerService : IDebitKreditNummerService
{
    /// <summary>
    /// Grunddaten keys for the debtor and creditor scheme options; the first character of their
    /// content picks the scheme, and the second decides whether numbers are assigned at all.
    /// </summary>
    public const string GrdDebit = "ADRESS0005";
    public const string GrdKredit = "ADRESS0009";
    private readonly ILogger<DebitKreditNummerService> _logger;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IAlvedorContext _ctx;

    public DebitKreditNummerService(ILogger<DebitKreditNummerService> logger, IGrunddatenService grunddatenService, IAlvedorContext ctx)
    {
        _logger = logger;
        _grunddatenService = grunddatenService;
        _ctx = ctx;
    }

    public async Task<long> GetDebitKreditNummer(string adrNrGes, Adressart adressArt)
    {
        // Other address types get no number; 0 is also returned when assignment is switched off.
        if (adressArt != Adressart.Debitor && adressArt != Adressart.Kreditor)
        {
            return 0L;
        }
        
        var grunddatenKeyValue = adressArt == Adressart.Debitor ? GrdDebit : GrdKredit;
        // Only the first loaded entry is used, and an empty result makes ElementAt(0) throw.
        var optionKey = (await _grunddatenService.LoadAllgemeinAsync(grunddatenKeyValue)).ToList().ElementAt(0).GrdInhalt;

        DebitKreditNummer debitKreditLaenge;
        var optionsValid = true;
        var fortlaufendeNummer = 1L;

        if (!string.IsNullOrEmpty(optionKey))
        {
            // Non-empty option content needs at least two characters, because the second is read
            // below; unknown first characters fall back to five digits.
            var nummerVergabeOption = optionKey.Substring(0, 1);
            switch (nummerVergabeOption)
            {
                case "5":
                    debitKreditLaenge = DebitKreditNummer.Dk5Stellig;
                    break;
                case "6":
                    debitKreditLaenge = DebitKreditNummer.Dk6Stellig;
                    break;
                case "7":
                    debitKreditLaenge = DebitKreditNummer.Dk7Stellig;
                    break;
                case "8":
                    debitKreditLaenge = DebitKreditNummer.Dk8Stellig;
                    break;
                case "9":
                    debitKreditLaenge = DebitKreditNummer.Dk9Stellig;
                    break;
                case "f":
                    debitKreditLaenge = DebitKreditNummer.Fortlaufend;
                    var contentText = optionKey;
                    // Takes everything after the first two characters as the start number, e.g.
                    // "f1100" gives 100; a blank remainder means 1, and non-numeric text makes
                    // Convert.ToInt64 throw.
                    var info = contentText[^(contentText.Length - 2)..];
                    fortlaufendeNummer = info.Trim().Length == 0 ? 1L : Convert.ToInt64(info);
                    break;
                case "D":
                    debitKreditLaenge = DebitKreditNummer.Datev;
                    break;
                case "E":
                    debitKreditLaenge = DebitKreditNummer.Datev6;
                    break;
                case "G":
                    debitKreditLaenge = DebitKreditNummer.Datev7;
                    break;
                default:
                    debitKreditLaenge = DebitKreditNummer.Dk5Stellig;
                    break;
            }
            nummerVergabeOption = optionKey.Substring(1, 1);
            // Only "0" disables assignment; any other second character leaves it enabled.
            optionsValid = nummerVergabeOption switch
            {
                "0" => false,
                "1" => true,
                _ => true
            };
        }
        else
        {
            // Without configured content, nine-digit numbers are used.
            debitKreditLaenge = DebitKreditNummer.Dk9Stellig;
            optionsValid = true;
        }
        
        if (!optionsValid)
        {
            return 0L;
        }
        
        if (debitKreditLaenge == DebitKreditNummer.Fortlaufend)
        {
            return await DebitKreditNrErmittlenFortlaufend(adressArt, fortlaufendeNummer);
        }

        var debitKreditNr = DebitKreditNrErmittlenMehrstellig(adrNrGes, adressArt, debitKreditLaenge);
        return debitKreditNr;
    }

    /// <summary>
    /// Returns true when no other address (different AdrNrGes) of the same type already holds the
    /// number, so true means the number is still free.
    /// </summary>
    public async Task<bool> CheckDebitKreditNummerVergeben(long debitKreditnummer, string adrNrGes, Adressart adressArt)
    {
        var debitKreditnummerdb = await _ctx.AdrAdressen.Where(a => a.Adressart == adressArt)
                                                        .Where(a => a.AdrNrGes != adrNrGes)
                                              .Where(a => a.DebitKreditNr == debitKreditnummer)
                                                        .Select(a => a.DebitKreditNr).FirstOrDefaultAsync();
        if (debitKreditnummerdb == null)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Builds a number as prefix plus counter and tries candidates in ascending order against the
    /// database until one is unused for this address type; returns -1 when the prefix grows past
    /// two digits.
    /// </summary>
    private long DebitKreditNrErmittlenMehrstellig(string adrNrGes, Adressart adressArt, DebitKreditNummer debitKreditLaenge)
    {
        var debitNrBasis = "";
        var debitNrTmpFormat = "";
        var debitNrCounter = 0L;
        // DATEV schemes offset the prefix by 10 for debtors and 70 for creditors: digit 3 gives 13
        // or 73, and letter 'A' (code 65) gives 65-64+10 = 11 or 71.
        if (debitKreditLaenge == DebitKreditNummer.Datev || debitKreditLaenge == DebitKreditNummer.Datev6 || debitKreditLaenge == DebitKreditNummer.Datev7)
        {
            switch (adressArt)
            {
                case Adressart.Debitor:
                    if (IsNumeric(adrNrGes.Substring(0, 1)))
                    {
                        // string.Format has no placeholder here, so the result is just the number
                        // text and "00" is ignored.
                        debitNrBasis = string.Format(((int)char.GetNumericValue(adrNrGes[0]) + 10).ToString(), "00");
                    }
                    else
                    {
                        var asc = Asc(Convert.ToChar(adrNrGes.Substring(0, 1)));
                        asc = asc - 64 + 10;
                        debitNrBasis = string.Format(asc.ToString(), "00");
                    }
                    break;

                case Adressart.Kreditor:
                    {
                        if (IsNumeric(adrNrGes.Substring(0, 1)))
                        {
                            debitNrBasis = string.Format(((int)char.GetNumericValue(adrNrGes[0]) + 70).ToString(), "00");
                        }
                        else
                        {
                            var asc = Asc(Convert.ToChar(adrNrGes.Substring(0, 1)));
                            asc = asc - 64 + 70;
                            debitNrBasis = string.Format(asc.ToString(), "00");
                        }
                        break;
                    }
            }
        }
        else
        {
            if (debitKreditLaenge == DebitKreditNummer.Fortlaufend)
            {
                debitNrBasis = "";
            }
            else
            {
                if (IsNumeric(adrNrGes.Substring(0, 1)))
                {
                    debitNrBasis = string.Format(adrNrGes.Substring(0, 1), "00");
                }
                else
                {
                    // Letters map to their code minus 64, so 'C' gives 3 and lowercase 'c' gives
                    // 35.
                    var asc = Asc(Convert.ToChar(adrNrGes.Substring(0, 1)));
                    asc -= 64;
                    debitNrBasis = string.Format(asc.ToString(), "00");
                }
            }
        }

        // The format only fixes the counter width in digits: 3 for Datev and the five-digit
        // scheme, up to 7 for nine digits.
        switch (debitKreditLaenge)
        {
            case DebitKreditNummer.Datev:
                debitNrTmpFormat = "000";
                break;
            case DebitKreditNummer.Datev6:
                debitNrTmpFormat = "0000";
                break;
            case DebitKreditNummer.Datev7:
                debitNrTmpFormat = "00000";
                break;
            case DebitKreditNummer.Dk5Stellig:
                debitNrTmpFormat = "000";
                break;
            case DebitKreditNummer.Dk6Stellig:
                debitNrTmpFormat = "0000";
                break;
            case DebitKreditNummer.Dk7Stellig:
                debitNrTmpFormat = "00000";
                break;
            case DebitKreditNummer.Dk8Stellig:
                debitNrTmpFormat = "000000";
                break;
            case DebitKreditNummer.Dk9Stellig:
                debitNrTmpFormat = "0000000";
                break;
            case DebitKreditNummer.Fortlaufend:
                debitNrTmpFormat = "";
                break;
        }

        var idx = false;

        string debitNrCounterFormat;
        string debitNr;
        do
        {
            debitNrCounter++;
            if (debitKreditLaenge != DebitKreditNummer.Fortlaufend)
            {
                // When the counter fills its width (e.g. 1000 for three digits), it restarts at 0
                // and the prefix grows by 26, so prefix 11 continues as 37000 after 11999; a
                // prefix of 100 or more ends the search with -1.
                if (debitNrCounter == long.Parse("1" + debitNrTmpFormat))
                {
                    debitNrCounter = 0;
                    debitNrBasis = (int.Parse(debitNrBasis) + 26).ToString();

                    if (int.Parse(debitNrBasis) >= 100)
                    {
                        _logger.LogError("Die maximale länge der Debit-/Kreditnummer ist überschritten!");
                        return -1L;
                    }
                }
            }

            if (debitNrTmpFormat == "")
            {
                debitNr = $"{debitNrBasis}{debitNrCounter}";
            }
            else
            {
                debitNrCounterFormat = debitNrCounter.ToString().PadLeft(debitNrTmpFormat.Length, '0');
                debitNr = $"{debitNrBasis}{debitNrCounterFormat}";
            }

            // With a prefix of at most 99 and at most seven counter digits, the candidate stays
            // within int range.
            var debitNrTmp = int.Parse(debitNr);
            // Synchronous query; unlike CheckDebitKreditNummerVergeben, it does not exclude the
            // current address, so a number the address itself already holds counts as taken.
            var debitNrTmpAlreadyExisting = _ctx.AdrAdressen.Where(a => a.Adressart == adressArt && (a.DebitKreditNr ?? 0L) == debitNrTmp).Select(a => a.DebitKreditNr).FirstOrDefault();
            if (debitNrTmpAlreadyExisting == default)
            {
                idx = true;
            }

        } while (!idx);

        return Convert.ToInt64(debitNr);
    }

    /// <summary>
    /// char.IsNumber also accepts non-ASCII numeric characters.
    /// </summary>
    private bool IsNumeric(string value)
    {
        return value.All(char.IsNumber);
    }

    /// <summary>
    /// Returns the character code for ASCII. Otherwise it returns the bytes of Encoding.Default,
    /// one byte as is or two bytes combined high byte first. Characters needing more than two bytes
    /// make GetBytes throw, since the buffer holds two.
    /// </summary>
    private static int Asc(char c)
    {
        int result = c;
        if (result < 128)
        {
            return result;
        }

        byte[] array = new byte[2];
        if (System.Text.Encoding.Default.GetBytes(new char[1] { c }, 0, 1, array, 0) == 1)
        {
            result = array[0];
        }
        else
        {
            result = (((int)array[0]) << 8) | array[1];
        }

        return result;
    }

    /// <summary>
    /// With no value from the context, the result is startnummer itself (e.g. 100); otherwise it is
    /// the returned value plus one.
    /// </summary>
    private async Task<long> DebitKreditNrErmittlenFortlaufend(Adressart adressart, long startnummer)
    {
        var debitNr = (await _ctx.GetNextDebitKreditNrFortlaufend(adressart, startnummer)).GetValueOrDefault(startnummer-1) + 1L;
        return debitNr;
    }
}
