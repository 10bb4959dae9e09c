/*
 * Links one personnel number to a MonteurGruppe, holding both ids.
 */
namespace Alvedor.Api.Service.Dto.Personal
{
    public class DtoMonteurGruppePersonal
    {
        public int Id { get; set; }

        public int MonteurGruppeId { get; set; }

        public int PersonalNr { get; set; }
    }
}
