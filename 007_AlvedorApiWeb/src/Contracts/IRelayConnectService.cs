/*
 * Contract for resolving the identity authority URL and fetching relay link configuration.
 */
using System.Threading.Tasks;
using Alvedor.Api.Web.Dtos;

namespace Alvedor.Api.Web.Contracts;

public interface IRelayConnectService
{
    Task<DtoRelayConfig> BuildAuthorityUrlAsync();
    Task<DtoRelayConfig> GetRelayConfigAsync(string linkId);
}
