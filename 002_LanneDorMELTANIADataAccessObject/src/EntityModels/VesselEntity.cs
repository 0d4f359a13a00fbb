/*
 * Holds a vessel of a master company: a required name, an optional code and remarks, and an
 * optional owning company. Company and MasterCompany both point to CompanyEntity, matched through
 * CompanyId and MasterCompanyId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class VesselEntity : BaseEntity
    {
        [Key]
        public long VesselId { get; set; }

        public long? CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public string VesselCode { get; set; }

        public Guid VesselGuid { get; set; }

        [Required]
        public string VesselName { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
