/*
 * The central Projekt entity, implementing IAuftrag: a ProjNr string identifies it, four
 * AdrAdressen references (ProjektAdresse, RechnungsAdresse, ArchitektenAdresse, BauherrenAdresse)
 * attach addresses, scalar fields hold schedule, status, pricing, Nachlass and audit data, and
 * seven collections gather what belongs to it, from Aktivitaeten and Termine to Aufmass heads,
 * Massen entries, texts, LagerBelege and Positionen. Other entities point back to it through a
 * ProjNr or ProjektNr string plus a Projekt reference, as AufmassKopf, AufmassMassenAufnahme,
 * AufmassErlaeuterungZeilenText, BstLagerBeleg and ProjektNachtrag do.
 */
using Alvedor.Api.Model.Entities.Adressen;
using Alvedor.Api.Model.Entities.Aktivitaetenmanagement;
using Alvedor.Api.Model.Entities.Grunddaten;
using Alvedor.Api.Model.Entities.Journal;
using Alvedor.Api.Model.Entities.Position;
using Alvedor.Api.Model.Entities.Termindaten;
using Alvedor.Api.Model.Entities.Wartungswesen;
using Alvedor.Api.Model.Values;
using Alvedor.Api.Model.Values.Projekt;
using System;
using System.Collections.Generic;

namespace Alvedor.Api.Model.Entities.Projekt
{
#nullable disable
    public class Projekt : IAuftrag
    {
        /// <summary>
        /// Six collections start empty here; Positionen gets its empty set from its property
        /// initializer, which runs before this body, so all seven are non-null on a new instance.
        /// </summary>
        public Projekt()
        {
            Aktivitaeten = new HashSet<WflowAktivitaetenProjekt>();
            AufmassErlaeuterungZeilentexte = new HashSet<AufmassErlaeuterungZeilenText>();
            AufmassKoepfe = new HashSet<AufmassKopf>();
            AufmassMassenAufnahmen = new HashSet<AufmassMassenAufnahme>();
            LagerBelege = new HashSet<BstLagerBeleg>();
            Termine = new HashSet<MontStrgTermineProjekt>();
        }

        public string ProjNr { get; set; }
        public DateTime? ProjAnlage { get; set; }
        public string ProjBezeichnung { get; set; }
        /// <summary>
        /// Each AdrAdressen reference sits beside a string code field: ProjAdr with ProjektAdresse,
        /// RechAdr with RechnungsAdresse, ArchAdr with ArchitektenAdresse, BauHrAdr with
        /// BauherrenAdresse.
        /// </summary>
        public string ProjAdr { get; set; }   
        public AdrAdressen ProjektAdresse { get; set; }
        public string RechAdr { get; set; }
        public AdrAdressen RechnungsAdresse { get; set; }
        public string ArchAdr { get; set; }
        public AdrAdressen ArchitektenAdresse { get; set; }
        public WartungAnlage WartungAnlage { get; set; }
        public string BauHrAdr { get; set; }
        public AdrAdressen BauherrenAdresse { get; set; }
        /// <summary>
        /// KoArt is a string here, unlike the short? KoArt on BstLagerBuchung and PosMat.
        /// </summary>
        public string KoArt { get; set; }
        public string RohstPr { get; set; }
        public string LohnVorg { get; set; }
        public string VerarbVoreinst { get; set; }
        public string Sperrvermerk { get; set; }
        public DateTime? Beginn { get; set; }
        public DateTime? FertigStellung { get; set; }
        /// <summary>
        /// AuftragStatus uses the ProjektHauptstatus enum, with null meaning no status is set;
        /// AAuftragStatus and BAuftragStatus further down are separate plain ints.
        /// </summary>
        public ProjektHauptstatus? AuftragStatus { get; set; }
        public DateTime? CheckDate { get; set; }
        /// <summary>
        /// AbtNr is an int? kept beside the ErlGrp reference Abteilung.
        /// </summary>
        public int? AbtNr { get; set; }
        public ErlGrp Abteilung { get; set; }
        public string Waehrung { get; set; }
        public string ExterneAuftragsnr { get; set; }
        public string SachBearb { get; set; }
        public short? CheckOut { get; set; }
        public string ECheck { get; set; }
        /// <summary>
        /// Four nullable flags, each true, false or unset.
        /// </summary>
        public bool? DoPosition { get; set; }
        public bool? DoAufmass { get; set; }
        public bool? DoBstLager { get; set; }
        public bool? DoPosMat { get; set; }
        public byte[] UpsizeTs { get; set; }
        /// <summary>
        /// FestPreis is a nullable flag, and its material and Lohn amounts are double?, separate
        /// from the decimal? AuftragsSumme.
        /// </summary>
        public bool? FestPreis { get; set; }
        public double? FestPreisMaterial { get; set; }
        public double? FestPreisLohn { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public string MittelLohn { get; set; }
        public bool? SubProjekt { get; set; }
        public string Auftraggeber { get; set; }
        /// <summary>
        /// Kategorie and Qualifikation share the KategorienVerzeichnisStruktur type, each with its
        /// own string id, KategorieId and QualifikationId.
        /// </summary>
        public string KategorieId { get; set; }
        public KategorienVerzeichnisStruktur Kategorie { get; set; }
        public DateTime? AuftragsDatum { get; set; }
        public decimal? AuftragsSumme { get; set; }
        public int? AAuftragStatus { get; set; }
        public int? BAuftragStatus { get; set; }
        public string Vertrieb { get; set; }
        public string Passwort { get; set; }
        public int? SymbolIndex { get; set; }
        public short? Direktlieferung { get; set; }
        public string Benutzer1 { get; set; }
        public string Benutzer2 { get; set; }
        public string Benutzer3 { get; set; }
        public string Benutzer4 { get; set; }
        public string Benutzer5 { get; set; }
        public string Benutzer6 { get; set; }
        public string Benutzer7 { get; set; }
        public string Benutzer8 { get; set; }
        public string Benutzer9 { get; set; }
        public string Benutzer10 { get; set; }
        public DateTime? Submissionsdatum { get; set; }
        public int? Fertigstellungsgrad { get; set; }
        /// <summary>
        /// These LetzteAenderung fields are strings, not DateTime?, so whatever they hold is kept
        /// as text.
        /// </summary>
        public string FertigstellungsgradLetzteAenderung { get; set; }
        public string FestpreisLetzteAenderung { get; set; }
        public string ZahlungskonditionenLetzteAenderung { get; set; }
        public int? Version { get; set; }
        /// <summary>
        /// Nachlass is a short? kept beside a decimal? percentage and a decimal? flat amount.
        /// </summary>
        public short? Nachlass { get; set; }
        public decimal? NachlassProzent { get; set; }
        public decimal? NachlassPauschal { get; set; }
        public string CreateUser { get; set; }
        public DateTime? CreateDate { get; set; }
        public string EditUser { get; set; }
        public DateTime? EditDate { get; set; }
        public string Gemeinkosten { get; set; }
        public string Ansprechpartner { get; set; }
        public short? GrundlageSE { get; set; }
        public double? ProzentSE { get; set; }
        public string QualifikationId { get; set; }
        public KategorienVerzeichnisStruktur Qualifikation { get; set; }
        public int? KonvertierungsFlag { get; set; }
        public bool? IgnoreProjektampel { get; set; }
        public string AnlagenNr { get; set; }

        public ICollection<WflowAktivitaetenProjekt> Aktivitaeten { get; set; }
        public ICollection<AufmassErlaeuterungZeilenText> AufmassErlaeuterungZeilentexte { get; set; }
        public ICollection<AufmassKopf> AufmassKoepfe { get; set; }
        public ICollection<AufmassMassenAufnahme> AufmassMassenAufnahmen { get; set; }
        /// <summary>
        /// Only this collection is set by a property initializer instead of the constructor; the
        /// result is the same empty set.
        /// </summary>
        public ICollection<Position> Positionen { get; set; } = new HashSet<Position>();
        public ICollection<BstLagerBeleg> LagerBelege { get; set; }
        public ICollection<MontStrgTermineProjekt> Termine { get; set; }
    }
}
