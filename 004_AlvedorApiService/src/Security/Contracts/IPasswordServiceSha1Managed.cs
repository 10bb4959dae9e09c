namespace Alvedor.Api.Service.Security.Contracts;

/// <summary>
/// Alte Passwortverschlüsselung (SHA1, ohne Salt), gespeichert in LogBenutzer.Passwort.
/// </summary>
public interface IPasswordServiceSha1Managed : IPasswordService
{
}
