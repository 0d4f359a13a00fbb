/*
 * Ties a contact to a company division as a marketing user of a master company.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class MarketingUserEntity : BaseEntity
    {
        [Key]
        public long MarketingUserId { get; set; }

        /// <summary>
        /// Required, as is DivisionId, so each marketing user names one contact and one division.
        /// </summary>
        public long ContactId { get; set; }

        public long? CreatedById { get; set; }

        public long DivisionId { get; set; }

        public Guid MarketingUserGuid { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public ContactEntity Contact { get; set; }

        public CompanyDivisionEntity Division { get; set; }

        /// <summary>
        /// There is no CompanyId property, so this attribute makes the Company navigation use
        /// MasterCompanyId.
        /// </summary>
        [ForeignKey(nameof(MasterCompanyId))]
        public CompanyEntity Company { get; set; }
    }
}
