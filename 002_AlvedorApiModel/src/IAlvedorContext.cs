/*
 * Declares the data context the API works against: Entity Framework Core DbSet properties grouped
 * by business area, then members with the same shape as DbContext's own (ChangeTracker,
 * SaveChangesAsync, Set, Attach, Entry, Database), and a few extra async operations. Code reads
 * and changes entities through the sets, and those changes reach the database only when
 * SaveChangesAsync runs on the same instance. Callers see only this interface, so any
 * implementation, a test double included, can stand in for the real context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Alvedor.Api.Model.Entities.Personal;
using Alvedor.Api.Model.Values.Adresse;
using Alvedor.Api.Model.Entities.Projekt;
using System.Transactions;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.AlvedorUser;
using Alvedor.Api.Model.Entities.Bestelldaten;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities;
using Alvedor.Api.Model.Entities.Geraete;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Montageauftragsjournal;
using Alvedor.Api.Model.Entities.Artikelverzeichnis;
using Alvedor.Api.Model.EntityFramework;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Entities.Regie;
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Archivdaten;
using Alvedor.Api.Model.Entities.Katalogssteuerdatei;
using Alvedor.Api.Model.Entities.Wartung;
using Alvedor.Api.Model.Entities.Hauptlager;
using Alvedor.Api.Model.Entities.Eingangsrechnungsbuch;
using Alvedor.Api.Model.Entities.Barverkauf;
using Alvedor.Api.Model.Entities.Preisspiegel;
using Alvedor.Api.Model.Entities.Referenzdaten;

namespace Alvedor.Api.Model;

/// <summary>
/// Extends IDisposable, so the code that creates an instance owns it and must dispose it once its
/// work, including any pending SaveChangesAsync, is done.
/// </summary>
public interface IAlvedorContext : IDisposable
{
    DbSet<Taetigkeit> Taetigkeiten { get; set; }
    /// <summary>
    /// Sets declared with only a getter cannot be replaced through this interface; an
    /// implementation may still have a setter, and querying, adding and removing work the same
    /// either way.
    /// </summary>
    DbSet<Personal> Personal { get; }
    DbSet<FeierTage> FeierTage { get; }
    DbSet<MonteurGruppe> MonteurGruppe { get; }
    DbSet<MonteurGruppePersonal> MonteurGruppePersonal { get; }

    DbSet<Projekt> Projekt { get; }
    DbSet<ProjektAdressen> ProjektAdressen { get; set; }
    DbSet<ProjektNachtrag> ProjektNachtrag { get; set; }
    DbSet<ProjektStatus> ProjektStatus { get; }
    DbSet<Position> Position { get; }
    DbSet<PosMat> PosMat { get; }

    DbSet<BstLagerBuchung> BstLagerBuchung { get; }
    DbSet<BstLagerBeleg> BstLagerBeleg { get; }

    DbSet<ErlGrp> ErlGrp { get; }

    DbSet<ExtRechBelegeingang> ExtRechBelegeingang { get; }
    DbSet<ExtRechBelegeingangPos> ExtRechBelegeingangPos { get; }

    DbSet<WflowAktivitaeten> WflowAktivitaeten { get; }
    DbSet<WflowArten> WflowArten { get; }
    DbSet<WflowAdressen> WflowAdressen { get; }
    DbSet<WflowVerknuepfungen> WflowVerknuepfungen { get; }
    DbSet<WflowHilfreich> WflowHilfreich { get; }
    DbSet<WflowVerknuepfungAktivitaeten> WflowVerknuepfungAktivitaeten { get; }

    DbSet<GrdFelde> GrdFelde { get; }

    #region Benutzer/Firmen/Gruppen

    DbSet<LogBenutzer> LogBenutzer { get; }
    DbSet<LogGruppen> LogGruppen { get; }
    DbSet<LogFirmen> LogFirmen { get; set; }
    DbSet<LogFirmenZugang> LogFirmenZugang { get; set; }
    DbSet<LogRechte> LogRechte { get; set; }
    DbSet<LogGrunddaten> LogGrunddaten { get; set; }
    #endregion

    #region Montagestrg

    DbSet<MontStrgTermine> MontStrgTermine { get; set; }
    DbSet<MontStrgTerminVerschiebungMm> MontStrgTerminVerschiebungMm { get; set; }

    #endregion

    #region MontageJournal

    DbSet<MontJourn> MontJourn { get; set; }
    DbSet<MontJournPos> MontJournPos { get; set; }
    DbSet<MontJournPosLager> MontJournPosLager { get; set; }
    DbSet<MontJournPosPosition> MontJournPosPosition { get; set; }
    DbSet<MontJournPosTitel> MontJournPosTitel { get; set; }
    DbSet<MontJournPosTextposition> MontJournPosTextposition { get; set; }
    DbSet<MontJournPosZuschlag> MontJournPosZuschlag { get; set; }
    DbSet<MontJournBase64Items> MontJournBase64Items { get; set; }
    DbSet<MontJournMonteureStunden> MontJournMonteureStunden { get; set; }
    DbSet<MontJournMobLog> MontJournMobLog { get; set; }
    #endregion

    DbSet<MontStrgEinstellungen> MontStrgEinstellungen { get; set; }
    DbSet<MontStrgPers> MontStrgPers { get; set; }

    #region Mobile Aktivitäten

    DbSet<WflowInfos> WflowInfos { get; set; }
    DbSet<WflowUsers> WflowUsers { get; set; }
    DbSet<WflowPrioritaeten> WflowPrioritaeten { get; set; }
    #endregion

    DbSet<LogZugriffe> LogZugriffe { get; set; }

    DbSet<Angebot> Angebot { get; set; }
    DbSet<Rechnung> Rechnung { get; set; }

    DbSet<Arbeitszeit> Arbeitszeit { get; set; }
    DbSet<AdrAdressen> AdrAdressen { get; set; }
    DbSet<AdrKontakte> AdrKontakte { get; set; }
    DbSet<AdrAnreden> AdrAnreden { get; set; }
    DbSet<AdrBriefAnreden> AdrBriefAnreden { get; set; }
    DbSet<AdrSelekts> AdrSelekts { get; set; }
    DbSet<AdrTextRecherche> AdrTextRecherche { get; set; }
    DbSet<AdrAnsprechpartner> AdrAnsprechpartner { get; set; }

    #region Arbeitszeiten 
    DbSet<ArbeitszeitProjekt> ArbeitszeitProjekt { get; set; }
    DbSet<ArbeitszeitRegie> ArbeitszeitRegie { get; set; }
    DbSet<ArbeitszeitWartungAnlage> ArbeitszeitWartungAnlage { get; set; }
    DbSet<ArbeitszeitWartungAuftrag> ArbeitszeitWartungAuftrag { get; set; }
    DbSet<ArbeitszeitWartungAuftragV2> ArbeitszeitWartungAuftragV2 { get; set; }
    #endregion

    DbSet<Katalog> Katalog { get; set; }

    DbSet<ArtVerzeichnisDetails> ArtVerzeichnisDetails { get; set; }
    DbSet<ArtVerzeichnisStruktur> ArtVerzeichnisStruktur { get; set; }
    DbSet<RegelArbeitszeit> RegelArbeitszeit { get; set; }

    DbSet<LohnArten> LohnArten { get; set; }

    #region Regie
    DbSet<RegieBase> RegieBase { get; set; }
    DbSet<Regie> Regie { get; set; }
    DbSet<RegieWartung> RegieWartung { get; set; }

    DbSet<RegieStatus> RegieStatus { get; set; }
    DbSet<RegiePos> RegiePos { get; set; }
    #endregion

    #region Wartung

    DbSet<WartAnlagen> WartAnlagen { get; set; }
    DbSet<WartAuftraege> WartAuftraege { get; set; }
    DbSet<WartVertraege> WartVertraege { get; set; }

    DbSet<WartungAntrittPrioritaet> WartungAntrittPrioritaeten { get; set; }
    DbSet<WartungRahmenanlage> WartungRahmenanlagen { get; set; }
    DbSet<WartungGruppenanlage> WartungGruppenanlagen { get; set; }
    DbSet<WartungAnlage> WartungAnlagen { get; set; }
    DbSet<AdrOrte> AdrOrte { get; set; }
    DbSet<AdrBanken> AdrBanken { get; set; }
    DbSet<WartungAnlagenBild> WartungAnlagenBilder { get; set; }
    DbSet<WartungGruppenanlagenBild> WartungGruppenanlagenBilder { get; set; }
    DbSet<WartungAdresszuordnungen> WartungAdresszuordnungen { get; set; }
    DbSet<WartungAdresszuordnungArten> WartungAdresszuordnungArten { get; set; }
    DbSet<WartungSonderpreise> WartungSonderpreise { get; set; }
    DbSet<WartungGeraete> WartungGeraete { get; set; }
    DbSet<WartungGeraeteArtikel> WartungGeraeteArtikel { get; set; }
    DbSet<WartungGeraeteMasken> WartungGeraeteMasken { get; set; }
    DbSet<WartungGeraeteMaskenArtikel> WartungGeraeteMaskenArtikel { get; set; }
    DbSet<WartungIntervalle> WartungIntervalle { get; set; }
    DbSet<WartungIntervalleGeraete> WartungIntervalleGeraete { get; set; }
    DbSet<WartungIntervallVertragsPositionen> WartungIntervallVertragsPositionen { get; set; }
    DbSet<WartungBlockartikel> WartungBlockartikel { get; set; }
    DbSet<WartungGeraeteEbenen> WartungGeraeteEbenen { get; set; }
    DbSet<WartungGeraeteGruppen> WartungGeraeteGruppen { get; set; }
    DbSet<WartungMessdaten> WartungMessdaten { get; set; }
    DbSet<WartungMessdatenArten> WartungMessdatenArten { get; set; }
    DbSet<WartungLogbuch> WartungLogbuch { get; set; }
    DbSet<WartungLogbuchArten> WartungLogbuchArten { get; set; }
    DbSet<WartungVertraege> WartungVertraege { get; set; }
    DbSet<WartungVertraegeAnlage> WartungVertraegeAnlage { get; set; }
    DbSet<WartungVorschau> WartungVorschau { get; set; }
    DbSet<WartungVorschauMonat> WartungVorschauMonat { get; set; }
    DbSet<WartungIntervalleInfotexte> WartungIntervalleInfotexte { get; set; }
    DbSet<RaumbuchVerzeichnisStrukturWartung> RaumbuchVerzeichnisStrukturWartung { get; set; }

    #endregion Wartung 

    #region Archiv
    DbSet<Archive> Archive { get; set; }
    DbSet<ArchivFiles> ArchivFiles { get; set; }
    DbSet<ArchivFilesRevision> ArchivFilesRevision { get; set; }
    DbSet<ArchivHeader> ArchivHeader { get; set; }
    DbSet<ArchivRelations> ArchivRelations { get; set; }
    DbSet<ArchivVerzeichnis> ArchivVerzeichnis { get; set; }
    DbSet<ArchivVerzeichnisLink> ArchivVerzeichnisLink { get; set; }
    #endregion

    DbSet<GumvStammdaten> GumvStammdaten { get; set; }
    DbSet<GumvGeraetegruppen> GumvGeraetegruppen { get; set; }
    DbSet<AufmassPosition> AufmassPosition { get; set; }
    DbSet<SerienNr> SerienNr { get; set; }
    DbSet<RebEinRechnung> RebEinRechnung { get; set; }

    DbSet<Bestellung> Bestellung { get; set; }
    DbSet<BestellungProjekt> BestellungProjekt { get; set; }
    DbSet<BestellungRegie> BestellungRegie { get; set; }
    DbSet<BestellungWartungAuftragV2> BestellungWartungAuftragV2 { get; set; }

    DbSet<BestellPos> BestellPos { get; set; }

    DbSet<RohstoffNotierungen> RohstoffNotierungen { get; set; }
    DbSet<Lieferung> Lieferung { get; set; }
    DbSet<KbuBelege> KbuBelege { get; set; }
    DbSet<KbuBuchungen> KbuBuchungen { get; set; }

    DbSet<PsProjekt> PsProjekt { get; set; }
    DbSet<Textbausteine> Textbausteine { get; set; }
    DbSet<KategorienVerzeichnisStrukturTextbausteine> KategorienVerzeichnisStrukturTextbausteine { get; set; }
    #region Hauptlager

    DbSet<HptlLagerorte> HptlLagerorte { get; set; }
    DbSet<HptlLagerArtikelQualifikation> HptlLagerArtikelQualifikation { get; set; }
    DbSet<HptlEinstellungen> HptlEinstellungen { get; set; }
    DbSet<BuchungsAutomatXml> BuchungsAutomatXml { get; set; }
    #endregion Hauptlager

    /// <summary>
    /// Exposes change tracking so callers can inspect pending changes before saving or drop tracked
    /// entities, for example through Entries() or Clear() on the returned tracker.
    /// </summary>
    ChangeTracker ChangeTracker { get; }
    /// <summary>
    /// Writes every pending tracked change and returns the number of state entries written; the
    /// default token equals CancellationToken.None, so a call without one cannot be cancelled.
    /// </summary>
    Task<int> SaveChangesAsync(CancellationToken cancellationToken = new CancellationToken());

    /// <summary>
    /// Returns the set for an entity type by its type argument, for generic code that has no named
    /// property to use; with EF Core a type outside the model throws once the set is used.
    /// </summary>
    DbSet<TEntity> Set<TEntity>() where TEntity : class;
    /// <summary>
    /// Starts tracking an entity that already has its key as Unchanged, so only properties changed
    /// afterwards are written: attach a Projekt, change one field, and SaveChangesAsync issues an
    /// UPDATE for that field alone.
    /// </summary>
    Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Attach<TEntity>(TEntity entity) where TEntity : class;
    /// <summary>
    /// Gives access to one entity's tracking state; setting State, for example to
    /// EntityState.Deleted, decides what the next SaveChangesAsync does with it.
    /// </summary>
    Microsoft.EntityFrameworkCore.ChangeTracking.EntityEntry<TEntity> Entry<TEntity>(TEntity entity) where TEntity : class;
    /// <summary>
    /// Database-level access for raw SQL, connection handling and EF-managed transactions,
    /// bypassing the typed sets.
    /// </summary>
    Microsoft.EntityFrameworkCore.Infrastructure.DatabaseFacade Database { get; }
    /// <summary>
    /// The returned CommittableTransaction belongs to the caller: it must call Commit, and
    /// disposing it without Commit rolls the work back. Context operations take part only when they
    /// run inside it, for example with it set as Transaction.Current.
    /// </summary>
    CommittableTransaction OpenSerializableTransaction();

    /// <summary>
    /// Both return plain ints through awaited calls; nothing in these signatures takes an entity,
    /// so a caller that uses a result as a key must assign it itself.
    /// </summary>
    Task<int> GetNextBankIdAsync();
    Task<int> GetNextOrtIdAsync();

    /// <summary>
    /// Takes an Adressart and a long start number and returns a nullable long, so callers must
    /// handle null; unlike its neighbours the name has no Async suffix although it returns a Task.
    /// </summary>
    Task<long?> GetNextDebitKreditNrFortlaufend(Adressart adressart, long startnummer);
    /// <summary>
    /// Takes the alphabetic part of an address short code and yields a nullable short, so the
    /// result is at most 32767 and may be null.
    /// </summary>
    Task<short?> GetNextNumerischenTeilAdresskuerzelAsync(string adressKuerzelAlphaTeil);
    /// <summary>
    /// These three sets use closed generic types as entity types; DbQueryValue&lt;int&gt; and
    /// DbQueryValue&lt;int, string, int?&gt; are distinct CLR types, so each one needs its own set.
    /// </summary>
    DbSet<DbQueryValue<int>> DbQueryValueInt { get; set; }
    DbSet<DbQueryValue<int, string, int?>> DbQueryValueIntStringInt { get; set; }
    DbSet<DbQueryTuple<int?, int?>> DbQueryTuple { get; set; }
    DbSet<LogNotificationRegistrations> LogNotificationRegistrations { get; set; }
    DbSet<PersonalJahreswerte> PersonalJahreswerte { get; set; }
    DbSet<PersonalBewertung> PersonalBewertung { get; set; }
    DbSet<KategorienVerzeichnisStruktur> KategorienVerzeichnisStruktur { get; set; }
    DbSet<HptlLagerArtikelQuantifikation> HptlLagerArtikelQuantifikation { get; set; }
    DbSet<Referenzen> Referenzen { get; set; }
    DbSet<MengenEH> MengenEh { get; set; }

    /// <summary>
    /// Generic over any class and returns a bare Task, so unlike SaveChangesAsync and
    /// TruncateWartungVorschauAsync no count comes back to the caller.
    /// </summary>
    Task DeleteAsync<TEntity>(TEntity entity) where TEntity : class;

    /// <summary>
    /// Takes no arguments and returns an int, so callers cannot narrow its scope through this
    /// signature.
    /// </summary>
    Task<int> TruncateWartungVorschauAsync();

    /// <summary>
    /// These two types are written relative to Alvedor.Api.Model because their namespaces are not
    /// among the using directives above.
    /// </summary>
    DbSet<Entities.ServiceConsole.ServiceLog> ServiceLog { get; set; }
    DbSet<Entities.ArtikelSyncMobMontV2.ArtikelToSyncMobilerMonteurState> ArtikelToSyncMobilerMonteurState { get; set; }

}
