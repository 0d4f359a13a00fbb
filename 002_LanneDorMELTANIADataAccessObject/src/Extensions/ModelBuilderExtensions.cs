/*
 * Renames each entity's table to its display name with every "Entity" substring removed, so
 * MasterCompanyEntity maps to table MasterCompany; call it after all entities are registered.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace LanneDor.MELTANIA.DataAccessObjects.Extensions
{
    public static class ModelBuilderExtensions
    {
        public static void RemovePluralisingTableNameConvention(this ModelBuilder modelBuilder)
        {
            foreach (IMutableEntityType entity in modelBuilder.Model.GetEntityTypes())
            {
                entity.SetTableName(entity.DisplayName().Replace("Entity", string.Empty));
            }
        }
    }
}
