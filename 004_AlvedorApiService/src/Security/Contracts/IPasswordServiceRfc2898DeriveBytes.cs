namespace Alvedor.Api.Service.Security.Contracts;

/// <summary>
/// Sichere Passwortverschlüsselung (PBKDF2 mit Salt), gespeichert in LogBenutzer.HashedPassword.
/// </summary>
public interface IPasswordServiceRfc2898DeriveBytes : IPasswordService
{
}
