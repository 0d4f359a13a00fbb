/*
 * Contract for setting up a set of EF Core contexts: a full drop-create-migrate bootstrap,
 * migration only, seeding chosen by SeedFlags, or the combined Initialize sequence.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;

namespace LanneDor.MELTANIA.DataAccessObjects.Interfaces
{
    public interface IDatabaseBootstrapper
    {
        IList<DbContext> DbContexts { get; set; }

        bool BootstrapDatabases(bool dropCreateDatabases, bool applyMigrations, SeedFlags applyUserDefinedContent);

        bool BootstrapDatabaseMigrationOnly();

        bool BootstrapUserDefinedContent(SeedFlags seedFlags);

        bool Initialize();
    }
}
