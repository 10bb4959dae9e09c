/*
 * Chainable order filters: rows with a ProjAnlage, open maintenance orders, a wildcard or exact
 * match on the selection key, and orders with a dated appointment.
 */
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

internal static class RegieExtensions
{
	public static IQueryable<RegieBase> WhereNotMaske(this IQueryable<RegieBase> query)
	{
		return query.Where(r => r.ProjAnlage != null);
	}

	public static IQueryable<RegieWartung> WhereOffeneWartauftraege(this IQueryable<RegieWartung> query)
	{
		// Open means no status, Angelegt or Fertig, and the order must also be flagged as
		// maintenance.
		return query.Where(r => (r.AuftragStatus == null || r.AuftragStatus == RegieHauptStatus.Angelegt || r.AuftragStatus == RegieHauptStatus.Fertig) && r.Wartung == true);
	}

	public static IQueryable<RegieWartungAnlageSelekt> WhereAnlageSelekt(this IQueryable<RegieWartungAnlageSelekt> query, string selekt)
	{
		if (!string.IsNullOrEmpty(selekt))
		{
			// The wildcards * and ? become LIKE's % and _, so "AB*" turns into "AB%"; without them
			// the key must match exactly.
			if (selekt.Contains('*') || selekt.Contains('?'))
			{
				return query.Where(w => EF.Functions.Like(w.Selekt, selekt.Replace("*", "%").Replace("?", "_")));
			}

			return query.Where(w => w.Selekt == selekt);
		}

		return query;
	}

	public static IQueryable<RegieWartung> WhereTerminiert(this IQueryable<RegieWartung> query, bool terminiert)
	{
		if (terminiert)
		{
			// An appointment counts only if its start is later than Vb6MinDate's date; false
			// returns all orders.
			return query.Where(r => r.Termine.Count > 0 && r.Termine.Any(t => t.TerminVon != null && t.TerminVon.Value > DateTimeExtensions.Vb6MinDate.Date));
		}
		else
		{
			return query;
		}
	}
}
