/*
 * Explicit time-entry error codes 0 to 7, where TagAbgeschlossen takes 0, so an unset value reads
 * as that error rather than as no error.
 */
namespace Alvedor.Api.Service.Enums.Zeiterfassung
{
    public enum Fehlernummer
    {
        TagAbgeschlossen = 0,
        PersNrNichtExistent = 1,
        TaetigkeitSchluesselNichtExistent = 2,
        LohnArtNichtExistent = 3,
        UngueltigeFesteLohnart = 4,
        UngueltigerVorgang = 5,
        UngueltigeMontageauftragsId=6,
        UngueltigeMontageauftragsVorgangsart=7,
    }
}
