/*
 * Returns a new de-DE culture on every access, whatever the machine or request culture is.
 */
using Alvedor.Api.Service.Services.Contracts;
using System.Globalization;

namespace Alvedor.Api.Service.Services;

internal class CultureService
    : ICultureService
{
    public CultureInfo CurrentCulture => new("de-DE");
}
