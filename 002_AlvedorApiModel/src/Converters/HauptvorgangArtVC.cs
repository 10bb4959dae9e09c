/*
 * Stores the nullable HauptvorgangArt enum as a one-letter code: K for Regie, P for Projekt and W
 * for Wartung.
 */
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class HauptvorgangArtConverter : ValueConverter<HauptvorgangArt?, string>
    {
        public HauptvorgangArtConverter()
            : base(a => ConvertFromHauptvorgangArt(a),
                s => ConvertToHauptvorgangArt(s))
        {
        }

        /// <summary>
        /// Null and any undefined enum value are written as an empty string.
        /// </summary>
        private static string ConvertFromHauptvorgangArt(HauptvorgangArt? art) =>
            art switch
            {
                HauptvorgangArt.Regie => "K",
                HauptvorgangArt.Projekt => "P",
                HauptvorgangArt.Wartung => "W",
                _ => string.Empty
            };

        /// <summary>
        /// Every unmatched string, including the empty string written for null, reads back as
        /// Regie, so null does not survive a round trip.
        /// </summary>
        private static HauptvorgangArt ConvertToHauptvorgangArt(string s) => s switch
        {
            "K" => HauptvorgangArt.Regie,
            "P" => HauptvorgangArt.Projekt,
            "W" => HauptvorgangArt.Wartung,
            _ => HauptvorgangArt.Regie
        };

    }
}
