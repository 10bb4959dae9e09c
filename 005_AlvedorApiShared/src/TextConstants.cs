/*
 * Shared texts: a mask for blocked sensitive content and the service's names.
 */
namespace Alvedor.Api.Shared;

public static class TextConstants
{
    public static string SensitiveContentBlocked = "***sensitive content blocked***";

    public static string ServiceName = "AlvedorBackendAPI";
    public static string ServiceDisplayName = "ALVEDOR Backend Dienst";
}
