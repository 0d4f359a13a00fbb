/*
 * Performs the PostgreSQL steps behind the bootstrapper: dropping and creating databases, applying
 * EF Core migrations, running folders of .sql files and bulk-loading master CSV files from
 * AppSetting.StoragePath. Raw SQL goes through the injected IDatabaseAccess, and only DropDatabase
 * and CreateDatabase pass its bool back. Names spliced into SQL have their quote characters
 * doubled for the context they sit in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects.Interfaces;

namespace LanneDor.MELTANIA.DataAccessObjects.Implementations
{
    public class PostgresMigrationTools : IPostgresMigrationTools
    {
        private readonly IDatabaseAccess _databaseAccess;
        private readonly AppSetting _appSetting;

        public PostgresMigrationTools(IDatabaseAccess databaseAccess, AppSetting appSetting)
        {
            _databaseAccess = databaseAccess;
            _appSetting = appSetting;
        }

        /// <summary>
        /// Applies all pending EF Core migrations to the context's database; any exception becomes
        /// false with a console message, so callers learn of a failure only from the return value.
        /// </summary>
        public bool Migrate(DbContext dbContext)
        {
            bool result = true;

            try
            {
                dbContext.Database.Migrate();
            }
            catch (Exception ex)
            {
                result = false;
                Console.Write("The was a problem migrating the database: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// PostgreSQL will not drop the database a session is connected to, so connectionString
        /// must point at a different database on the same server.
        /// </summary>
        public bool DropDatabase(string connectionString, string databaseName)
        {
            try
            {
                Console.WriteLine("Terminating");
                // Other sessions on the target are ended first because DROP DATABASE fails while
                // any are connected; the pg_backend_pid check keeps this session alive, and the
                // result of this step is not checked.
                _databaseAccess.ExecuteNonSafeSql(connectionString, "SELECT pg_terminate_backend(pg_stat_activity.pid) FROM pg_stat_activity WHERE pg_stat_activity.datname = '" + databaseName.Replace("'", "''") + "'  AND pid <> pg_backend_pid();");
                Console.WriteLine("Dropping");
                // IF EXISTS lets the drop succeed on a first run, when the database does not exist
                // yet.
                return _databaseAccess.ExecuteNonSafeSql(connectionString, "DROP DATABASE IF EXISTS \"" + databaseName.Replace("\"", "\"\"") + "\";");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        public bool CreateDatabase(string connectionString, string databaseName)
        {
            // Doubling embedded quotes keeps the name a single identifier, so my"db is sent as
            // "my""db"; the quoting also keeps its case instead of folding it to lower case.
            return _databaseAccess.ExecuteNonSafeSql(connectionString, "CREATE DATABASE \"" + databaseName.Replace("\"", "\"\"") + "\";");
        }

        public string GetConnectionString(DbContext dbContext)
        {
            try
            {
                return dbContext.Database.GetDbConnection().ConnectionString;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Problem getting connection string: " + ex.Message);
                throw;
            }
        }

        public string GetDatabaseName(DbContext dbContext)
        {
            try
            {
                return dbContext.Database.GetDbConnection().Database;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Problem getting database name: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// A missing folder throws before the loop and is not caught here. Inside the loop, only an
        /// exception while reading or rewriting a file returns false, and that skips the remaining
        /// files.
        /// </summary>
        public bool RunScripts(string connectionString, string folder, Dictionary<string, string> replacements = null)
        {
            var fileEntries = Directory.EnumerateFiles(folder, "*.sql");
            foreach (var fileName in fileEntries)
            {
                try
                {
                    string sql = File.ReadAllText(fileName);

                    if (replacements != null)
                    {
                        foreach (var kvp in replacements)
                        {
                            // Replacements run in dictionary order, each on the output of the one
                            // before, so text inserted by one pair can be matched by a later key.
                            sql = sql.Replace(kvp.Key, kvp.Value, StringComparison.InvariantCulture);
                        }
                    }

                    Console.WriteLine(" Executing: " + fileName);
                    // The bool returned here is not checked, so a script whose execution reports
                    // false neither stops the loop nor changes the result.
                    _databaseAccess.ExecuteNonSafeSql(connectionString, sql);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Problem running script: " + ex.Message);
                    return false;
                }
            }

            return true;
        }

        public void ImportMasterCSVData(string connectionString)
        {
            // Country is loaded before Currency, and neither call reports a failure back.
            ImportMasterCSVTable(connectionString, "Country");
            ImportMasterCSVTable(connectionString, "Currency");
        }

        public void ImportMasterCSVTable(string connectionString, string tableName)
        {
            string storagePath = _appSetting.StoragePath + @"/CSVMasterData";
            // COPY FROM a file path is read by the PostgreSQL server process, so the CSV must sit
            // on the database server's file system, and CSV HEADER skips its first line. With
            // StoragePath /data and tableName Country, the path is
            // /data/CSVMasterData/Country.csv.
            var sql = "COPY public.\"" + tableName.Replace("\"", "\"\"") + "\" FROM '" + (storagePath + "/" + tableName + ".csv").Replace("'", "''") + "' DELIMITER ',' CSV HEADER;";
            _databaseAccess.ExecuteNonSafeSql(connectionString, sql);
        }
    }
}
