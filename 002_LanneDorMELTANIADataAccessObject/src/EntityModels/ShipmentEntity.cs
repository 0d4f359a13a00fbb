/*
 * Holds one shipment: its reference, sales value, expected dates and credit period. Order is
 * reached through OrderId, which is nullable, so a shipment can be saved without an order. As a
 * BaseEntity it gets its timestamps from UpdateBaseEntity wherever a context calls that before
 * saving.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ShipmentEntity : BaseEntity
    {
        [Key]
        public long ShipmentId { get; set; }

        public long? CreatedById { get; set; }

        public int? CreditPeriod { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpectedRemittanceDate { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpectedShipmentDate { get; set; }

        public long? OrderId { get; set; }

        /// <summary>
        /// Where ApplyStringConventions runs, it keeps a column type that is already set, so this
        /// column stays varchar(200) rather than plain varchar.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(200)")]
        public string ReferenceId { get; set; }

        public string Remarks { get; set; }

        public decimal SalesValue { get; set; }

        public Guid ShipmentGuid { get; set; }

        public long ShipmentNo { get; set; }

        public long? UpdatedById { get; set; }

        public OrderEntity Order { get; set; }
    }
}
