/*
 * Runs a server-side install, driven by StartInstallation and reporting progress steps 0 to 8. It
 * first checks that a web license is enabled and fetches the license. It then trades the license
 * for an OAuth token, takes the adresskuerzel claim from it, and creates a relay link when no API
 * key was passed in. Next it unpacks every archive in the extract folder into its own subfolder
 * and writes the appsettings JSON. Last, it installs and starts the service executable and runs
 * the firewall script. Paths come from Init, and only StartInstallation writes _licenseSettings.
 */
namespace Alvedor.Backend.Installer
{
    using Alvedor.Api.Service.Security.LicenseConnect.Contracts;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IdentityModel.Tokens.Jwt;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Net.Http;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    public class Installer
    {
        /// <summary>
        /// Reads the ini and the web license server and fetches the license that StartInstallation
        /// trades for a token.
        /// </summary>
        private readonly AlvedorAccess _alvedorAccess;
        /// <summary>
        /// StartInstallation sets LicenseServerHostname here, and that value later becomes the
        /// hostname in appsettings.
        /// </summary>
        private readonly ILicenseSettings _licenseSettings;

        public Installer(AlvedorAccess alvedorAccess, ILicenseSettings licenseSettings)
        {
            this._licenseSettings = licenseSettings;
            this._alvedorAccess = alvedorAccess;
        }

        /// <summary>
        /// The zip extractor refuses to overwrite existing files, so the destination is emptied
        /// first. If a recursive delete fails, RenameFiles clears it another way: .ttf files are
        /// moved to new names and all other files are deleted, so nothing the archive writes
        /// collides.
        /// </summary>
        public void ExtractFiles(string source, string destination)
        {
            if (Directory.Exists(destination))
            {
                try
                {
                    Directory.Delete(destination, true);
                }
                catch
                {
                    this.RenameFiles(destination);
                }
            }
            else
            {
                Directory.CreateDirectory(destination);
            }

            ZipFile.ExtractToDirectory(source, destination);
        }

        public void RenameFiles(string directory)
        {
            try
            {
                foreach (string file in Directory.GetFiles(directory))
                {
                    if (file.EndsWith(".ttf"))
                    {
                        // Appends the current time in yyyyMMddHHmmss form after ".ttf". Replace
                        // acts on the whole path, so every ".ttf" in it gets the suffix.
                        File.Move(file, file.Replace(".ttf", ".ttf" + DateTime.Now.ToString("yyyyMMddHHmmss")));
                    }
                    else
                    {
                        // The check on ".ttf" is case-sensitive, so a file named "X.TTF" is
                        // deleted and not renamed.
                        File.Delete(file);
                    }
                }

                foreach (string dir in Directory.GetDirectories(directory))
                {
                    this.RenameFiles(dir);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and swallowed, so ExtractFiles still goes on to extract even if
                // files are left behind.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Only resets Init.TempPath to an empty directory. Nothing is copied into it.
        /// </summary>
        public void CopyResourceFilesToTemp()
        {
            if (Directory.Exists(Init.TempPath))
            {
                Directory.Delete(Init.TempPath, true);
            }

            Directory.CreateDirectory(Init.TempPath);
        }

        /// <summary>
        /// Returns the full paths of top-level files only, without subfolders.
        /// </summary>
        public List<string> GetAllFilenamesFromTempPath()
        {
            List<string> outputFolderFiles = new List<string>();
            foreach (string file in Directory.GetFiles(Init.TempPath))
            {
                outputFolderFiles.Add(file);
            }

            return outputFolderFiles;
        }

        public List<string> GetAllFilenamesToExtract()
        {
            List<string> filesToExtract = new List<string>();
            // Each file found here is treated as a zip archive by StartInstallation.
            foreach (string file in Directory.GetFiles(Init.FolderWithFilesToExtract))
            {
                filesToExtract.Add(file);
            }

            return filesToExtract;
        }

        /// <summary>
        /// Builds the JSON by joining strings and overwrites any existing file. Only pathToBnwin
        /// has its backslashes doubled. The other values go in as they are, so they must not
        /// contain quotes or backslashes. The adresskuerzel argument fills both Identity.LinkId and
        /// Relay.Username.
        /// </summary>
        public void CreateBackendServiceAppsettingsJson(string licenseServerHostname, string pathToBnwin, string adresskuerzel, string apiKey)
        {
            string content = "{\r\n" +
                "  \"Serilog\": {\r\n    \"Using\": [ \"Serilog.Sinks.Console\", \"Serilog.Sinks.File\" ],\r\n    \"MinimumLevel\": {\r\n      " +
                "\"Default\": " +
                "\"Verbose\",\r\n      \"Override\": {\r\n        \"Microsoft\": \"Error\",\r\n        \"System\": \"Error\",\r\n        \"" +
                "Microsoft.EntityFrameworkCore.Database.Command\": \"Information\",\r\n        \"Thinktecture\": \"Warning\"\r\n      }\r\n" +
                "    },\r\n" +
                "    \"WriteTo\": [\r\n      {\r\n        \"Name\": \"Console\"\r\n      },\r\n      " +
                "{\r\n        \"Name\": \"File\",\r\n        \"Args\": {\r\n          \"path\": \"%programdata%\\\\ALVEDOR Informationssysteme GmbH\\\\Alvedor.Api\\\\Alvedor.Api.log\",\r\n          \"rollingInterval\": \"Day\",\r\n          \"shared\": true,\r\n          \"retainedFileCountLimit\": 7,\r\n          \"restrictedToMinimumLevel\": \"Warning\"\r\n        }\r\n      }\r\n    ],\r\n    \"Enrich\": [\r\n      \"FromLogContext\"\r\n    ]\r\n  },\r\n" +
                "  \"Identity\": {\r\n" +
                "    \"BaseUri\": \"" + Init.IdentityUrl + "\", \r\n" +
                "    \"LinkId\": \"" + adresskuerzel + "\",\r\n" +
                "    \"TargetName\": \"pwa\"\r\n" +
                "  },\r\n" +
                "  \"LicenseServerHostname\": \"" + licenseServerHostname + "\",\r\n" +
                "  \"PathBnWin\": \"" + pathToBnwin.Replace("\\", "\\\\") + "\",\r\n" +
                "  \"DatabaseLoginSuffix\": \"bnwin2000_user|alvedor|\",\r\n" +
                "  \r\n" +
                "  \"Relay\": {\r\n" +
                "    \"Url\": \"" + Init.RelayUrl + "\",\r\n" +
                "    \"Password\": \"" + apiKey + "\",\r\n" +
                "    \"Username\": \"" + adresskuerzel + "\"\r\n" +
                "  }\r\n" +
                "}";

            File.WriteAllText(Init.AppsettingsJsonPath, content);
        }

        /// <summary>
        /// Returns without writing anything when the assets folder does not exist.
        /// </summary>
        public void CreateKundeJson(string adresskuerzel)
        {
            if (!Directory.Exists(Init.AssetsPath))
            {
                return;
            }

            string content = "{\r\n" +
                "  \"kundenkuerzel\": \"" + adresskuerzel + "\"\r\n" +
                "}\r\n";

            File.WriteAllText(Init.KundeJsonPath, content);
        }

        public void InstallServices()
        {
            string file = Init.BackendServiceExePath;
            Process process = new Process
            {
                StartInfo =
                {
                    RedirectStandardOutput = true,
                    FileName = file,
                    CreateNoWindow = false,
                    UseShellExecute = false,
                    Arguments = "install"
                }
            };
            process.Start();
            // Reads all of stdout before waiting, so the child cannot block on a full pipe. Only
            // stdout is checked, because stderr is not redirected.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(15000);

            // Output that contains "error" or "exception" in any case fails the step, and the
            // exception carries the whole output.
            if (output.ToLower().Contains("error") || output.ToLower().Contains("exception"))
            {
                throw new Exception(output);
            }
        }

        /// <summary>
        /// Same pattern as InstallServices, but with the "start" argument, so it expects the
        /// service to be installed already.
        /// </summary>
        public void StartService()
        {
            string file = Init.BackendServiceExePath;
            Process process = new Process
            {
                StartInfo =
                {
                    RedirectStandardOutput = true,
                    FileName = file,
                    CreateNoWindow = false,
                    UseShellExecute = false,
                    Arguments = "start"
                }
            };
            process.Start();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(15000);
            if (output.ToLower().Contains("error") || output.ToLower().Contains("exception"))
            {
                throw new Exception(output);
            }
        }

        /// <summary>
        /// Runs a batch file from the scripts folder and judges success by the same keyword check
        /// on stdout.
        /// </summary>
        public void AddFirewallrules()
        {
            string dir = Init.ScriptsPath;
            Process process = new Process
            {
                StartInfo =
                {
                    RedirectStandardOutput = true,
                    FileName = Path.Combine(dir, "AddFirewallRulesWartungswesen.bat"),
                    CreateNoWindow = false,
                    UseShellExecute = false
                }
            };
            process.Start();
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit(15000);

            if (output.ToLower().Contains("error") || output.ToLower().Contains("exception"))
            {
                throw new Exception(output);
            }
        }

        /// <summary>
        /// Waits for the hosting installer with no timeout and does not check its exit code.
        /// </summary>
        public void InstallDotNetCore()
        {
            string dir = Init.ScriptsPath;
            Process process = new Process
            {
                StartInfo =
                {
                    WorkingDirectory = dir,
                    FileName = "dotnet-hosting-2.2.6-win.exe",
                    CreateNoWindow = false
                }
            };
            process.Start();
            process.WaitForExit();
        }

        public async Task<int> StartInstallation(
            string applicationPath,
            string bncontrlIniPath,
            CancellationToken ctx,
            IProgress<int> progress,
            string adresskuerzel = "",
            string apiKey = "")
        {
            // The token only stops the work from starting. Once the work runs, nothing checks it
            // again. The result is 2 when the web license is off and 8 on success. Any other
            // failure comes out as an exception.
            int result = await Task.Run(async () =>
            {
                progress.Report(0);

                progress.Report(1);
                if (!this._alvedorAccess.WebLicenseEnabled(bncontrlIniPath))
                {
                    MessageBox.Show("Weblizenz ist auf dem System nicht aktiviert" + Environment.NewLine + "Bitte bncontrl.ini kontrollieren" + Environment.NewLine + "Installation wird abgebrochen");
                    return 2;
                }

                // Must be set before GetLicense is called. The same value is later turned into a
                // bare hostname for appsettings.
                this._licenseSettings.LicenseServerHostname = this._alvedorAccess.GetWebLicenseServer(applicationPath);

                progress.Report(2);
                var license = await this._alvedorAccess.GetLicense().ConfigureAwait(false);

                progress.Report(3);

                // Swaps each character that is not an ASCII letter or digit for an underscore. For
                // example, "AB-12.x" becomes "AB_12_x".
                Regex rgx = new Regex("[^a-zA-Z0-9]");
                var tokenAndAdresskuerzel = await this.GetBackendConnectorTokenAndAdresskuerzel(license).ConfigureAwait(false);
                string token = tokenAndAdresskuerzel.token;
                // The token's claim overrides any adresskuerzel passed by the caller.
                adresskuerzel = tokenAndAdresskuerzel.adresskuerzel;

                string relayLinkName = rgx.Replace(adresskuerzel, "_");

                // A caller-supplied API key skips creating a link. In that case Init.RelayLink is
                // not set.
                if (string.IsNullOrEmpty(apiKey))
                {
                    progress.Report(4);
                    Init.RelayLink = relayLinkName;
                    string createdApiKey = await this.CreateApiLink(relayLinkName, adresskuerzel, token, this.HasAbilityToLoadbalance(applicationPath))
                        .ConfigureAwait(false);

                    apiKey = createdApiKey;
                }

                progress.Report(5);

                foreach (string file in this.GetAllFilenamesToExtract())
                {
                    // Wichtig ist nur der Dateiname nicht der ganze Pfad 
                    this.ExtractFiles(file, Path.Combine(Init.AlvedorInformationssystemeGmbhPath, Path.GetFileNameWithoutExtension(file) ?? throw new InvalidOperationException()));
                }

                progress.Report(6);

                // The relay link name, not the raw adresskuerzel, is written as LinkId and as the
                // relay username.
                this.CreateBackendServiceAppsettingsJson(this.GetHostnamefromUrl(this._licenseSettings.LicenseServerHostname), applicationPath, relayLinkName, apiKey);
                progress.Report(7);

                // The order matters: the service is installed before it is started, and both need
                // the extracted files and appsettings.
                this.InstallServices();
                this.StartService();
                progress.Report(8);
                this.AddFirewallrules();
                return 8;
            }, ctx).ConfigureAwait(false);
            
            return result;
        }

        /// <summary>
        /// Reads the version from FileList.txt and drops any suffix after "-". For example,
        /// "7.9.12000.1-x" becomes 7.9.12000.1. It then compares this with 5.8.11017.46292 when the
        /// local folder exists, and with 7.8.11017.46292 otherwise.
        /// </summary>
        private bool HasAbilityToLoadbalance(string applicationPath)
        {
            // Das Angebot als Datenpfad wird beim Installationsvorgang immer ignoriert
            // deswegen einfach mal schauen, ob das Angebot der winsoft2Local vorhanden ist

            string filelist = this.GetFilelistPath(applicationPath);

            string version = NativeMethods.GetIniValue("Stand", "Version", filelist);

            bool hasAngebot = Directory.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "winsoft2Local"));

            var minVersionBnwinProgram = new Version(7, 8, 11017, 46292);
            var minVersionBnwinAngebot = new Version(5, 8, 11017, 46292);

            // Version.Parse needs two to four numeric parts, or it throws.
            Version applicationVersion = Version.Parse(version.Split('-')[0]);

            return applicationVersion >= (hasAngebot ? minVersionBnwinAngebot : minVersionBnwinProgram);
        }

        /// <summary>
        /// For a path ending in "Angebot", FileList.txt is looked for in the sibling Update folder.
        /// Otherwise it is looked for in Update under the application path.
        /// </summary>
        private string GetFilelistPath(string applicationPath)
        {
            if (applicationPath.EndsWith("Angebot") || applicationPath.EndsWith("Angebot\\"))
            {
                return Path.Combine(applicationPath, "..\\Update\\FileList.txt");
            }

            return Path.Combine(applicationPath, "Update\\FileList.txt");
        }

        private async Task<string> CreateApiLink(string relayLinkName, string adresskuerzel, string token, bool activateLoadbalancing)
        {
            using (HttpClient httpClient = new HttpClient())
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", "Bearer " + token);
                string adresskuerzelEncoded = Uri.EscapeUriString(adresskuerzel);

                // The link name needs no escaping, because the regex left only letters, digits and
                // underscores. Loadbalancing is sent as "true" or "false".
                string requestString = Init.IdentityUrl + "relay/Bninfocenter-Connector/api/api/Installer/CreateRelayLink" +
                    $"?linkname={relayLinkName}&adresskuerzel={adresskuerzelEncoded}&activateLoadbalancing={activateLoadbalancing.ToString().ToLower()}";
                var response = await httpClient.GetAsync(requestString).ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException($"Relay Link konnte nicht erzeugt werden, ggf. existiert bereits ein Link mit dem selben Namen, oder der zu erzeugende Link {relayLinkName} enthält nicht erlaubte Zeichen. Detaillierter Fehler: " + await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }

                // The body of the response is used as the API key exactly as it arrives.
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Uses the password grant, with the license key as the username and the extended hardware
        /// parameters as the password.
        /// </summary>
        private async Task<(string token, string adresskuerzel)> GetBackendConnectorTokenAndAdresskuerzel(Alvedor.Api.Service.Security.LicenseConnect.Model.License license)
        {
            string url = "https://id.vendor.example/realms/alvedor-prod/protocol/openid-connect/token";
            using (HttpClient httpClient = new HttpClient())
            {
                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "scope", "licenseuiapi" },
                    { "client_id", "<client-id>" },
                    { "client_secret", "<client-secret>" }, 
                    { "password", license.HardwareParamsExtended },
                    { "username", license.LicenseKey }
                };
                var response = await httpClient.PostAsync(url, new FormUrlEncodedContent(dict)).ConfigureAwait(false);

                if (!response.IsSuccessStatusCode)
                {
                    throw new InvalidOperationException("Der Token zum erstellen des Relay-Links konnte nicht geholt werden " + response.ReasonPhrase);
                }

                string responseContent = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                var token = Newtonsoft.Json.Linq.JObject.Parse(responseContent)["access_token"];
                string tokenString = token.ToString();

                var tokenHandler = new JwtSecurityTokenHandler();
                // ReadJwtToken only decodes the token, without checking its signature. First
                // throws if there is no adresskuerzel claim.
                var tokenWithClaims = tokenHandler.ReadJwtToken(tokenString);
                string adresskuerzel = tokenWithClaims.Claims.First(claim => claim.Type == "adresskuerzel").Value;

                return (tokenString, adresskuerzel);
            }
        }

        public string GetHostnamefromUrl(string licenseServerHostname)
        {
            return licenseServerHostname.Split(':')[1].Substring(2);
        }
    }
}
