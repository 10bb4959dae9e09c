/*
 * Extension methods that add optional filters to Entity Framework queries over maintenance
 * devices, device groups, contracts and intervals. Each method either returns the query unchanged
 * or appends a Where clause, so calls can be chained in any order and the database receives one
 * combined filter. For level and group the value -1 switches the filter off, and the print
 * parameters decide between the single-contract and the multi-contract filters.
 */
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Service.Dto.Wartungswesen.VertragDruck;
using Microsoft.EntityFrameworkCore;

namespace Alvedor.Api.Service.Extensions.QueryableExtensions;

internal static class WartungExtensions
{
    public static IQueryable<T> WhereEbene<T>(this IQueryable<T> query, int? ebene) where T : WartungGeraete
    {
        // A null level is not -1, so it still adds a comparison against EbeneId.
        return ebene != -1 ? query.Where(g => g.EbeneId == ebene) : query;
    }

    public static IQueryable<T> WhereGruppe<T>(this IQueryable<T> query, int gruppe) where T : WartungGeraete
    {
        return gruppe != -1 ? query.Where(g => g.GruppeId == gruppe) : query;
    }

    public static IQueryable<T> WhereGruppenInEbene<T>(this IQueryable<T> query, int ebene) where T : WartungGeraeteGruppen
    {
        return ebene != -1 ? query.Where(g => g.EbeneId == ebene) : query;
    }

    public static IQueryable<T> WhereMitDruckMerker<T>(this IQueryable<T> query, bool mitDruckmerker) where T : WartungGeraete
    {
        return mitDruckmerker ? query.Where(g => g.Drucken) : query;
    }

    public static IQueryable<WartungVertraege> FilterVertragNr(this IQueryable<WartungVertraege> query, DtoVertragDruckParams vertragDruckParams)
    {
        // Applies only when MehrereVertraege is false; the two Mehrere filters below apply only
        // when it is true, so the two paths never combine.
        return !vertragDruckParams.MehrereVertraege
           ? query.Where(v => v.VertragsNr == vertragDruckParams.VertragNummer) : query;
    }

    public static IQueryable<WartungVertraege> FilterVertragMehrereSelekt(this IQueryable<WartungVertraege> query, DtoVertragDruckParams vertragDruckParams)
    {
        return vertragDruckParams.MehrereVertraege == false || string.IsNullOrEmpty(vertragDruckParams.MehrereSelekt) ? query
           : query.Where(v => v.Selekt == vertragDruckParams.MehrereSelekt);
    }

    public static IQueryable<WartungVertraege> FilterVertragMehrereNaechsteErhoehung(this IQueryable<WartungVertraege> query, DtoVertragDruckParams vertragDruckParams)
    {
        // Any day of a month selects the whole month, from its first day at midnight inclusive to
        // the first day of the next month exclusive, so the time of day in the parameter does not
        // matter.
        return !vertragDruckParams.MehrereVertraege || vertragDruckParams.MehrereNaechsteErhoehung == null ? query
           : query.Where(v => v.NaechstePreisErhoehung >= new DateTime(vertragDruckParams.MehrereNaechsteErhoehung.Value.Year, vertragDruckParams.MehrereNaechsteErhoehung.Value.Month, 1) &&
                              v.NaechstePreisErhoehung < new DateTime(vertragDruckParams.MehrereNaechsteErhoehung.Value.Year, vertragDruckParams.MehrereNaechsteErhoehung.Value.Month, 1).AddMonths(1));
    }

    public static IQueryable<WartungIntervalle> WhereTerminiert(this IQueryable<WartungIntervalle> query, bool terminiert)
    {
        // Keeps only intervals that have a Termin whose TerminVon lies after the date part of
        // Vb6MinDate.
        return terminiert ? query.Where(i => i.Termin != null && i.Termin.TerminVon != null && i.Termin.TerminVon.Value > DateTimeExtensions.Vb6MinDate.Date)
           : query;
    }

    public static IQueryable<WartungVertraege> WhereSelekt(this IQueryable<WartungVertraege> query, string selekt)
    {
        if (!string.IsNullOrEmpty(selekt))
        {
            // Maps user wildcards to SQL LIKE, so "AB*" becomes "AB%" and "A?C" becomes "A_C";
            // without wildcards an exact match is used.
            return (selekt.Contains("*") || selekt.Contains("?"))
                ? query.Where(v =>
                                  EF.Functions.Like(v.Selekt, selekt.Replace("*", "%")
                                                                    .Replace("?", "_")))
                : query.Where(v => v.Selekt == selekt);
        }

        return query;
    }

    public static IQueryable<WartungVertraege> WhereFaellig(this IQueryable<WartungVertraege> query, DateTime letzterTagFaelligkeitsMonat)
    {
        // The window runs from the first of the month at 00:00:00 to the given day at 23:59:59, so
        // passing the 30th of April yields 1 April 00:00:00 to 30 April 23:59:59.
        var firstDayTimeOfMonth = new DateTime(letzterTagFaelligkeitsMonat.Year, letzterTagFaelligkeitsMonat.Month, 1, 0, 0, 0);
        var lastDayTimeOfMonth = new DateTime(letzterTagFaelligkeitsMonat.Year, letzterTagFaelligkeitsMonat.Month, letzterTagFaelligkeitsMonat.Day, 23, 59, 59);

        return query.Where(v => v.Beginn <= letzterTagFaelligkeitsMonat)
           .Where(v => !v.Ende.HasValue || v.Ende > firstDayTimeOfMonth)
           .Where(v => !v.LetzteRechnung.HasValue
                     || !v.LetzterLeistungsMonat.HasValue
                     || (v.LetzterLeistungsMonat < firstDayTimeOfMonth || v.LetzterLeistungsMonat > lastDayTimeOfMonth));
    }

    public static IQueryable<WartungVertraege> WhereVertragAktiv(this IQueryable<WartungVertraege> query)
    {
        // Active means VertragZurueck is true, the start has passed, and the end is open or not
        // before today.
        return query.Where(v => v.VertragZurueck == true
                  && v.Beginn <= DateTime.Now
                  && (v.Ende == null || v.Ende >= DateTime.Today));
    }
}
