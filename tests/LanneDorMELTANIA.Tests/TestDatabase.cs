/*
 * Gives xUnit tests throwaway PostgreSQL databases on one shared server, along with the settings
 * and EF Core contexts that point at them. Each instance builds an AppSetting with a fresh default
 * database name and a random encryption key, and wraps it in a PostgresMigrationTools. Every name
 * handed out through NewName is recorded, and Dispose drops each one after clearing Npgsql's
 * connection pools. The storage folder is copied once per process into a temp directory, and all
 * instances share that path. The context factories build a new context on every call, so callers
 * must dispose what they get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Claims;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.DataAccessObjects.Implementations;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace LanneDor.MELTANIA.Tests
{
    /// <summary>
    /// The local PostgreSQL server (MELTANIA_TEST_CONNECTION, default postgres/postgres on
    /// localhost) and databases of a test's own, dropped when the test ends.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        /// <summary>
        /// Ends in a semicolon so that "Database=...;" can be appended directly. It is read once
        /// per process, so changing the environment variable after first use has no effect.
        /// </summary>
        public static readonly string ServerConnection =
            Environment.GetEnvironmentVariable("MELTANIA_TEST_CONNECTION") ?? "Host=localhost;Username=postgres;Password=postgres;";

        /// <summary>
        /// Lazy makes the copy happen at most once per process, on the first construction. Lazy's
        /// default mode is thread-safe, so tests constructed in parallel all get the same folder
        /// and no second copy is made.
        /// </summary>
        private static readonly Lazy<string> storagePath = new Lazy<string>(CopyStorage);
        /// <summary>
        /// Names to drop on Dispose. The default database name is recorded even when nothing
        /// creates it; dropping it is then simply called for a missing name.
        /// </summary>
        private readonly List<string> created = new List<string>();

        public PostgresMigrationTools Tools { get; }
        public AppSetting AppSetting { get; }

        public TestDatabase()
        {
            // The trailing "{0}" leaves a slot after the server part for the consuming code to
            // fill. DefaultDatabase goes through NewName so that it is dropped too. Each instance
            // gets its own key.
            AppSetting = new AppSetting
            {
                DBConnectionString = ServerConnection + "{0}",
                DefaultDatabase = NewName(),
                StoragePath = storagePath.Value,
                EncryptionKey = NewKey(),
            };
            // The tools are bound to this instance's AppSetting.
            Tools = new PostgresMigrationTools(new PostgresDatabaseAccessHelper(), AppSetting);
        }

        /// <summary>
        /// Callers pass "postgres" when creating or dropping other databases, because PostgreSQL
        /// cannot drop the database a connection is using.
        /// </summary>
        public static string Connection(string database) => ServerConnection + "Database=" + database + ";";

        public static EncryptionKey NewKey()
        {
            using var aes = System.Security.Cryptography.Aes.Create();
            // Key and IV come from a newly created Aes instance and are stored as Base64 text, so
            // every call yields an unrelated pair.
            return new EncryptionKey { Key = Convert.ToBase64String(aes.Key), IV = Convert.ToBase64String(aes.IV) };
        }

        /// <summary>A database name this test owns; it is dropped on Dispose.</summary>
        public string NewName(string name = null)
        {
            // The "N" format gives 32 hex digits with no hyphens, and the "t_" prefix makes the
            // name start with a letter. An explicit name is recorded as given, and recording it
            // twice only means it is dropped twice.
            name ??= "t_" + Guid.NewGuid().ToString("N");
            created.Add(name);
            return name;
        }

        public string CreateDatabase(string name = null)
        {
            name = NewName(name);
            // Dropping first means an explicit name still present from an earlier run does not
            // make the create step fail.
            Tools.DropDatabase(Connection("postgres"), name);
            // A failed create fails the calling test at this point rather than later inside a
            // migration.
            Assert.True(Tools.CreateDatabase(Connection("postgres"), name));
            return name;
        }

        /// <summary>
        /// Unlike the other two contexts, the main context also receives the AppSetting.
        /// </summary>
        public MELTANIADatabaseContext Main(string database) =>
            new MELTANIADatabaseContext(new DbContextOptionsBuilder<MELTANIADatabaseContext>().UseNpgsql(Connection(database)).Options, AppSetting);

        public MELTANIAAuthDatabaseContext Auth(string database) =>
            new MELTANIAAuthDatabaseContext(new DbContextOptionsBuilder<MELTANIAAuthDatabaseContext>().UseNpgsql(Connection(database)).Options);

        public MELTANIAForexDatabaseContext Forex(string database) =>
            new MELTANIAForexDatabaseContext(new DbContextOptionsBuilder<MELTANIAForexDatabaseContext>().UseNpgsql(Connection(database)).Options);

        /// <summary>
        /// A non-empty authentication type ("Test") makes the identity count as authenticated, so
        /// the claims behave like those of a signed-in user.
        /// </summary>
        public static IHttpContextAccessor Accessor(IEnumerable<Claim> claims) =>
            new Request { HttpContext = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity(claims, "Test")) } };

        /// <summary>
        /// One request: unlike HttpContextAccessor, which keeps one context per async flow, each
        /// instance holds its own.
        /// </summary>
        public sealed class Request : IHttpContextAccessor
        {
            /// <summary>
            /// A plain settable property, so a request's user lives only in this object.
            /// </summary>
            public HttpContext HttpContext { get; set; }
        }

        public void Dispose()
        {
            // Idle pooled connections to a test database would block dropping it, so the pools are
            // cleared before the drops run.
            NpgsqlConnection.ClearAllPools();
            foreach (var name in created)
            {
                Tools.DropDatabase(Connection("postgres"), name);
            }
        }

        /// <summary>
        /// The shipped storage folder, copied where the server's own user can read it (COPY reads
        /// the CSV files on the server).
        /// </summary>
        private static string CopyStorage()
        {
            // A new GUID per process keeps the copies of concurrent test runs apart.
            string target = Path.Combine(Path.GetTempPath(), "meltania-storage-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(AppContext.BaseDirectory, "Storage");
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Paths are taken relative to the source so the subfolder layout survives the
                // copy. An empty source never creates the target, and the enumeration below then
                // throws.
                string copy = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }

            foreach (string entry in Directory.GetFileSystemEntries(target, "*", SearchOption.AllDirectories))
            {
                // Directories get one mode and files another, so the server's user can enter the
                // folders and read the files. SetUnixFileMode is not supported on Windows.
                File.SetUnixFileMode(entry, Directory.Exists(entry) ? (UnixFileMode)0x1ED : (UnixFileMode)0x1A4);
            }

            // GetFileSystemEntries does not return the root itself, so the root's mode is set
            // separately.
            File.SetUnixFileMode(target, (UnixFileMode)0x1ED);
            return target;
        }
    }
}
