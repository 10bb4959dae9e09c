/*
 * Builds a query over _ctx.Montjourn that keeps only rows matching every space-separated search
 * word. A blank term, or a right level below 10, yields null instead of a query. The returned
 * IQueryable is not executed here; it runs only when the caller enumerates it.
 */
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Service.Dto.Recht;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;

namespace Alvedor.Api.Service.Services
{
    internal class MontAuftragService: IMontAuftragService
    {
        	private readonly IAlvedorContext _ctx;
        	private readonly IRechtService _rechtService;

		public MontAuftragService(IAlvedorContext ctx, IRechtService rechtService)
		{
			_ctx = ctx;
			_rechtService = rechtService;
		}

		public async Task<IQueryable<MontJourn>> CreateSearchQueryAsync(string searchTerm)
		{
			if(string.IsNullOrWhiteSpace(searchTerm))
			{
				return null;
			}

			var recht = await _rechtService.LoadRechtByIdAsync(Recht.Montageauftragsjournal_Aufruf).ConfigureAwait(false);

			// Callers must handle null here, because an insufficient level does not produce an
			// empty query.
			if(recht.Level < 10)
			{
				return null;
			}
			
			var result = _ctx.Montjourn.AsQueryable();

			// Each word adds its own Where, so the words combine with AND while the fields within
			// one word combine with OR. For example, "A B" keeps rows where A appears in some
			// listed field and B also appears in some field.
			result = searchTerm.Split(" ").Aggregate(result, (current, term) => current.Where(p =>
				p.Montageauftragsnummer.Contains(term) ||
                p.Betreff.Contains(term) ||
				p.Adresse.AdrNrGes.Contains(term) ||
				p.Adresse.Name.Contains(term) ||
				p.Adresse.Strasse.Contains(term) ||
				p.Adresse.Zusatz.Contains(term) ||
                p.RechnungsAdresse.AdrNrGes.Contains(term) ||
				p.RechnungsAdresse.Name.Contains(term) ||
				p.RechnungsAdresse.Strasse.Contains(term) ||
				p.RechnungsAdresse.Zusatz.Contains(term) ||
                p.ExtAuftragsNummer.Contains(term) ||
                p.AuftrGeber.Contains(term) ||
                p.Kategorie.KategorieBez.Contains(term) ||
                p.VorgangsNr.Contains(term)));


			return result;
		}
	}
}
