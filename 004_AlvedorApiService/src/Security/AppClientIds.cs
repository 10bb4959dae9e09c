/*
 * Constant client id strings, mostly lower case with hyphens, and the class is internal, so only
 * this assembly can use them.
 */
using Microsoft.Extensions.Primitives;

namespace Alvedor.Api.Service.Security
{
    static internal class AppClientIds
    {
        public const string SolutionApp = "solution-app";
        public const string Updater = "updater";
        public const string WartungswesenDesktop = "wartungswesen-desktop";
        public const string ProjektampelDesktop = "projektampel-desktop";
        /// <summary>
        /// This value differs from LicenseModuleNames.MfrConnect, which is "MfrConnect", so one
        /// cannot be passed where the other is expected.
        /// </summary>
        public const string MfrConnect = "mfr-connect";
        public const string AktivitaetenDesktop = "aktivitaeten-desktop";
        /// <summary>
        /// Shares its member name with Scopes.MobilerMonteur but has a different value, so the two
        /// constants are not interchangeable.
        /// </summary>
        public const string MobilerMonteur = "mobiler-monteur";
        public const string Odv = "odv";
        /// <summary>
        /// The only value here that starts with an upper-case letter, so a case-sensitive match
        /// needs it spelled exactly this way.
        /// </summary>
        public const string Freitag = "Freitag";
        public const string Eisbaer = "eisbaer-client";
        public const string NdbRexx = "rexx-client";
        public const string Belrerio = "belrerio-client";
        public const string Plantafel = "plantafel-client";
        public const string ApiUpdateController = "api-updater-controller";
        public const string ItUndS = "its1";
        public const string Kohl = "kohl2";
        public const string Cyvizo1 = "cyvizo1";
        public const string Meldavia1 = "meldavia1";
        public const string BnWin = "bnwin";
        public const string Norvotix1 = "norvotix1";
        public const string Lanlario1 = "lanlario1";
        public const string CrPortal = "cr-portal";
        public const string Mytga= "mytga";
        public const string Vallania1 = "vallania1";
        public const string Belnetor38 = "belnetor38";
        public const string Pelvinia1 = "pelvinia1";
        public const string Oblemex1 = "oblemex1";
        public const string HalloPetra = "hallo-petra";
    }
}
