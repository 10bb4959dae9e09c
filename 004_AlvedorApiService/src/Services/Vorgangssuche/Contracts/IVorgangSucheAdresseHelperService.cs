/*
 * Internal contract that supplies address LookupType values, named filter expressions over
 * AdrAdressen, and an extra AutoMapper mapping step per Bezugsziel.
 */
using AutoMapper;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums.Vorgangssuche;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Vorgangssuche.Contracts;

internal interface IVorgangSucheAdresseHelperService
{
    IEnumerable<LookupType> Type { get; }

    Dictionary<string, Expression<Func<AdrAdressen, string, bool>>> FilterTypes { get; }

    /// <summary>
    /// Returns void, so its effect goes into the mapping expression it is given.
    /// </summary>
    void CreateZusaetzlichesMapping(IMappingExpression<AdrAdressen, DtoVorgangSucheErgebnisAdresse> mappingExpression, Bezugsziel bezugsziel);
}
