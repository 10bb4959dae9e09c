/*
 * Extends a block article with two short texts, a unit and a cost type number.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Dto.Wartungswesen
{
	public class DtoBlockartikelManuell : DtoBlockartikel
	{
		public string Kurztext1 { get; set; }

		public string Kurztext2 { get; set; }

		public string Mengeneinheit { get; set; }

		public int Kostenart { get; set; }
	}
}
