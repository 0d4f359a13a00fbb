using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.DataAccessObjects.Extensions
{
    public static class ContextExtensions
    {
        /// <summary>
        /// The code stores DateTime.UtcNow in "timestamp without time zone" columns, which Npgsql
        /// accepts only with its legacy timestamp behaviour; set once when this library loads.
        /// </summary>
        [ModuleInitializer]
        internal static void EnableLegacyTimestamps()
        {
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        }

        /// <summary>
        /// The table-name and string conventions of MELTANIADatabaseContext, for the other contexts.
        /// </summary>
        public static void ApplyStringConventions(this ModelBuilder modelBuilder)
        {
            modelBuilder.RemovePluralisingTableNameConvention();

            foreach (var property in modelBuilder.Model.GetEntityTypes().SelectMany(t => t.GetProperties()).Where(p => p.ClrType == typeof(string)))
            {
                if (!property.GetMaxLength().HasValue)
                {
                    property.SetMaxLength(2000);
                }

                if (string.IsNullOrEmpty(property.GetColumnType()))
                {
                    property.SetColumnType("varchar");
                }
            }
        }

        /// <summary>
        /// Sets CreatedTimestamp (and clears IsDeleted) on new BaseEntity rows and
        /// UpdatedTimestamp on changed ones.
        /// </summary>
        public static void UpdateBaseEntity(this ChangeTracker changeTracker)
        {
            changeTracker.DetectChanges();
            foreach (var item in changeTracker.Entries<BaseEntity>())
            {
                if (item.State == EntityState.Added)
                {
                    item.Entity.CreatedTimestamp = DateTime.UtcNow;
                    item.Entity.IsDeleted = false;
                }
                else if (item.State == EntityState.Modified)
                {
                    item.Entity.UpdatedTimestamp = DateTime.UtcNow;
                }
            }
        }

        /// <summary>
        /// Stops tracking the entries a failed save left pending (added, modified or deleted), so
        /// the context's next save does not try them again; unchanged entries stay tracked.
        /// </summary>
        public static void DetachPending(this ChangeTracker changeTracker)
        {
            foreach (var item in changeTracker.Entries().Where(e => e.State != EntityState.Unchanged).ToList())
            {
                item.State = EntityState.Detached;
            }
        }
    }
}
