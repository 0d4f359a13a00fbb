using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// Company and MasterCompany both point at CompanyEntity. EF's naming convention pairs them
    /// with CompanyId and MasterCompanyId, so renaming either key breaks that pairing.
    /// </summary>
    public class BankEntity : BaseEntity
    {
        [Key]
        public long BankId { get; set; }

        public string AccountNo { get; set; }

        public string AccountType { get; set; }

        /// <summary>
        /// Non-nullable, so every bank row needs an existing address.
        /// </summary>
        public long AddressId { get; set; }

        /// <summary>
        /// Not the key, and nothing in this class makes it unique.
        /// </summary>
        public Guid BankGuid { get; set; }

        [Required]
        public string BankName { get; set; }

        [Required]
        public string BranchCode { get; set; }

        public string BranchManager { get; set; }

        public long? CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public string DomesticWorkingCapitalLimit { get; set; }

        public string ExportsPostshipmentLimit { get; set; }

        public string ExportsPreshipmentLimit { get; set; }

        public string ForwardLimit { get; set; }

        public string HSCode { get; set; }

        public string ImportBorrowingLimit { get; set; }

        public string LERLimit { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? LimitSanctionedFrom { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? LimitSanctionedTo { get; set; }

        public long MasterCompanyId { get; set; }

        public string RM { get; set; }

        public string Remarks { get; set; }

        public string TreasuryDesk { get; set; }

        public long? UpdatedById { get; set; }

        public AddressEntity Address { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
