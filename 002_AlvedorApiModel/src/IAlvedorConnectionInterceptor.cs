using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Alvedor.Api.Model;

/// <summary>
/// Interceptor für die Datenbankverbindungen der ALVEDOR-Kontexte (Wiederholung bei Verbindungsfehlern).
/// </summary>
public interface IAlvedorConnectionInterceptor : IDbConnectionInterceptor
{
}
