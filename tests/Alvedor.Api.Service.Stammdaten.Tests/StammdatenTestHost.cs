using System;
using Alvedor.Tests.Shared;
using Microsoft.Extensions.DependencyInjection;

namespace Alvedor.Api.Service.Stammdaten.Tests;

/// <summary>Der gemeinsame Testcontainer (tests/Shared/AlvedorTestHost.cs) im gewählten Modus des Wartungswesens.</summary>
public sealed class StammdatenTestHost(bool wartungV2 = true, Action<IServiceCollection> replace = null) : AlvedorTestHost(wartungV2, replace: replace);
