using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Result;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Services.Archiv.Contracts
{
    public interface IArchivUploadService
    {
        /// <summary>
        /// freieBezugArten, freieBezugNummern and freieBemerkungen are read as parallel arrays.
        /// Index i of each describes one reference, so keep their lengths and order aligned.
        /// </summary>
        Task<DtoAddArchivEintragResult> AddEintragAsync(string fileName, Stream file,
                               Hauptbezugsart? hauptVorgangArt, string hauptVorgangNummer,
                               Bezugsart? hauptBezug1Art, string hauptBezug1Nummer,
                               Bezugsart? hauptBezug2Art, string hauptBezug2Nummer,
                               string hauptadresse1, string hauptadresse2, string hauptadresse3,
                               int ordnerId, string betreff, string bemerkung, string dokumententyp, string benutzerfeld1,
                               string benutzerfeld2, string benutzerfeld3, string benutzerfeld4, string benutzerfeld5,
                               // Diese parallelen Bezugsarten sind dafür da, dass man alle Bezugsarten angeben kann, die man will.
                               Bezugsart[] freieBezugArten, // die Arten
                               string[] freieBezugNummern,  // die Nummern
							   string[] freieBemerkungen,   // eine Bemerkung dazu
                               Anlagenart[] freieBezugArtWartung, // Betriebsmittel aus dem Wartungswesen müssen gesondert bereitgestellt werden, weil die Bezugsarten sich sonst überschneiden würden.
                               Anlagenart hVorgangsArtWartung = Anlagenart.nichts,
                               Anlagenart hBezugsArtWartung1 = Anlagenart.nichts, 
                               Anlagenart hBezugsArtWartung2 = Anlagenart.nichts);

        /// <summary>
        /// Takes an existing header id rather than the full set of header fields AddEintragAsync
        /// needs.
        /// </summary>
        Task<DtoAddArchivEintragResult> AttachFileAsync(int headerId, string fileName, Stream file);

        /// <summary>
        /// Needs both the header id and the revision id; the result pairs an int with the upload
        /// result.
        /// </summary>
        Task<DtoDataSavedResult<int, DtoAddArchivEintragResult>> AddRevisionAsync(int archivHeaderId, int revisionId, string fileName, Stream file);
        Task DeleteEintragAsync(int headerId);
    }
}
