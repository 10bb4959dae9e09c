/*
 * Maps RegiePreiskennzeichen to the digits "0" through "5" and back. Unknown strings read as
 * AllgemeineKalkulationsdaten, and undefined enum values are written as an empty string, which
 * therefore reads back as AllgemeineKalkulationsdaten.
 */
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class RegiePreiskennzeichenConverter : ValueConverter<RegiePreiskennzeichen, string>
    {
        public RegiePreiskennzeichenConverter()
            : base(a => ConvertFromRegiePreiskennzeichen(a),
                s => ConvertToRegiePreiskennzeichen(s))
        { }

        /// <summary>
        /// "0" and the fallback give the same result, so a column holding "7" or "" reads as
        /// AllgemeineKalkulationsdaten, just like a column holding "0".
        /// </summary>
        private static RegiePreiskennzeichen ConvertToRegiePreiskennzeichen(string status) => status switch
        {
            "0" => RegiePreiskennzeichen.AllgemeineKalkulationsdaten,
            "1" => RegiePreiskennzeichen.VkPreis1,
            "2" => RegiePreiskennzeichen.VkPreis2,
            "3" => RegiePreiskennzeichen.VkPreis3,
            "4" => RegiePreiskennzeichen.Bruttopreis,
            "5" => RegiePreiskennzeichen.AdressbezogeneKalkulationsdaten,
            _ => RegiePreiskennzeichen.AllgemeineKalkulationsdaten
        };

        /// <summary>
        /// The digits follow declaration order here, but the switch sets them explicitly, so
        /// reordering the enum does not change the stored codes.
        /// </summary>
        private static string ConvertFromRegiePreiskennzeichen(RegiePreiskennzeichen preiskennzeichen) => preiskennzeichen switch
        {
            RegiePreiskennzeichen.AllgemeineKalkulationsdaten => "0",
            RegiePreiskennzeichen.VkPreis1 => "1",
            RegiePreiskennzeichen.VkPreis2 => "2",
            RegiePreiskennzeichen.VkPreis3 => "3",
            RegiePreiskennzeichen.Bruttopreis => "4",
            RegiePreiskennzeichen.AdressbezogeneKalkulationsdaten => "5",
            _ => ""
        };
    }
}
