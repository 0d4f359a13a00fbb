/*
 * Contract for the PostgreSQL maintenance steps the bootstrapper uses: dropping and creating
 * databases, EF Core migration, running folders of .sql files and CSV master-data import. The bool
 * members report success, while the import members return nothing.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace LanneDor.MELTANIA.DataAccessObjects
{
    public interface IPostgresMigrationTools
    {
        bool CreateDatabase(string connectionString, string databaseName);

        bool DropDatabase(string connectionString, string databaseName);

        string GetDatabaseName(DbContext dbContext);

        string GetConnectionString(DbContext dbContext);

        bool Migrate(DbContext dbContext);

        bool RunScripts(string connectionString, string folder, Dictionary<string, string> replacements = null);

        void ImportMasterCSVData(string connectionString);

        void ImportMasterCSVTable(string connectionString, string tableName);
    }
}
