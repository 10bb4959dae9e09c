/*
 * Base position row DTO; each property declared here carries AlvedorFormatType, so a column
 * definition whose Entity names one of them gets its entity type and format from the attribute.
 */
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.Attributes;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    #region Vorgangsanzeige - Positionen  

    public class DtoVorgangPositionBase : DtoSubHeaderBase
    {
        [AlvedorFormatType(DefaultEntityType.String)]

        public string PositionNummer { get; set; }

        [AlvedorFormatType(DefaultEntityType.Number, DefaultFormat.N3)]
        public double? Menge { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]

        public string Text { get; set; }

        [AlvedorFormatType(DefaultEntityType.String)]
        public string Einheit { get; set; }

        /// <summary>
        /// Unlike the others, passes an extra name to the attribute besides the entity type.
        /// </summary>
        [AlvedorFormatType(DefaultEntityType.Object, "PositionKennzeichen")]
        public PosPositionKennzeichen? PositionKennzeichen { get; set; }

    }
    #endregion
}
