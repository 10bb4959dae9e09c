/*
 * Short-backed; a default value is Manuell, and AusEreignis is 1.
 */
namespace Alvedor.Api.Model.Values;

public enum ErfassungsArt : short
{
    Manuell = 0,
    AusEreignis = 1,
}
