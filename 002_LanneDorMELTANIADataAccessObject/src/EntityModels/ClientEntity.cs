using System;
using System.ComponentModel.DataAnnotations;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ClientEntity : BaseEntity
    {
        [Key]
        public long ClientId { get; set; }

        /// <summary>
        /// Nullable, so a client may have no address, unlike a bank.
        /// </summary>
        public long? AddressId { get; set; }

        public string ClientCode { get; set; }

        public Guid ClientGuid { get; set; }

        [Required]
        public string ClientName { get; set; }

        public ClientType ClientType { get; set; }

        public long? CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public string LimitAssigned { get; set; }

        /// <summary>
        /// Pairs with LimitAssigned, which is text, not a number.
        /// </summary>
        public int? LimitCurrencyId { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public AddressEntity Address { get; set; }

        public CompanyEntity Company { get; set; }

        public CurrencyEntity LimitCurrency { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        // Written by the other form of the client import, DataImportBO.ImportClientAsync
        // (TableUpdate-11).
        public bool IsHedgingAllowed { get; set; }

        public decimal? MaximumFXLimit { get; set; }

        /// <summary>
        /// No navigation uses this id, so by convention no foreign key to CurrencyEntity is made.
        /// MaximumBorrowingLimitCurrencyId is the same.
        /// </summary>
        public int? MaximumFXLimitCurrencyId { get; set; }

        public decimal? MaximumBorrowingLimit { get; set; }

        public int? MaximumBorrowingLimitCurrencyId { get; set; }
    }
}
