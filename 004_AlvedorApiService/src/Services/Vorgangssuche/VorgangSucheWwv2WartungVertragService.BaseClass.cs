using AutoMapper;
using Elastic.Clients.Elasticsearch.QueryDsl;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Vorgangssuche;
using Alvedor.Api.Service.Enums;
using Alvedor.Api.Service.Services.Vorgangssuche.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Vorgangssuche
{
    /// <inheritdoc cref="IVorgangSucheWwv2WartungVertragService"/>
    internal partial class VorgangSucheWwv2WartungVertragService : VorgangSucheBase<WartungVertraege, DtoVorgangSucheErgebnisWartungVertrag, string>
    {
    }
}
