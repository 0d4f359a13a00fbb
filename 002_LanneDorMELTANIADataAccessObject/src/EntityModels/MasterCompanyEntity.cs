/*
 * Describes a master company keyed by a Guid: address and contact details, a connection string and
 * tenant name, and an optional expiry. It has optional links to a country, an encryption key and a
 * settings row, plus its module rows. This Guid key is a different thing from the long
 * MasterCompanyId that other entities carry, which points to CompanyEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class MasterCompanyEntity : BaseEntity
    {
        [Key]
        public Guid MasterCompanyGuid { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        [Required]
        [Column(TypeName = "varchar(150)")]
        public string CompanyName { get; set; }

        public string ConnectionString { get; set; }

        public string ContactFirstName { get; set; }

        public string ContactLastName { get; set; }

        public string ContactNo { get; set; }

        public int? CountryId { get; set; }

        /// <summary>
        /// CreatedByGuid and UpdatedByGuid are Guids here, where most other entities use long ids.
        /// </summary>
        public Guid? CreatedByGuid { get; set; }

        public string EmailAddress { get; set; }

        public Guid? EncryptionKeyGuid { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpiresOn { get; set; }

        public bool IsMaster { get; set; }

        public Guid? MasterCompanySettingGuid { get; set; }

        public string PostCode { get; set; }

        public string Region { get; set; }

        public string Remarks { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string Tenant { get; set; }

        public Guid? UpdatedByGuid { get; set; }

        public CountryEntity Country { get; set; }

        [ForeignKey(nameof(EncryptionKeyGuid))]
        public EncryptionKeyEntity EncryptionKey { get; set; }

        /// <summary>
        /// MasterCompanySettingEntity also stores a MasterCompanyGuid, and nothing in either class
        /// keeps that back link matching this one.
        /// </summary>
        [ForeignKey(nameof(MasterCompanySettingGuid))]
        public MasterCompanySettingEntity MasterCompanySetting { get; set; }

        public ICollection<MasterCompanyModuleEntity> MasterModules { get; set; } = new List<MasterCompanyModuleEntity>();
    }
}
