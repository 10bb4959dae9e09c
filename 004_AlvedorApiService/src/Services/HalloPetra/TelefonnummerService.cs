/*
 * Checks phone numbers against a loose digit-and-space pattern, rewrites them into an
 * international form, and builds candidate spellings for matching stored numbers. The normalizing
 * and matching methods both read the country prefix from SmsServiceOptions, which may be written
 * with a leading "00" or "+". NormalizeTelefonnummer validates first and throws a FormatException
 * on failure. GetPotentielleTelefonummerMatches runs no validation.
 */
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Services.HalloPetra.Contracts;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Alvedor.Api.Service.Services.HalloPetra;

public class TelefonnummerService : ITelefonnummerService
{
    private readonly ILogger<TelefonnummerService> _logger;
    private readonly SmsServiceOptions _smsServiceOptions;

    public TelefonnummerService(ILogger<TelefonnummerService> logger, IOptions<SmsServiceOptions> smsServiceOptions)
    {
        _logger = logger;
        _smsServiceOptions = smsServiceOptions.Value;
    }

    public bool IsDin5008Konform(string telefonnummer)
    {
        _logger.LogTrace("{Method} ({telefonnummer})",nameof(IsDin5008Konform), telefonnummer);
        if (string.IsNullOrWhiteSpace(telefonnummer))
        {
            return false;
        }

        // Accepts "+" with 1–4 digits, or 2–4 leading digits, then any digits and spaces. "+49 171
        // 234" matches; "0171/234" and "0171-234" do not.
        var pattern = @"^(\+\d{1,4}[\s\d]*|\d{2,4}[\s\d]*)$";
        return Regex.IsMatch(telefonnummer, pattern);
    }

    public string NormalizeTelefonnummer(string telefonnummer)
    {
        _logger.LogTrace("{Method} ({telefonnummer})", nameof(NormalizeTelefonnummer), telefonnummer);

        if (!IsDin5008Konform(telefonnummer))
        {
            throw new FormatException("Die Telefonnummer entspricht nicht der DIN 5008 Norm.");
        }

        var vorwahl = _smsServiceOptions.Laendervorwahl;
        // A configured "0049" becomes "+49"; a prefix already given as "+49" is kept unchanged.
        if (vorwahl.StartsWith("00"))
        {
            vorwahl = "+" + vorwahl[2..];
        }

        var normalized = telefonnummer.Replace(" ", "");
        if (normalized.StartsWith("00"))
        {
            normalized = "+" + normalized[2..];
        }

        // This runs after the "00" rewrite, so only national numbers reach it. For example, "0171
        // 234" becomes "0171234", then "+49171234" with prefix "+49".
        if (normalized.StartsWith('0'))
        {
            normalized = vorwahl + normalized[1..];
        }

        return normalized;
    }

    public IEnumerable<string> GetPotentielleTelefonummerMatches(string telefonnummer)
    {
        _logger.LogTrace("{Method} ({telefonnummer})", nameof(GetPotentielleTelefonummerMatches), telefonnummer);

        var vorwahl = _smsServiceOptions.Laendervorwahl;
        if (vorwahl.StartsWith("00"))
        {
            vorwahl = vorwahl[2..];
        }
        // Both "+49" and "0049" reduce to the bare digits "49" here.
        if (vorwahl.StartsWith('+'))
        {
            vorwahl = vorwahl[1..];
        }

        var options = new List<string>
        {
            telefonnummer,
            "0" + telefonnummer,
            "00" + telefonnummer,
            "000" + telefonnummer,
            "0" + vorwahl + telefonnummer,
            "00" + vorwahl + telefonnummer,
            "000" + vorwahl + telefonnummer
        };

        // +49
        if (telefonnummer.StartsWith('+'))
        {
            // These slices strip one to three leading characters. For "+49171" they give "49171",
            // "9171" and "171", plus "0171". Input shorter than three characters makes the slice
            // throw.
            options.Add(telefonnummer[1..]);
            options.Add(telefonnummer[2..]);
            options.Add(telefonnummer[3..]);

            options.Add("0" + telefonnummer[3..]);
            // Turning "+" into "00" lets the "00" branch below add its four-character slices as
            // well.
            telefonnummer = "00" + telefonnummer[1..];
        }

        // 00049
        if (telefonnummer.StartsWith("000"))
        {
            options.Add(telefonnummer[1..]);
            options.Add(telefonnummer[2..]);
            options.Add(telefonnummer[3..]);

            // For "00049171", [3..] is "49171", which gets prefixed again with the country digits
            // and zeros.
            options.Add(vorwahl + telefonnummer[3..]);
            options.Add("0" + vorwahl + telefonnummer[3..]);
            options.Add("00" + vorwahl + telefonnummer[3..]);
            options.Add("000" + vorwahl + telefonnummer[3..]);
        }
        // 0049
        else if (telefonnummer.StartsWith("00"))
        {
            options.Add(telefonnummer[1..]);
            options.Add(telefonnummer[2..]);
            options.Add(telefonnummer[3..]);
            options.Add(telefonnummer[4..]);

            // For "0049171", [4..] is "171", which is re-prefixed with the country digits.
            options.Add(vorwahl + telefonnummer[4..]);
            options.Add("0" + vorwahl + telefonnummer[4..]);
            options.Add("00" + vorwahl + telefonnummer[4..]);
        }
        // 049
        else if (telefonnummer.StartsWith('0'))
        {
            options.Add(telefonnummer[1..]);

            options.Add(vorwahl + telefonnummer[1..]);
            options.Add("0" + vorwahl + telefonnummer[1..]);
            options.Add("00" + vorwahl + telefonnummer[1..]);
        }

        // Duplicates are dropped first, then every "+" is stripped. The sequence is evaluated
        // lazily.
        return options.Distinct().Select(x => x.Replace("+", ""));
    }
}
