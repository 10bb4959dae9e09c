/*
 * Holds installer-wide paths and URLs as public static fields, computed once from Program Files,
 * the temp folder and the startup folder. Static initializers run in textual order, so each base
 * path must stay declared above the fields combined from it. An example chain is
 * BackendServicePath to WwwRootPath to BnappPath to AssetsPath to KundeJsonPath.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Alvedor.Backend.Installer
{
public static class Init
    {
        /// <summary>
        /// Read again on each access, while FolderWithFilesToExtract copies its value only once.
        /// </summary>
        public static string AssemblyDirectory {  get { return Application.StartupPath; } }

        public static string OpcPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ALVEDOR Informationssysteme GmbH", "Backend Opc Service");
        public static string BackendServicePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ALVEDOR Informationssysteme GmbH", "Backend Service");
        public static string ScriptsPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ALVEDOR Informationssysteme GmbH", "Scripts");
        public static string AlvedorInformationssystemeGmbhPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ALVEDOR Informationssysteme GmbH");
        /// <summary>
        /// Assigning BackendServicePath later does not update this or the other derived paths,
        /// because they were combined when the class was first initialized.
        /// </summary>
        public static string AppsettingsJsonPath = System.IO.Path.Combine(BackendServicePath, "appsettings.json");
        public static string WwwRootPath = System.IO.Path.Combine(BackendServicePath, "wwwroot");
        public static string BnappPath = System.IO.Path.Combine(WwwRootPath, "bnapp");
        public static string AssetsPath = System.IO.Path.Combine(BnappPath, "assets");
        public static string KundeJsonPath = System.IO.Path.Combine(AssetsPath, "kunde.json");
        public static string ExeConfigPath = System.IO.Path.Combine(OpcPath, "Thinktecture.Relay.OnPremiseConnectorService.exe.config");
        public static string TempPath = System.IO.Path.Combine(Path.GetTempPath(), "ALVEDORBackendInstaller");
        public static string FolderWithFilesToExtract = System.IO.Path.Combine(AssemblyDirectory, "FilesToUnzip");
        public static string BackendServiceExePath = System.IO.Path.Combine(BackendServicePath, "Alvedor.Api.Svc.exe");
        public static string OpcServicePath = System.IO.Path.Combine(OpcPath, "Thinktecture.Relay.OnPremiseConnectorService.exe");
        public static string RelayUrl = "https://relay.vendor.example/";
        public static string IdentityUrl = "https://pwaidentity.vendor.example/";
        /// <summary>
        /// Starts as null, so code that reads it must handle the unset case.
        /// </summary>
        public static string RelayLink = null;
    }
}
