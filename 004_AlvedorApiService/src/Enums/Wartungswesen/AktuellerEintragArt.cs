/*
 * Five current-entry kinds, from Auftrag at 0 through Termin at 4.
 */
namespace Alvedor.Api.Service.Enums.Wartungswesen
{

public enum AktuellerEintragArt {
        Auftrag,
        Aktivitaet,
        Messdatensatz,
        Logbuchsatz,
        Termin
    }
}
