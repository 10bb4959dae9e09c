/*
 * Reads, deletes and saves settings rows (GrdFelde) through the context, projecting reads to
 * DtoGrunddaten with a mapper configuration that is built on each call. Rows are looked up by
 * GrdNummer plus user, mandant or Typ. The generic load turns the stored GrdInhalt JSON into a
 * typed object. SaveAsync writes through an attached stub instead of loading the row first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Extensions;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Allgemein;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Alvedor.Api.Service.Services
{
	internal class GrunddatenService : Contracts.IGrunddatenService
	{
		private readonly IAlvedorContext _ctx;
		private readonly ILogger<GrunddatenService> _logger;
		private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

		/// <summary>
		/// Id reported when no row is found, and the Id the stub is reset to in the concurrency
		/// retry of SaveAsync.
		/// </summary>
		private const int DefaultGrunddatenId = 0;

		public GrunddatenService(
			IAlvedorContext ctx,
			ILogger<GrunddatenService> logger,
			IMapperConfigurationFactory mapperConfigurationFactory)
		{
			_ctx = ctx;
			_logger = logger;
			_mapperConfigurationFactory = mapperConfigurationFactory;
		}

		/// <summary>
		/// Matches only rows whose Typ is 0 or null. A row is included when its GrdNummer is
		/// anywhere in the list, so an empty list yields an empty result.
		/// </summary>
		public async Task<IEnumerable<DtoGrunddaten>> LoadAllgemeinAsync(params string[] grdnummern)
		{
			_logger.LogTrace("{Method} ({grdnummer})", "LoadAllgemeinAsync", grdnummern);

			var config = _mapperConfigurationFactory.CreateMap<GrdFelde, DtoGrunddaten>();
			return await _ctx.GrdFelde
				.Where(x => (x.Typ == 0 || x.Typ == null) && grdnummern.Contains(x.GrdNummer))
				.ProjectTo<DtoGrunddaten>(config).ToListAsync();
		}

		/// <summary>
		/// Yields null when no row matches. The query sets no order, so which row is returned among
		/// duplicates is not fixed.
		/// </summary>
		public Task<DtoGrunddaten> LoadBenutzerbezogenAsync(string grdnummer, string user, string mandant)
		{
			_logger.LogTrace("{Method} ({grdnummer}, {user}, {mandant})", "LoadBenutzerbezogenAsync", grdnummer, user,
				mandant);

			var config = _mapperConfigurationFactory.CreateMap<GrdFelde, DtoGrunddaten>();
			return GetGrdFelde(grdnummer, user, mandant).ProjectTo<DtoGrunddaten>(config).FirstOrDefaultAsync();
		}

		/// <summary>
		/// Three outcomes: with no row, Id 0 and a new T. With an empty GrdInhalt, the row's Id and
		/// a new T. Otherwise the row's Id and the deserialized JSON, where a JSON literal null
		/// also falls back to a new T.
		/// </summary>
		public async Task<DtoGrunddatenTransfer<T>> LoadBenutzerbezogenAsync<T>(string grdnummer, string user,
			string mandant)
			where T : class, new()
		{
			var dtoEinstellung = new T();

			var grunddaten = await LoadBenutzerbezogenAsync(grdnummer, user, mandant);
			if (grunddaten != null)
			{
				if (string.IsNullOrEmpty(grunddaten.GrdInhalt))
				{
					dtoEinstellung = new T();
				}
				else
				{
					dtoEinstellung = JsonConvert.DeserializeObject<T>(grunddaten.GrdInhalt);
				}
			}

			return new DtoGrunddatenTransfer<T>
				{ Id = grunddaten?.Id ?? DefaultGrunddatenId, Grunddaten = dtoEinstellung ?? new T() };
		}

		/// <summary>
		/// Ignores Benutzer and returns only ModulUebergreifend rows.
		/// </summary>
		public Task<DtoGrunddaten> LoadMandantenBezogenAsync(string grdnummer, string mandant)
		{
			_logger.LogTrace("{Method} ({grdnummer}, {mandant})", "LoadMandantenBezogenAsync", grdnummer, mandant);

			var config = _mapperConfigurationFactory.CreateMap<GrdFelde, DtoGrunddaten>();
			return _ctx.GrdFelde.Where(x =>
					x.GrdNummer == grdnummer && x.Typ == GrunddatenTyp.ModulUebergreifend &&
					(string.IsNullOrEmpty(mandant) ? (x.Mandant == string.Empty || x.Mandant == null) : x.Mandant == mandant))
				.ProjectTo<DtoGrunddaten>(config).FirstOrDefaultAsync();
		}

		/// <summary>
		/// Shared by the user-specific load and the delete. A null or empty mandant matches rows
		/// whose Mandant is empty or null; any other value must match exactly. Typ is not filtered.
		/// </summary>
		private IQueryable<GrdFelde> GetGrdFelde(string grdnummer, string user, string mandant)
		{
			return _ctx.GrdFelde.Where(x =>
				x.GrdNummer == grdnummer &&
				x.Benutzer == user &&
				(string.IsNullOrEmpty(mandant) ? (x.Mandant == string.Empty || x.Mandant == null) : x.Mandant == mandant));
		}

		public async Task<long> SaveAsync(DtoGrunddaten grunddaten)
		{
			_logger.LogTrace("{Method} ({grunddaten})", "SaveAsync", grunddaten.GrdNummer);

			var stub = new GrdFelde { Id = grunddaten.Id };
			// Property values set after Attach are compared against the stub's defaults, so change
			// tracking sends them as modifications of the row with this Id.
			var entry = _ctx.Attach(stub);

			stub.GrdNummer = grunddaten.GrdNummer;
			stub.Benutzer = grunddaten.Benutzer;
			stub.Mandant = grunddaten.Mandant;
			stub.GrdInhalt = grunddaten.GrdInhalt;
			// Local server time, not UTC.
			stub.Zeitstempel = DateTime.Now;
			stub.Typ = grunddaten.Typ;

			try
			{
				await _ctx.SaveChangesAsync();
			}
			catch (DbUpdateConcurrencyException)
			{
				// Wenn es einen Concurrency Fehler gibt, liegen die Grunddaten in der DB, aber mit einer ID die hier nicht ankam.
				entry.State = EntityState.Unchanged;
				// After the failed update is reset to Unchanged, the stub is saved again with Id
				// 0, and the Id from that second save is returned.
				stub.Id = DefaultGrunddatenId;
				_ctx.Attach(stub);
				await _ctx.SaveChangesAsync();
			}

			// Detaching frees the key, so a later Attach of the same Id on this context does not
			// collide with a tracked instance.
			entry.State = EntityState.Detached;
			return stub.Id;
		}

		public Task<long> LoadIdByGrdSchluesselAsync(string grdnummer, string user, string mandant)
		{
			_logger.LogTrace("{Method} ({grdnummer}, {user}, {mandant})", "LoadIdByGrdSchluesselAsync", grdnummer, user,
				mandant);

			// Unlike GetGrdFelde, Mandant is compared exactly, so an empty mandant does not match
			// rows with a null Mandant. Returns 0 when nothing matches.
			return _ctx.GrdFelde.Where(x => x.GrdNummer == grdnummer && x.Benutzer == user && x.Mandant == mandant).Select(g => g.Id)
				.FirstOrDefaultAsync();
		}

		public Task<long> LoadIdByGrdSchluesselAsync(string grdnummer, string mandant)
		{
			_logger.LogTrace("{Method} ({grdnummer}, {mandant})", "LoadIdByGrdSchluesselAsync", grdnummer, mandant);

			return _ctx.GrdFelde.Where(x => x.GrdNummer == grdnummer && x.Mandant == mandant && x.Typ == GrunddatenTyp.ModulUebergreifend).Select(g => g.Id)
				.FirstOrDefaultAsync();
		}


		public async Task<int> DeleteByGrdSchluesselAsync(string grdnummer, string user, string mandant)
		{
			_logger.LogTrace("{Method} ({grdnummer}, {user}, {mandant})", "DeleteByGrdSchluesselAsync", grdnummer, user,
				mandant);

			// Only the first matching row is removed.
			var f = await GetGrdFelde(grdnummer, user, mandant).FirstOrDefaultAsync();
			if (f == null)
			{
				// Same value the caller gets when SaveChangesAsync affects no rows.
				return 0;
			}

			_ctx.GrdFelde.Remove(f);
			return await _ctx.SaveChangesAsync();
		}
	}
}
