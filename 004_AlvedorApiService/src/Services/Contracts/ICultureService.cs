/*
 * Exposes the culture currently in effect as a read-only CultureInfo property.
 */
using System.Globalization;

namespace Alvedor.Api.Service.Services.Contracts
{
    public interface ICultureService
    {
        CultureInfo CurrentCulture { get; }
    }
}
