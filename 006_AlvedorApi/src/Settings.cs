/*
 * Holds the service name that the update job hands to the updater.
 */
namespace Alvedor.Api.Svc
{
    internal class Settings
    {
        public string Servicename { get; set; }
    }
}
