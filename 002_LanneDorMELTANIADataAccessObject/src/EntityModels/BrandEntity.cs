using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class BrandEntity : BaseEntity
    {
        [Key]
        public long BrandId { get; set; }

        public string BrandCode { get; set; }

        public Guid BrandGuid { get; set; }

        [Required]
        public string BrandName { get; set; }

        public long? CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        /// <summary>
        /// Starts empty on every new instance. An empty list may mean Products were not loaded
        /// rather than that the brand has none.
        /// </summary>
        public ICollection<ProductEntity> Products { get; set; } = new List<ProductEntity>();
    }
}
