/*
 * Maps the forex rate and rate blob tables and applies the shared string conventions when the
 * model is built. It adds no save logic, so nothing is stamped on save.
 */
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.DataAccessObjects
{
    /// <summary>
    /// The forex database, filled with market rates by an outside feed.
    /// </summary>
    public class MELTANIAForexDatabaseContext : DbContext
    {
        public MELTANIAForexDatabaseContext(DbContextOptions<MELTANIAForexDatabaseContext> options)
            : base(options)
        {
        }

        public DbSet<ForexRateEntity> ForexRates { get; set; }
        public DbSet<ForexRateBlobEntity> ForexRateBlobs { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Gives every string property of the two rate entities length 2000 and a varchar
            // column, unless one is already set.
            modelBuilder.ApplyStringConventions();
            base.OnModelCreating(modelBuilder);
        }
    }
}
