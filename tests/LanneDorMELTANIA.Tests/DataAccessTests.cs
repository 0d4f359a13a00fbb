/*
 * Exercises the database bootstrapper, the migration tools, how the main context picks its
 * connection, and the stamping done on save, all against real PostgreSQL databases. Each test
 * opens a TestDatabase in a using block, takes fresh database names from it, and builds contexts
 * and tools from it. Configuration gives the bootstrapper an in-memory connection string and an
 * optional encryption key. Several tests chain steps on one set of databases, so later assertions
 * depend on the calls made earlier in the same test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Claims;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.DataAccessObjects.Implementations;
using LanneDor.MELTANIA.DataAccessObjects.Interfaces;
using LanneDor.MELTANIA.EntityModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace LanneDor.MELTANIA.Tests
{
    /// <summary>
    /// xUnit runs tests that share a collection name one after another, which matters because a
    /// test here drops and recreates the database with the fixed name "meltania-auth".
    /// </summary>
    [Collection("meltania-auth")]
    public class DataAccessTests
    {
        /// <summary>
        /// With no key, the Key and IV entries are present but null.
        /// </summary>
        private static IConfigurationRoot Configuration(string database, EncryptionKey key = null) =>
            new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:" + EnvironmentVariables.DBConnectionString] = TestDatabase.Connection(database),
                ["EncryptionKey:Key"] = key?.Key,
                ["EncryptionKey:IV"] = key?.IV,
            }).Build();

        [Fact]
        public void BootstrapDatabases_DropsCreatesAndMigratesEachContext()
        {
            using var db = new TestDatabase();
            string main = db.NewName(), auth = db.NewName(), forex = db.NewName();
            using var mainContext = db.Main(main);
            using var authContext = db.Auth(auth);
            using var forexContext = db.Forex(forex);
            // The configured connection string names the "postgres" database, while each context
            // carries its own fresh database name.
            var bootstrapper = new PostgresDatabaseBootstrapper(new List<DbContext> { mainContext, authContext, forexContext }, Configuration("postgres"), db.Tools);

            // The first call passes true as its first argument where the later calls pass false;
            // afterwards every context must have applied migrations and none pending.
            Assert.True(bootstrapper.BootstrapDatabases(true, true, SeedFlags.BaseData));

            foreach (DbContext context in new DbContext[] { mainContext, authContext, forexContext })
            {
                Assert.Empty(context.Database.GetPendingMigrations());
                Assert.NotEmpty(context.Database.GetAppliedMigrations());
            }

            // The migrated schema holds every mapped column.
            Assert.Empty(mainContext.RemittancePayments.Include(r => r.Invoice).ToList());
            Assert.Empty(authContext.Users.Include(u => u.MasterCompany).ToList());
            Assert.Empty(forexContext.ForexRates.ToList());

            // Base data is seeded once, and the identity sequences stand past the imported ids.
            Assert.True(bootstrapper.BootstrapDatabases(false, true, SeedFlags.BaseData));
            // Country 83 is "India" only if base data was imported.
            Assert.Equal("India", mainContext.Countries.Single(c => c.CountryId == 83).CountryName);
            mainContext.Currencies.Add(new CurrencyEntity { CurrencyCode = "JPY", CurrencyTitle = "Yen", IsActive = true });
            mainContext.SaveChanges();
            // Four currencies are seeded (EUR, GBP, INR, USD) and one is added, so 5 shows the
            // second BaseData run added no copies and the insert without an id got a free identity
            // value.
            Assert.Equal(5, mainContext.Currencies.Count());

            // A failing context is not hidden by those that succeed after it.
            using var wrongPassword = new MELTANIADatabaseContext(new DbContextOptionsBuilder<MELTANIADatabaseContext>()
                .UseNpgsql(TestDatabase.Connection(main).Replace("Password=", "Password=wrong")).Options);
            var failing = new PostgresDatabaseBootstrapper(new List<DbContext> { wrongPassword, authContext, forexContext }, Configuration("postgres"), db.Tools);
            // The failing context comes first and the two that work come after it, yet the call
            // still returns false.
            Assert.False(failing.BootstrapDatabases(false, true, SeedFlags.None));

            // Nor by the seeding that follows the loop.
            using var wrongForex = new MELTANIAForexDatabaseContext(new DbContextOptionsBuilder<MELTANIAForexDatabaseContext>()
                .UseNpgsql(TestDatabase.Connection(forex).Replace("Password=", "Password=wrong")).Options);
            var seeding = new PostgresDatabaseBootstrapper(new List<DbContext> { mainContext, wrongForex }, Configuration("postgres"), db.Tools);
            // Here the main context works and the forex context fails, so any false result has to
            // come from the seeding step.
            Assert.False(seeding.BootstrapDatabases(false, true, SeedFlags.BaseData));
        }

        [Fact]
        public void BootstrapDatabaseMigrationOnly_MigratesAuthThenEachMasterCompanyDatabase()
        {
            using var db = new TestDatabase();
            // The fixed-name database may be left from an earlier run, so it is dropped before it
            // is created again.
            db.Tools.DropDatabase(TestDatabase.Connection("postgres"), "meltania-auth");
            string auth = db.CreateDatabase("meltania-auth");
            string own = db.CreateDatabase();
            string shared = db.CreateDatabase();
            EncryptionKey key = TestDatabase.NewKey();
            using var authContext = db.Auth(auth);
            authContext.Database.Migrate();
            authContext.Companies.Add(new MasterCompanyEntity
            {
                MasterCompanyGuid = Guid.NewGuid(),
                CompanyName = "Own database",
                ConnectionString = new Encryption(key).Encrypt(TestDatabase.Connection(own)),
                EncryptionKey = new EncryptionKeyEntity { EncryptionKeyGuid = Guid.NewGuid(), Key = key.Key, IV = key.IV, CreatedTimestamp = DateTime.UtcNow },
            });
            // This company has no connection string, and the loop below expects the configured
            // shared database to be migrated for it.
            authContext.Companies.Add(new MasterCompanyEntity { MasterCompanyGuid = Guid.NewGuid(), CompanyName = "Default database" });
            authContext.SaveChanges();

            var bootstrapper = new PostgresDatabaseBootstrapper(new List<DbContext> { authContext }, Configuration(shared), db.Tools);
            Assert.True(bootstrapper.BootstrapDatabaseMigrationOnly());

            foreach (string database in new[] { own, shared })
            {
                using var context = db.Main(database);
                Assert.Empty(context.Database.GetPendingMigrations());
            }

            // Every company with a connection string of its own: no default company joins the list.
            authContext.Companies.Remove(authContext.Companies.Single(c => c.ConnectionString == null));
            authContext.SaveChanges();
            // With only the company that has its own database left, the migration still succeeds.
            Assert.True(bootstrapper.BootstrapDatabaseMigrationOnly());
        }

        [Fact]
        public void MigrationTools_CreateDropRunScriptsAndImportMasterData()
        {
            using var db = new TestDatabase();
            string admin = TestDatabase.Connection("postgres");
            string name = db.CreateDatabase();
            // The database was just created, so creating it again returns false.
            Assert.False(db.Tools.CreateDatabase(admin, name));

            string scripts = Directory.CreateTempSubdirectory().FullName;
            // The script holds the placeholder {value}, which RunScripts replaces from the
            // dictionary before it runs the script.
            File.WriteAllText(Path.Combine(scripts, "a.sql"), "CREATE TABLE \"Note\" (\"Text\" varchar(50)); INSERT INTO \"Note\" VALUES ('{value}');");
            Assert.True(db.Tools.RunScripts(TestDatabase.Connection(name), scripts, new Dictionary<string, string> { ["{value}"] = "replaced" }));

            using (var context = db.Main(name))
            {
                // SqlQueryRaw for a scalar type reads a column named "Value", hence the alias.
                Assert.Equal("replaced", context.Database.SqlQueryRaw<string>("SELECT \"Text\" AS \"Value\" FROM \"Note\"").Single());
                Assert.True(db.Tools.Migrate(context));
                // The CSV import comes after Migrate, since it fills tables that the migration
                // creates.
                db.Tools.ImportMasterCSVData(TestDatabase.Connection(name));
                Assert.Equal("India", context.Countries.Single(c => c.CountryId == 83).CountryName);
                Assert.Equal(new[] { "EUR", "GBP", "INR", "USD" }, context.Currencies.Select(c => c.CurrencyCode).OrderBy(c => c).ToArray());
            }

            Assert.True(db.Tools.DropDatabase(admin, name));
            // The connection names a database that was just dropped, so CreateDatabase cannot
            // connect and returns false.
            Assert.False(db.Tools.CreateDatabase(TestDatabase.Connection(name), "unreachable"));
        }

        [Fact]
        public void MainContext_ConnectsThroughClaimElseAppSetting()
        {
            using var db = new TestDatabase();
            string fromClaim = db.CreateDatabase();
            db.CreateDatabase(db.AppSetting.DefaultDatabase);

            using (var context = new MELTANIADatabaseContext(new DbContextOptions<MELTANIADatabaseContext>(), db.AppSetting,
                TestDatabase.Accessor(new[] { new Claim("connectionstring", new Encryption(db.AppSetting.EncryptionKey).Encrypt(TestDatabase.Connection(fromClaim))) })))
            {
                // The claim carries a connection string encrypted with the app-setting key, and
                // the context connects to the database named in it.
                Assert.Equal(fromClaim, context.Database.GetDbConnection().Database);
            }

            using (var context = new MELTANIADatabaseContext(new DbContextOptions<MELTANIADatabaseContext>(), db.AppSetting, null))
            {
                // With no accessor and so no claim, the context falls back to the app-setting
                // default database, which was created above so CanConnect succeeds.
                Assert.Equal(db.AppSetting.DefaultDatabase, context.Database.GetDbConnection().Database);
                Assert.True(context.Database.CanConnect());
            }
        }

        [Fact]
        public void SaveChanges_StampsBaseEntityAndSaveChangesWithoutBaseDoesNot()
        {
            using var db = new TestDatabase();
            string name = db.CreateDatabase();
            using var context = db.Main(name);
            context.Database.Migrate();

            var contact = new ContactEntity { ContactGuid = Guid.NewGuid(), EmailAddress = "a@b.c", FirstName = "Stamped", LastName = "L", IsDeleted = true };
            context.Contacts.Add(contact);
            context.SaveChanges();
            // SaveChanges overwrote IsDeleted = true with false and stamped CreatedTimestamp
            // within the last minute, while UpdatedTimestamp stays null on an insert.
            Assert.False(contact.IsDeleted);
            Assert.True(contact.CreatedTimestamp > DateTime.UtcNow.AddMinutes(-1));
            Assert.Null(contact.UpdatedTimestamp);

            contact.FirstName = "Changed";
            context.SaveChanges();
            // A change to a stored entity sets UpdatedTimestamp on the next save.
            Assert.NotNull(contact.UpdatedTimestamp);

            var plain = new ContactEntity { ContactGuid = Guid.NewGuid(), EmailAddress = "a@b.c", FirstName = "Plain", LastName = "L", IsDeleted = true };
            context.Contacts.Add(plain);
            context.SaveChangesWithoutBase();
            // SaveChangesWithoutBase leaves the entity as given: IsDeleted stays true and
            // CreatedTimestamp keeps its default.
            Assert.True(plain.IsDeleted);
            Assert.Equal(default, plain.CreatedTimestamp);

            using var authContext = db.Auth(db.CreateDatabase());
            authContext.Database.Migrate();
            var registration = new RegistrationEntity { RegistrationGuid = Guid.NewGuid(), EmailAddress = "a@b.c", FirstName = "F", LastName = "L", IsDeleted = true };
            authContext.Registrations.Add(registration);
            authContext.SaveChanges();
            // The auth context stamps its entities on save in the same way.
            Assert.False(registration.IsDeleted);
            Assert.NotEqual(default, registration.CreatedTimestamp);
        }
    }
}
