// Stand-in for an EF6 provider for MariaDB, which no registry serves: the members EF 6.4.4 calls,
// handing its connections to MySqlConnector.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Text;
using MySqlConnector;

namespace MariaDbProvider
{
    public class MariaDbProviderServices : DbProviderServices
    {
        public static readonly MariaDbProviderServices Instance = new MariaDbProviderServices();
        readonly Lazy<MariaDbProviderManifest> manifest = new Lazy<MariaDbProviderManifest>(() => new MariaDbProviderManifest());

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // A fixed token whatever server the connection reaches; GetDbProviderManifest ignores
            // the token and always returns the one manifest.
            return "10";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return manifest.Value;
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(SqlGenerator.Generate(commandTree));
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            // commandTimeout is ignored here and in the create and delete calls; Run opens its own
            // MySqlConnector connection from the connection string instead of using the connection
            // given.
            return Convert.ToInt64(Run(connection, true, "SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @name", connection.Database)) > 0;
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            Run(connection, true, "CREATE DATABASE " + SqlGenerator.Quote(connection.Database) + " CHARACTER SET utf8mb4", null);
            Run(connection, false, DbCreateDatabaseScript(null, storeItemCollection), null);
        }

        protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            Run(connection, true, "DROP DATABASE IF EXISTS " + SqlGenerator.Quote(connection.Database), null);
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            var sql = new StringBuilder();
            var sets = storeItemCollection.GetItems<EntityContainer>().SelectMany(c => c.BaseEntitySets).ToList();
            foreach (var set in sets.OfType<EntitySet>())
            {
                var columns = set.ElementType.Properties.Select(p => SqlGenerator.Quote(p.Name) + " " + ColumnType(p)
                    + (p.Nullable ? " NULL" : " NOT NULL") + (p.IsStoreGeneratedIdentity ? " AUTO_INCREMENT" : ""));
                sql.AppendFormat("CREATE TABLE {0} ({1}, PRIMARY KEY ({2})) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;\n", SqlGenerator.Quote(set.Table ?? set.Name),
                    string.Join(", ", columns), Names(set.ElementType.KeyMembers));
            }
            foreach (var set in sets.OfType<AssociationSet>())
            {
                var constraint = set.ElementType.Constraint;
                var principal = set.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
                var dependent = set.AssociationSetEnds[constraint.ToRole.Name].EntitySet;
                sql.AppendFormat("ALTER TABLE {0} ADD CONSTRAINT {1} FOREIGN KEY ({2}) REFERENCES {3} ({4}){5};\n",
                    SqlGenerator.Quote(dependent.Table ?? dependent.Name), SqlGenerator.Quote(set.Name), Names(constraint.ToProperties),
                    SqlGenerator.Quote(principal.Table ?? principal.Name), Names(constraint.FromProperties),
                    constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : "");
            }
            return sql.ToString();
        }

        static string Names(System.Collections.Generic.IEnumerable<EdmMember> members)
        {
            return string.Join(", ", members.Select(m => SqlGenerator.Quote(m.Name)));
        }

        static string ColumnType(EdmProperty property)
        {
            switch (property.TypeUsage.EdmType.Name)
            {
                case "varchar": return "varchar(" + property.MaxLength + ")";
                case "datetime": return "datetime(6)";
                case "bool": return "tinyint(1)";
                default: return property.TypeUsage.EdmType.Name;
            }
        }

        static object Run(DbConnection connection, bool onServer, string sql, string name)
        {
            var builder = new MySqlConnectionStringBuilder(connection.ConnectionString);
            if (onServer)
                builder.Database = "";
            using (var server = new MySqlConnection(builder.ConnectionString))
            {
                server.Open();
                var command = new MySqlCommand(sql, server);
                command.Parameters.AddWithValue("@name", name);
                return command.ExecuteScalar();
            }
        }
    }
}
