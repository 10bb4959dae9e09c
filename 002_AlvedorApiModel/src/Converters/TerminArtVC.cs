/*
 * Maps TerminArt to M, 7 and X and back. Both directions fall back to Normal, so an unknown column
 * value reads as Normal, and an undefined enum value is saved as M.
 */
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class TerminArtConverter : ValueConverter<TerminArt, string>
    {
        public TerminArtConverter()
            : base(a => ConvertFromTerminArt(a), s => ConvertToTerminArt(s))
        { }

        /// <summary>
        /// A column holding "Q" or an empty string yields Normal, the same as "M".
        /// </summary>
        private static TerminArt ConvertToTerminArt(string art)
        {

            return art switch
            {
                "M" => TerminArt.Normal,
                "7" => TerminArt.Terminaktivitaet,
                "X" => TerminArt.Fix,
                _ => TerminArt.Normal
            };
        }


        /// <summary>
        /// The fallback writes "M", so any value it receives is read back as Normal.
        /// </summary>
        private static string ConvertFromTerminArt(TerminArt art)
        {
            return art switch
            {
                TerminArt.Normal => "M",
                TerminArt.Terminaktivitaet => "7",
                TerminArt.Fix => "X",
                _ => "M"
            };
        }
    }
}
