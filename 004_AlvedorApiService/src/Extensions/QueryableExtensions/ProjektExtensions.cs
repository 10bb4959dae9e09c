/*
 * Chainable project filters; the clerk, category and department filters leave the query unchanged
 * on null, while the status and ProjAnlage filters always apply.
 */
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Values;
using System.Linq;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

internal static class ProjektExtensions
{
	public static IQueryable<Projekt> WhereSachbearbeiter(this IQueryable<Projekt> query, string sachbearbeiter)
	{
		if (sachbearbeiter != null)
		{
			return query.Where(p => p.SachBearb == sachbearbeiter);
		}
		else
		{
			return query;
		}
	}

	public static IQueryable<Projekt> WhereKategorie(this IQueryable<Projekt> query, string kategorie)
	{
		if (kategorie != null)
		{
			return query.Where(p => p.KategorieId == kategorie);
		}
		else
		{
			return query;
		}
	}

	public static IQueryable<Projekt> WhereAbtNr(this IQueryable<Projekt> query, int? abtNr)
	{
		// Null means no department filter, not a match on projects whose AbtNr is null.
		if (abtNr != null)
		{
			return query.Where(p => p.AbtNr == abtNr);
		}
		else
		{
			return query;
		}
	}

	public static IQueryable<Projekt> WhereStatus(this IQueryable<Projekt> query, params ProjektHauptstatus[] statuses)
	{
		// Passing no statuses matches no project, because Contains on an empty array is always
		// false.
		return query.Where(p => statuses.Contains(p.AuftragStatus.Value));
	}

	public static IQueryable<Projekt> WhereNotMaske(this IQueryable<Projekt> query)
	{
		// Keeps only projects that have a ProjAnlage.
		return query.Where(p => p.ProjAnlage != null);
	}
}
