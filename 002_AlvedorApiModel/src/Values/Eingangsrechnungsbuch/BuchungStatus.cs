/*
 * Short-backed codes 0 to 2; a default value is Ungebucht.
 */
namespace Alvedor.Api.Model.Values.Eingangsrechnungsbuch;

public enum BuchungStatus : short
{
    Ungebucht = 0,
    Teilgebucht = 1,
    Verbucht = 2
}
