/*
 * Links a primary interval to a secondary interval by their ids.
 */
namespace Alvedor.Api.Service.Dto.Wartungswesen
{
	public class DtoIntervallLink
	{
		public int Id { get; set; }

		public int PrimaryIntervallId { get; set; }

		public int SecondaryIntervallId { get; set; }
	}
}
