/*
 * Declares the archive operations: reading setup, the folder tree and breadcrumbs, listing and
 * searching entries, and loading entry details. It also loads file revisions as images or e-mail
 * metadata, searches processes and counts entries for a reference. Listing calls page by offset
 * and count. They filter by an optional reference kind, an optional plant kind, a reference
 * number, a document type and a folder id. File access goes by revision id.
 */
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    public interface IArchivService
    {
        Task<DtoArchivSetup> GetSetupAsync();
        /// <summary>
        /// Both kind parameters are nullable, so a caller may pass no kind at all.
        /// </summary>
        Task<DtoArchivVerzeichnis> LoadVerzeichnisAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string bezugsnummer, int verzeichnisId, string dokumentTyp);
        /// <summary>
        /// Takes count before offset, the reverse of the file listing methods below, so positional
        /// arguments must follow this order.
        /// </summary>
        Task<IEnumerable<DtoArchivEintrag>> LoadDokumentVorlagenAsync(int? verzeichnisId, int count, int offset);
        Task<IEnumerable<DtoArchivEintrag>> LoadDateienByVerzeichnisIdAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string bezugsnummer, string dokumentTyp, int verzeichnisId, int offset, int count, string searchterm = "");
        Task<IEnumerable<DtoArchivEintrag>> SearchDateienByVerzeichnisIdAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string bezugsnummer,
            string dokumentTyp, int verzeichnisId, int offset, int count, string searchterm);
        Task<DtoArchivEintragDetails> LoadEintragDetailsAsync(int headerid, int archivHeaderid);
        Task<DtoImage> LoadDateiAsync(int revisionId);
        Task<DtoArchivDateiEmailMetaDaten> LoadDateiEmailMetaDatenAsync(int revisionId);
        Task<IEnumerable<DtoSearchResultArchivVorgang>> SearchVorgaengeAsync(string searchTerm);
        Task<IEnumerable<DtoArchivEintragFile>> LoadLetzteRevisionArchivEintragFilesForIdsAsync(IEnumerable<int> fileIds);      
        /// <summary>
        /// An existing breadcrumb list may be passed in; it defaults to null.
        /// </summary>
        Task<IEnumerable<DtoArchivBreadcrumb>> GetBreadcrumbForVerzeichnisIdAsync(int verzeichnisId, List<DtoArchivBreadcrumb>? broadcrumlist = null);
        /// <summary>
        /// Synchronous, unlike most members; returns a map from each reference kind to a string.
        /// </summary>
        IDictionary<Bezugsart, string> GetBezugsartenLookup();
        /// <summary>
        /// Zählt alle Einträge bei denen sich die Bezugsnummer im Haupt- oder einem
        /// Nebenbezug befindet.
        /// </summary>
        Task<int> CountHeaderAsync(Bezugsart bezugsart, string bezugsnummer);
        Task EnsureArchiveFileExistsAndEnsureAccessAsync(int revisionId);
        /// <summary>
        /// das windowsfreundliche Fehlerbild, das angezeigt wird, wenn die Datei der angeforderten Revision (Vormals DateiID)
        /// nicht gefunden werden konnte.
        /// </summary>
        public DtoImage GetDummyImage();
        DtoImage GetJpgImageFromMemoryStream(MemoryStream stream);

		Task<IEnumerable<DtoArchivVerzeichnisInfo>> LoadVerzeichnisbaumAsync();
    }
}
