using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class BorrowingEntity : BaseEntity
    {
        [Key]
        public long BorrowingId { get; set; }

        public long? BankId { get; set; }

        public decimal? BankInterestCharge { get; set; }

        public decimal? BankMargin { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime BorrowingDate { get; set; }

        public Guid BorrowingGuid { get; set; }

        public long? BorrowingNo { get; set; }

        public BorrowingType BorrowingType { get; set; }

        public bool? CanTransfer { get; set; }

        public TransactionType Category { get; set; }

        public long CompanyId { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string ContractNo { get; set; }

        public ContractType ContractType { get; set; }

        public decimal? ConversionRate { get; set; }

        public long? CreatedById { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime DueEndDate { get; set; }

        public decimal? EDC { get; set; }

        public int FCYCurrencyId { get; set; }

        public decimal FCYValue { get; set; }

        public long? ForwardId { get; set; }

        public decimal? InterestRate { get; set; }

        public long? InvoiceId { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string InvoiceReference { get; set; }

        public long MasterCompanyId { get; set; }

        public long? OrderId { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string OrderReference { get; set; }

        public decimal? OtherCharge { get; set; }

        public long? ParentBorrowingId { get; set; }

        public decimal? Premium { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string ReferenceNo { get; set; }

        public string Remarks { get; set; }

        public decimal? Spot { get; set; }

        public Status? Status { get; set; }

        public TransactionType? TransferType { get; set; }

        public long? UpdatedById { get; set; }

        public BankEntity Bank { get; set; }

        public CompanyEntity Company { get; set; }

        public CurrencyEntity FCYCurrency { get; set; }

        public ForwardEntity Forward { get; set; }

        public InvoiceEntity Invoice { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public OrderEntity Order { get; set; }

        public BorrowingEntity ParentBorrowing { get; set; }

        public ICollection<RemittancePaymentEntity> RemittancePayments { get; set; } = new List<RemittancePaymentEntity>();
    }
}
