/*
 * Abstract base holding the fields shared by the three image DTOs here. It cannot be created
 * directly.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
    public abstract class DtoAnlagenBildBase
    {
        public int Id { get; set; }

        public string Bezeichnung { get; set; }

        public string KeyAnlage { get; set; }

        public string ContentType { get; set; }
    }
}
