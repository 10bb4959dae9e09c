/*
 * Cost overview with material, raw material and wage parts, each created empty so a new instance
 * can be summed without null checks; subclasses define Gesamt.
 */
namespace Alvedor.Api.Service.Dto.Vorgangsanzeige.Details
{
    #region Anzeige Vorgang - Neuer Service 

    public abstract class DtoKalkulationUebersicht
    {
        public abstract DtoKalkulationInfo Gesamt { get; }
        public decimal Arbeitszeit { get; set; }
        public DtoKalkulationInfo Material { get; set; } = new DtoKalkulationInfo();
        public DtoKalkulationInfo Rohstoff { get; set; } = new DtoKalkulationInfo();
        public DtoKalkulationInfo Lohn { get; set; } = new DtoKalkulationInfo();
    }
    #endregion
}
