/*
 * Four stored values, 0 to 3, plus caller aliases that share those numbers, so an alias always
 * compares equal to its target.
 */
namespace Alvedor.Api.Model.Values;

public enum AktiveRueckmeldungArt
{
    Nie = 0,
    BeiAenderung = 1,
    BeiErledigt = 2,
    Immer = 3,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Default = Nie,
    MitAenderung = BeiAenderung,
    MitErledigt = BeiErledigt,
    MitAenderungUndErledigt = Immer
}
