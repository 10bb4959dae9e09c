/*
 * Prefixes schema-less SQL Server table identifiers with a database name looked up through
 * IDbConnectionStringHelper.GetDbName. This gives the three-part form [db]..[table], so each table
 * is addressed in the database that its family and the request's tenant map to.
 */
using Alvedor.Api.Model.EntityFramework.Contracts;
using Microsoft.EntityFrameworkCore.SqlServer.Storage.Internal;
using Microsoft.EntityFrameworkCore.Storage;
using System.Text;

namespace Alvedor.Api.Model.EntityFramework;

internal class AlvedorSqlServerSqlGenerationHelper : SqlServerSqlGenerationHelper
{
    private readonly IDbConnectionStringHelper _dbConnectionStringHelper;

    public AlvedorSqlServerSqlGenerationHelper(RelationalSqlGenerationHelperDependencies dependencies,
        IDbConnectionStringHelper dbConnectionStringHelper)
        : base(dependencies)
    {
        _dbConnectionStringHelper = dbConnectionStringHelper;
    }

    private string GetDatabaseName(string tablename)
    {
        return _dbConnectionStringHelper.GetDbName(tablename);
    }

    public override string DelimitIdentifier(string name, string schema)
    {
        if (!string.IsNullOrEmpty(schema))
        {
            // die oberen Schichten wollen explizit ein "dbo"-Schema mitgeführt (aber auch ohne Wert) haben.
            return base.DelimitIdentifier(name, schema);
        }

        // Example: name WartAnlagen, schema null or empty, resolved database Wartung gives
        // [Wartung]..[WartAnlagen]. The base call with an empty schema adds no schema part.
        return DelimitIdentifier(GetDatabaseName(name)) + ".." + base.DelimitIdentifier(name, string.Empty);
    }

    public override void DelimitIdentifier(StringBuilder builder, string name, string schema)
    {
        // Only null counts as no schema here, whereas the string overload also prefixes for an
        // empty schema. After the appended .., base writes the bracketed name.
        if (schema == null)
        {
            DelimitIdentifier(builder, GetDatabaseName(name));
            builder.Append("..");
            // die oberen Schichten wollen explizit ein "dbo"-Schema mitgeführt (aber auch ohne Wert) haben.
        }

        base.DelimitIdentifier(builder, name, schema);
    }
}
