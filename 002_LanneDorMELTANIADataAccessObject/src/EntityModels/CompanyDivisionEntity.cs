using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CompanyDivisionEntity : BaseEntity
    {
        [Key]
        public long DivisionId { get; set; }

        public long CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public Guid DivisionGuid { get; set; }

        /// <summary>
        /// Not required, so a division may have no name. DivisionCode is optional too.
        /// </summary>
        public string DivisionName { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        // Read by TransactionBO.GetOrderList (TableUpdate-11).
        public string DivisionCode { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        /// <summary>
        /// Starts empty on new instances, so an empty list may mean the users were not loaded.
        /// </summary>
        public ICollection<MarketingUserEntity> MarketingUsers { get; set; } = new List<MarketingUserEntity>();
    }
}
