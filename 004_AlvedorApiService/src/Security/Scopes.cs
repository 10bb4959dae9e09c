/*
 * Public scope names as string constants, where OpenId and OfflineAccess hold the standard OpenID
 * Connect values and the rest are service-specific.
 */
namespace Alvedor.Api.Service.Security
{
    /// <summary>
    /// Const values are copied into callers at compile time, so other assemblies see a changed
    /// value only after they are rebuilt.
    /// </summary>
    public static class Scopes
    {
        public const string OpenId = "openid";
        /// <summary>
        /// The member name and the value diverge, so tracing this scope in tokens or configuration
        /// means searching for the value itself.
        /// </summary>
        public const string AlvedorApi = "kwpapi";
        public const string AdressApi = "adressverwaltung";
        public const string ArchivApi = "archiv";
        public const string ArchivUploadApi = "archivupload";
        public const string MfrApi = "mfrapi";
        public const string WartungswesenApi = "wartungswesen";
        public const string ProjektampelApi = "projektampel";
        public const string ZeiterfassungApi = "zeiterfassung";
        public const string AktivitaetenApi = "aktivitaetenverwaltung";
        public const string BenutzerkalenderApi = "benutzerkalender";
        public const string MonteursteuerungApi = "monteursteuerung";
        public const string LizenzierungApi = "lizenzierung";
        /// <summary>
        /// Not the same as AppClientIds.MobilerMonteur, whose value is "mobiler-monteur", so the
        /// scope and the client id are separate strings.
        /// </summary>
        public const string MobilerMonteur = "mobmont";
        public const string ArtikelScanner = "artscanner";
        public const string Vorgangsanzeige = "vorgangsanzeige";
        /// <summary>
        /// Standard scope for requesting refresh tokens, written with an underscore, unlike the
        /// hyphenated custom scopes.
        /// </summary>
        public const string OfflineAccess = "offline_access";
        public const string OdvWorkforce = "odv-workforce";
        public const string FreitagAdresse = "freitag-adresse";
        public const string EisbaerApi = "eisbaer-api";
        public const string NdbRexxApi = "ndb-rexx-api";
        public const string BelrerioApi = "belrerio-api";
        public const string ArchivPdfKit = "archiv-pdfkit";
        public const string LieferscheinApi = "lieferschein-api";
        public const string ArchivExtern = "archiv-extern";
        public const string AktivitaetExtern = "aktivitaet-extern";
        public const string AdresseExtern = "adresse-extern";
        public const string VorgangExtern = "vorgang-extern";
        public const string TerminExtern = "termin-extern";
        /// <summary>
        /// Same text as AppClientIds.BnWin, just as CrPortal below matches AppClientIds.CrPortal.
        /// </summary>
        public const string BnWin = "bnwin";
        public const string ZeiterfassungExtern = "zeiterfassung-extern";
        public const string CrPortal = "cr-portal";
        public const string MyTgaApi = "mytga";
        public const string Checkliste = "checkliste";
        public const string MonteurAssist360 = "monteur-assist-360";
        public const string BenutzerApiExtern = "benutzer-extern";
        /// <summary>
        /// A different scope from WartungswesenApi, which is "wartungswesen", earlier in this
        /// class.
        /// </summary>
        public const string WartungswesenApp = "wartung-app";
        public const string MobilerMonteurExtern = "mobmont-extern";
        public const string HalloPetra = "hallo-petra";
    }
}
