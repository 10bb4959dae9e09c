/*
 * Waits synchronously for the base data database, given tries, pause seconds and a callback
 * requesting more startup time.
 */
namespace Alvedor.Api.Service.Services.Contracts
{
    public interface IDbAvailabilityService
    {
        void WaitForGrunddatenDb(int tries, int pauseSeconds, Action requestAdditionalServiceStartupTime);
    }
}
