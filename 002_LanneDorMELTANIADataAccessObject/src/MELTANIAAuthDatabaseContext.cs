/*
 * Maps the auth database tables to DbSets and gives their string properties the shared length and
 * type conventions when the model is built. The parameterless SaveChanges stamps BaseEntity
 * timestamps first. SaveChangesWithoutBase saves the tracked changes as they stand.
 */
using System;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.DataAccessObjects.Extensions;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.DataAccessObjects
{
    /// <summary>
    /// The shared auth database (meltania-auth): master companies, auth users, registrations and
    /// the audit log.
    /// </summary>
    public class MELTANIAAuthDatabaseContext : DbContext
    {
        public MELTANIAAuthDatabaseContext(DbContextOptions<MELTANIAAuthDatabaseContext> options)
            : base(options)
        {
        }

        public DbSet<MasterCompanyEntity> Companies { get; set; }
        public DbSet<AuthUserEntity> Users { get; set; }
        public DbSet<MasterCompanyModuleEntity> CompanyModules { get; set; }
        public DbSet<MasterCompanySettingEntity> CompanySettings { get; set; }
        public DbSet<EncryptionKeyEntity> EncryptionKeys { get; set; }
        public DbSet<AuditLogEntity> Logs { get; set; }
        public DbSet<RegistrationEntity> Registrations { get; set; }
        public DbSet<CountryEntity> Countries { get; set; }
        public DbSet<CurrencyEntity> Currencies { get; set; }

        /// <summary>
        /// Stamps BaseEntity fields as MELTANIADatabaseContext.SaveChanges does.
        /// </summary>
        public override int SaveChanges()
        {
            // Runs before base.SaveChanges so the stamped timestamps and IsDeleted go out in the
            // same INSERT or UPDATE. It calls DetectChanges itself, so edits made to tracked
            // entities are already Modified when the stamp is applied.
            this.ChangeTracker.UpdateBaseEntity();
            return base.SaveChanges();
        }

        public int SaveChangesWithoutBase()
        {
            // Skips UpdateBaseEntity, so rows saved here keep whatever CreatedTimestamp,
            // UpdatedTimestamp and IsDeleted the caller set.
            return base.SaveChanges();
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // The entity types of the DbSet properties are already in the model at this point. So
            // each of their string properties gets length 2000 and varchar unless it already has
            // its own.
            modelBuilder.ApplyStringConventions();
            base.OnModelCreating(modelBuilder);
        }
    }
}
