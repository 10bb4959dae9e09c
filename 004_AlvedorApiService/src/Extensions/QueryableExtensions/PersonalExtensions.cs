/*
 * Treats staff as active when their exit date is unset or is today or later.
 */
using Alvedor.Api.Model.Entities.Personal;
using System;
using System.Linq;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

internal static class PersonalExtensions
{
	public static IQueryable<Personal> WhereAktivesPersonal(this IQueryable<Personal> query)
	{
		return query.Where(p => p.Austritt == null || p.Austritt >= DateTime.Today);
	}
}
