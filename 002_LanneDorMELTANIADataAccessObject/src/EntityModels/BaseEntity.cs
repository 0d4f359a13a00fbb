using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// Audit columns shared by most tables. The contexts stamp CreatedTimestamp on insert and
    /// UpdatedTimestamp on update (synchronous SaveChanges only).
    /// </summary>
    public abstract class BaseEntity
    {
        [Column(TypeName = "timestamp without time zone")]
        public DateTime CreatedTimestamp { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? UpdatedTimestamp { get; set; }

        public bool IsDeleted { get; set; }
    }
}
