/*
 * Moves attachments of mobile fitter assembly orders between the assembly order journal and Azure
 * exchange containers. Export reads one stored Base64 item with Dapper over its own SQL connection
 * and uploads the decoded bytes to a container. Both imports resolve the order number to its
 * journal id, download the named file from a container and store it Base64-encoded as a new
 * MontJournBase64Items row. Signature import runs replace-and-insert in a serializable
 * transaction; for the two signature kinds it also adds a logbook entry, and for customer
 * signatures the signer name. UploadFileStream and DownloadFileAsync come from the base class.
 */
using Dapper;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Dto.Azure;
using Alvedor.Api.Service.Dto.MobilerMonteur;
using Alvedor.Api.Service.Extensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.AzureConnect;
using Alvedor.Api.Service.Services.AzureConnect.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.MobilerMonteur.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System.Transactions;

namespace Alvedor.Api.Service.Services.MobilerMonteur;

/// <summary>
///     Azure Exchange Ab
/// </summary>
internal class AzureExchangeMobilerMonteurService : AzureExchangeBaseService, IAzureExchangeMobilerMonteurService
{
    /// <summary>
    /// Context used for the order lookup, the attachment inserts, the signer name update and the
    /// signature transaction; export does not use it and queries the journal database directly.
    /// </summary>
    private readonly IAlvedorContext _ctx;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IMobilerMonteurLogbuchService _mobilerMonteurLogbuchService;
    private readonly IMobilerMonteurAnhangService _mobilerMonteurAnhangService;
    private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
    private readonly IAzureExchangeFilenameService _azureExchangeFilenameService;

    /// <summary>
    ///     Initializes a new instance of the <see cref="AzureExchangeMobilerMonteurService" /> class.
    /// </summary>
    /// <param name="logger">The logger.</param>
    /// <param name="ctx">The context.</param>
    /// <param name="azureConnectionStringService">The azure connection string service.</param>
    /// <param name="azureServiceClientFactory">The azure service client factory.</param>
    /// <param name="cultureService">The culture service.</param>
    /// <param name="benutzerContext">The benutzer context.</param>
    /// <param name="contentTypeProvider">The content type provider.</param>
    /// <param name="mobilerMonteurLogbuchService">The mobiler monteur logbuch service.</param>
    /// <param name="mobilerMonteurAnhangService">The mobiler monteur anhang service.</param>
    /// <param name="archivFilenameHelper">The archiv filename helper.</param>
    /// <param name="dbConnectionStringHelper">The DB connection string helper.</param>
    /// <param name="azureExchangeFilenameService">The azure exchange filename service.</param>
    public AzureExchangeMobilerMonteurService(ILogger<AzureExchangeMobilerMonteurService> logger,
        IAlvedorContext ctx,
        IAzureConnectionStringService azureConnectionStringService,
        IAzureServiceClientFactory azureServiceClientFactory,
        ICultureService cultureService,
        IBenutzerContext benutzerContext,
        IContentTypeProvider contentTypeProvider,
        IMobilerMonteurLogbuchService mobilerMonteurLogbuchService,
        IMobilerMonteurAnhangService mobilerMonteurAnhangService,
        IArchivFilenameHelper archivFilenameHelper,
        IDbConnectionStringHelper dbConnectionStringHelper,
        IAzureExchangeFilenameService azureExchangeFilenameService)
        : base(logger, azureConnectionStringService, azureServiceClientFactory, cultureService, contentTypeProvider, archivFilenameHelper)
    {
        _ctx = ctx;
        _benutzerContext = benutzerContext;
        _mobilerMonteurLogbuchService = mobilerMonteurLogbuchService;
        _mobilerMonteurAnhangService = mobilerMonteurAnhangService;
        _dbConnectionStringHelper = dbConnectionStringHelper;
        _azureExchangeFilenameService = azureExchangeFilenameService;
    }

    /// <summary>
    ///     Exports the mobiler monteur anhang.
    /// </summary>
    /// <param name="guid">The unique identifier of the container.</param>
    /// <param name="anhangId">The unique identifier of the attachment.</param>
    public async Task<DtoExportInfo> ExportMobilerMonteurAnhangAsync(Guid guid, int anhangId)
    {
        Logger.LogTrace("{Method} ({guid}, {anhangId})", nameof(ExportMobilerMonteurAnhangAsync), guid, anhangId);

        // Export builds a connection string for the Montageauftragsjournal database family instead
        // of going through _ctx.
        var dbPfad = _dbConnectionStringHelper.GetDatenbankPfadForDbFamily(DatabaseFamily.Montageauftragsjournal);
        var connectionString = _dbConnectionStringHelper.BuildStandardSqlConnectionString(dbPfad);
        await using var connection = new SqlConnection(connectionString);
        // The anonymous object supplies the @ID parameter by property name, so the property must
        // stay named ID to match the SQL text.
        var stub = new
        {
            ID = anhangId
        };
        var itemsBase64 = await connection.QueryFirstAsync<MontJournBase64Items>(
            "select * from dbo.MontJournBase64Items where ID = @ID", stub);

        // An item without Base64 content counts as missing and raises AlvedorDataException naming
        // the requested id.
        if (itemsBase64 == null || string.IsNullOrEmpty(itemsBase64.ItemBase64))
        {
            throw new AlvedorDataException($"Fuer Id \"{anhangId}\" wurde kein Dokument gefunden.");
        }

        // The stored text is decoded back into the file bytes, and the stream is uploaded under
        // the stored filename, so the exported file keeps its journal name.
        var mStream = new MemoryStream(Convert.FromBase64String(itemsBase64.ItemBase64));

        return await UploadFileStream(guid, itemsBase64.ItemDateiname, mStream);
    }

    /// <summary>
    ///     Imports the mobiler monteur anhang.
    /// </summary>
    /// <param name="importInfo">The import information.</param>
    public async Task<int> ImportMobilerMonteurAnhangAsync(DtoImportInfoMobilerMonteurAnhang importInfo)
    {
        Logger.LogTrace("{Method} ({importInfo})", nameof(ImportMobilerMonteurAnhangAsync), importInfo);

        // The filename is validated before any database lookup or download, so a rejected name
        // fails without touching the journal.
        _azureExchangeFilenameService.EnsureFilenameToInsertValid(importInfo.Dateiname);

        var montJournId = await LoadMontJournIdAsync(importInfo.MontageauftragNummer);

        return await InsertAnhangAsync(importInfo, montJournId);
    }

    /// <summary>
    ///     Imports the mobiler monteur unterschrift.
    /// </summary>
    /// <param name="importInfo">The import information.</param>
    public async Task<int> ImportMobilerMonteurUnterschriftAsync(DtoImportInfoMobilerMonteurUnterschrift importInfo)
    {
        Logger.LogTrace("{Method} ({importInfo})", nameof(ImportMobilerMonteurUnterschriftAsync), importInfo);

        // The order is resolved before the transaction opens; an unknown order number throws here
        // and nothing is deleted.
        var montJournId = await LoadMontJournIdAsync(importInfo.MontageauftragNummer);
        using var transaction = _ctx.OpenSerializableTransaction();
        try
        {
            // Existing attachments of the same kind for this order are deleted first. After commit
            // the order holds only the newly imported one; for example, a second customer
            // signature replaces the first.
            await _mobilerMonteurAnhangService.DeleteAnhangArtAsync(montJournId, importInfo.AnhangArt);
            var anhangId = await InsertAnhangAsync(importInfo, montJournId);

            // For kinds other than customer or fitter signature, only the replacement is
            // committed, with no logbook entry or signer name.
            if (importInfo.AnhangArt != AnhangArt.Kundenunterschrift &&
                importInfo.AnhangArt != AnhangArt.Monteurunterschrift)
            {
                transaction.Commit();

                return anhangId;
            }

            await _mobilerMonteurLogbuchService.AddUnterschriftEintragAsync(montJournId,
                importInfo.Zeitpunkt, importInfo.AnhangArt);

            // Only customer signatures carry a signer name; fitter signatures get the logbook
            // entry alone.
            if (importInfo.AnhangArt == AnhangArt.Kundenunterschrift)
            {
                await SaveUnterzeichnerNameAsync(montJournId, importInfo.UnterzeichnerName);
            }

            transaction.Commit();

            return anhangId;
        }
        catch (Exception ex)
        {
            // Any failure rolls back the delete and the insert together, so an existing attachment
            // of that kind survives a failed import. The error is rethrown wrapped, with its
            // message appended.
            transaction.Rollback(ex);

            throw new AlvedorInvalidOperationException("Fehler bei ImportMobilerMonteurUnterschriftAsync: " + ex.Message, ex);
        }
    }

    /* Functions */
    private async Task<int> LoadMontJournIdAsync(string montageauftragNummer)
    {
        Logger.LogTrace("{Method} ({montageauftragNummer})", nameof(LoadMontJournIdAsync), montageauftragNummer);

        // Only the id is projected. FirstOrDefaultAsync yields 0 for an int when no order matches,
        // and with several matches the first returned row is used.
        var montJournId = await _ctx.MontJourn.Where(m => m.Montageauftragsnummer == montageauftragNummer)
                                    .Select(m => m.MontJournId)
                                    .FirstOrDefaultAsync();

        // An id of 0 is therefore treated as an unknown order.
        if (montJournId == 0)
        {
            throw new AlvedorDataException($"Der Montageauftrag \"{montageauftragNummer}\" wurde nicht gefunden.");
        }

        return montJournId;
    }

    private async Task SaveUnterzeichnerNameAsync(int montJournId, string? unterzeichnerName)
    {
        Logger.LogTrace("{Method} ({montJournId}, {unterzeichnerName})", nameof(SaveUnterzeichnerNameAsync), montJournId, unterzeichnerName);

        try
        {
            // The stub carries only the key and is attached as unchanged. Setting Unterzeichner
            // afterwards lets change tracking mark just that column modified, so the update writes
            // the signer name without loading the row. Set before Attach, the name would count as
            // the original value and nothing would be saved.
            var stub = new MontJourn { MontJournId = montJournId };
            _ctx.Attach(stub);
            stub.Unterzeichner = unterzeichnerName;
            await _ctx.SaveChangesAsync();
        }
        catch (DbUpdateException ex)
        {
            // If no row has this id, the update affects no rows, which EF Core reports as
            // DbUpdateConcurrencyException, a DbUpdateException subtype, so that case is wrapped
            // here too.
            throw new AlvedorInvalidOperationException($"Der Unterschriftsname konnte nicht gespeichert werden.", ex);
        }
    }

    private async Task<int> InsertAnhangAsync(DtoImportInfoMobilerMonteurAnhang importInfo, int montJournId)
    {
        Logger.LogTrace("{Method} ({importInfo}, {montJournId})", nameof(InsertAnhangAsync), importInfo, montJournId);

        // The file is copied from the container to a local path; the returned extension is stored
        // as ItemEndung.
        var (filepath, extension) = await DownloadFileAsync(importInfo.ContainerId, importInfo.Dateiname);
        var content = await File.ReadAllBytesAsync(filepath);

        var entity = new MontJournBase64Items
        {
            Art = (int)importInfo.AnhangArt,
            CreateDate = DateTime.Now,
            CreateUser = _benutzerContext.Anmeldekuerzel,
            ItemDateiname = importInfo.Dateiname,
            MontJournId = montJournId,
            ItemEndung = extension,
            ItemBase64 = Convert.ToBase64String(content),
            ItemBeschreibung = importInfo.Beschreibung,
            UebertragungsArt = -1,
            DokumentTyp = string.Empty
        };
        _ctx.MontJournBase64Items.Add(entity);

        try
        {
            await _ctx.SaveChangesAsync();

            // The id is read after saving, when it holds the value generated for the new row; both
            // imports return this value.
            return entity.Id;
        }
        finally
        {
            // The whole directory holding the downloaded file is deleted recursively, whether
            // saving succeeded or failed; by this point the content is already in memory.
            var file = new FileInfo(filepath);
            file.Directory?.Delete(true);
        }
    }
}
