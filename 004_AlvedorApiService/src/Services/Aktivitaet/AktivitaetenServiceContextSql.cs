/*
 * Loads the link chain of an activity and returns it as a tree. GetVerknuepfungenPlainAsync runs a
 * raw SQL query, built by GetVerknuepfungenSqlQuery, that first climbs from the given activity to
 * its topmost ancestor. The query then collects every activity linked below that ancestor, and the
 * rows are mapped to flat DTOs. GetVerknuepfungenAsync wires those DTOs into parent–child lists by
 * their ids and hands back the first one.
 */
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Aktivitaeten;
using Alvedor.Api.Service.Services.Aktivitaet.Contracts;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Aktivitaet
{
    public class AktivitaetenServiceContextSql : IAktivitaetenServiceContextSql
    {
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        private readonly IAlvedorContext _context;
        private readonly ILogger<AktivitaetenServiceContextSql> _logger;
        private readonly IMapperConfigurationFactory _mapperConfigurationFactory;

        public AktivitaetenServiceContextSql(IDbConnectionStringHelper dbConnectionStringHelper, IAlvedorContext context, ILogger<AktivitaetenServiceContextSql> logger, IMapperConfigurationFactory mapperConfigurationFactory)
        {
            _dbConnectionStringHelper = dbConnectionStringHelper;
            _context = context;
            _logger = logger;
            _mapperConfigurationFactory = mapperConfigurationFactory;
        }

        /// <summary>
        /// Fragt die Verknüpfungen der Aktivität ab und baut daraus einen Baum auf.
        /// </summary>
        /// <param name="aktivitaetenId">Aktivität mit der verkünpfungen gefragt sind</param>
        public async Task<DtoVerknuepfungAktivitaet?> GetVerknuepfungenAsync(int aktivitaetenId)
        {
            _logger.LogTrace("{Method} ({aktivitaetenId})", nameof(GetVerknuepfungenAsync), aktivitaetenId);

            var verknuepfungen = await GetVerknuepfungenPlainAsync(aktivitaetenId);

            // Indexes every row by its AktivitaetenId so each parent can be looked up directly;
            // Dictionary.Add throws if the query returns the same activity twice.
            var verknuepfungenTmp = new Dictionary<int, DtoVerknuepfungAktivitaet>();


            verknuepfungen.ForEach(v => verknuepfungenTmp.Add(v.AktivitaetenId, v));

            // ParentId 0 marks the root row from the query, and every other row is appended to its
            // parent's Children. A ParentId that is missing from the rows throws
            // KeyNotFoundException, and the cast only works while Children holds a List instance.
            verknuepfungen.ForEach(v =>
                {
                    if (v.ParentId != 0)
                    {
                        ((List<DtoVerknuepfungAktivitaet>)verknuepfungenTmp[v.ParentId].Children).Add(v);
                    }
                }
            );

            // Returns null when the query yields no rows; otherwise it returns the first row,
            // expected to be the root with ParentId 0, whose Children now reach the whole tree.
            return verknuepfungen.FirstOrDefault();
        }

        /// <summary>
        /// Gibt die Aktivität die an der Spitze steht + die haut drunter zurück.
        /// </summary>
        /// <param name="aktivitaetenId">Aktivität mit der als Wurzel die Abfrage ausgeführt wird</param>
        public async Task<List<DtoVerknuepfungAktivitaet>> GetVerknuepfungenPlainAsync(int aktivitaetenId)
        {
            // The activity id is passed as a SQL parameter rather than spliced into the query
            // text.
            var myparameter = new List<SqlParameter>
            {
                new SqlParameter("@param1", aktivitaetenId)
            };

            // The query's columns ParentId, AktivitaetenId, ArtId, Betreff and DatumErfasst must
            // fit the WflowVerknuepfungAktivitaeten entity for FromSqlRaw to materialize the rows.
            var myData = await _context.WflowVerknuepfungAktivitaeten.FromSqlRaw(GetVerknuepfungenSqlQuery(), myparameter.ToArray()).ToListAsync();

            // The mapping is configured anew on each call. Children is ignored, so it keeps the
            // DTO's own value and is filled only by GetVerknuepfungenAsync.
            var config = _mapperConfigurationFactory.Create(cfg =>
            {
                cfg.CreateMap<WflowVerknuepfungAktivitaeten, DtoVerknuepfungAktivitaet>()
                    .ForMember(d => d.Children, opt => opt.Ignore())
                    ;
            });
            return config.CreateMapper().Map<List<DtoVerknuepfungAktivitaet>>(myData);
        }

        private string GetVerknuepfungenSqlQuery()
        {
            // The returned prefix is written directly in front of each table name in the query, so
            // it has to end in whatever separator the qualified name needs.
            var wflowVerknuepfungenTable = _dbConnectionStringHelper.GetDbNameMitStandardSchema("WflowVerknuepfungen");

            // Example with links A→B and B→C, queried for C: the upward CTE finds (B,C,nr 1) and
            // then (A,B,nr 2), so @parent becomes A, the Parent of the deepest step. If the
            // activity is nobody's child, @parent keeps @param1. The downward CTE from A yields
            // (A,B) and (B,C), so the result is A with ParentId 0, B with ParentId A and C with
            // ParentId B.
            var sqlCommand = $@"declare @parent as int;
                        set @parent = @param1;

                        with v_tree_parent as (
                          select VerknuepfungsKey, Parent, Child, 1 as nr 
                          from {wflowVerknuepfungenTable}wflowVerknuepfungen
                          where Child = @param1
                          union all
                          select child.VerknuepfungsKey, child.Parent, child.Child, parent.nr + 1
                          from {wflowVerknuepfungenTable}wflowVerknuepfungen as child
                            join v_tree_parent as parent on parent.Parent = child.Child
                          )
                          select Top 1 @parent = Parent
                          from v_tree_parent
                          order by nr desc;

                        with v_tree_child as (
                          select VerknuepfungsKey, Parent, Child 
                          from {wflowVerknuepfungenTable}wflowVerknuepfungen
                          where Parent = @parent
                          union all
                          select child.VerknuepfungsKey, child.Parent, child.Child
                          from {wflowVerknuepfungenTable}wflowVerknuepfungen as child
                            join v_tree_child as parent on parent.Child = child.Parent
                          )
                          select 0 as ParentId, {wflowVerknuepfungenTable}wflowAktivitaeten.AktivitaetenId, {wflowVerknuepfungenTable}wflowAktivitaeten.Art AS ArtId, {wflowVerknuepfungenTable}wflowAktivitaeten.Betreff, {wflowVerknuepfungenTable}wflowAktivitaeten.DatumErfasst
                          from {wflowVerknuepfungenTable}wflowAktivitaeten 
                          where {wflowVerknuepfungenTable}wflowAktivitaeten.AktivitaetenId = @parent
                          union all
                          select v_tree_child.Parent as ParentId, {wflowVerknuepfungenTable}wflowAktivitaeten.AktivitaetenId, {wflowVerknuepfungenTable}wflowAktivitaeten.Art AS ArtId, {wflowVerknuepfungenTable}wflowAktivitaeten.Betreff, {wflowVerknuepfungenTable}wflowAktivitaeten.DatumErfasst
                          from v_tree_child
                            join {wflowVerknuepfungenTable}wflowAktivitaeten on v_tree_child.Child = {wflowVerknuepfungenTable}wflowAktivitaeten.AktivitaetenId;";

            return sqlCommand;
        }
    }
}
