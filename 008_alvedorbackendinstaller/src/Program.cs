/*
 * Entry point of the installer. It wires up the license connection objects and locates
 * Bnwinlocal.ini through AlvedorAccess. It then either stops with a message or opens the progress
 * window for the application path read from that file.
 */
using System;
using System.Windows.Forms;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast;

namespace Alvedor.Backend.Installer;

internal static class Program
{
    /// <summary>Sucht BnwinLocal und den bnwin-Pfad und startet die Installation mit Fortschrittsfenster.</summary>
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();

        // LicenseServerHostname setzt die Installation aus der bnContrl.ini (LicServer)
        var licenseSettings = new LicenseSettings(settings => { });
        // The license chain is built by hand here because the installer has no dependency
        // injection container.
        var licenseConnector = new LicenseConnector(
            new LicenseAdapter(licenseSettings, new CommunicationFactory(licenseSettings, new UdpClientFactory())),
            new LicenseValidator(),
            new LicenseParser());
        var alvedorAccess = new AlvedorAccess(licenseConnector);

        // A null path means the ini was not found, and the installer stops before any window
        // opens.
        string bnwinLocalIniPath = alvedorAccess.GetBnwinLocalIniPath(alvedorAccess.GetLocalAppPath());
        if (bnwinLocalIniPath == null)
        {
            MessageBox.Show("Bnwinlocal.ini wurde nicht gefunden" + Environment.NewLine + "Installation wird abgebrochen");
            return;
        }

        // Application.Run blocks until the progress window is closed.
        Application.Run(new InstallerForm(new Installer(alvedorAccess, licenseSettings), alvedorAccess.GetApplicationPath(bnwinLocalIniPath)));
    }
}
