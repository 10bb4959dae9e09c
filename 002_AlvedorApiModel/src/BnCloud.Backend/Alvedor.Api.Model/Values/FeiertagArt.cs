namespace Alvedor.Api.Model.Values;

public enum FeiertagArt : short
{
    BetriebsfreierTag = 1,
    GesetzlicherFeiertagFix = 2,
    GesetzlicherFeiertagVariabel = 3,
}
