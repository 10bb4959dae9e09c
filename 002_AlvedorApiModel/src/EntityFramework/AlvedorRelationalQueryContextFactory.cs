/*
 * Extends EF Core query context creation so that each QueryContext it creates gets one extra
 * parameter named after the tenant of the current request.
 */
using Alvedor.Api.Model.EntityFramework.Contracts;
using Alvedor.Api.Shared.Exceptions.Configuration;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Internal;

namespace Alvedor.Api.Model.EntityFramework;

public class AlvedorRelationalQueryContextFactory : RelationalQueryContextFactory
{
    private const string _TENANT_PARAM_PREFIX = "88FE13AF-EC7C-46B3-B5A2-C15200ECFC08";
    private readonly IDbConnectionStringHelper _connStringHelper;

    public AlvedorRelationalQueryContextFactory(QueryContextDependencies dependencies,
        RelationalQueryContextDependencies relationalDependencies, IDbConnectionStringHelper connStringHelper)
        : base(dependencies, relationalDependencies)
    {
        // A missing helper fails at construction with a configuration exception rather than later
        // inside Create.
        _connStringHelper = connStringHelper ?? throw new AlvedorServerConfigurationException($"{nameof(connStringHelper)} is null.");
    }

    public override QueryContext Create()
    {
        QueryContext ctx = base.Create();
        AddTenantParameter(ctx);
        return ctx;
    }

    private void AddTenantParameter(IParameterValues ctx)
    {
        // The parameter name is the fixed prefix, a '|' and GetTenant(), for example prefix|abc
        // for tenant abc or prefix| with no tenant. The value is null, so only the name carries
        // the tenant.
        ctx.AddParameter(_TENANT_PARAM_PREFIX + "|" + _connStringHelper.GetTenant(), null);
    }
}
