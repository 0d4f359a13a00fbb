/*
 * Records an amount utilised against a forward on a given date. It also holds an optional balance,
 * an MTM value and a status, and it gets its timestamps as a BaseEntity.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class UtilisationEntity : BaseEntity
    {
        [Key]
        public long UtilisationId { get; set; }

        public decimal? BalanceAmount { get; set; }

        public long? CreatedById { get; set; }

        public decimal FCUtilisedAmount { get; set; }

        /// <summary>
        /// Not nullable, so each utilisation must point to a forward. MasterCompanyId is required
        /// in the same way.
        /// </summary>
        public long ForwardId { get; set; }

        public decimal? MTM { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// Nullable, so a row may carry no status at all.
        /// </summary>
        public Status? Status { get; set; }

        public long? UpdatedById { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime UtilisationDate { get; set; }

        public Guid UtilisationGuid { get; set; }

        public ForwardEntity Forward { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
