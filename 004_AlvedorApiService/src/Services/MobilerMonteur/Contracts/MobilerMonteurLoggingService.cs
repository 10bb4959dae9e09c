/*
 * Internal contract for writing logbook entries per montageauftragId. One method writes a status
 * entry with an optional time and text, and the other writes a signature entry with a time and an
 * AnhangArt.
 */
using Alvedor.Api.Model.Values.Montageauftrag;
using Alvedor.Api.Service.Enums.MobilerMonteur;
using Alvedor.Api.Shared;

namespace Alvedor.Api.Service.Services.MobilerMonteur.Contracts
{
    internal interface IMobilerMonteurLogbuchService
    {
        Task AddEintragAsync(int montageauftragId, LogbuchStatus logbuchstatus, DateTime? anlageZeitpunkt = null, string logbuchEintrag = null);
        Task AddUnterschriftEintragAsync(int montageauftragId, DateTime zeitpunkt, AnhangArt anhangArt);
    }
}
