/*
 * Passes nullable DateTime values to the database unchanged and routes every value read through
 * the Safe extension.
 */
using System;
using Alvedor.Api.Model.Extensions;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace Alvedor.Api.Model.Converters
{
    public class DateTimeLegacyValueConverter : ValueConverter<DateTime?, DateTime?>
    {
        public DateTimeLegacyValueConverter() : base(x => x,
            x => x.Safe())
        {
            
        }
    }
}
