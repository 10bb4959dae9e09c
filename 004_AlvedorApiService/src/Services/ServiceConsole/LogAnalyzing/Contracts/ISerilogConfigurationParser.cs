/*
 * Declares an internal contract that turns an IConfiguration into a SerilogConfiguration object
 * synchronously.
 */
using Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Configuration;
using Microsoft.Extensions.Configuration;

namespace Alvedor.Api.Service.Services.ServiceConsole.LogAnalyzing.Contracts;

internal interface ISerilogConfigurationParser
{
    SerilogConfiguration ParseConfig(IConfiguration configuration);
}
