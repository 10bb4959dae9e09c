/*
 * A Quartz job handed an IServiceScope through Scope for resolving scoped services.
 */
using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace Alvedor.Api.Svc.Jobs;

internal interface IAlvedorScopedJob : IJob
{
    public IServiceScope Scope { get; set; }
}
