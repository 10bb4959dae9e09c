namespace Alvedor.Api.Service.Security
{
    /// <summary>
    /// Constants for <see cref="Alvedor.Api.Service"/>.
    /// </summary>
    internal static class TextConstants
    {
        /// <summary>
        /// Sensitive Message of Serilog.
        /// </summary>
        public static string SensitiveContentBlocked = "***sensitive content blocked***";
    }
}
