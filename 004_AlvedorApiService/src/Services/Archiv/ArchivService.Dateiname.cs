/*
 * Reads the newest revision of one archive file and returns its file name, creation time and size
 * as a tuple, using the logger and database context shared with the rest of the partial archive
 * service.
 */
using System;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Azure.Storage.Blobs;
using Azure.Storage.Blobs.Models;
using Alvedor.Api.Model;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Values.Archiv;
using Alvedor.Api.Service.Dto;
using Alvedor.Api.Service.Dto.Archiv;
using Alvedor.Api.Service.Dto.Artikel;
using Alvedor.Api.Service.Services.Archiv.Contracts;
using Alvedor.ElasticSearch.Library;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Nito.AsyncEx;
using MsgReader.Outlook;
using ICSharpCode.SharpZipLib.Zip;
using PdfSharpCore.Pdf;
using Microsoft.AspNetCore.StaticFiles;

namespace Alvedor.Api.Service.Services.Archiv
{
    internal partial class ArchivService : IArchivService
    {
        async Task<ValueTuple<string, DateTime?, long?>> LoadDateinameLetzeAenderungForFileAsync(int archivefileId)
        {
            _logger.LogTrace("{Method} ({archivefileId})", nameof(LoadDateinameLetzeAenderungForFileAsync), archivefileId);

            // Sorting by revision in descending order puts the newest revision first, so a file
            // with revisions 1, 2 and 3 reports the name, timestamp and size stored with revision
            // 3.
            var q = _ctx.ArchivFilesRevision
                .Where(a => a.ArchivFileId == archivefileId)
                .OrderByDescending(r => r.Revision)
                .Select(ir => new
                {
                    dateiname = ir.Dateiname,
                    letzteAenderung = ir.ErstelltAm,
                    SizeInByte = ir.SizeInByte
                });
            // FirstAsync throws when the file has no revision rows, so callers get an exception
            // rather than an empty tuple.
            var entity = await q.FirstAsync();

            return (entity.dateiname, entity.letzteAenderung, entity.SizeInByte);

        }


    }
}
