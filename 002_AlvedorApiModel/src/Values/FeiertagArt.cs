/*
 * Short-backed and starting at 1, so a default of 0 is undefined; Allgemein aliases
 * GesetzlicherFeiertagFix (2).
 */
namespace Alvedor.Api.Model.Values;

public enum FeiertagArt : short
{
    BetriebsfreierTag = 1,
    GesetzlicherFeiertagFix = 2,
    GesetzlicherFeiertagVariabel = 3,
    Allgemein = GesetzlicherFeiertagFix, // Name der Aufrufer (004, Regelarbeitszeit)
}
