/*
 * Stores the nullable AktiveRueckmeldungArt enum in a string column as the digits "0", "1" and
 * "2". Null, Nie and any other value are written as an empty string, and every unmatched string
 * read back, the empty one included, becomes Nie.
 */
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class AktiveRueckmeldungArtValueConverter : ValueConverter<AktiveRueckmeldungArt?, string>
    {
        public AktiveRueckmeldungArtValueConverter()
            : base(a => ConvertFromAktiveRueckmeldungArt(a),
                s => ConvertToAktiveRueckmeldungArt(s))
        {
        }

        /// <summary>
        /// Used by Entity Framework when writing; Nie has no code of its own, so it falls into the
        /// empty-string branch.
        /// </summary>
        private static string ConvertFromAktiveRueckmeldungArt(AktiveRueckmeldungArt? art) =>
            art switch
            {
                AktiveRueckmeldungArt.BeiAenderung => "0",
                AktiveRueckmeldungArt.BeiErledigt => "1",
                AktiveRueckmeldungArt.Immer => "2",
                _ => string.Empty
            };

        /// <summary>
        /// Read direction returns a non-null value, so a column written from null comes back as Nie
        /// rather than null.
        /// </summary>
        private static AktiveRueckmeldungArt ConvertToAktiveRueckmeldungArt(string s) => s switch
        {
            "0" => AktiveRueckmeldungArt.BeiAenderung,
            "1" => AktiveRueckmeldungArt.BeiErledigt,
            "2" => AktiveRueckmeldungArt.Immer,

            _ => AktiveRueckmeldungArt.Nie
        };

    }
}
