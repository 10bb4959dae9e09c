/*
 * Exception date within an appointment series, tied to its series through SerienId.
 */
namespace Alvedor.Api.Model.Entities.Termindaten
{
    public partial class MontStrgTerminSerieAusnahmen
    {
        public int AusnahmenId { get; set; }
        public System.Nullable<int> SerienId { get; set; }
        public System.Nullable<System.DateTime> AusnahmeDatum { get; set; }
    }
}
