/*
 * Property attribute that stores an entity type and an optional format as strings, taken from the
 * enum names or from a free string.
 */
using System;

namespace Alvedor.Api.Service.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class AlvedorFormatTypeAttribute : Attribute
    {
        /// <summary>
        /// FormatValue stays null with this constructor, and EntityType is the lowered enum name,
        /// so Currency gives "currency".
        /// </summary>
        public AlvedorFormatTypeAttribute(DefaultEntityType defaultEntityType)
        {
            EntityType = defaultEntityType.ToString().ToLower();            
        }

        public AlvedorFormatTypeAttribute(DefaultEntityType defaultEntityType, DefaultFormat format)
        {
            EntityType = defaultEntityType.ToString().ToLower();
            // Named formats are lowered, so Termin gives "termin", while the numeric ones keep
            // their case, so N2 stays "N2".
            FormatValue = format switch
            {
                DefaultFormat.Abteilung => format.ToString().ToLower(),
                DefaultFormat.Adresse => format.ToString().ToLower(),
                DefaultFormat.Termin => format.ToString().ToLower(),
                _ => format.ToString()
            };
        }

        public AlvedorFormatTypeAttribute(DefaultEntityType defaultEntityType, string format)
        {
            EntityType = defaultEntityType.ToString().ToLower();
            // Unlike the enum overload, any string is lowered here, so passing "N2" yields "n2".
            FormatValue = format.ToLower();
        }

        public string EntityType { get; set; }

        public string FormatValue { get; }
    }

    public enum DefaultEntityType
    {
        String,
        Number,
        Currency,
        Date,
        Object
    }

    public enum DefaultFormat
    {
        N0,
        N2,
        N3,
        C2,
        Abteilung,
        Adresse,
        Termin
    }
}
