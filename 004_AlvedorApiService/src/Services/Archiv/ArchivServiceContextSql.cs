/*
 * Runs hand-written SQL against the archive tables, mostly through the context.
 * GetArchivVerzeichnisInhalteAsync has GetArchivSqlQuery build a recursive query, then returns,
 * for each archive directory, how many matching non-deleted documents it and its subdirectories
 * hold. GetAktivesArchivLizenzInfoAsync returns the archive with Attribut 0 and the highest ID,
 * together with its license row. GetEanCodeAsync takes that result, builds a connection string
 * from its Pfad and reads an EAN over a direct connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using System.Data;
using Microsoft.Extensions.Logging;
using Microsoft.Data.SqlClient;
using System.Data.Common;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using Alvedor.Api.Model.Values.Archiv;

namespace Alvedor.Api.Service.Services.Archiv
{
    internal class ArchivServiceContextSql : IArchivServiceContextSql
    {
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        private readonly IAlvedorContext _context;
        private readonly ILogger<ArchivServiceContextSql> _logger;

        public ArchivServiceContextSql(IDbConnectionStringHelper dbConnectionStringHelper, IAlvedorContext context, ILogger<ArchivServiceContextSql> logger)
        {
            _dbConnectionStringHelper = dbConnectionStringHelper;
            _context = context;
            _logger = logger;
        }

        public async Task<IEnumerable<(int? Id, int? Summe)>> GetArchivVerzeichnisInhalteAsync(
            Bezugsart? bezugsart,
            string bezugsnummer,
            string dokumenttyp)
        {
            _logger.LogTrace("{Method} ({bezugsart}, {bezugsnummer}, {dokumenttyp})", nameof(GetArchivVerzeichnisInhalteAsync), bezugsart, bezugsnummer, dokumenttyp);

            // Null arguments are sent as empty strings, so every named parameter the SQL text can
            // reference is bound even when its filter is left out.
            SqlParameter[] parameters =
            [
                new SqlParameter("@param1", (object)bezugsart ?? ""),
                new("@param2", bezugsnummer ?? ""),
                new("@dokumenttyp", dokumenttyp ??"")
            ];
            // A null or empty bezugsnummer turns off the reference filters, so the counts then
            // cover all non-deleted documents, narrowed only by document type.
            var sql = GetArchivSqlQuery(String.IsNullOrEmpty(bezugsnummer), dokumenttyp);
            var result = await _context.DbQueryTuple
                .FromSqlRaw(sql, parameters.ToArray())
                .ToListAsync();
            return result.Select(eintrag => (eintrag.Id, eintrag.Summe)).ToList();
        }

        private string GetArchivSqlQuery(bool bezugsartNummer, string dokumenttyp)
        {
            var pArchivHeader = _dbConnectionStringHelper.GetDbNameMitStandardSchema("archivheader");
            // This filter matches a document whose first or second reference, process, or any of
            // three address numbers equals the requested number. The relations variant also
            // accepts a matching BezugsNr in ArchivRelations.
            var archivHeaderFilter = " AND ((HBezugsArt1 = @param1  and HBezugsNr1 = @param2) or(HBezugsArt2 = @param1 and HBezugsNr2 = @param2) or(HVorgangsArt = @param1 and HVorgangsNr = @param2) or(HAdrNrGes1 = @param2) or(HAdrNrGes2 = @param2) or(HAdrNrGes3 = @param2))";
            var archivRelationsFilter = " AND ((HBezugsArt1 = @param1  and HBezugsNr1 = @param2) or(HBezugsArt2 = @param1 and HBezugsNr2 = @param2) or(HVorgangsArt = @param1 and HVorgangsNr = @param2) or(HAdrNrGes1 = @param2) or(HAdrNrGes2 = @param2) or(HAdrNrGes3 = @param2) or(" + pArchivHeader + "ArchivRelations.BezugsNr = @param2))";
            // This filter is added only for a non-empty type, while @dokumenttyp is bound in every
            // case.
            var dokumenttypFilter = String.IsNullOrEmpty(dokumenttyp) ? string.Empty : " AND " + pArchivHeader + "archivheader.DokumentTyp = @dokumenttyp";

            if (bezugsartNummer)
            {
                archivHeaderFilter = "";
                archivRelationsFilter = "";
            }

            // The leading semicolon ends any previous statement, as T-SQL requires before WITH.
            // The anchor counts distinct header IDs per directory across both branches, so a
            // header that both branches return (StrukturFix 0) is counted once. The recursive part
            // copies each count onto every ancestor, and SUM adds them: a root A holding 2
            // documents with a child B holding 3 gives the rows (A,2), (B,3), (A,3), so A totals 5
            // and B totals 3.
            return $@";
                    WITH  cte(id, ParentID, c)
                    AS (SELECT  c1.Id,
                    c1.ParentID,
                    (SELECT COUNT(*)
                    FROM   (SELECT DISTINCT
                        ID
                    FROM   (
                    select {pArchivHeader}archivheader.ordnerid as fkArchivVerzeichnis,{pArchivHeader}ArchivHeader.id from {pArchivHeader}ArchivVerzeichnisLink join {pArchivHeader}ArchivHeader on {pArchivHeader}ArchivVerzeichnisLink.fkArchivHeader={pArchivHeader}ArchivHeader.ID
                    where Geloescht = 0 {archivHeaderFilter} and StrukturFix >= 0 {dokumenttypFilter}

                    union all
                    SELECT DISTINCT {pArchivHeader}archivheader.ordnerid  AS StrukturFix, {pArchivHeader}ArchivHeader.ID AS ID1
                    FROM {pArchivHeader}ArchivHeader LEFT JOIN {pArchivHeader}ArchivRelations ON ArchivHeader.ID = {pArchivHeader}ArchivRelations.fkArchivHeader
                    WHERE {pArchivHeader}ArchivHeader.Geloescht = 0 AND {pArchivHeader}ArchivHeader.StrukturFix < 1 {archivRelationsFilter} {dokumenttypFilter}
                    )
                    AS pc
                    WHERE  pc.fkArchivVerzeichnis = c1.id)
                    AS t1
                    ) AS c
                    FROM    {pArchivHeader}ArchivVerzeichnis AS c1
                    UNION ALL
                    SELECT  c2.Id,
                    c2.ParentID,
                    d.c
                    FROM    {pArchivHeader}ArchivVerzeichnis c2
                    INNER JOIN cte d ON c2.Id = d.ParentID
                    )
                    SELECT  cte.Id,
                    cte.ParentID,
                    SUM(c) AS Summe
                    FROM    cte
                    GROUP BY cte.Id,
                    cte.ParentID
                    order by cte.id;";
        }

        public Task<DtoLizenzInfo> GetAktivesArchivLizenzInfoAsync()
        {
            _logger.LogTrace("{Method} ()", nameof(GetAktivesArchivLizenzInfoAsync));

            var pArchivHeader = _dbConnectionStringHelper.GetDbNameMitStandardSchema("archivheader");

            // TOP 1 with ORDER BY a.ID DESC picks the highest archive ID with Attribut 0. License
            // row k is joined where LizenzNr equals that ID plus a fixed offset, and k stays null
            // when no row matches. The k2 join adds no output columns.
            var sql = $@"
                SELECT TOP 1
                    a.ID as Item1,
                    a.Pfad as Item2,
                    k.ID AS Item3
                FROM ({pArchivHeader}ARCHIVE a
                    LEFT OUTER JOIN {pArchivHeader}ALVEDORLizenz k ON k.LizenzNr=(a.ID +13779828))
                    LEFT OUTER JOIN {pArchivHeader}ALVEDORLizenz k2 ON ((k2.ID<>k.ID OR k.ID IS NULL) AND k2.LizenzNr IS NOT NULL)
                WHERE a.Attribut = 0
                ORDER BY a.ID DESC";

            // The Item1 to Item3 aliases match the property names of the query type, which
            // FromSqlRaw uses to bind the columns.
            var result = _context.DbQueryValueIntStringInt
                .FromSqlRaw(sql)
                .Select(q => new DtoLizenzInfo()
                {
                    Id = q.Item1,
                    Pfad = q.Item2,
                    AlvedorLizenzId = q.Item3
                });
            // FirstAsync throws when no archive has Attribut 0.
            return result.FirstAsync();
        }

        public async Task<string> GetEanCodeAsync(DtoLizenzInfo lizenzInfo)
        {
            _logger.LogTrace("{Method} ()", nameof(GetEanCodeAsync));

            var dr = lizenzInfo.Pfad;

            var connectionString = _dbConnectionStringHelper.BuildStandardSqlConnectionString(dr);
            var sqlConnection = new SqlConnection(connectionString);

            // The await using declaration disposes the connection when the method ends, including
            // when Open or the command throws.
            await using var _ = sqlConnection;

            try
            {
                sqlConnection.Open();
            }
            catch (Exception ex)
            {
                // A failure to open is rethrown as a configuration exception that keeps the
                // original exception as its inner exception.
                throw new AlvedorServerConfigurationException("Fehler bei GetEanCodeAsync: " + ex.Message, ex);
            }

            // When CleanupLog is absent the batch returns a single null. Otherwise the CASE puts
            // first the row whose TaskID equals the license ID plus a fixed offset, and another
            // row is returned only when none matches.
            var cmd = new SqlCommand(@"
                IF OBJECT_ID('CleanupLog', 'U') IS NOT NULL  
                    SELECT TOP 1
                        a.EAN
                    FROM CleanupLog a
                    ORDER BY CASE TaskID
                        WHEN @param1 + 58 THEN 0
                        ELSE 1
                    END
                ELSE 
                select null;", sqlConnection);

            cmd.Parameters.AddWithValue("param1", lizenzInfo.AlvedorLizenzId);

            var result = await cmd.ExecuteScalarAsync();
            // ExecuteScalarAsync yields null for no rows and DBNull for a SQL null, and the as
            // cast turns both, and any value that is not a string, into null.
            return result as string;
        }
    }
}
