namespace Alvedor.Api.Model.EntityFramework.Contracts
{
    /// <summary>
    /// Exposes two file paths as read-only properties; implementers supply the values.
    /// </summary>
    public interface IBnSettingsConfiguration
    {
        string BnSettingsFilePath { get; }
        string BnContrlIniFilePath { get; }
    }
}
