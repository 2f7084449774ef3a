// Stand-in for SQL Server Compact 4.0 (provider "System.Data.SqlServerCe.4.0"), which no registry
// serves for .NET. It registers that invariant name with Entity Framework and hands every call on to
// SQLite (System.Data.SQLite.EF6), so CleanDB.sdf and the user database are SQLite files.
// Compiled into LorsaNex, beside settingsDBEntities, which sets it before its first use.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.SQLite.EF6;

namespace LorsaNex
{
    public partial class settingsDBEntities
    {
        // settingsDBEntities(string) builds its ObjectContext before DbContext can look for a
        // configuration, so the provider is registered before the first context is made.
        static settingsDBEntities()
        {
            DbConfiguration.SetConfiguration(new SqlServerCeConfiguration());
        }
    }

    public class SqlServerCeConfiguration : DbConfiguration
    {
        public const string InvariantName = "System.Data.SqlServerCe.4.0";

        public SqlServerCeConfiguration()
        {
            SetProviderFactory(InvariantName, SQLiteProviderFactory.Instance);
            SetProviderServices(InvariantName, (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            AddInterceptor(new IdentityInsertInterceptor());
        }
    }

    /// <summary>
    /// SQLite takes explicit key values without SET IDENTITY_INSERT, which it does not know, so that
    /// statement succeeds without being sent.
    /// </summary>
    internal class IdentityInsertInterceptor : IDbCommandInterceptor
    {
        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
        {
            if (command.CommandText.TrimStart().StartsWith("SET IDENTITY_INSERT", System.StringComparison.OrdinalIgnoreCase))
            {
                interceptionContext.Result = 0;
            }
        }
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }
}
