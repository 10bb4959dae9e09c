using System;
using Microsoft.Extensions.Logging;

namespace Alvedor.Api.Web.Services.Registry;

/// <summary>
/// Liest Werte unter einem Schlüssel der Registry des aktuellen Benutzers (z. B. VB6-GetSetting-Einträge).
/// </summary>
public abstract class RegistryAdapter
{
    private readonly ILogger _logger;

    protected RegistryAdapter(ILogger logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Schlüssel unterhalb von HKEY_CURRENT_USER, den die Unterklasse setzt.
    /// </summary>
    protected string Subkey { get; set; }

    /// <summary>
    /// Liefert den Wert <paramref name="key"/> als Text; null, wenn Schlüssel oder Wert fehlen
    /// (ohne Windows gibt es keine Registry und damit keinen Wert).
    /// </summary>
    public string Get(string key)
    {
        _logger.LogTrace("{Method} ({subkey}, {key})", nameof(Get), Subkey, key);

        // Microsoft.Win32.Registry exists only on Windows, so other systems return null before
        // touching it.
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }

        // OpenSubKey opens read-only and yields null for a missing subkey; that null, or a missing
        // value, makes Get return null. Non-string values come back through ToString.
        using var registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Subkey);
        return registryKey?.GetValue(key)?.ToString();
    }
}
