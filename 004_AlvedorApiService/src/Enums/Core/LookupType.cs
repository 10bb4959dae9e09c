/*
 * Six lookup lists with implicit values 0 to 5, kept apart from Vorgangssuche.LookupType.
 */
namespace Alvedor.Api.Service.Enums.Core;
public enum LookupType
{
    ProjektHauptstatus,
    AktivitaetZustaendigkeiten,
    AktivitaetStatus,
    ArchivBezugsarten,
    RegieHauptstatus,
    WartAuftragStatus
}
