using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CancellationEntity : BaseEntity
    {
        [Key]
        public long CancellationId { get; set; }

        public decimal BankMargin { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime CancellationDate { get; set; }

        public Guid CancellationGuid { get; set; }

        public long? CancellationNo { get; set; }

        public long? CreatedById { get; set; }

        public decimal FCCancelledAmount { get; set; }

        /// <summary>
        /// Non-nullable, so each cancellation belongs to exactly one forward. EF treats this as
        /// required and by default cascades deletes of the forward to it.
        /// </summary>
        public long ForwardId { get; set; }

        public long MasterCompanyId { get; set; }

        /// <summary>
        /// NetRate and PL are nullable, while the other rates read as 0 when never set.
        /// </summary>
        public decimal? NetRate { get; set; }

        public decimal? PL { get; set; }

        public decimal PremiumRate { get; set; }

        public string Remarks { get; set; }

        public decimal SpotRate { get; set; }

        public Status? Status { get; set; }

        public long? UpdatedById { get; set; }

        public ForwardEntity Forward { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
