/*
 * Reads sender, recipients, subject, body and send date out of an archived e-mail revision, and
 * runs a full-text archive search whose hits are then filtered through the archive repository with
 * the user's data. The e-mail path checks access, loads the stored stream, writes it to the path
 * held in ContentType, parses it as Outlook MSG or as MIME EML, and then deletes that path's
 * folder. The search path validates the term, takes hit ids from one search service and passes
 * them with offset and count to the repository.
 */
using AutoMapper;
using Alvedor.Api.Dal.Repositories.Archiv.Contracts;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.User;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Model.Values.System;
using Alvedor.Api.Model.Values.Wartungswesen;
using Alvedor.Api.Service.Dto.Allgemein;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Archiv.EmailImport;
using Alvedor.Api.Service.Dto.Benutzerdaten;
using Alvedor.Api.Service.Dto.FTP;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.Api.Service.Services.Authentication.Contracts;
using Alvedor.Api.Service.Services.Benutzerdaten.Contracts;
using Alvedor.Api.Service.Services.FTP;
using Alvedor.Api.Service.Services.System;
using Alvedor.Api.Shared.Dto.Recht;
using Alvedor.Api.Shared.Models.Entities.Recht;
using Alvedor.Api.Web.Interfaces;
using Alvedor.ElasticSearch.Library.Model.Dto.Documents;
using Alvedor.ElasticSearch.Library.Model.Dto.Suchergebnis;
using Alvedor.ElasticSearch.Library.Services.Contracts;
using Microsoft.Extensions.Logging;
using MsgReader.Mime;
using MsgReader.Mime.Header;
using MsgReader.Outlook;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading.Tasks;

namespace Alvedor.Api.Service.Services.Archiv;

internal partial class ArchivService 
  : IArchivService
{
  public async Task<DtoArchivDateiEmailMetaDaten> LoadDateiEmailMetaDatenAsync(int revisionId)
  {
    _logger.LogTrace("{Method} ({revisionId})", nameof(LoadDateiEmailMetaDatenAsync), revisionId);

    await EnsureArchiveFileExistsAndEnsureAccessAsync(revisionId);
    Dto.Allgemein.DtoImage? archivdatei = await LoadStreamFileAsync(revisionId);
    // A revision without stored content returns a DTO with every field unset instead of an error.
    if(archivdatei.Bild == null)
    {
      return new DtoArchivDateiEmailMetaDaten();
    }

    await using MemoryStream memoryStream = archivdatei.Bild;
    // The whole stream is copied into a byte array because both mail readers here parse from a
    // file path rather than from the stream.
    byte[] buffer = new byte[archivdatei.Bild.Length];
    await archivdatei.Bild.ReadAsync(buffer, 0, buffer.Length);

    // save to disk
    string tempFolderPath = Path.GetDirectoryName(archivdatei.ContentType);
    // The using block closes the file before either reader opens the same path.
    await using (FileStream fileStream = new(archivdatei.ContentType, FileMode.Create, FileAccess.ReadWrite))
    {
      await fileStream.WriteAsync(buffer);
    }

    // read email
    DtoArchivDateiEmailMetaDaten result;
    // The extension test ignores case, so ".MSG" also takes the Outlook path; any other ending is
    // parsed as EML.
    if (archivdatei.ContentType.EndsWith(".msg", StringComparison.CurrentCultureIgnoreCase))
    {
      using (Storage.Message msgFile = new(archivdatei.ContentType, FileAccess.Read))
      {
        result = new DtoArchivDateiEmailMetaDaten
        {
          An = msgFile.GetEmailRecipients(RecipientType.To),
          Von = msgFile.GetEmailSender(),
          Betreff = msgFile.Subject,
          Text = msgFile.BodyText,
          Versanddatum = msgFile.SentOn?.DateTime
        };
      }
    }
    else
    {
      // read eml format
      Message emlMessage = Message.Load(new FileInfo(archivdatei.ContentType));
      result = new();
      if (emlMessage.Headers?.To != null)
      {
        foreach (RfcMailAddress toMail in emlMessage.Headers.To)
        {
          // An starts as null and null plus a string yields that string, so two recipients give
          // "first;second;" with a trailing separator.
          result.An += toMail.Address + ";";
        }
      }

      if (emlMessage.Headers?.From != null)
      {
        result.Von = emlMessage.Headers.From.MailAddress.Address;
      }

      if (emlMessage.Headers != null)
      {
        result.Betreff = emlMessage.Headers.Subject;
      }

      if (emlMessage.TextBody != null)
      {
        result.Text = emlMessage.TextBody.GetBodyAsText();
      }

      if (emlMessage.Headers?.DateSent != null)
      {
        result.Versanddatum = emlMessage.Headers.DateSent.DateTime;
      }
    }

    // GetDirectoryName gives null or empty for a bare file name, and then nothing is deleted;
    // otherwise the folder and all its contents are removed recursively.
    if (!string.IsNullOrEmpty(tempFolderPath))
    {
      Directory.Delete(tempFolderPath, true);
    }

    return result;
  }


  public async Task<IEnumerable<DtoArchivEintrag>> SucheNachArchiveintragAsync(
    string dokumentTyp,
    Bezugsart? bezugsart,
    Anlagenart? bezugsartAnlage,
    string? bezugsnummer,
    int verzeichnisId,
    int offset,
    int count,
    string? searchterm)
  {
    _logger.LogTrace("{Method} ({dokumentTyp}, {bezugsart}, {bezugsartAnlage}, {bezugsnummer}, {verzeichnisId}, {offset}, {count}, {searchterm})", nameof(SucheNachArchiveintragAsync), dokumentTyp, bezugsart, bezugsartAnlage, bezugsnummer, verzeichnisId, offset, count, searchterm);
    DtoUserBenutzerdaten userBenutzerdaten = await _userService.LoadUserDatenAsync(_userProvider.UserId);

    if (searchterm == null)
    {
      // Null is rejected separately from blank input, which the next check handles.
      throw new InvalidOperationException("Der Suchbegriff darf nicht null sein.");
    }

    // Check if the search term is empty or consists only of special characters
    if (string.IsNullOrWhiteSpace(searchterm) || searchterm.All(c => !char.IsLetterOrDigit(c)))
    {
      // A term such as "--!" is rejected, while "a-" passes because a single letter or digit is
      // enough.
      throw new InvalidOperationException("Bitte geben Sie mindestens ein Wortzeichen ein.");
    }

    // Elasticsearch
    ISearchService? searchService = _sqlContext.Database.IsNpgsql() ? _searchServices.Single(x => x.IsConfigured) : _searchServices.Single(x => x.IsConfigured && !x.IsPostgres);
    // Single throws unless exactly one service matches: on PostgreSQL any configured service
    // qualifies, otherwise only configured non-Postgres ones. count limits how many hits are
    // requested.
    DtoSuchergebnisContainer<DtoArchiv>? esResults = await searchService.SeacheDocumentsAsync<DtoArchiv>(dokumentTyp, bezugsnummer, searchterm, count);

    if (esResults.Suchergebnisse.Length == 0)
    {
      // No hits means the repository and user lookups below are skipped.
      return Enumerable.Empty<DtoArchivEintrag>();
    }

    IAuthKundenkontaktRepository kundenKonktakteRepo = _repositoryCollection.AuthKundenkontaktRepository;
    // Customer ids linked to the user's contact are passed to the repository alongside the contact
    // number.
    IEnumerable<int> kundenIds = await kundenKonktakteRepo.GetKundenIdsFromKundenkontaktAsync(userBenutzerdaten.KundenkontaktNr);
    ArchivbereichEntity archivbereich = _mapper.Map<ArchivbereichEntity>(userBenutzerdaten.ArchivBereich);

    IArchivRepository archiveRepository = _repositoryCollection.ArchivRepository;
    // Only ids returned by the search are requested, together with the user's mandant, protection
    // level, branch, contact, customers, language and archive area, plus offset and count.
    List<ArchivHeader> archiveeintraege = await archiveRepository.SucheNachArchiveintragAsync(
      searchService.IsPostgres,
      _userProvider.MandantId,
      (int)userBenutzerdaten.Protektor,
      userBenutzerdaten.FilialenNr,
      userBenutzerdaten.KundenkontaktNr,
      kundenIds,
      userBenutzerdaten.SprachenId,
      archivbereich,
      offset,
      count,
      esResults.Suchergebnisse.Select(x => x.Id).ToArray());

    DtoGrunddatenTransfer<DtoArchivEinstellungen> cachedArchiveinstellungen = await GetCachedArchiveinstellungenAsync();

    // The status string joins three storage fields and an entry counts as valid only if it holds
    // no 'E'. The file type comes from the extension without its dot; a missing name, no extension
    // or a value not matching ArchivDateiTyp falls back to Tbd.
    return _mapper.Map<IEnumerable<DtoArchivEintrag>>(archiveeintraege, archiv => archiv
      .WithArchivsystemStatusInfosAccessor(x => x.ArchivdateiSpeicherung + x.ArchivSummeReferenzen + x.ArchivverzeichnisSpeicherung)
      .ForLinkBauen()
      .WithArchivsystemStatusInfosValidator(x => !x.Contains('E'))
      .WithUserBenutzerdaten(userBenutzerdaten)
      .WithEinstellungen(cachedArchiveinstellungen.Result)
      .WithPartnerAccessor(z => z.Partner)
      .ForPreview()
      .WithPfadAccessor(z => z.ArchiveArchiverzeichnis!.Pfad)
      .WithFileType<DtoArchivEintrag>(file => Enum.TryParse(Path.GetExtension(file.Dateiname)?.TrimStart('.'), out ArchivDateiTyp fileType) ? fileType : ArchivDateiTyp.Tbd));
  }

}
