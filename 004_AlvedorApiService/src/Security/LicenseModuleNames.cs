/*
 * Public license module names as string constants, whose spellings mix upper-case PWA_ forms,
 * PascalCase and lower-case hyphenated forms, so each must be used exactly as written.
 */
namespace Alvedor.Api.Service.Security
{
    /// <summary>
    /// Because these are public consts, other assemblies compile the values in, so a changed value
    /// reaches them only after they are rebuilt.
    /// </summary>
    public static class LicenseModuleNames
    {
        public const string AdressenPwa = "PWA_ADRESSEN";
        public const string AktivitaetenManagement = "AktivitaetenManagement";
        public const string AktivitaetenManagementPwa = "PWA_AKTIVITAETEN";
        public const string ArchivPwa = "PWA_ARCHIV";
        public const string BenutzerkalenderPwa = "PWA_BENUTZERKALENDER";
        public const string MfrConnect = "MfrConnect";
        /// <summary>
        /// Differs from MobilerMonteurV2Pwa only by the _V2 suffix, so a prefix test on this name
        /// would match both.
        /// </summary>
        public const string MobilerMonteurClassic = "PWA_MOBILERMONTEUR";
        public const string MobilerMonteurV2Pwa = "PWA_MOBILERMONTEUR_V2";
        public const string Monteursteuerung = "Monteursteuerung";
        public const string MonteursteuerungPwa = "PWA_MONTEURSTEUERUNG";
        public const string ProjektampelDesktop = "Projektampel_Desktop";
        public const string ProjektampelPwa = "PWA_PROJEKTAMPEL";
        public const string Wartungswesen = "Wartungswesen";
        public const string Vorgangsarchivierung = "Vorgangsarchivierung";
        public const string Bestellwesen = "Bestellwesen";
        public const string ZeiterfassungPwa = "PWA_ZEITERFASSUNG";
        public const string ArtikelScanPwa = "PWA_ARTIKELSCAN";
        public const string AlvedorInfoLegacy = "PWA_KWPINFO";
        /// <summary>
        /// Differs from Scopes.OdvWorkforce only in letter case, so the two are unequal under an
        /// ordinal comparison.
        /// </summary>
        public const string OdvWorkforce = "Odv-Workforce";
        public const string FreitagAdresse = "Freitag-Adresse";
        public const string EisbaerApi = "Eisbaer-Api";
        public const string CustomAdressView = "Custom-Adress-View";
        /// <summary>
        /// Same text as Scopes.NdbRexxApi, while EisbaerApi above is "Eisbaer-Api" here but
        /// "eisbaer-api" in Scopes.
        /// </summary>
        public const string NdbRexxApi = "ndb-rexx-api";
        public const string BelrerioApi = "belrerio-api";
        public const string VorgangsanzeigeApi = "PWA_VORGANGSANZEIGE";
        public const string ArchivPdfKit = "PWA_ARCHIV_PDFKIT";
        public const string Lieferschein = "PWA_LIEFERSCHEIN";
        /// <summary>
        /// Each extern value from here on equals the same-named constant in Scopes, e.g.
        /// "archiv-extern" in both.
        /// </summary>
        public const string ArchivExtern = "archiv-extern";
        public const string AktivitaetExtern = "aktivitaet-extern";
        public const string AdresseExtern = "adresse-extern";
        public const string VorgangExtern = "vorgang-extern";
        public const string TerminExtern = "termin-extern";
        public const string ZeiterfassungExtern = "zeiterfassung-extern";
        /// <summary>
        /// Same text as AppClientIds.Mytga and Scopes.MyTgaApi, although the member names differ
        /// across the three classes.
        /// </summary>
        public const string MyTga = "mytga";
        public const string ChecklistePwa = "PWA_CHECKLISTE";
        public const string MonteurAssist360 = "MonteurAssist360";
        public const string BenutzerApiExtern = "benutzer-extern";
        public const string WartungswesenPwa = "PWA_WARTUNGSWESEN";
        public const string MobilerMonteurExtern = "mobmont-extern";
        public const string HalloPetra = "hallo-petra";
    }
}
