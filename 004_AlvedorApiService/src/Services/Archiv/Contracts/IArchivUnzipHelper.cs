using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Service.Dto.Allgemein;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    /// <summary>
    /// Pair each create call with DeleteUnzipFolder, passing the returned TargetPaths, so the two
    /// temporary folders get removed.
    /// </summary>
    internal interface IArchivUnzipHelper
    {
        /// <summary>
        /// Entpackt die Zip-Datei im Stream. Legt 2 temporäre Ordner an, einen in die die
        /// Dateien des Zip-Files entpackt werden, und einen in den diese Dateien zusammen mit
        /// gegebenenfalls aus der Datenbank geholten Dateien dann wieder gepackt werden.
        /// Anschließend wird der erstellte Zip-File mit einen Stream zurückgegeben.
        /// Beim Stream wurde Position 0 gesetzt. (Damit man ihn direkt loslesen kann.)
        /// Der Stream muss im normalen Anwendungsfall irgendwann von einem anderen Code
        /// wirder geschlossen werden - also aufpassen! Dann sollte man aber am besten auch den ArchivFilesRevisionContext
        /// schließen - denn die Dateien im verwendeten temporären Ordner bleiben anonsten über die
        /// Lebenszeit des ArchivFilesRevisionContext gesperrt.
        /// </summary>
        /// <param name="archivFilesRevision">Original-Entity der ZIp-Datei</param>
        /// <param name="byteArray">Für den Fall, das die Datei aus der DB geholt werden soll, muss das Array dort direkt ausgelesen werden 
        /// (sonst verliert sich die Verbindung dorthin beim partallel blockierenden Code in diesem Dienst.</param>
        Task<(MemoryStream Stream, DtoTargetPaths TargetPaths)> CreateUnzipFolderThenGetStreamAndTargetPathsForAchivFilesRevisionAsync(ArchivFilesRevision archivFilesRevision, byte[] byteArray);
        /// <summary>
        /// Löscht die beim Aufruf von CreateUnzipFolderThenGetStreamAndTargetPathsForAchivFilesRevisionAsync
        /// angelegten temporären Ordner.
        /// </summary>
        /// <param name="targetPaths">Pfade der temporären Ordner</param>
        void DeleteUnzipFolder(DtoTargetPaths targetPaths);
    }
}
