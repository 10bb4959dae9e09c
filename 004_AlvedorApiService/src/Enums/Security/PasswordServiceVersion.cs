/*
 * Two password conversion variants named after .NET crypto classes, valued 0 and 1.
 */
namespace Alvedor.Api.Service.Enums.Security
{
    public enum PasswordServiceVersion
    {
        Sha1Managed,
        Rfc2898DeriveBytes
    }
}
