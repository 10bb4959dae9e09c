#nullable enable
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Transactions;
#if !STANDALONE_SERVICES
using Microsoft.AspNetCore.Http;
#endif
using Alvedor.Api.Model.Configuration.Contracts;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Entities.Barverkauf;
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Alvedor.Api.Model.Entities.Geraete;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Hauptlager;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Alvedor.Api.Model.Entities.Artikelverzeichnis;
using Alvedor.Api.Model.Entities.ArtikelSyncMobMontV2;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Preisspiegel;
using Alvedor.Api.Model.Entities.Projekt;
using Alvedor.Api.Model.Entities.Referenzdaten;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.ServiceConsole;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Shared.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Model
{
    internal class AlvedorContext : DbContext, IAlvedorContext
    {
        private readonly IDbConnectionStringHelper _dbConnectionStringHelper;
        private readonly IWartungServiceV2 _wartungV2;
        private readonly ILogger<AlvedorContext>? _logger;
        private readonly IAlvedorConnectionInterceptor? _connectionInterceptor;

        public AlvedorContext(DbContextOptions<AlvedorContext> options, IDbConnectionStringHelper dbConnectionStringHelper, IWartungServiceV2 wartungV2, ILogger<AlvedorContext>? logger = null, IAlvedorConnectionInterceptor? connectionInterceptor = null) : base(options)
        {
            _dbConnectionStringHelper = dbConnectionStringHelper;
            _wartungV2 = wartungV2;
            _logger = logger;
            _connectionInterceptor = connectionInterceptor;
        }

        public DbSet<Taetigkeit> Taetigkeiten { get; set; } = null!;
        public DbSet<AdrAdressen> AdrAdressen { get; set; } = null!;
        public DbSet<AdrAnreden> AdrAnreden { get; set; } = null!;
        public DbSet<AdrBanken> AdrBanken { get; set; } = null!;
        public DbSet<AdrBriefAnreden> AdrBriefAnreden { get; set; } = null!;
        public DbSet<AdrKontakte> AdrKontakte { get; set; } = null!;
        public DbSet<AdrOrte> AdrOrte { get; set; } = null!;
        public DbSet<AdrSelekts> AdrSelekts { get; set; } = null!;
        public DbSet<AdrTextRecherche> AdrTextRecherche { get; set; } = null!;
        public DbSet<WflowAdressen> WflowAdressen { get; set; } = null!;
        public DbSet<WflowHilfreich> WflowHilfreich { get; set; } = null!;
        public DbSet<WflowAktivitaeten> WflowAktivitaeten { get; set; } = null!;
        public DbSet<WflowArten> WflowArten { get; set; } = null!;
        public DbSet<WflowInfos> WflowInfos { get; set; } = null!;
        public DbSet<WflowPrioritaeten> WflowPrioritaeten { get; set; } = null!;
        public DbSet<WflowUsers> WflowUsers { get; set; } = null!;
        public DbSet<WflowVerknuepfungen> WflowVerknuepfungen { get; set; } = null!;
        public DbSet<WflowVerknuepfungAktivitaeten> WflowVerknuepfungAktivitaeten { get; set; } = null!;
        public DbSet<Archive> Archive { get; set; } = null!;
        public DbSet<ArchivFiles> ArchivFiles { get; set; } = null!;
        public DbSet<ArchivFilesRevision> ArchivFilesRevision { get; set; } = null!;
        public DbSet<ArchivHeader> ArchivHeader { get; set; } = null!;
        public DbSet<ArchivRelations> ArchivRelations { get; set; } = null!;
        public DbSet<ArchivVerzeichnis> ArchivVerzeichnis { get; set; } = null!;
        public DbSet<ArchivVerzeichnisLink> ArchivVerzeichnisLink { get; set; } = null!;
        public DbSet<KbuBelege> KbuBelege { get; set; } = null!;
        public DbSet<KbuBuchungen> KbuBuchungen { get; set; } = null!;
        public DbSet<Bestellung> Bestellung { get; set; } = null!;
        public DbSet<BestellungRegie> BestellungRegie { get; set; } = null!;
        public DbSet<BestellungWartungAuftragV2> BestellungWartungAuftragV2 { get; set; } = null!;
        public DbSet<BestellungProjekt> BestellungProjekt { get; set; } = null!;
        public DbSet<BestellPos> BestellPos { get; set; } = null!;
        public DbSet<RohstoffNotierungen> RohstoffNotierungen { get; set; } = null!;
        public DbSet<Lieferung> Lieferung { get; set; } = null!;
        public DbSet<RebBuchung> RebBuchung { get; set; } = null!;
        public DbSet<RebEinRechnung> RebEinRechnung { get; set; } = null!;
        public DbSet<RebZahlung> RebZahlung { get; set; } = null!;
        public DbSet<GumvGeraetegruppen> GumvGeraetegruppen { get; set; } = null!;
        public DbSet<GumvStammdaten> GumvStammdaten { get; set; } = null!;
        public DbSet<GrdFelde> GrdFelde { get; set; } = null!;
        public DbSet<KategorienVerzeichnisStruktur> KategorienVerzeichnisStruktur { get; set; } = null!;
        public DbSet<Textbausteine> Textbausteine { get; set; } = null!;
        public DbSet<KategorienVerzeichnisStrukturTextbausteine> KategorienVerzeichnisStrukturTextbausteine { get; set; } = null!;
        public DbSet<HptlLagerorte> HptlLagerorte { get; set; } = null!;
        public DbSet<HptlLagerArtikelQualifikation> HptlLagerArtikelQualifikation { get; set; } = null!;
        public DbSet<HptlLagerArtikelQuantifikation> HptlLagerArtikelQuantifikation { get; set; } = null!;
        public DbSet<HptlEinstellungen> HptlEinstellungen { get; set; } = null!;
        public DbSet<BuchungsAutomatXml> BuchungsAutomatXml { get; set; } = null!;
        public DbSet<Angebot> Angebot { get; set; } = null!;
        public DbSet<ErlGrp> ErlGrp { get; set; } = null!;
        public DbSet<ExtRechBelegeingang> ExtRechBelegeingang { get; set; } = null!;
        public DbSet<ExtRechBelegeingangPos> ExtRechBelegeingangPos { get; set; } = null!;
        public DbSet<Rechnung> Rechnung { get; set; } = null!;
        public DbSet<MontJourn> MontJourn { get; set; } = null!;
        public DbSet<MontJournMonteureStunden> MontJournMonteureStunden { get; set; } = null!;
        public DbSet<MontJournPos> MontJournPos { get; set; } = null!;
        public DbSet<MontJournPosPosition> MontJournPosPosition { get; set; } = null!;
        public DbSet<MontJournPosLager> MontJournPosLager { get; set; } = null!;
        public DbSet<MontJournPosTitel> MontJournPosTitel { get; set; } = null!;
        public DbSet<MontJournPosTextposition> MontJournPosTextposition { get; set; } = null!;
        public DbSet<MontJournPosZuschlag> MontJournPosZuschlag { get; set; } = null!;
        public DbSet<MontJournBase64Items> MontJournBase64Items { get; set; } = null!;
        public DbSet<MontJournMobLog> MontJournMobLog { get; set; } = null!;
        public DbSet<Arbeitszeit> Arbeitszeit { get; set; } = null!;
        public DbSet<ArbeitszeitRegie> ArbeitszeitRegie { get; set; } = null!;
        public DbSet<ArbeitszeitProjekt> ArbeitszeitProjekt { get; set; } = null!;
        public DbSet<ArbeitszeitWartungAnlage> ArbeitszeitWartungAnlage { get; set; } = null!;
        public DbSet<ArbeitszeitWartungAuftrag> ArbeitszeitWartungAuftrag { get; set; } = null!;
        public DbSet<ArbeitszeitWartungAuftragV2> ArbeitszeitWartungAuftragV2 { get; set; } = null!;
        public DbSet<Katalog> Katalog { get; set; } = null!;
        public DbSet<MengenEH> MengenEh { get; set; } = null!;
        public DbSet<ArtVerzeichnisDetails> ArtVerzeichnisDetails { get; set; } = null!;
        public DbSet<ArtVerzeichnisStruktur> ArtVerzeichnisStruktur { get; set; } = null!;
        public DbSet<ArtikelToSyncMobilerMonteurState> ArtikelToSyncMobilerMonteurState { get; set; } = null!;
        public DbSet<Referenzen> Referenzen { get; set; } = null!;
        public DbSet<FeierTage> FeierTage { get; set; } = null!;
        public DbSet<LohnArten> LohnArten { get; set; } = null!;
        public DbSet<MonteurGruppe> MonteurGruppe { get; set; } = null!;
        public DbSet<MonteurGruppePersonal> MonteurGruppePersonal { get; set; } = null!;
        public DbSet<Personal> Personal { get; set; } = null!;
        public DbSet<PersonalBewertung> PersonalBewertung { get; set; } = null!;
        public DbSet<PersonalJahreswerte> PersonalJahreswerte { get; set; } = null!;
        public DbSet<RegelArbeitszeit> RegelArbeitszeit { get; set; } = null!;
        public DbSet<PsProjekt> PsProjekt { get; set; } = null!;
        public DbSet<AufmassPosition> AufmassPosition { get; set; } = null!;
        public DbSet<Projekt> Projekt { get; set; } = null!;
        public DbSet<ProjektAdressen> ProjektAdressen { get; set; } = null!;
        public DbSet<ProjektNachtrag> ProjektNachtrag { get; set; } = null!;
        public DbSet<ProjektStatus> ProjektStatus { get; set; } = null!;
        public DbSet<RegieBase> RegieBase { get; set; } = null!;
        public DbSet<Entities.Regie.Regie> Regie { get; set; } = null!;
        public DbSet<RegieWartung> RegieWartung { get; set; } = null!;
        public DbSet<RegiePos> RegiePos { get; set; } = null!;
        public DbSet<RegieStatus> RegieStatus { get; set; } = null!;
        public DbSet<MontStrgEinstellungen> MontStrgEinstellungen { get; set; } = null!;
        public DbSet<MontStrgPers> MontStrgPers { get; set; } = null!;
        public DbSet<MontStrgTermine> MontStrgTermine { get; set; } = null!;
        public DbSet<MontStrgTerminVerschiebungMm> MontStrgTerminVerschiebungMm { get; set; } = null!;
        public DbSet<AdrAnsprechpartner> AdrAnsprechpartner { get; set; } = null!;
        public DbSet<LogBenutzer> LogBenutzer { get; set; } = null!;
        public DbSet<LogFirmen> LogFirmen { get; set; } = null!;
        public DbSet<LogFirmenZugang> LogFirmenZugang { get; set; } = null!;
        public DbSet<LogGrunddaten> LogGrunddaten { get; set; } = null!;
        public DbSet<LogGruppen> LogGruppen { get; set; } = null!;
        public DbSet<LogRechte> LogRechte { get; set; } = null!;
        public DbSet<LogZugriffe> LogZugriffe { get; set; } = null!;
        public DbSet<LogNotificationRegistrations> LogNotificationRegistrations { get; set; } = null!;
        public DbSet<Position> Position { get; set; } = null!;
        public DbSet<PosMat> PosMat { get; set; } = null!;
        public DbSet<BstLagerBuchung> BstLagerBuchung { get; set; } = null!;
        public DbSet<BstLagerBeleg> BstLagerBeleg { get; set; } = null!;
        public DbSet<SerienNr> SerienNr { get; set; } = null!;
        public DbSet<WartAnlagen> WartAnlagen { get; set; } = null!;
        public DbSet<WartAuftraege> WartAuftraege { get; set; } = null!;
        public DbSet<WartVertraege> WartVertraege { get; set; } = null!;
        public DbSet<WartungAntrittPrioritaet> WartungAntrittPrioritaeten { get; set; } = null!;
        public DbSet<WartungRahmenanlage> WartungRahmenanlagen { get; set; } = null!;
        public DbSet<WartungAnlage> WartungAnlagen { get; set; } = null!;
        public DbSet<WartungSonderpreise> WartungSonderpreise { get; set; } = null!;
        public DbSet<WartungGruppenanlage> WartungGruppenanlagen { get; set; } = null!;
        public DbSet<WartungAnlagenBild> WartungAnlagenBilder { get; set; } = null!;
        public DbSet<WartungGruppenanlagenBild> WartungGruppenanlagenBilder { get; set; } = null!;
        public DbSet<WartungAdresszuordnungen> WartungAdresszuordnungen { get; set; } = null!;
        public DbSet<WartungAdresszuordnungArten> WartungAdresszuordnungArten { get; set; } = null!;
        public DbSet<WartungGeraete> WartungGeraete { get; set; } = null!;
        public DbSet<WartungGeraeteArtikel> WartungGeraeteArtikel { get; set; } = null!;
        public DbSet<WartungGeraeteMasken> WartungGeraeteMasken { get; set; } = null!;
        public DbSet<WartungGeraeteMaskenArtikel> WartungGeraeteMaskenArtikel { get; set; } = null!;
        public DbSet<WartungIntervalle> WartungIntervalle { get; set; } = null!;
        public DbSet<WartungIntervalleGeraete> WartungIntervalleGeraete { get; set; } = null!;
        public DbSet<WartungIntervalleInfotexte> WartungIntervalleInfotexte { get; set; } = null!;
        public DbSet<WartungIntervallVertragsPositionen> WartungIntervallVertragsPositionen { get; set; } = null!;
        public DbSet<WartungBlockartikel> WartungBlockartikel { get; set; } = null!;
        public DbSet<WartungGeraeteEbenen> WartungGeraeteEbenen { get; set; } = null!;
        public DbSet<WartungGeraeteGruppen> WartungGeraeteGruppen { get; set; } = null!;
        public DbSet<WartungMessdaten> WartungMessdaten { get; set; } = null!;
        public DbSet<WartungMessdatenArten> WartungMessdatenArten { get; set; } = null!;
        public DbSet<WartungLogbuch> WartungLogbuch { get; set; } = null!;
        public DbSet<WartungLogbuchArten> WartungLogbuchArten { get; set; } = null!;
        public DbSet<WartungVertraege> WartungVertraege { get; set; } = null!;
        public DbSet<WartungVertraegeAnlage> WartungVertraegeAnlage { get; set; } = null!;
        public DbSet<WartungVorschau> WartungVorschau { get; set; } = null!;
        public DbSet<WartungVorschauMonat> WartungVorschauMonat { get; set; } = null!;
        public DbSet<RaumbuchVerzeichnisStrukturWartung> RaumbuchVerzeichnisStrukturWartung { get; set; } = null!;
        public DbSet<ServiceLog> ServiceLog { get; set; } = null!;
        public DbSet<DbQueryValue<int>> DbQueryValueInt { get; set; } = null!;
        public DbSet<DbQueryValue<int, string, int?>> DbQueryValueIntStringInt { get; set; } = null!;
        public DbSet<DbQueryTuple<int?, int?>> DbQueryTuple { get; set; } = null!;
        private DbSet<DbQueryValue<int?>> DbQueryValue { get; set; } = null!;
        private DbSet<DbQueryValue<long?>> DbQueryValueLong { get; set; } = null!;
        private DbSet<DbQueryValue<short?>> DbQueryValueShort { get; set; } = null!;

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            _logger?.LogTrace("{Method} ({optionsBuilder})", "OnConfiguring", optionsBuilder);
            if (_connectionInterceptor != null) 
                optionsBuilder.AddInterceptors(_connectionInterceptor);
            base.OnConfiguring(optionsBuilder);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(AlvedorContext).Assembly, type =>
                _wartungV2.WartungV2? !type.GetInterfaces().Contains(typeof(IWartungV1)) : !type.GetInterfaces().Contains(typeof(IWartungV2)));
        }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            configurationBuilder.Conventions.Add(_ => new BlankTriggerAddingConvention());
        }

        public CommittableTransaction OpenSerializableTransaction()
        {
            var transaction = new CommittableTransaction(new TransactionOptions
            {
                IsolationLevel = IsolationLevel.Serializable
            });
            Database.OpenConnection();
            if (Database.IsSqlServer())
            {
                Database.EnlistTransaction(transaction);
            }

            return transaction;
        }

        public async Task DeleteAsync<TEntity>(TEntity entity) where TEntity : class
        {
            Set<TEntity>().Remove(entity);
            try
            {
                await SaveChangesAsync();
            }
            catch (DbUpdateException)
            {
                throw new AlvedorDataException("Der gewünschte Eintrag konnte nicht gefunden werden.");
            }
        }

        public Task<int> TruncateWartungVorschauAsync()
        {
            var sql = "DELETE FROM WartungsVorschau";
            if (Database.IsSqlServer())
            {
                var schemaedTableName = _dbConnectionStringHelper.GetDbNameMitStandardSchema("wartungsvertraege");
                sql = $"DELETE FROM {schemaedTableName}WartungsVorschau";
            }
            
            return Database.ExecuteSqlRawAsync(sql);
        }

        #region DB queries

        public async Task<int> GetNextBankIdAsync()
        {
            var sql = $"SELECT Max(AdrBanken.BankId) as Value FROM AdrBanken";
            if (Database.IsSqlServer())
            {
                var schemaedTableName = _dbConnectionStringHelper.GetDbNameMitStandardSchema("adrbanken");
                sql = $"SELECT Max(AdrBanken.BankId) as Value FROM {schemaedTableName}AdrBanken with (TABLOCKX)";
            }

            var value = await GetDbQueryValue(sql, null, null);
            return value ?? 0;
        }

        public async Task<int> GetNextOrtIdAsync()
        {
            var sql = $"SELECT max(adrOrte.OrtID) as Value FROM adrOrte";
            if (Database.IsSqlServer())
            {
                var schemaedTableName = _dbConnectionStringHelper.GetDbNameMitStandardSchema("adrorte");
                sql = $"SELECT max(adrOrte.OrtID) as Value FROM {schemaedTableName}adrOrte WITH (TABLOCKX)";
            }

            var value = await GetDbQueryValue(sql, null, null);
            return value ?? 0;
        }

        public Task<long?> GetNextDebitKreditNrFortlaufend(Adressart adressart, long startnummer)
        {
            var sql = $"select Max(DebitKreditNr) as Value from adrAdressen where AdressArt = {(short)adressart} and DebitKreditNr > {startnummer}";
            if (Database.IsSqlServer())
            {
                var schemaedTableName = _dbConnectionStringHelper.GetDbNameMitStandardSchema("adradressen");
                sql = $"select Max(DebitKreditNr) as Value from {schemaedTableName}adrAdressen WITH (TABLOCKX) where AdressArt = @adressart and DebitKreditNr > @startnummer";
            }

            return GetDbQueryValueLong(sql, adressart, startnummer);
        }

        public async Task<short?> GetNextNumerischenTeilAdresskuerzelAsync(string adressKuerzelAlphaTeil)
        {
            var sql = $"select Max(AdrNrN) as Value from adrAdressen where AdrNrA = '{adressKuerzelAlphaTeil?.Replace("'", "''")}'";
            if (Database.IsSqlServer())
            {
                var schemaedTableName = _dbConnectionStringHelper.GetDbNameMitStandardSchema("adradressen");
                sql =
                    $"select Max(AdrNrN) as Value from {schemaedTableName}adrAdressen WITH (TABLOCKX) where AdrNrA = @adressKuerzelAlphaTeil";
            }

            return await GetDbQueryValue(sql, adressKuerzelAlphaTeil);
        }

        #endregion

        #region Private functions

        private async Task<int?> GetDbQueryValue(string query, Adressart? adressart, int? startnummer)
        {
            if (Database.IsSqlServer())
            {
                var parameters = new[]{
                    new SqlParameter("@adressart", adressart ?? (object)""),
                    new SqlParameter("@startnummer", startnummer ?? (object)"")
                };

                return await DbQueryValue.FromSqlRaw(query, parameters)
                    .Select(p => p.Value)
                    .FirstOrDefaultAsync();
            }
            
            return await DbQueryValue.FromSqlRaw(query)
                .Select(p => p.Value)
                .FirstOrDefaultAsync();
        }

        private async Task<long?> GetDbQueryValueLong(string query, Adressart? adressart, long? startnummer)
        {
            if (Database.IsSqlServer())
            {
                var parameters = new[]{
                    new SqlParameter("@adressart", adressart ?? (object)""),
                    new SqlParameter("@startnummer", startnummer ?? (object)"")
                };

                return await DbQueryValueLong.FromSqlRaw(query, parameters)
                    .Select(p => p.Value)
                    .FirstOrDefaultAsync();
            }
            
            return await DbQueryValueLong.FromSqlRaw(query)
                .Select(p => p.Value)
                .FirstOrDefaultAsync();
        }

        private async Task<short?> GetDbQueryValue(string query, string adressKuerzelAlphaTeil)
        {
            if (Database.IsSqlServer())
            {
                var parameters = new[]{new SqlParameter("@adressKuerzelAlphaTeil", adressKuerzelAlphaTeil ?? "")};
                return await DbQueryValueShort.FromSqlRaw(query, parameters)
                    .Select(p => p.Value)
                    .FirstOrDefaultAsync();
            }
            
            return await DbQueryValueShort.FromSqlRaw(query)
                .Select(p => p.Value)
                .FirstOrDefaultAsync();
        }
        #endregion
    }
}
