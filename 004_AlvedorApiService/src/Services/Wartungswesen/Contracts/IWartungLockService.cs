/*
 * Public contract that locks and unlocks an Anlage by anlagenNr and Anlagenart; the lock and
 * unlock force flags both default to false.
 */
using Alvedor.Api.Model.Values.Wartungswesen;

namespace Alvedor.Api.Service.Services.Wartungswesen.Contracts;

public interface IWartungLockService
{
    Task LockAnlageAsync(string anlagenNr, Anlagenart anlagenart, bool forceLock = false);

    Task UnLockAnlageAsync(string anlagenNr, Anlagenart anlagenart, bool forceUnlock = false);

    Task EnsureLockingAsync(string anlagenNr, Anlagenart anlagenart);

    Task<bool> LockedByDifferentUserAsync(string anlagenNr, Anlagenart anlagenart);
}
