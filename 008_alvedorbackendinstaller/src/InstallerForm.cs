/*
 * Shows a window that starts the installation as soon as it appears. It reports each step on a
 * progress bar and a label, and ends with a success text or the error message.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Alvedor.Backend.Installer;

/// <summary>
/// Fenster mit dem Fortschritt der Installation (Schritte 0 bis 8 von <see cref="Installer.StartInstallation"/>).
/// </summary>
internal class InstallerForm : Form
{
    /// <summary>
    /// This is both the progress bar maximum and the step count shown in the label, so it has to
    /// match the steps the installer reports.
    /// </summary>
    private const int LastStep = 8;
    private readonly Installer _installer;
    private readonly string _applicationPath;
    private readonly ProgressBar _progressBar = new ProgressBar { Maximum = LastStep, Dock = DockStyle.Top, Height = 30 };
    private readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };

    public InstallerForm(Installer installer, string applicationPath)
    {
        _installer = installer;
        _applicationPath = applicationPath;
        Text = "ALVEDOR Backend Installer";
        ClientSize = new Size(480, 120);
        Controls.Add(_label);
        Controls.Add(_progressBar);
        // Installation begins only once the window is visible. InstallAsync catches its own
        // exceptions, so none escape this async handler.
        Shown += async (sender, e) => await InstallAsync();
    }

    private async Task InstallAsync()
    {
        // Progress captures the UI synchronization context when it is created here, so the
        // callback can touch the controls safely.
        var progress = new Progress<int>(step =>
        {
            // Clamping keeps a step above LastStep from throwing when it is set as the bar value.
            _progressBar.Value = Math.Min(step, LastStep);
            _label.Text = $"Schritt {step} von {LastStep}";
        });

        _label.Text = "Installation in " + _applicationPath;
        try
        {
            // The ini file is always BnContrl.ini in the application folder, and the run cannot be
            // cancelled.
            await _installer.StartInstallation(_applicationPath, Path.Combine(_applicationPath, "BnContrl.ini"), CancellationToken.None, progress);
            _label.Text = "Installation beendet";
        }
        catch (Exception ex)
        {
            _label.Text = "Installation abgebrochen: " + ex.Message;
            MessageBox.Show(ex.Message, Text);
        }
    }
}
