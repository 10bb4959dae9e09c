/*
 * Offers create, read, update and delete operations for WartungAntrittPrioritaet records, each
 * holding a description and a colour, through the shared database context. Reads project entities
 * straight into DTOs using a mapper configuration built on every call. Writes copy only the
 * description and colour from the DTO and commit at once with SaveChangesAsync. A missing record
 * on update and a database rejection on delete become the application's own exception types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Wartungswesen;
using Alvedor.Api.Service.Services.Wartungswesen.Contracts;
using Alvedor.Api.Shared.Exceptions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Wartungswesen
{
    internal class WartungAntrittPrioritaetService : IWartungAntrittPrioritaetService
    {
        private readonly ILogger<WartungAntrittPrioritaetService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        public WartungAntrittPrioritaetService(ILogger<WartungAntrittPrioritaetService> logger, IAlvedorContext ctx, IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _logger = logger;
            _ctx = ctx;
            _mapperConfigurationFactory = mapperConfigurationFactory;
        }

        public async Task<IEnumerable<DtoWartungAntrittPrioritaet>> LoadPrioritaetenAsync()
        {
	        _logger.LogTrace("{Method} ()", nameof(LoadPrioritaetenAsync));
	        var mapper = _mapperConfigurationFactory.CreateMap<WartungAntrittPrioritaet, DtoWartungAntrittPrioritaet>();
	        // ProjectTo turns the mapping into the SQL query, so only the DTO's columns are
	        // selected and no entities are tracked; the list is fully loaded before it is
	        // returned.
	        return await _ctx.WartungAntrittPrioritaeten.ProjectTo<DtoWartungAntrittPrioritaet>(mapper).ToListAsync();
        }

        public async Task<int> AddPrioritaetAsync(DtoWartungAntrittPrioritaet antrittPrioritaet)
        {
	        _logger.LogTrace("{Method} ({@antrittPrioritaet})", nameof(AddPrioritaetAsync), antrittPrioritaet);
	        // The DTO's Id is ignored here; the database assigns it on save, and the return reads
	        // it back from the entity after SaveChangesAsync.
	        var stub = new WartungAntrittPrioritaet
	        {
		        Beschreibung = antrittPrioritaet.Beschreibung,
		        Farbe = antrittPrioritaet.Farbe
	        };
	        _ctx.WartungAntrittPrioritaeten.Add(stub);
	        await _ctx.SaveChangesAsync();
	        return stub.Id;
        }

        public async Task<int> SavePrioritaetAsync(DtoWartungAntrittPrioritaet antrittPrioritaet)
        {
	        _logger.LogTrace("{Method} ({@antrittPrioritaet})", nameof(SavePrioritaetAsync), antrittPrioritaet);
	        // A missing row yields null and causes an exception below rather than an insert.
	        var prioritaet = await _ctx.WartungAntrittPrioritaeten.Where(p => p.Id == antrittPrioritaet.Id).FirstOrDefaultAsync();
	        if (prioritaet == null)
	        {
		        throw new AlvedorDataException($"Die Antritt-Priorität \"{antrittPrioritaet.Id}\" wurde nicht gefunden.");
	        }
	        prioritaet.Beschreibung = antrittPrioritaet.Beschreibung;
	        prioritaet.Farbe = antrittPrioritaet.Farbe;
	        // The entity is tracked since the query above, so change detection picks up both
	        // assignments without an Update call.
	        await _ctx.SaveChangesAsync();
	        return prioritaet.Id;
        }

        public async Task DeletePrioritaetAsync(int id)
        {
	        _logger.LogTrace("{Method} ({id})", nameof(DeletePrioritaetAsync), id);
	        try
	        {
		        // Removing a stub that has only Id set avoids loading the row; if no row has that
		        // id, EF Core raises DbUpdateConcurrencyException, a DbUpdateException, so it is
		        // also caught here.
		        _ctx.WartungAntrittPrioritaeten.Remove(new WartungAntrittPrioritaet{Id = id});
		        await _ctx.SaveChangesAsync();
	        }
	        catch (DbUpdateException e)
	        {
		        // Any rejected delete is rethrown with the database error kept as the inner
		        // exception.
		        throw new AlvedorInvalidOperationException($"Antritt-Priorität \"{id}\" kann nicht gelöscht werden.", e);
	        }
        }
    }
}
