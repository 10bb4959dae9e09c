/*
 * Loads archive file revisions and their binary content from a separate archive database. A
 * revision is read with its Archiv and ArchivFile, checked by CheckArchiv for a missing, deleted
 * or detached archive, and then read from ArchivDateiBlob over a SqlConnection built from the
 * archive's Pfad. The byte loader relies on file.Archiv being loaded, as
 * GetArchivFilesRevisionAsync does.
 */
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Archiv
{
    internal class RevisionService : IRevisionService
    {
        private readonly ILogger<RevisionService> _logger;
        private readonly IAlvedorContext _ctx;
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        /// <summary>
        /// Archiv.Attribut values that block loading; any other value passes CheckArchiv.
        /// </summary>
        private const int GetrenntesArchiv = 3;
        private const int GeloeschtesArchiv = 2;

        public RevisionService(ILogger<RevisionService> logger, IAlvedorContext ctx, IDbConnectionStringHelper dbConnectionStringHelper)
        {
            _logger = logger;
            _ctx = ctx;
            _dbConnectionStringHelper = dbConnectionStringHelper;
        }

        public Task<ArchivFilesRevision> GetArchivFilesRevisionAsync(int revisionId)
        {
            _logger.LogTrace("{Method} ({revisionId})", nameof(GetArchivFilesRevisionAsync), revisionId);
            // Both Includes are needed because the later steps read file.Archiv. Returns null when
            // no revision has this id.
            return _ctx.ArchivFilesRevision
                .Where(a => a.Id == revisionId)
                .Include(a => a.Archiv)
                .Include(a => a.ArchivFile)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Logs and returns false for a missing archive or Attribut 2 or 3, and true otherwise. A
        /// null file throws NullReferenceException.
        /// </summary>
        public bool CheckArchiv(ArchivFilesRevision file)
        {
            _logger.LogTrace("{Method} ({file})", nameof(CheckArchiv), file);
            string message;
            if (file.Archiv == null)
            {
                message = $"Die angeforderte Datei wurde nicht mit der RevisionsId ({file.Id}) gefunden";
                _logger.LogWarning(message);
                return false;
            }
            // The messages use segments 1 and 2, so Pfad needs at least three '|' parts; "a|b|c"
            // prints "b c".
            var splitted = file.Archiv.Pfad.Split("|");
            switch (file.Archiv.Attribut)
            {
                case GeloeschtesArchiv:
                    message = $"Datenbank wurde gelöscht: ({splitted[1] + " " + splitted[2]}). Die angeforderte Datei mit der RevisionsId ({file.Id}) konnte nicht geladen werden.";
                    _logger.LogInformation(message);
                    return false;
                case GetrenntesArchiv:
                    message = $"Datenbank wurde getrennt: ({splitted[1] + " " + splitted[2]}). Die angeforderte Datei mit der RevisionsId ({file.Id}) konnte nicht geladen werden.";
                    _logger.LogInformation(message);
                    return false;
                default:
                    return true;
            }
        }

        public async Task<byte[]?> GetByteArrayForArchivFilesRevisionAsync(ArchivFilesRevision file, bool thumbnail)
        {
            _logger.LogTrace("{Method} ({file}, {thumbnail})", nameof(GetByteArrayForArchivFilesRevisionAsync), file, thumbnail);
            // An unusable archive becomes an exception, while an unreachable database returns null
            // below.
            if (!CheckArchiv(file))
            {
                throw new AlvedorConflictException("Fehler beim Pruefen des Archivs");
            }

            var splitted = file.Archiv.Pfad.Split("|");
            // The connection string is built from the full Pfad. await using disposes the
            // connection on every exit, including the early null return.
            await using var conn = new SqlConnection(_dbConnectionStringHelper.BuildStandardSqlConnectionString(file.Archiv.Pfad));
            try
            {
                conn.Open();
            }
            catch (Exception e)
            {
                var message = $"Datenbank nicht verfügbar: ({splitted[1] + " " + splitted[2]}). Die angeforderte Datei mit der RevisionsId ({file.Id}) konnte nicht geladen werden.";
                _logger.LogError(e, message);
                return null;
            }
            
            // Only one of two fixed column names is interpolated; the revision id goes in as a
            // parameter.
            var column = thumbnail ? "Thumbnail" : "Datei";
            await using var command = new SqlCommand($"Select {column} from ArchivDateiBlob where fkArchivFilesRevision = @revisionId", conn);
            command.Parameters.AddWithValue("@revisionId", file.Id);
            byte[] binn;
            try
            {
                // ExecuteScalarAsync yields the first column of the first row. With no row, DBNull
                // or a non-byte value, the as cast gives null.
                binn = await command.ExecuteScalarAsync() as byte[];
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Fehler beim Lesen aus ArchivDateiBlob");
                binn = null;
            }

            // Null here means no row, an empty column or a logged read error.
            return binn;
        }
    }
}
