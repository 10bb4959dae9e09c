/*
 * Binds the "Serilog" configuration section to a SerilogConfiguration and passes the bound result,
 * unchanged, to the reader that calls it.
 */
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Contracts;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing
{
    internal class SerilogConfigurationParser : ISerilogConfigurationParser
    {
        public SerilogConfiguration ParseConfig(IConfiguration configuration)
        {
            return configuration.GetSection("Serilog").Get<SerilogConfiguration>()!;
        }
    }
}
