/*
 * Read-only access to string settings, looked up by key name.
 */
namespace Alvedor.Api.Web.Registry
{
    public interface IRegistryAdapterOnlineUpdate
    {
        string Get(string key);
    }
}
