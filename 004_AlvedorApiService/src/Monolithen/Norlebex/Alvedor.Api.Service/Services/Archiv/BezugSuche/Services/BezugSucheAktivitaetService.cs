using System.Linq.Expressions;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Values.Archiv;

namespace Alvedor.Api.Service.Services.Archiv.BezugSuche;

internal class BezugSucheAktivitaetService : BezugSucheServiceBase<WflowAktivitaeten>
{
    protected override Bezugsart[] LookupType { get; }

    protected override IQueryable<WflowAktivitaeten> BaueAbfrageAsync(IQueryable<WflowAktivitaeten> query, string bezug)
    {
        return query.Where(a => a.AktivitaetenId + "" == bezug);
    }
}
