using System;
using Alvedor.Tests.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Mid.Tests;

/// <summary>Der gemeinsame Testcontainer (tests/Shared/AlvedorTestHost.cs) im gewählten Modus des Wartungswesens.</summary>
public sealed class MidTestHost(bool wartungV2 = true, Action<IServiceCollection> replace = null) : AlvedorTestHost(wartungV2, replace: replace);
