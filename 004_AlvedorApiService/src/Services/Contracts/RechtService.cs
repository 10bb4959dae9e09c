/*
 * Declares the rights contract. It loads rights by Recht value, checks a minimum RechtLevel, and
 * builds filters that restrict queries on projects, Regie records, maintenance entities,
 * addresses, invoices and offers. The filter methods return Expression<Func<T, bool>> rather than
 * plain delegates, so the predicates can be passed to IQueryable.Where and translated by a query
 * provider. Most of them return a sequence of such expressions, but the project access method
 * returns a single one.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IRechtService
    {
        Task<DtoRecht> LoadRechtByIdAsync(Alvedor.Api.Shared.Dto.Recht.Recht recht);
        Task<IEnumerable<DtoRecht>> LoadRechteByIdsAsync(params Alvedor.Api.Shared.Dto.Recht.Recht[] rechte);
        Task<Expression<Func<Projekt, bool>>> ErzeugeBeschraenkterProjektzugriffAsync();
        Task<string> ErzeugeBeschraenkterProjektzugriffRegexStyleAsync();
        Task<IEnumerable<Expression<Func<Projekt, bool>>>> ErzeugeBeschraenkterProjektAdresszugriffAsync();
        /// <summary>
        /// Generic over any RegieBase subtype, so one method serves each Regie entity type, and the
        /// constraint lets a built predicate use members declared on RegieBase.
        /// </summary>
        Task<IEnumerable<Expression<Func<T, bool>>>> ErzeugeBeschraenkterRegieAdresszugriffAsync<T>() where T : RegieBase;
        Task<IEnumerable<Expression<Func<RegieWartungAnlage, bool>>>> ErzeugeBeschraenkterRegieWartungAnlageAdresszugriffAsync();
        Task<IEnumerable<Expression<Func<WartAuftraege, bool>>>> ErzeugeBeschraenkterWartAuftragAdresszugriffAsync();
        Task<IEnumerable<Expression<Func<WartAnlagen, bool>>>> ErzeugeBeschraenkterWartAnlageAdresszugriffAsync();
        Task<IEnumerable<Expression<Func<WartVertraege, bool>>>> ErzeugeBeschraenkterWartVertraegeAdresszugriffAsync();
        Task<IDictionary<int, int>> LoadRechteAsync(Alvedor.Api.Shared.Dto.Recht.Recht[] rechte);
        Task<IEnumerable<Expression<Func<AdrAdressen, bool>>>> ErzeugeBeschraenkterAdresszugriffAsync();
        Task<IEnumerable<Expression<Func<T, bool>>>> ErzeugeBeschraenkterAdresszugriffAsync<T>() where T : AdressVerknueft;
        Task<IEnumerable<Expression<Func<T, bool>>>> ErzeugeBeschraenkterAdresszugriffWartungAsync<T>() where T : AnlageBase;
        /// <summary>
        /// Takes the same inputs as IsZugriffErlaubtAsync but returns no value, while that method
        /// returns a bool for callers that branch on the answer.
        /// </summary>
        Task EnsureZugriffAsync(Alvedor.Api.Shared.Dto.Recht.Recht recht, RechtLevel mindestLevel);
        /// <summary>
        /// Overload of LoadRechteByIdsAsync with the Benutzerkuerzel placed first, because a params
        /// array must be the last parameter.
        /// </summary>
        Task<IEnumerable<DtoRecht>> LoadRechteByIdsAsync(string abweichendesBenutzerkuerzel, params Alvedor.Api.Shared.Dto.Recht.Recht[] rechte);
        Task<IEnumerable<Expression<Func<Rechnung, bool>>>> ErzeugeBeschraenkterRechnungAdresszugriffAsync();
        Task<IEnumerable<Expression<Func<Angebot, bool>>>> ErzeugeBeschraenkterAngebotAdresszugriffAsync();
        Task<bool> IsZugriffErlaubtAsync(Alvedor.Api.Shared.Dto.Recht.Recht recht, RechtLevel mindestLevel);
    }
}
