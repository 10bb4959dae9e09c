/*
 * Relay link settings deserialized from JSON; RelayConnectService fills in AuthorityUrlComputed,
 * and ApplicationHosts defaults to an empty collection.
 */
using System.Collections.Generic;

namespace Alvedor.Api.Web.Dtos;

public class DtoRelayConfig
{
    public string AuthorityUrl { get; set; }
    public string RelayUrl { get; set; }
    public string AuthorityUrlComputed { get; set; }
    public IEnumerable<string> ApplicationHosts { get; set; } = [];
}
