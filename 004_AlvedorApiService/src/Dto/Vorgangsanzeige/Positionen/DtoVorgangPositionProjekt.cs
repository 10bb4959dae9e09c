/*
 * Project position adding Aufmassmenge, formatted like Menge as a number with N3.
 */
using Alvedor.Api.Service.Attributes;

namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Positionen
{
    #region Vorgangsanzeige - Positionen

    public class DtoVorgangPositionProjekt : DtoVorgangPosition
    {
        [AlvedorFormatType(DefaultEntityType.Number, DefaultFormat.N3)]
        public double? Aufmassmenge { get; set; }
    }
    #endregion
}
