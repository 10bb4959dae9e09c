/*
 * A Topshelf service control that builds and starts the web host from the DI collection prepared
 * in Program, then stops and disposes it on shutdown.
 */
using Alvedor.Api.Host;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;


using Topshelf;

namespace Alvedor.Api.Svc
{
    public class Service : ServiceControl
    {
        private IHost _webHost;

        public ServiceCollection Collection { get; set; }

        public bool Start(HostControl hostControl)
        {
            // Collection must be set before Start runs; Program sets it in ConstructUsing.
            _webHost = Alvedor.Api.Host.Program.CreateWebHostBuilder([], Collection).Build();
            _webHost.StartAsync().GetAwaiter().GetResult();
            return true;
        }

        public bool Stop(HostControl hostControl)
        {
            // The null checks let Stop succeed even without a prior Start.
            _webHost?.StopAsync().GetAwaiter().GetResult();
            _webHost?.Dispose();
            return true;
        }
    }
}
