/*
 * Reads installation settings from INI files through NativeMethods.GetIniValue and fetches the
 * license through the injected connector. Results chain: a folder from GetLocalAppPath goes to
 * GetBnwinLocalIniPath, and that INI path goes to GetApplicationPath and WebLicenseEnabled. The
 * application path then feeds GetWebLicenseServer.
 */
namespace Alvedor.Backend.Installer
{
    using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
    using Alvedor.Api.Service.Security.LicenseConnect.Model;
    using System;
    using System.IO;
    using System.Threading.Tasks;

    public class AlvedorAccess
    {
        private readonly ILicenseConnector _licenseConnector;

        public AlvedorAccess(ILicenseConnector licenseConnector)
        {
            this._licenseConnector = licenseConnector;
        }

        public string GetApplicationPath(string bnwinlocalIniPath)
        {
            string unc = NativeMethods.GetIniValue("UNC", "AppPathsUNC", bnwinlocalIniPath);
            string appPath;
            if (!string.IsNullOrEmpty(unc))
            {
                int i1 = unc.IndexOf("|", StringComparison.CurrentCultureIgnoreCase);
                int i2 = unc.IndexOf(";", StringComparison.CurrentCultureIgnoreCase);
                // Takes the text between the first "|" and the first ";", e.g. "A|\\srv\app\;B"
                // gives i1 = 1 and i2 = 12, so "\\srv\app\". A missing ";" makes the length
                // negative, and Substring then throws.
                appPath = unc.Substring(i1 + 1, i2 - i1 - 1).Trim();
                if (appPath.EndsWith("\\"))
                {
                    // Strips only one trailing backslash, so "\\srv\app\" becomes "\\srv\app".
                    appPath = appPath.Remove(appPath.Length - 1);
                }
            }
            else
            {
                // Used only when the UNC entry is empty.
                appPath = NativeMethods.GetIniValue("StartUp", "AppPath", bnwinlocalIniPath);
            }

            return appPath;
        }

        public string GetLocalAppPath()
        {
            // BnwinLocal wins when both folders exist. The winsoft2Local case returns its Angebot
            // subfolder, and null means neither folder exists.
            if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BnwinLocal")))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "BnwinLocal");
            }
            else if (Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "winsoft2Local")))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "winsoft2Local", "Angebot");
            }

            return null;
        }

        public string GetBnwinLocalIniPath(string localAppPath)
        {
            // Returns null for an empty folder or a missing INI, so callers must check before
            // reading values.
            if (!string.IsNullOrEmpty(localAppPath) && File.Exists(Path.Combine(localAppPath, "Bnwinlocal.ini")))
            {
                return Path.Combine(localAppPath, "Bnwinlocal.ini");
            }

            return null;
        }

        public bool WebLicenseEnabled(string bnwinLocalIniPath)
        {
            // True only for the exact value WebLizenz, ignoring case.
            return string.Equals(NativeMethods.GetIniValue("ALVEDOR", "bnCCNeu", bnwinLocalIniPath), "WebLizenz", StringComparison.CurrentCultureIgnoreCase);
        }

        public string GetWebLicenseServer(string applicationPath)
        {
            // The server name is read from BnContrl.ini inside the application folder, not from
            // the local INI.
            return NativeMethods.GetIniValue("Allgemein", "LicServer", Path.Combine(applicationPath, "BnContrl.ini"));
        }

        public async Task<License> GetLicense()
        {
            return await this._licenseConnector.GetLicenseAsync().ConfigureAwait(false);
        }
    }
}
