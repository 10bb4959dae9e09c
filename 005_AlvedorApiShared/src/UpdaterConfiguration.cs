/*
 * Settings for the updater: the target process and service, paths, license, API version, and
 * whether to force a restart.
 */
using System;

namespace Alvedor.Api.Shared;

public class UpdaterConfiguration
{
    public int ProcessId { get; set; }
    public string ServiceName { get; set; }
    public string ServiceFileName { get; set; }
    public string BnwinPath { get; set; }
    public string LicenseSerial { get; set; }

    public Version ApiVersion { get; set; }

    public bool ForceRestart { get; set; } = false;
}
