/*
 * Converts an image given as a JPEG base64 data URI into a pipe-separated list of decimal byte
 * values for storage, and rebuilds the data URI when reading. Null or empty input becomes an empty
 * string in both directions.
 */
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;
using System.Linq;

namespace Alvedor.Api.Model.Converters
{
    public class PrioritaetIconConverter : ValueConverter<string, string>
    {
        public PrioritaetIconConverter() : base(a => ConvertToDbString(a),
            s => ConvertFromDbString(s))
        { }

        private static string ConvertToDbString(string imageString)
        {
            if (string.IsNullOrEmpty(imageString))
                return String.Empty;

            // Removes the data URI prefix before decoding. A value with any other prefix is not
            // valid base64, and FromBase64String throws a FormatException.
            var jpegImage = Convert.FromBase64String(imageString.Replace("data:image/jpg;base64,", ""));
           
            // Bytes 255 and 216 are stored as "255|216".
            return string.Join("|", jpegImage);
        }

        private static string ConvertFromDbString(string dbString)
        {
            if (string.IsNullOrEmpty(dbString)) return string.Empty;

            // Each piece must parse as a decimal number from 0 to 255, or Convert.ToByte throws.
            byte[] jpgImage = dbString.Split("|").Select(s => Convert.ToByte(s, 10)).ToArray();
            
            return "data:image/jpg;base64," + Convert.ToBase64String(jpgImage);
        }



    }
}
