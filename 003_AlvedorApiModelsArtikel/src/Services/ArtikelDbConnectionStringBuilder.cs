/*
 * Resolves a catalog name to a SQL Server connection string by finding a Katalog row that lists
 * the name and building the string from that row's Pfad1.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alvedor.Api.Model;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Models.Artikel.Services.Contracts;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Models.Artikel.Services;

internal class ArtikelDbConnectionStringBuilder(
    ILogger<ArtikelDbConnectionStringBuilder> logger,
    IAlvedorContext alvedorContext,
    IDbConnectionStringHelper dbConnectionStringHelper) : IArtikelDbConnectionStringBuilder
{
    public async Task<string> GetConnectionStringAsync(string katalog)
    {
        logger.LogTrace("{Method} ({katalog})", nameof(GetConnectionStringAsync), katalog);
        // Matches the name against any of the ten KatZ columns; without ordering, the database
        // decides which row wins when several match.
        var path = await alvedorContext.Katalog.Where(k =>
                k.KatZ1 == katalog ||
                k.KatZ2 == katalog ||
                k.KatZ3 == katalog ||
                k.KatZ4 == katalog ||
                k.KatZ5 == katalog ||
                k.KatZ6 == katalog ||
                k.KatZ7 == katalog ||
                k.KatZ8 == katalog ||
                k.KatZ9 == katalog ||
                k.KatZ10 == katalog)
            .Select(k => k.Pfad1)
            .FirstOrDefaultAsync();

        // A null or empty path means no matching row, or a row without Pfad1; both are reported as
        // a missing catalog.
        if (string.IsNullOrEmpty(path))
        {
            throw new AlvedorDataException($"Der angeforderte Katalog \"{katalog}\" existiert nicht.");
        }

        return dbConnectionStringHelper.BuildStandardSqlConnectionString(path);
    }
}
