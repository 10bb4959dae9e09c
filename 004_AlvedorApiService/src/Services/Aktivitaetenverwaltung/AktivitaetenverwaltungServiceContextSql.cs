/*
 * Loads the whole link tree that contains a given activity, using raw SQL executed through Entity
 * Framework Core. GetVerknuepfungenSqlQuery builds a two-step batch. The first step climbs parent
 * links to the topmost ancestor, and the second recursively collects every descendant of that
 * ancestor together with activity and type data. GetVerknuepfungenAsync runs the batch with the id
 * bound to @param1 and projects the rows to DTOs through AutoMapper. It then links each row into
 * its parent's Children list and returns the first row, which the query emits in the root branch
 * with ParentId 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Services.Aktivitaetenverwaltung.Contracts;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaetenverwaltung
{
    /// <summary>
    /// Bietet die Methoden der Verwaltung der Aktivitäten zur Verarbeitung
    /// der Daten via SQL.
    /// </summary>
    public class AktivitaetenverwaltungServiceContextSql : IAktivitaetenverwaltungServiceContextSql
    {
        /// <summary>
        /// Supplies the database name text that is prefixed to every table name in the query.
        /// </summary>
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        private readonly IAlvedorContext _context;
        private readonly ILogger<AktivitaetenverwaltungServiceContextSql> _logger;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse <see cref="AktivitaetenverwaltungServiceContextSql"/>.
        /// </summary>
        /// <param name="dbConnectionStringHelper">Zugriff auf das Datenbankname.</param>
        /// <param name="context">Zugriff auf die Datenbank.</param>
        /// <param name="logger">Das Protokollierungsobjekt.</param>
        /// <param name="mapperConfigurationFactory">Die Konstruktion der Mapping Konfiguration.</param>
        public AktivitaetenverwaltungServiceContextSql(
            IDbConnectionStringHelper dbConnectionStringHelper,
            IAlvedorContext context,
            ILogger<AktivitaetenverwaltungServiceContextSql> logger,
            IMapperConfigurationFactory mapperConfigurationFactory)
        {
            this._dbConnectionStringHelper = dbConnectionStringHelper;
            this._context = context;
            _logger = logger;
            this._mapperConfigurationFactory = mapperConfigurationFactory;
        }

        /// <inheritdoc />
        public async Task<DtoVerknuepfungAktivitaet> GetVerknuepfungenAsync(int aktivitaetenId)
        {
            _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(GetVerknuepfungenAsync), aktivitaetenId);

            // The id is bound as a parameter rather than written into the SQL text, and its name
            // must match @param1 in the batch.
            var parameters = new[] { new SqlParameter("@param1", aktivitaetenId), };

           var  sqlCommand= await GetVerknuepfungenSqlQuery().ConfigureAwait(false);
            // A mapping configuration is built on each call with only the link-entity-to-DTO map,
            // and ProjectTo uses it for the projection.
            var tmp = this._mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<Model.Entities.Aktivitaetenmanagement.WflowVerknuepfungAktivitaeten, DtoVerknuepfungAktivitaet>();
            });

            var resultList = await this._context.WflowVerknuepfungAktivitaeten.FromSqlRaw(sqlCommand, parameters.ToArray())
                .ProjectTo<DtoVerknuepfungAktivitaet>(tmp).ToListAsync().ConfigureAwait(false);

            // The dictionary is keyed by AktivitaetenId. Add throws if the same id occurs in two
            // rows.
            var verknuepfungenTmp = new Dictionary<int, DtoVerknuepfungAktivitaet>();

            resultList.ForEach(v => verknuepfungenTmp.Add(v.AktivitaetenId, v));

            // This second pass runs after every node is indexed, so a parent is found regardless
            // of row order. For example, rows 10 (ParentId 0), 12 (ParentId 10) and 15 (ParentId
            // 12) put 12 into 10's Children and 15 into 12's Children. The cast requires Children
            // to be a List instance, and a ParentId missing from the dictionary throws
            // KeyNotFoundException.
            resultList.ForEach(v => {
                if (v.ParentId != 0)
                {
                    // Erstellen einer Boomstrukture, um die Sortierung zu vereinfachen.
                    ((List<DtoVerknuepfungAktivitaet>)verknuepfungenTmp[v.ParentId].Children).Add(v);
                }
            });
            // This returns null when the query yields no rows.
            return resultList.FirstOrDefault();
        }

        /// <summary>
        /// Baut die SQL-Abfrage für die Verarbeitung
        /// </summary>
        /// <returns>Eine <see cref="string"/>.</returns>
        private async Task<string> GetVerknuepfungenSqlQuery()
        {
            // Task.FromResult wraps a synchronous value, so this await completes immediately.
            var aktivitaetenVerknuepfungenDbName =await Task.FromResult(_dbConnectionStringHelper.GetDbNameMitStandardSchema("wflowverknuepfungen"));
            // @parent starts as the given id. v_tree_parent climbs from the links whose Child is
            // that id, and nr counts the steps, so Top 1 by nr desc stores the farthest ancestor.
            // If no link has the id as Child, nothing is assigned and the id itself stays the
            // root. For links 10→12 and 12→15, an input of 15 gives @parent 10. v_tree_child then
            // collects 10→12 and 12→15, and the result rows are 10 with ParentId 0, 12 with
            // ParentId 10, and 15 with ParentId 12.
            return @$"declare @parent as int = @param1;

                        with v_tree_parent as (
                          select VerknuepfungsKey, Parent, Child, 1 as nr 
                          from {aktivitaetenVerknuepfungenDbName}wflowVerknuepfungen
                          where Child = @param1
                          union all
                          select child.VerknuepfungsKey, child.Parent, child.Child, parent.nr + 1
                          from {aktivitaetenVerknuepfungenDbName}wflowVerknuepfungen as child
                            join v_tree_parent as parent on parent.Parent = child.Child
                          )
                          select Top 1 @parent = Parent
                          from v_tree_parent
                          order by nr desc;

                        with v_tree_child as (
                          select VerknuepfungsKey, Parent, Child 
                          from {aktivitaetenVerknuepfungenDbName}wflowVerknuepfungen
                          where Parent = @parent
                          union all
                          select child.VerknuepfungsKey, child.Parent, child.Child
                          from {aktivitaetenVerknuepfungenDbName}wflowVerknuepfungen as child
                            join v_tree_child as parent on parent.Child = child.Parent
                          )
                          select 0 as ParentId, {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.AktivitaetenId, {aktivitaetenVerknuepfungenDbName}wflowArten.Art, {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.Betreff, {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.DatumErfasst
                          from {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten 
                            join {aktivitaetenVerknuepfungenDbName}wflowArten on {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.Art = {aktivitaetenVerknuepfungenDbName}wflowArten.ArtId
                          where {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.AktivitaetenId = @parent
                          union all
                          select v_tree_child.Parent as ParentId, {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.AktivitaetenId, {aktivitaetenVerknuepfungenDbName}wflowArten.Art, {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.Betreff, {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.DatumErfasst
                          from v_tree_child
                            join {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten on v_tree_child.Child = {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.AktivitaetenId
                            join {aktivitaetenVerknuepfungenDbName}wflowArten on {aktivitaetenVerknuepfungenDbName}wflowAktivitaeten.Art = {aktivitaetenVerknuepfungenDbName}wflowArten.ArtId;";
        }
    }
}
