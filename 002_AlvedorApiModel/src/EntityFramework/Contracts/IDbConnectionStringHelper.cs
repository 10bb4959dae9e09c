/*
 * Public contract of lookups keyed by table name, DatabaseFamily or an existing connection string;
 * every member returns a string.
 */
namespace Alvedor.Api.Model.EntityFramework.Contracts;

public interface IDbConnectionStringHelper
{
    string GetTenant();
    string GetDbName(string tablename);
    string GetDbNameMitStandardSchema(string tableName);
    string GetFirstDbConnectionString();
    string GetIdentityConnectionString();
    string BuildStandardSqlConnectionString(string alvedorConnectionString);
    string GetDatenbankPfadForDbFamily(DatabaseFamily dbFamily);
}
