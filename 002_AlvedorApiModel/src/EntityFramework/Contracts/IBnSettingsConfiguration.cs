/*
 * Exposes read-only configuration values: two file paths and a database login suffix.
 */
namespace Alvedor.Api.Model.EntityFramework.Contracts
{
    public interface IBnSettingsConfiguration
    {
        string BnSettingsFilePath { get; }
        string BnContrlIniFilePath { get; }
        string DatabaseLoginSuffix { get; }
    }
}
