/*
 * Reads and maintains text blocks and the directory tree they sit in, limited to directories that
 * belong to the logged-in user or to no user. Directory reads run a raw recursive SQL query built
 * by GetVerknuepfteVerzeichnisseSqlQuery, with the login abbreviation bound as @benutzerId.
 * Text-block reads use LINQ with AutoMapper projection. Each save or delete method first demands a
 * right at Schreiben or Loeschen level through the rights service, then validates its input, then
 * changes the database through the shared context. Directory keys follow a dotted scheme in which
 * a child's full key is the parent's full key, a dot and the child's own key. Id 0 marks the root
 * parent.
 */
using System.Transactions;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Service.AutoMapper.Contracts;
using Alvedor.Api.Service.Dto.Textbaustein;
using Alvedor.Api.Service.Extensions.MappingExpressionExtensions;
using Alvedor.Api.Service.Security.Contracts;
using Alvedor.Api.Service.Services.Contracts;
using Alvedor.Api.Service.Services.Textbausteinverwaltung.Contracts;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Service.Services.Textbausteinverwaltung;

public class TextbausteinService : ITextbausteinService
{
    private readonly IAlvedorContext _ctx;
    private readonly ILogger<TextbausteinService> _logger;
    private readonly IMapperConfigurationFactory _mapperConfigurationFactory;
    private readonly IBenutzerContext _benutzerContext;
    private readonly IRechtService _rechtService;
    private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
    private readonly IRtfHelper _rtfHelper;
    /// <summary>
    /// ParentId value of top-level directories. It is refused as a delete target, and passing it as
    /// a parent skips the parent-existence check.
    /// </summary>
    private const int RootParentVerzeichnisId = 0;

    public TextbausteinService(IAlvedorContext ctx, ILogger<TextbausteinService> logger, IMapperConfigurationFactory mapperConfigurationFactory, IBenutzerContext benutzerContext, IRechtService rechtService, IDbConnectionStringHelper dbConnectionStringHelper, IRtfHelper rtfHelper)
    {
        _ctx = ctx;
        _logger = logger;
        _mapperConfigurationFactory = mapperConfigurationFactory;
        _benutzerContext = benutzerContext;
        _rechtService = rechtService;
        _dbConnectionStringHelper = dbConnectionStringHelper;
        _rtfHelper = rtfHelper;
    }


    /// <summary>
    /// Liefert die Verzeichnisse der obersten Ebene, die dem angemeldeten Benutzer zugeordnet sind.
    /// </summary>
    public async Task<IEnumerable<DtoTextbausteinVerzeichnis>> LoadVerzeichnisAsync()
    {
        _logger.LogTrace("{Method} ()", nameof(LoadVerzeichnisAsync));
        
        // A mapping configuration is built on every call, holding only the directory mapping.
        IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            cfg.MapTextbausteinVerzeichnis();
        });
        // The query is rooted at 0, so the database returns the whole visible tree. The rows are
        // then filtered in memory to top-level entries, meaning ParentId null or 0.
        List<KategorienVerzeichnisStrukturTextbausteine> alleVerzeichnisse = (await _ctx.KategorienVerzeichnisStrukturTextbausteine
            .FromSqlRaw(GetAlleVerzeichnisseSqlQuery(), CreateBenutzerIdParameter(_benutzerContext.Anmeldekuerzel))
            .ToListAsync()).Where(o => o.ParentId == null || o.ParentId == RootParentVerzeichnisId).ToList();

        return mapper.CreateMapper().Map<List<KategorienVerzeichnisStrukturTextbausteine>, List<DtoTextbausteinVerzeichnis>>(alleVerzeichnisse).ToList();
    }

    /// <summary>
    /// Liefert alle Textbausteine die im uebergebenen Verzeichnis enthalten sind.
    /// </summary>
    /// <param name="verzeichnisId">Die Id des Verzeichnisses</param>
    /// <param name="datumAenderungenAb">Bei gesetztem Datum werden nur Aenderungen geliefert die ab diesem Datum vorgenommen wurden.</param>
    /// <returns>Liste von Textbausteinen.</returns>
    public async Task<IEnumerable<DtoTextbaustein>> LoadTextbausteineInVerzeichnisAsync(int[] verzeichnisId, DateTime? datumAenderungenAb = null)
    {
        _logger.LogTrace("{Method} ({verzeichnisId})", nameof(LoadTextbausteineInVerzeichnisAsync), verzeichnisId);
        
        IConfigurationProvider mapper = _mapperConfigurationFactory.Create(cfg =>
        {
            // The text-block mapping receives the current login abbreviation and the RTF helper,
            // so the projected result depends on who is logged in.
            cfg.MapTextbaustein(_benutzerContext.Anmeldekuerzel, _rtfHelper); 
        });

        // Keeps rows whose directory is in the array; an empty array yields an empty list. When a
        // date is given, only its day counts: for example, 15:30 on a given day admits every row
        // edited or created from 00:00 of that day. A null date admits all rows.
        return await _ctx.Textbausteine
            .Where(x => x.VerzeichnisId != null && verzeichnisId.Contains((int) x.VerzeichnisId))
            .Where(x => datumAenderungenAb == null
                        || x.EditDate >= datumAenderungenAb.Value.Date
                        || x.CreateDate >= datumAenderungenAb.Value.Date)
            .ProjectTo<DtoTextbaustein>(mapper)
            .ToListAsync();
    }
    
    /// <summary>
    /// Diese Funktion speichert ein Textbausteinverzeichnis in die Struktur Tabelle.
    /// </summary>
    /// <param name="textbausteinVerzeichnis">Das zu speichernde TextbausteinVerzeichnis</param>
    /// <param name="parentVerzeichnisId">Die Id des Verzeichnisses das dem neuen Verzeichnis uebergeordnet sein soll. 0 wenn kein Parent vorhanden ist.</param>
    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    public async Task<int> SaveTextbausteinVerzeichnisAsync(DtoTextbausteinVerzeichnisBase textbausteinVerzeichnis, int parentVerzeichnisId = 0)
    {
        _logger.LogTrace("{Method} ({textbausteinVerzeichnis})", nameof(SaveTextbausteinVerzeichnisAsync), textbausteinVerzeichnis);
        
        // The rights check runs first, so validation and writes happen only after it returns.
        await _rechtService.EnsureZugriffAsync(Recht.Textbausteinverwaltung, RechtLevel.Schreiben);
        
        await EnsureSaveVerzeichnisValid(textbausteinVerzeichnis, parentVerzeichnisId);
        
        // Acts as an upsert. An Id that matches an existing IdVz updates that row; otherwise a new
        // row is added. The returned IdVz is read after saving, so for a new row it holds the
        // value set on the entity by the save.
        KategorienVerzeichnisStrukturTextbausteine? stub = await _ctx.KategorienVerzeichnisStrukturTextbausteine.FirstOrDefaultAsync(t => t.IdVz == textbausteinVerzeichnis.Id);

        if (stub == null)
        {
            stub = new KategorienVerzeichnisStrukturTextbausteine();
            _ctx.KategorienVerzeichnisStrukturTextbausteine.Add(stub);
        }

        stub.BenutzerId = textbausteinVerzeichnis.BenutzerId;
        stub.KategorieBez = textbausteinVerzeichnis.KategorieBezeichnung;
        stub.KategorieKeyGes = textbausteinVerzeichnis.KategorieKeyGesamt;
        stub.KategorieKey = textbausteinVerzeichnis.KategorieKey;
        // ParentId is always overwritten, so updating a directory without passing a parent moves
        // it to the root (0).
        stub.ParentId = parentVerzeichnisId;

        await _ctx.SaveChangesAsync();
        return stub.IdVz;
    }
    
    /// <summary>
    /// Diese Funktion speichert ein Textbaustein in die Datenbank. Zum update wird der TextKey benoetigt / zum insert des Encode.TextKey
    /// </summary>
    /// <param name="textbaustein">Der zu speichernde Textbaustein</param>
    /// <returns>Den dazugehoerigen Key</returns>
    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    public async Task<string> SaveTextbausteinAsync(DtoTextbaustein textbaustein)
    {
        _logger.LogTrace("{Method} ({textbaustein})", nameof(SaveTextbausteinAsync), textbaustein);
        
        await _rechtService.EnsureZugriffAsync(Recht.Textbausteinverwaltung, RechtLevel.Schreiben);
        
        await EnsureSaveTextbausteinValidAsync(textbaustein);
        
        // Matches by TextKey equal to the DTO Id. An existing row gets edit stamps and keeps its
        // create stamps; a new row takes its TextKey from the Id and gets create stamps.
        Textbausteine? stub = await _ctx.Textbausteine.FirstOrDefaultAsync(t => t.TextKey == textbaustein.Id);

        if (stub != null)
        {
            stub.EditDate = DateTime.Now;
            stub.EditUser = _benutzerContext.Anmeldekuerzel;
        }
        else
        {
            stub = new Textbausteine
            {
                TextKey = textbaustein.Id,
                CreateDate = DateTime.Now,
                CreateUser = _benutzerContext.Anmeldekuerzel
            };
            _ctx.Textbausteine.Add(stub);
        }

        // Content fields are copied on both the update path and the insert path.
        stub.Beschreibung = textbaustein.Beschreibung;
        stub.Kennung = textbaustein.Kennung;
        stub.Text = textbaustein.Text;
        stub.Vorgangsart = textbaustein.Vorgangsart;
        stub.VerzeichnisId = textbaustein.VerzeichnisId;

        await _ctx.SaveChangesAsync();
        return stub.TextKey;
    }

    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    private async Task EnsureSaveTextbausteinValidAsync(DtoTextbaustein textbaustein)
    {
        if (textbaustein == null)
        {
            throw new AlvedorArgumentException("Der uebergebene Textbaustein darf nicht null sein.");
        }

        // The target directory must exist as a row, otherwise an argument exception is thrown
        // before any change.
        if (await _ctx.KategorienVerzeichnisStrukturTextbausteine.CountAsync(v => v.IdVz == textbaustein.VerzeichnisId) == 0)
        {
            throw new AlvedorArgumentException("Das angegebene Verzeichnis fuer diesen Textbaustein existiert nicht.");
        }
    }

    /// <summary>
    /// Loescht ein Verzeichnis, dessen Unterverzeichnisse und die darin enthaltenen Textbausteine.
    /// </summary>
    /// <param name="verzeichnisId">Das zu loeschende Verzeichnis</param>
    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    public async Task DeleteTextbausteinVerzeichnisAsync(int verzeichnisId)
    {
        _logger.LogTrace("{Method} ({verzeichnisId})", nameof(DeleteTextbausteinVerzeichnisAsync), verzeichnisId);
        
        await _rechtService.EnsureZugriffAsync(Recht.Textbausteinverwaltung, RechtLevel.Loeschen);

        // The root id is refused before any query runs.
        if (verzeichnisId == RootParentVerzeichnisId)
        {
            throw new AlvedorInvalidOperationException("Rootparentverzeichnis kann nicht geloescht werden.");
        }

        // The recursive query, rooted at verzeichnisId, returns that directory and all its
        // descendants that are visible to the user. An empty result means the directory does not
        // exist or is not visible, which raises a data exception.
        List<KategorienVerzeichnisStrukturTextbausteine> verzeichnisseAusCte = await _ctx.KategorienVerzeichnisStrukturTextbausteine
            .FromSqlRaw(GetVerknuepfteVerzeichnisseSqlQuery(verzeichnisId), CreateBenutzerIdParameter(_benutzerContext.Anmeldekuerzel))
            .ToListAsync();

        if (verzeichnisseAusCte.Count == 0)
        {
            throw new AlvedorDataException("Das angegebene Verzeichnis existiert nicht.");
        }
        
        using CommittableTransaction transaction = _ctx.OpenSerializableTransaction();

        // Text blocks in the collected directories are deleted first, directly in the database and
        // without the change tracker, and the directory rows are deleted afterwards.
        await _ctx.Textbausteine
            .Where(t => t.VerzeichnisId != null && verzeichnisseAusCte.Select(item => item.IdVz).Contains((int) t.VerzeichnisId))
            .ExecuteDeleteAsync();

        await _ctx.KategorienVerzeichnisStrukturTextbausteine
            .Where(item => verzeichnisseAusCte.Contains(item))
            .ExecuteDeleteAsync();

        await _ctx.SaveChangesAsync();
        // Only this Commit makes the two deletes permanent.
        transaction.Commit();
    }

    /// <summary>
    /// Loescht einen Textbaustein aus der Datenbank.
    /// </summary>
    /// <param name="textbausteinId">Der zu löschende Textbaustein</param>
    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    public async Task DeleteTextbausteinAsync(string textbausteinId)
    {
        _logger.LogTrace("{Method} ({textbausteinId})", nameof(DeleteTextbausteinAsync), textbausteinId);
        
        await _rechtService.EnsureZugriffAsync(Recht.Textbausteinverwaltung, RechtLevel.Loeschen);

        // Looks the block up by TextKey. A missing key raises a data exception that names the key;
        // otherwise the row is removed through the context's DeleteAsync.
        Textbausteine? baustein = await _ctx.Textbausteine.Where(t => t.TextKey == textbausteinId).FirstOrDefaultAsync();

        if (baustein == null)
        {
            throw new AlvedorDataException($"Der Textbaustein mit dem TextKey {textbausteinId} konnte nicht gefunden werden.");
        }

        await _ctx.DeleteAsync(baustein);
    }

    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    private async Task EnsureSaveVerzeichnisValid(DtoTextbausteinVerzeichnisBase textbausteinVerzeichnis, int parentVerzeichnisId)
    {
        _logger.LogTrace("{Method} ({textbausteinVerzeichnis},{parentVerzeichnisId})", nameof(EnsureSaveVerzeichnisValid), textbausteinVerzeichnis, parentVerzeichnisId);

        if(textbausteinVerzeichnis == null)
        {
            throw new AlvedorArgumentException("Der übergebene Textbaustein darf nicht null sein.");
        }
        // KategorieKey may have at most 3 characters and KategorieKeyGesamt at most 255. A null
        // key passes, because ?.Length yields null and the comparison with null is false.
        if(textbausteinVerzeichnis.KategorieKey?.Length > 3)
        {
            throw new AlvedorInvalidOperationException("Der übergebene Textbaustein darf im Key 3 Zeichen nicht ueberschreiten");
        }
        if(textbausteinVerzeichnis.KategorieKeyGesamt?.Length > 255)
        {
            throw new AlvedorInvalidOperationException("Der übergebene Textbaustein darf im gesamten Key 255 Zeichen nicht ueberschreiten");
        }
        // A non-root parent must already exist as a row.
        if (parentVerzeichnisId != RootParentVerzeichnisId && await _ctx.KategorienVerzeichnisStrukturTextbausteine.CountAsync(v => v.IdVz == parentVerzeichnisId) == 0)
        {
            throw new AlvedorDataException("Das angegebene Parentverzeichnis fuer dieses Unterverzeichnis existiert nicht.");
        }

        // Key-scheme validation runs last, after the length and parent checks have passed.
        await EnsureKeyValideAsync(parentVerzeichnisId, textbausteinVerzeichnis.KategorieKey, textbausteinVerzeichnis.KategorieKeyGesamt);
    }

    [Obsolete("Funktion fuer eventuell spaetere Anforderung")]
    private async Task EnsureKeyValideAsync(int? parentId, string kategorieKeyNeu, string kategorieKeyGesamtNeu)
    {
        _logger.LogTrace("{Method} ({parentId}, {kategorieKeyNeu}, {kategorieKeyGesamtNeu})", nameof(EnsureKeyValideAsync), parentId, kategorieKeyNeu, kategorieKeyGesamtNeu);
        
        // Builds the expected full key. At the root it is the key itself; otherwise it is the
        // parent's KategorieKeyGes, a dot and the key. For example, parent "A.B" with key "C"
        // gives "A.B.C".
        string parentKey = parentId == RootParentVerzeichnisId
            ? kategorieKeyNeu
            : (await _ctx.KategorienVerzeichnisStrukturTextbausteine.FirstOrDefaultAsync(v => v.IdVz == parentId))?.KategorieKeyGes + "." + kategorieKeyNeu;

        // The comparison ignores case under the current culture, so "a.b.c" matches "A.B.C".
        // parentKey is null only at the root with a null key, and then the check is skipped.
        if (parentKey != null && !parentKey.Equals(kategorieKeyGesamtNeu, StringComparison.CurrentCultureIgnoreCase))
        {
            throw new AlvedorInvalidOperationException($"Der uebergebene KategorieGesamtKey entspricht nicht dem vorgegebenen Schema." + $" KategorieGesamtKey:{kategorieKeyGesamtNeu}, erwartet:{parentKey} ");
        }
    }

    /// <summary>
    /// Erstellt eine Query um alle Verzeichnisse die dem Benutzer im Parameter @benutzerId zugeordnet sind.
    /// </summary>
    /// <returns>SqlqUuery der alle Verzeichnisse für diesen Benutzer zuordnet.</returns>
     private string GetAlleVerzeichnisseSqlQuery()
    {
        // With 0 as the start, the anchor condition becomes ParentID = 0 OR IDVz = 0, which covers
        // every top-level directory.
        return GetVerknuepfteVerzeichnisseSqlQuery(RootParentVerzeichnisId);
    }

    /// <summary>
    /// Erstellt eine Query um alle Verzeichnisse die vom uebergebenen Verzeichnis aus angesprochen werden koennen.
    /// Der Benutzer wird ueber den Parameter @benutzerId uebergeben.
    /// </summary>
    /// <param name="verzeichnisId">VerzeichnisId</param>
    /// <returns>SqlqUuery die alle zugreifbaren Verzeichnisse ausgehend vom uebergebenen Verzeichnis liefert..</returns>
    private string GetVerknuepfteVerzeichnisseSqlQuery(int verzeichnisId)
    {
        // The table-name prefix comes from the helper and is placed directly into the SQL text.
        string verzeichnisDb = _dbConnectionStringHelper.GetDbNameMitStandardSchema("KategorienVerzeichnisStrukturTextbausteine");
        string where = GetVerzeichnisSqlWhere(verzeichnisId);

        // The anchor selects the start directory and its direct children that have no user or the
        // given user. The recursive part adds all their descendants without a user filter, so the
        // final SELECT alone decides visibility at deeper levels. DISTINCT removes direct children
        // that are reached twice, once through the anchor and once through recursion from the
        // start directory. Picture is returned as null, and rows are ordered by idvz.
        return $"""
                WITH struktur as
                               (
                                 SELECT P.IDVz, P.ParentID,P.KategorieKey,P.KategorieKeyGes,P.KategorieBez,P.BenutzerID, null as Picture
                                 FROM {verzeichnisDb}KategorienVerzeichnisStrukturTextbausteine P
                                 WHERE {where} and (BenutzerId is null or BenutzerId in (@benutzerId))
                                
                                 UNION ALL

                                 SELECT P1.IDVz, P1.ParentID,P1.KategorieKey,P1.KategorieKeyGes,P1.KategorieBez,P1.BenutzerID, null as Picture
                                 FROM {verzeichnisDb}KategorienVerzeichnisStrukturTextbausteine P1  
                                 INNER JOIN struktur M
                                 ON M.IDVz = P1.ParentID
                               )
                             SELECT distinct * From struktur
                             where BenutzerId is null or BenutzerId=@benutzerId
                             order by idvz;
                """;
    }

    private static SqlParameter CreateBenutzerIdParameter(string benutzerId)
    {
        // A null abbreviation is sent as DBNull. Then BenutzerId = NULL and IN (NULL) match no
        // row, so only directories without a user are returned.
        return new SqlParameter("@benutzerId", (object?)benutzerId ?? DBNull.Value);
    }
    
    /// <summary>
    /// Erzeugt einen sql where-teil-statement fuer eine sql Where Condition im Verzeichnis.
    /// </summary>
    /// <param name="verzeichnisId">VerzeichnisId oder null (root).</param>
    /// <returns>SqlwhereTeil fertig zum anfuegen an ein Where.</returns>
    private static string GetVerzeichnisSqlWhere(int? verzeichnisId)
    {
        // The id is written into the SQL text as a number; for example, 5 gives " (P.ParentID = 5
        // OR IDVz = 5)". The callers in this class pass an int, so they always get this first
        // branch.
        return verzeichnisId != null
            ? $" (P.ParentID = {verzeichnisId} OR IDVz = {verzeichnisId})"
            : "P.ParentID = 0 ";
    }
}
