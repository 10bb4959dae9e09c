// Goes with the SQL Server stand-in (stubs/SqlServer), which starts with empty databases: it gives the sample databases
// their tables from the program's own model, through EF Core's SQL Server DDL: AlvedorContext's CreateTables with the
// mandanten settings and bnContrl.ini (WartungV2) of a PathBnWin folder (less the tables that no database family holds), and the article model (003) in the database
// ALVEDOR_Artikel on the server of the Katalogssteuerdatei family. The identity tables are made by the program at start.
// With a second argument also the table ArchivDateiBlob (the archive's files, which only raw SQL of 004 names: ArchivUploadService,
// RevisionService, ThumbnailService) in that yearly archive database on the server of the Archivdaten family; in an installation
// the main ALVEDOR system makes those databases. The ARCHIVE row (Attribut 0, Pfad SQL:|server|database||user|pw) makes it the active one.
// Run (stand-in started): dotnet run --project stubs/SqlServerSchema -- [PathBnWin, default 006_AlvedorApi/sample/bnwin] [archive database, e.g. ALV_Archiv2026]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alvedor.Api.Model;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Models.Artikel;
using Alvedor.Api.Shared;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace SqlServerSchema;

public static class Program
{
    public const string ArtikelDatabase = "ALVEDOR_Artikel";

    // Die Spalten und Typen, die 004's SQL (Parameter über AddWithValue) schreibt und liest; CheckHash: MD5 als 32 Hex-Ziffern
    public const string ArchivDateiBlob = """
        CREATE TABLE [dbo].[ArchivDateiBlob] (
            [fkArchivFilesRevision] int NOT NULL CONSTRAINT [PK_ArchivDateiBlob] PRIMARY KEY,
            [fkArchive] int NOT NULL,
            [Datei] varbinary(max) NOT NULL,
            [DateiGuid] uniqueidentifier NOT NULL,
            [ErstelltVon] nvarchar(50) NULL,
            [ErstelltAm] datetime NOT NULL,
            [CheckHash] nvarchar(32) NOT NULL,
            [ServerTime] datetime NOT NULL,
            [Thumbnail] varbinary(max) NULL)
        """;

    public static void Main(string[] args)
    {
        string pathBnWin = args.Length > 0 ? args[0] : Path.Combine("006_AlvedorApi", "sample", "bnwin");
        CreateTables(pathBnWin);
        if (args.Length > 1)
        {
            CreateArchivTable(pathBnWin, args[1]);
        }
    }

    private static ServiceProvider BuildProvider(string pathBnWin)
    {
        bool wartungV2 = new IniHelper().GetIniValue(Path.Combine(pathBnWin, "bnContrl.ini"), "ALVEDOR", "WartungV2") == "1";
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["PathBnWin"] = pathBnWin }).Build();
        return new ServiceCollection()
            .AddLogging()
            .AddSingleton(configuration)
            .AddAlvedorModel(options => options.WartungV2 = wartungV2)
            .BuildServiceProvider();
    }

    /// <summary>Legt ArchivDateiBlob in der Archivdatenbank <paramref name="archivDatabase"/> auf dem Server der Familie Archivdaten an.</summary>
    public static void CreateArchivTable(string pathBnWin, string archivDatabase)
    {
        using ServiceProvider provider = BuildProvider(pathBnWin);
        var helper = provider.GetRequiredService<IDbConnectionStringHelper>();
        string[] pfad = helper.GetDatenbankPfadForDbFamily(DatabaseFamily.Archivdaten).Split('|');
        pfad[2] = archivDatabase;
        using var archiv = new DbContext(new DbContextOptionsBuilder().UseSqlServer(helper.BuildStandardSqlConnectionString(string.Join("|", pfad))).Options);
        if (archiv.GetService<IRelationalDatabaseCreator>().HasTables())
        {
            Console.WriteLine($"{archivDatabase} tables exist already");
            return;
        }

        archiv.Database.ExecuteSqlRaw(ArchivDateiBlob);
        Console.WriteLine($"{archivDatabase}: ArchivDateiBlob created");
    }

    public static void CreateTables(string pathBnWin)
    {
        using ServiceProvider provider = BuildProvider(pathBnWin);
        using IServiceScope scope = provider.CreateScope();

        var helper = scope.ServiceProvider.GetRequiredService<IDbConnectionStringHelper>();
        var context = (DbContext)scope.ServiceProvider.GetRequiredService<IAlvedorContext>();
        var creator = context.GetService<IRelationalDatabaseCreator>();
        if (creator.HasTables())
        {
            Console.WriteLine("ALVEDOR tables exist already");
        }
        else
        {
            // CreateTables, ohne die Tabellen, die DbConnectionStringHelper keiner Datenbankfamilie zuordnet (keine Datenbank, kein [Datenbank]..Name)
            bool Mapped(string table)
            {
                try
                {
                    return helper.GetDbName(table) != null;
                }
                catch (AlvedorServerConfigurationException)
                {
                    Console.WriteLine($"skipped (no database family): {table}");
                    return false;
                }
            }

            IModel model = context.GetService<IDesignTimeModel>().Model;
            var operations = context.GetService<IMigrationsModelDiffer>().GetDifferences(null, model.GetRelationalModel())
                .Where(o => o switch
                {
                    CreateTableOperation table => Mapped(table.Name),
                    CreateIndexOperation index => Mapped(index.Table),
                    AddForeignKeyOperation key => Mapped(key.Table) && Mapped(key.PrincipalTable),
                    _ => true
                })
                .ToList();
            foreach (CreateTableOperation table in operations.OfType<CreateTableOperation>())
            {
                table.ForeignKeys.RemoveAll(key => !Mapped(key.PrincipalTable));
            }

            context.GetService<IMigrationCommandExecutor>().ExecuteNonQuery(
                context.GetService<IMigrationsSqlGenerator>().Generate(operations, model), context.GetService<IRelationalConnection>());
            Console.WriteLine("ALVEDOR tables created");
        }

        string[] pfad = helper.GetDatenbankPfadForDbFamily(DatabaseFamily.Katalogssteuerdatei).Split('|');
        pfad[2] = ArtikelDatabase;
        using var artikel = new ArtikelDbContext(new DbContextOptionsBuilder<ArtikelDbContext>().UseSqlServer(helper.BuildStandardSqlConnectionString(string.Join("|", pfad))).Options);
        Console.WriteLine(artikel.Database.EnsureCreated() ? $"{ArtikelDatabase} tables created" : $"{ArtikelDatabase} tables exist already");
    }
}
