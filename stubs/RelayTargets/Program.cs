// Stand-in for the central servers (see RelayTargetsServer.cs). Start: dotnet run --project stubs/RelayTargets -- --port 5020
using System;
using Microsoft.Extensions.Hosting;
using RelayTargets;

var portArgument = Array.IndexOf(args, "--port");
var port = portArgument >= 0 ? int.Parse(args[portArgument + 1]) : 5020;
RelayTargetsServer.Start(port).WaitForShutdown();
