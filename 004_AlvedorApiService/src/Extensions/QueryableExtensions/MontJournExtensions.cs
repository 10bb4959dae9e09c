/*
 * Composable filters for job journal queries: released status, staff assigned to the linked
 * appointment, and an appointment start between a given cutoff and now.
 */
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Values.Montageauftrag;
using System;
using System.Linq;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

internal static class MontJournExtensions
{
	public static IQueryable<MontJourn> WhereStatusFreigegeben(this IQueryable<MontJourn> query)
	{
		return query.Where(m => m.Status == Status.Freigegeben);
	}

	public static IQueryable<MontJourn> WhereTermineMitPersonalNummer(this IQueryable<MontJourn> query, int? personalNummer)
	{
		if (personalNummer != null)
		{
			// The number is turned into text by concatenation because PersNr is compared as a
			// string, e.g. 42 matches "42".
			query = query.Where(m => m.MontStrgTermin.MontStrgPers.Any(t => t.PersNr == "" + personalNummer && t.PersArt == Model.Entities.Termindaten.Persart.Personal));
		}
		else
		{
			// All is true for an empty person list, so journals whose appointment has no linked
			// persons also match.
			query = query.Where(m => m.MontStrgTermin.MontStrgPers.All(t => t.PersNr == null && t.PersArt == Model.Entities.Termindaten.Persart.Personal));
		}

		return query;
	}

	public static IQueryable<MontJourn> WhereTermineVergangenheit(this IQueryable<MontJourn> query, DateTime bisMaxInDerVergangenheit)
	{
		// Both bounds are inclusive, and DateTime.Now is read when the query runs.
		return query.Where(m => m.MontStrgTermin.TerminVon >= bisMaxInDerVergangenheit && m.MontStrgTermin.TerminVon <= DateTime.Now);
	}
}
