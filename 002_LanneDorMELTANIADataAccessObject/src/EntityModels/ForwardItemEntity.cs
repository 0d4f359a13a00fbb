/*
 * Holds one numbered item of a forward, with its own hedge value, a required reference id, a
 * contract category and an optional link to an order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ForwardItemEntity : BaseEntity
    {
        [Key]
        public long ForwardItemId { get; set; }

        public ContractCategory ContractCategory { get; set; }

        public long? CreatedById { get; set; }

        /// <summary>
        /// Required, so every item belongs to exactly one forward, which is reached through the
        /// Forward navigation.
        /// </summary>
        public long ForwardId { get; set; }

        public Guid ForwardItemGuid { get; set; }

        public long ForwardItemNo { get; set; }

        public decimal HedgeValue { get; set; }

        public long? OrderId { get; set; }

        /// <summary>
        /// Required and capped at 200 characters, so a longer reference fails on save.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(200)")]
        public string ReferenceId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        // The order reference of an item linked to no order (TableUpdate-11).
        public string OrderReference { get; set; }

        public ForwardEntity Forward { get; set; }

        public OrderEntity Order { get; set; }
    }
}
