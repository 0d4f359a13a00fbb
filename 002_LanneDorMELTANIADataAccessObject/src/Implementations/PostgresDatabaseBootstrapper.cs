/*
 * Sets up PostgreSQL for a list of EF Core contexts by calling IPostgresMigrationTools to drop,
 * create and migrate, and then seeds the main database. BootstrapDatabaseMigrationOnly also walks
 * the companies stored in the auth database and migrates each company database it can reach.
 * Seeding and sequence resets go to the MELTANIADatabaseContext found in DbContexts, so that list
 * must hold one. Initialize chains migration, base-data import, scripts and sequence reset in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects.Interfaces;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.DataAccessObjects.Implementations
{
    public class PostgresDatabaseBootstrapper : IDatabaseBootstrapper
    {
        private readonly IPostgresMigrationTools _bootstrapMigrationTools;
        private readonly IConfigurationRoot _configurationRoot;
        /// <summary>
        /// Names of the company databases this instance has already migrated; the set is never
        /// cleared, so a repeat call on the same instance skips them.
        /// </summary>
        private HashSet<string> _databaseNames = new HashSet<string>();

        public PostgresDatabaseBootstrapper(
            IList<DbContext> dbContexts,
            IConfigurationRoot configurationRoot,
            IPostgresMigrationTools bootstrapMigrationTools)
        {
            DbContexts = dbContexts;
            _configurationRoot = configurationRoot;
            _bootstrapMigrationTools = bootstrapMigrationTools;
        }

        public IList<DbContext> DbContexts { get; set; }

        /// <summary>
        /// For each context the stages run in order, each only if the one before succeeded; the
        /// result is true only when every context and the optional seeding succeed. An exception on
        /// one context is logged and marks the result false, and the loop goes on to the next
        /// context.
        /// </summary>
        public bool BootstrapDatabases(bool dropCreateDatabases, bool applyMigrations, SeedFlags applyUserDefinedContent)
        {
            var result = true;

            foreach (var dbContext in DbContexts)
            {
                try
                {
                    var processResult = true;
                    // The same configured connection string serves every context and is the
                    // session that issues DROP and CREATE; the target name comes from the
                    // context's own connection.
                    string connectionString = _configurationRoot.GetConnectionString(EnvironmentVariables.DBConnectionString);

                    if (dropCreateDatabases)
                    {
                        var databaseName = _bootstrapMigrationTools.GetDatabaseName(dbContext);
                        Console.WriteLine("Dropping database: " + databaseName);
                        // Kill whole database
                        processResult = _bootstrapMigrationTools.DropDatabase(connectionString, databaseName);

                        // When the drop fails, creation is skipped and processResult stays false,
                        // so migrations and scripts are skipped for this context too.
                        if (processResult)
                        {
                            Console.WriteLine("Creating database: " + databaseName);
                            processResult = _bootstrapMigrationTools.CreateDatabase(connectionString, databaseName);
                        }
                        else
                        {
                            Console.WriteLine("Failed to drop database: " + databaseName);
                        }
                    }

                    // With dropCreateDatabases false, processResult is still true here, so
                    // migrations depend only on applyMigrations.
                    if (applyMigrations & processResult)
                    {
                        Console.WriteLine("Applying the migrations.");
                        processResult = _bootstrapMigrationTools.Migrate(dbContext);
                        SeedMELTANIAApplicationUser();
                    }

                    if (processResult)
                    {
                        // The private RunScripts returns true, so this leaves processResult as the
                        // earlier stages set it.
                        processResult = RunScripts();
                    }

                    // A failure on any context makes the whole result false.
                    result &= processResult;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error in BootstrapDatabases: " + ex.Message);
                    result = false;
                }
            }

            // BootstrapUserDefinedContent rethrows its exceptions and this call sits outside the
            // try, so a seeding error leaves this method as an exception rather than a false
            // result.
            if (applyUserDefinedContent != SeedFlags.None)
            {
                // Seeding runs after the database loop and cannot undo a failure in it.
                result &= BootstrapUserDefinedContent(applyUserDefinedContent);
            }

            return result;
        }

        /// <summary>
        /// Migrates every context. A false from Migrate makes the result false but the loop goes
        /// on, while an exception is logged and rethrown, which ends the loop.
        /// </summary>
        public bool BootstrapDatabaseMigrationOnly()
        {
            bool result = true;

            foreach (DbContext dbContext in DbContexts)
            {
                try
                {
                    var databaseName = _bootstrapMigrationTools.GetDatabaseName(dbContext);
                    Console.WriteLine("Migrate database: " + databaseName);

                    bool migrated = _bootstrapMigrationTools.Migrate(dbContext);
                    result &= migrated;

                    // Company databases are visited only after the auth database migrated; the
                    // name is lowered before the check, so "MELTANIA-Auth" also matches.
                    if (migrated && databaseName.ToLower() == "meltania-auth")
                    {
                        var meltaNiaAuthDatabaseContext = dbContext as MELTANIAAuthDatabaseContext;

                        // Get list of all companies with connection strings
                        List<MasterCompanyEntity> listMasterCompanyEntity = meltaNiaAuthDatabaseContext.Companies.Include(ek => ek.EncryptionKey).OrderBy(o => o.CreatedTimestamp).Where(f => !string.IsNullOrEmpty(f.ConnectionString)).ToList();

                        // Get the company that uses the default connection string
                        MasterCompanyEntity masterCompanyEntity = meltaNiaAuthDatabaseContext.Companies.OrderBy(o => o.CreatedTimestamp).Where(f => string.IsNullOrEmpty(f.ConnectionString)).FirstOrDefault();
                        // Adds the oldest company without its own connection string, where there is
                        // one.
                        if (masterCompanyEntity != null)
                        {
                            // Because it is appended last, the company on the default connection
                            // string has its database migrated after every company-specific one.
                            listMasterCompanyEntity.Add(masterCompanyEntity);
                        }

                        int iterations = 0;
                        foreach (MasterCompanyEntity entity in listMasterCompanyEntity)
                        {
                            iterations++;

                            Encryption encryption = null;
                            // A company's own key and IV decrypt its stored connection string;
                            // companies without a key fall back to the EncryptionKey:Key and
                            // EncryptionKey:IV settings.
                            if (entity.EncryptionKey != null)
                            {
                                encryption = new Encryption(entity.EncryptionKey.Key, entity.EncryptionKey.IV);
                            }
                            else
                            {
                                encryption = new Encryption(_configurationRoot["EncryptionKey:Key"], _configurationRoot["EncryptionKey:IV"]);
                            }

                            string connectionString = string.Empty;
                            // Only the appended default company can reach this branch, because the
                            // first query kept only companies with a non-empty connection string.
                            if (string.IsNullOrEmpty(entity.ConnectionString))
                            {
                                connectionString = _configurationRoot.GetConnectionString(EnvironmentVariables.DBConnectionString);
                            }
                            else
                            {
                                connectionString = encryption.Decrypt(entity.ConnectionString);
                            }

                            DbContextOptionsBuilder<MELTANIADatabaseContext> optionsBuilder = new DbContextOptionsBuilder<MELTANIADatabaseContext>();
                            optionsBuilder.UseNpgsql(connectionString);

                            // Each company gets its own context, which is disposed before the next
                            // company is handled.
                            using (MELTANIADatabaseContext context = new MELTANIADatabaseContext(optionsBuilder.Options, null, null))
                            {
                                // A database that cannot be reached, or that has no pending
                                // migrations, is skipped without changing the result.
                                if (context.Database.CanConnect() && context.Database.GetPendingMigrations().Any())
                                {
                                    databaseName = _bootstrapMigrationTools.GetDatabaseName(context);

                                    // Companies that share a database migrate it once: if two
                                    // companies' connection strings both name tenant_a, the first
                                    // migrates it and records the name, and the second finds the
                                    // name in the set and skips it.
                                    if (!_databaseNames.Contains(databaseName))
                                    {
                                        Console.WriteLine("Database Migrate: " + databaseName);
                                        // A failure on any company database makes the result false.
                                        result &= _bootstrapMigrationTools.Migrate(context);
                                        _databaseNames.Add(databaseName);
                                    }
                                }

                                context.Database.CloseConnection();
                            }

                            Thread.Sleep(100);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex);
                    throw;
                }
            }

            return result;
        }

        /// <summary>
        /// Applies the BaseData import when that flag is set, then resets the sequences for any
        /// flags value; it returns true or throws. No flag other than BaseData is acted on here.
        /// </summary>
        public virtual bool BootstrapUserDefinedContent(SeedFlags seedFlags)
        {
            var dbContext = GetMELTANIADatabaseContext();
            // Seed base reference data
            try
            {
                if (seedFlags.HasFlag(SeedFlags.BaseData))
                {
                    SeedBaseData(dbContext);
                }

                ResetSeeds();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Migration runs first so the tables exist before the CSV import, and ResetSeeds runs
        /// after the import so the sequences move past the imported ids. The bool from
        /// BootstrapDatabaseMigrationOnly is not checked; only an exception stops the chain, and it
        /// is logged and rethrown.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                BootstrapDatabaseMigrationOnly();
                SeedBaseData(GetMELTANIADatabaseContext());
                RunScripts();
                ResetSeeds();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Imports the master countries and currencies into the main database while its Country
        /// table is empty.
        /// </summary>
        private void SeedBaseData(MELTANIADatabaseContext dbContext)
        {
            Console.WriteLine("Seeding Base Data");
            // Only an empty Country table triggers the import, and that import loads Currency as
            // well, so existing countries also skip the currency load.
            if (!dbContext.Countries.Any())
            {
                // The COPY commands run over this context's connection string, so the data lands
                // in the database this context points at.
                _bootstrapMigrationTools.ImportMasterCSVData(dbContext.Database.GetConnectionString());
            }
        }

        /// <summary>
        /// Moves the Country and Currency identity sequences past the imported ids.
        /// </summary>
        private void ResetSeeds()
        {
            Console.WriteLine("Resetting Postgress Sequences");
            var dbContext = GetMELTANIADatabaseContext();
            // setval moves each sequence to the table's highest id, so the next generated id is
            // one past it: after importing CountryId 1 to 250, the next insert gets 251. Rows
            // loaded with explicit ids do not advance the sequence, so without this step new rows
            // would reuse imported ids.
            dbContext.Database.ExecuteSqlRaw("SELECT setval(pg_get_serial_sequence('\"Country\"', 'CountryId'), MAX(\"CountryId\")) FROM \"Country\";");
            dbContext.Database.ExecuteSqlRaw("SELECT setval(pg_get_serial_sequence('\"Currency\"', 'CurrencyId'), MAX(\"CurrencyId\")) FROM \"Currency\";");
        }

        private bool RunScripts()
        {
            Console.WriteLine("Scripts");

            return true;
        }

        private void SeedMELTANIAApplicationUser()
        {
        }

        /// <summary>
        /// Matches the exact runtime type, so a subclass of MELTANIADatabaseContext is not found;
        /// with no match, First throws InvalidOperationException.
        /// </summary>
        private MELTANIADatabaseContext GetMELTANIADatabaseContext()
        {
            return (MELTANIADatabaseContext)DbContexts.First(x => x.GetType() == typeof(MELTANIADatabaseContext));
        }
    }
}
