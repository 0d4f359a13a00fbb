using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CompanyEntity : BaseEntity
    {
        [Key]
        public long CompanyId { get; set; }

        public string CINNumber { get; set; }

        public Guid CompanyGuid { get; set; }

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string CompanyName { get; set; }

        public long? ContactId { get; set; }

        public long? CreatedById { get; set; }

        public int? CurrencyId { get; set; }

        public string DGFTRegistrationNo { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpiresOn { get; set; }

        public string ExportLicensee { get; set; }

        public string ImportLicensee { get; set; }

        public bool IsMaster { get; set; }

        /// <summary>
        /// Nullable, and with no navigation here, so by convention no foreign key is made from it.
        /// Nothing here ties IsMaster to whether this is null.
        /// </summary>
        public long? MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public ContactEntity Contact { get; set; }

        public CurrencyEntity Currency { get; set; }

        public ICollection<CompanyExposureEntity> Exposures { get; set; } = new List<CompanyExposureEntity>();

        public ICollection<CompanyTurnoverEntity> Turnovers { get; set; } = new List<CompanyTurnoverEntity>();
    }
}
