/*
 * Stores the nullable BenutzerFeldFormat enum as a short column, using -1 to mark null.
 */
using Alvedor.Api.Model.Values.Aktivitaet;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class BenutzerFeldValueConverter : ValueConverter<BenutzerFeldFormat?, short>
    {
        public BenutzerFeldValueConverter()
            : base(a => ConvertFromBenutzerFeldFormat(a),
                s => ConvertToBenutzerFeldFormat(s))
        {
        }

        private static short ConvertFromBenutzerFeldFormat(BenutzerFeldFormat? benutzerFeldFormat)
        {
            // Non-null values are cast to their numeric value, so an enum member numbered 3 is
            // stored as 3.
            return benutzerFeldFormat == null ? (short)-1 : (short)benutzerFeldFormat;
        }

        private static BenutzerFeldFormat? ConvertToBenutzerFeldFormat(short value)
        {
            // Any short other than -1 is cast straight back, even a number the enum does not
            // define.
            return value == -1 ? null : (BenutzerFeldFormat)value;
        }

    }
}
