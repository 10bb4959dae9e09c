/*
 * Converts TerminTyp values to and from single-letter string codes for EF Core storage. The two
 * private switches are inverses for the nine named types, so "K" reads as Krank and is written
 * back as "K". Codes outside that set do not survive a round trip.
 */
using System.Linq.Expressions;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters;

public class TerminTypConverter : ValueConverter<TerminTyp, string>
{
    /// <summary>
    /// ValueConverter takes the write direction (enum to string) first and the read direction
    /// (string to enum) second.
    /// </summary>
    public TerminTypConverter() : base(
        a => ConvertFromTerminTyp(a),
        s => ConvertToTerminTyp(s))
    {
    }
    /// <summary>
    /// Any unlisted string, e.g. "X", reads as NichtDefiniert. Note that Sonstige uses "O", not
    /// "S", which belongs to Schule.
    /// </summary>
    private static TerminTyp ConvertToTerminTyp(string status)
    {
        return status switch
        {
            "P" => TerminTyp.Projekt,
            "R" => TerminTyp.Regie,
            "W" => TerminTyp.Wartung,
            "O" => TerminTyp.Sonstige,
            "U" => TerminTyp.Urlaub,
            "S" => TerminTyp.Schule,
            "T" => TerminTyp.Telefonat,
            "K" => TerminTyp.Krank,
            "B" => TerminTyp.Benutzereigen,
            _ => TerminTyp.NichtDefiniert,
        };
    }
    /// <summary>
    /// NichtDefiniert and any other unlisted value are written as an empty string, so an "X" read
    /// from the database is saved back as "".
    /// </summary>
    private static string ConvertFromTerminTyp(TerminTyp typ)
    {
        return typ switch
        {
            TerminTyp.Projekt => "P",
            TerminTyp.Regie => "R",
            TerminTyp.Wartung => "W",
            TerminTyp.Sonstige => "O",
            TerminTyp.Urlaub => "U",
            TerminTyp.Schule => "S",
            TerminTyp.Telefonat => "T",
            TerminTyp.Krank => "K",
            TerminTyp.Benutzereigen => "B",
            _ => "",
        };
    }
}
