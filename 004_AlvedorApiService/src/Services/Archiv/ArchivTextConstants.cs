/*
 * Holds the archive text constants: a relative folder path and user-facing messages, several of
 * them composite format strings.
 */
namespace Alvedor.Api.Service.Services.Archiv
{
    internal static class ArchivTextConstants
    {
        /// <summary>
        /// A relative Windows style path that ends with a backslash, so a file name can be appended
        /// directly.
        /// </summary>
        public const string LocalAppdata = @"Beispiel Softwarehaus\Alvedor.Api.ArchivFiles\";

        public const string KeinVerzeichnisRechtDatei = "Kein Verzeichnisrecht auf die Datei";

        /// <summary>
        /// Has one placeholder, {0}, which takes the RevisionsId.
        /// </summary>
        public const string DateiNichtGefunden = "Die angeforderte Datei wurde nicht mit der RevisionsId ({0}) gefunden";

        /// <summary>
        /// {0} takes the database and {1} the RevisionsId, and ArchivGetrennt and ArchivGeloescht
        /// use the same order, so callers must pass the arguments in that order.
        /// </summary>
        public const string DatenbankNichtVerfuegbar = "Datenbank nicht verfügbar: ({0}). Die angeforderte Datei mit der RevisionsId ({1}) konnte nicht geladen werden.";

        public const string ArchivGetrennt = "Datenbank wurde getrennt: ({0}). Die angeforderte Datei mit der RevisionsId ({1}) konnte nicht geladen werden.";

        public const string ArchivGeloescht = "Datenbank wurde gelöscht: ({0}). Die angeforderte Datei mit der RevisionsId ({1}) konnte nicht geladen werden.";
    }
}
