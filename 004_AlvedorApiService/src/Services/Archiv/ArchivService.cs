/*
 * Serves the document archive: it builds the setup data for the client, loads a directory after a
 * rights check, pages through document templates and forwards file searches. The constructor
 * stores the injected collaborators in read-only fields, and each method reads only those fields
 * and its own arguments. Rights are checked before any data is read. Loading a directory checks
 * one fixed archive right, while loading templates checks the right on the requested folder and
 * then keeps only headers whose folder the user may see. Template paging sorts first and pages
 * afterwards, so each page follows the configured archive sort order.
 */
using AutoMapper;
using AutoMapper.Internal;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Extensions.QueryableExtensions;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using LinqKit;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Nito.AsyncEx;
using System.IO.Compression;
using System.Linq.Expressions;

namespace Alvedor.Api.Service.Services.Archiv;

internal partial class ArchivService : IArchivService
{
    /// <summary>
    /// The collaborators are assigned only in the constructor and are never reassigned, so every
    /// call on one instance uses the same context and services.
    /// </summary>
    private readonly ILogger<ArchivService> _logger;
    private readonly IAlvedorContext _ctx;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IArchivRechtService _archivRechtService;
    private readonly IArchivEinstellungService _archivEinstellungService;
    private readonly IArchivUnzipHelper _archivUnzipHelper;
    private readonly IAzureExchangeArchivService _azureExchangeArchivService;
    private readonly IElasticSearchServiceFactory _elasticSearchServiceFactory;
    private readonly IArchivFilenameHelper _archivFilenameHelper;
    private readonly IContentTypeProvider _contentTypeProvider;
    private readonly IArchivServiceContextSql _archivServiceContextSql;
    private readonly IRevisionService _revisionService;
    private readonly IMissingImageService _missingImageService;
    private readonly IRechtService _rechtService;
    private readonly IGrunddatenService _grunddatenService;
    private readonly IArchivWartungService _archivWartungService;

    private const string DateiTypZip = "zip";
    private const int AnzahlSuchergebnisse = 10;
    private const string ContentTypeJpg = "image/jpg";
    private const string ContentTypePng = "image/png";
    private const string MissingImageFilename = "broken.png";
    private const string GrdKeyArchiv = "bnNETArchiv";
    /// <summary>
    /// This is the DokumentTyp value that marks an archive header as a document template, which is
    /// the filter LoadDokumentVorlagenAsync uses.
    /// </summary>
    private const string DokumentenVorlage = "DOKUMENTEN-VORLAGE";

    /// <summary>
    /// Only copies each dependency into its field and does no other work, so creating the service
    /// makes no database or remote calls.
    /// </summary>
    public ArchivService(ILogger<ArchivService> logger, IAlvedorContext ctx,
        IMapperConfigurationFactory mapperConfigurationFactory,
        IArchivRechtService archivRechtService, IArchivEinstellungService archivEinstellungService,
        IContentTypeProvider contentTypeProvider, IArchivServiceContextSql archivServiceContextSql,
        IRevisionService revisionService, IMissingImageService missingImageService,
        IRechtService rechtService,
        IGrunddatenService grunddatenService,
        IArchivWartungService archivWartungService,
        IArchivUnzipHelper archivUnzipHelper,
        IAzureExchangeArchivService azureExchangeArchivService,
        IElasticSearchServiceFactory elasticSearchServiceFactory,
        IArchivFilenameHelper archivFilenameHelper)
    {
        _logger = logger;
        _ctx = ctx;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _archivRechtService = archivRechtService;
        _archivEinstellungService = archivEinstellungService;
        _contentTypeProvider = contentTypeProvider;
        _archivServiceContextSql = archivServiceContextSql;
        _revisionService = revisionService;
        _missingImageService = missingImageService;
        _rechtService = rechtService;
        _grunddatenService = grunddatenService;
        _archivWartungService = archivWartungService;
        _archivUnzipHelper = archivUnzipHelper;
        _azureExchangeArchivService = azureExchangeArchivService;
        _elasticSearchServiceFactory = elasticSearchServiceFactory;
        _archivFilenameHelper = archivFilenameHelper;
    }

    public async Task<DtoArchivSetup> GetSetupAsync()
    {
        _logger.LogTrace("{Method})", nameof(GetSetupAsync));

        // The four sources are awaited one after another, so each lookup finishes before the next
        // starts. Only the sort lookup is built without awaiting.
        var result = new DtoArchivSetup
        {
            Ordner = await GetArchivVerzeichnisse(),
            BenutzerfeldBezeichnungen = await GetBenutzerfeldBezeichnungenLookupAsync(),
            AzureConnectionUri = await _azureExchangeArchivService.GetConnectionStringAsync(),
            Lookups = new DtoArchivLookups
            {
                SortierungArchiv = GetSortierungLookup().AsSetupLookup()
            }
        };

        return result;
    }

    public async Task<DtoArchivVerzeichnis?> LoadVerzeichnisAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string? bezugsnummer, int verzeichnisId, string dokumentTyp)
    {
        _logger.LogTrace("{Method} ({bezugsart}, {bezugsartAnlage}, {bezugsnummer}, {verzeichnisId}, {dokumentTyp})", nameof(LoadVerzeichnisAsync), bezugsart, bezugsartAnlage, bezugsnummer, verzeichnisId, dokumentTyp);

        // The rights check runs before the directory is loaded, so the load happens only after the
        // check returns.
        await _rechtService.EnsureZugriffAsync(Recht.ArchivInhalt, RechtLevel.AnzeigenUndLesen);

        return await GetArchivVerzeichnisAsync(bezugsart, bezugsartAnlage, bezugsnummer, verzeichnisId, dokumentTyp);
    }

    public async Task<IEnumerable<DtoArchivEintrag>> LoadDokumentVorlagenAsync(int? verzeichnisId, int count, int offset)
    {
        _logger.LogTrace("{Method} ({verzeichnisId}, {count}, {offset})", nameof(LoadDokumentVorlagenAsync), verzeichnisId, count, offset);

        // A missing directory id is treated as 0, and both the folder-right lookup and the header
        // filter below then use that 0.
        verzeichnisId ??= 0;
        // If the folder right is below AnzeigenUndLesen, an empty list is returned rather than
        // null. This comparison relies on RechtLevel values being ordered from less to more
        // access.
        if (await _archivRechtService.GetVerzeichnisrechtAsync(verzeichnisId.Value) < RechtLevel.AnzeigenUndLesen)
        {
            return new List<DtoArchivEintrag>();
        }

        // The folder ids the user has rights on form a second filter: even inside the requested
        // directory, a header is kept only if its OrdnerId is in this set. Headers with a null
        // OrdnerId are dropped.
        var validOrdnerIds = await _archivRechtService.GetAllVerzeichnisrechteIdsAsync();

        // The sort order comes from the stored archive settings, not from the caller.
        var sortierung = (await _archivEinstellungService.LoadEinstellungenAsync()).Grunddaten.ArchivFilter.ArchivSortierung;

        // Files are included so each header arrives with its files for LoadArchivEintraegeAsync.
        // Sorting happens before Skip and Take, so with offset 20 and count 10 the 21st to 30th
        // templates in the configured order are returned.
        var vorlagen = await _ctx.ArchivHeader
            .Include(a => a.Files)
            .WhereArchivHeadersVerzeichnisId(verzeichnisId)
            .Where(h => h.DokumentTyp == DokumentenVorlage)
            .Where(h => h.OrdnerId != null && validOrdnerIds.Contains(h.OrdnerId!.Value))
            .SortArchivHeaders(sortierung)
            .Skip(offset)
            .Take(count)
            .ToListAsync();

        return await LoadArchivEintraegeAsync(vorlagen);
    }

    /// <summary>
    /// Hands the task from LoadDateienByVerzeichnisIdAsync straight back without awaiting it. Apart
    /// from the trace log, all the work, its results and its errors come from that call.
    /// </summary>
    public Task<IEnumerable<DtoArchivEintrag>> SearchDateienByVerzeichnisIdAsync(Bezugsart? bezugsart, Anlagenart? bezugsartAnlage, string? bezugsnummer, string? dokumentTyp, int verzeichnisId, int offset, int count, string? searchterm)
    {
        _logger.LogTrace("{Method} ({bezugsart}, {bezugsartAnlage}, {bezugsnummer}, {dokumentTyp}, {verzeichnisId}, {offset}, {count}, {searchterm})", nameof(SearchDateienByVerzeichnisIdAsync), bezugsart, bezugsartAnlage, bezugsnummer, dokumentTyp, verzeichnisId, offset, count, searchterm);

        return LoadDateienByVerzeichnisIdAsync(bezugsart, bezugsartAnlage, bezugsnummer, dokumentTyp, verzeichnisId, offset, count, searchterm);
    }
}
