// Stands in for the ALVEDOR licence server: answers the UDP discovery of CommunicationFactory and refuses every HTTP request (no licence, no online contract, no module).
using System.Net;
using System.Net.Sockets;
using System.Text;
using Alvedor.Api.Service.Security.LicenseConnect;
using Alvedor.Api.Service.Security.LicenseConnect.Broadcast;
using Microsoft.Extensions.Configuration;

// Same keys as 006's appsettings.json, e.g. --LicenseServerPort 20000 --LicenseDiscoveryPort 20001; host name "+" (default): any name of this machine
IConfiguration config = new ConfigurationBuilder().AddEnvironmentVariables().AddCommandLine(args).Build();
var settings = new LicenseSettings(s =>
{
    s.LicenseServerHostname = string.IsNullOrEmpty(config["LicenseServerHostname"]) ? "+" : config["LicenseServerHostname"];
    s.DiscoveryPort = config.GetValue<int>("LicenseDiscoveryPort");
    s.ServerPort = config.GetValue<int>("LicenseServerPort");
});

var stop = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Cancel();

string prefix = $"http://{settings.LicenseServerHostname}:{settings.ServerPort}/";
using var http = new HttpListener();
http.Prefixes.Add(prefix);
http.Start();
using var udp = new UdpClient(new IPEndPoint(IPAddress.Any, settings.DiscoveryPort));
Console.WriteLine($"Licence server replacement: HTTP {prefix} (refuses every request), UDP discovery on port {settings.DiscoveryPort}. Ctrl+C stops it.");

await Task.WhenAll(AnswerDiscoveryAsync(), RefuseRequestsAsync()).ContinueWith(_ => { });
Console.WriteLine("Licence server replacement stopped.");

async Task AnswerDiscoveryAsync()
{
    while (!stop.IsCancellationRequested)
    {
        UdpReceiveResult request = await udp.ReceiveAsync(stop.Token);
        if (Encoding.UTF8.GetString(request.Buffer) != CommunicationFactory.DiscoveryMessage)
        {
            continue;
        }

        Console.WriteLine($"Discovery from {request.RemoteEndPoint}: answered.");
        byte[] answer = Encoding.UTF8.GetBytes(prefix);
        await udp.SendAsync(answer, answer.Length, request.RemoteEndPoint);
    }
}

async Task RefuseRequestsAsync()
{
    while (!stop.IsCancellationRequested)
    {
        HttpListenerContext context = await http.GetContextAsync().WaitAsync(stop.Token);
        Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url?.PathAndQuery}: refused.");
        byte[] body = Encoding.UTF8.GetBytes("Keine Lizenz: dieser Lizenzserver-Ersatz vergibt keine Lizenzen.");
        context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
        context.Response.ContentType = "text/plain; charset=utf-8";
        await context.Response.OutputStream.WriteAsync(body, stop.Token);
        context.Response.Close();
    }
}
