using System;
using System.Linq;
using System.Reflection;

namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// Copies same-named, assignable properties between view models and entities.
    /// </summary>
    public static class PropertyEx
    {
        /// <summary>
        /// Returns default(T) for a null source, which is null for a reference type. Otherwise it
        /// returns a new T filled by CopyToEntity.
        /// </summary>
        public static T Copy<T>(this object source) where T : new()
        {
            if (source == null)
            {
                return default;
            }

            T target = new T();
            CopyToEntity(source, target);
            return target;
        }

        public static T CopyToEntity<T>(this object source) where T : new()
        {
            return Copy<T>(source);
        }

        /// <summary>
        /// Does nothing when either side is null. Properties are matched by name only.
        /// </summary>
        public static void CopyToEntity(this object source, object target)
        {
            if (source == null || target == null)
            {
                return;
            }

            foreach (PropertyInfo from in source.GetType().GetProperties().Where(p => p.CanRead))
            {
                PropertyInfo to = target.GetType().GetProperty(from.Name);
                // A source property with no same-named property on the target, or only a read-only
                // one, is skipped.
                if (to == null || !to.CanWrite)
                {
                    continue;
                }

                object value = from.GetValue(source);
                Type fromType = Nullable.GetUnderlyingType(from.PropertyType) ?? from.PropertyType;
                Type toType = Nullable.GetUnderlyingType(to.PropertyType) ?? to.PropertyType;
                // Assignable values are copied as references. A Company or List member ends up
                // shared by source and target, not cloned.
                if (to.PropertyType.IsAssignableFrom(from.PropertyType))
                {
                    to.SetValue(target, value);
                }
                else if (fromType == toType && (value != null || Nullable.GetUnderlyingType(to.PropertyType) != null))
                {
                    // Between T and T?: a null is not copied onto a non-nullable member.
                    to.SetValue(target, value);
                }
            }
        }
    }
}
