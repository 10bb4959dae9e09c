/*
 * Short-backed; Beauftragt is -1, so numeric order differs from declaration order.
 */
namespace Alvedor.Api.Model.Values.Projekt;

public enum NachtragStatus : short
{
    Erfasst = 0,
    Angeboten = 1,
    Beauftragt = -1,
    Abgelehnt = 2
}
