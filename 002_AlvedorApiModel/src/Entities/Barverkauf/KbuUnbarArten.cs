/*
 * Names one non-cash payment kind together with its account number.
 */
namespace Alvedor.Api.Model.Entities.Barverkauf
{
    public partial class KbuUnbarArten
    {
        public long Id { get; set; }
        public string Bezeichnung { get; set; }
        public string KontoNr { get; set; }
    }
}
