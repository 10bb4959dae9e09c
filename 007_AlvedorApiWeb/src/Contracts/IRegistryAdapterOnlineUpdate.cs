/*
 * Contract for reading one online-update setting by key as text.
 */
namespace Alvedor.Api.Web.Contracts;

public interface IRegistryAdapterOnlineUpdate
{
    string Get(string key);
}
