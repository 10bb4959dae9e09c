/*
 * Maps TerminStatus to the digits 0 through 5 and 9, leaving 6 to 8 unused. NichtDefiniert has no
 * code of its own: it and any undefined value are written as an empty string, and every unmatched
 * string reads back as NichtDefiniert.
 */
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class TerminStatusConverter : ValueConverter<TerminStatus, string>
    {
        public TerminStatusConverter()
            : base(a => ConvertFromTerminStatus(a), s => ConvertToTerminStatus(s))
        { }

        /// <summary>
        /// Strings such as "6", "7", "8" or "" fall through to NichtDefiniert.
        /// </summary>
        private static TerminStatus ConvertToTerminStatus(string status)
        {

            return status switch
            {
                "0" => TerminStatus.Geplant,
                "1" => TerminStatus.Offen,
                "2" => TerminStatus.InArbeit,
                "3" => TerminStatus.Unterbrochen,
                "4" => TerminStatus.Erledigt,
                "5" => TerminStatus.Abgesagt,
                "9" => TerminStatus.Benutzerdefiniert,
                _ => TerminStatus.NichtDefiniert
            };
        }


        /// <summary>
        /// NichtDefiniert is handled only by the fallback branch, which writes "", and that reads
        /// back as NichtDefiniert, so the round trip holds.
        /// </summary>
        private static string ConvertFromTerminStatus(TerminStatus terminStatus)
        {
            return terminStatus switch
            {
                TerminStatus.Geplant => "0",
                TerminStatus.Offen => "1",
                TerminStatus.InArbeit => "2",
                TerminStatus.Unterbrochen => "3",
                TerminStatus.Erledigt => "4",
                TerminStatus.Abgesagt => "5",
                TerminStatus.Benutzerdefiniert => "9",
                _ => ""
            };
        }
    }
}
