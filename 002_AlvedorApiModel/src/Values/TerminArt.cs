/*
 * Three values, 0 to 2; Termin, MitAktivitaet and WorkFlow are caller aliases of them.
 */
namespace Alvedor.Api.Model.Values;

public enum TerminArt
{
    Normal = 0,
    Fix = 1,
    Terminaktivitaet = 2,
    // Namen der Aufrufer (004, Aktivitäten/Termine)
    Termin = Normal,
    MitAktivitaet = Terminaktivitaet,
    WorkFlow = Terminaktivitaet
}
