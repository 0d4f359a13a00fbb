/*
 * Records one remittance or payment by date, value and exchange rate, with its rate components and
 * charges. It has optional links to a bank, borrowing, forward, forward item, invoice, order and a
 * linked payment. MasterCompanyId is the only required link; all the others are nullable, so any
 * navigation may be null after loading.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class RemittancePaymentEntity : BaseEntity
    {
        [Key]
        public long RemittancePaymentId { get; set; }

        public long? BankId { get; set; }

        public decimal? BankMargin { get; set; }

        public long? BorrowingId { get; set; }

        public decimal? CashSpot { get; set; }

        public ContractType ContractType { get; set; }

        public long? CreatedById { get; set; }

        public decimal? CrossRate { get; set; }

        public decimal? EDCPremium { get; set; }

        /// <summary>
        /// ExchangeRate and RemittancePaymentValue are the only non-nullable decimals, so an unset
        /// one is stored as zero, while the other rate parts stay null.
        /// </summary>
        public decimal ExchangeRate { get; set; }

        public decimal? ForeignBankCharges { get; set; }

        public long? ForwardId { get; set; }

        public long? InvoiceId { get; set; }

        /// <summary>
        /// LinkBorrowingId has no navigation. LinkRemittancePaymentId pairs by name with
        /// LinkRemittancePayment, a link from this table back to itself.
        /// </summary>
        public long? LinkBorrowingId { get; set; }

        public long? LinkRemittancePaymentId { get; set; }

        public long MasterCompanyId { get; set; }

        public decimal? NetRate { get; set; }

        public long? OrderId { get; set; }

        public decimal? OutstandingBalance { get; set; }

        public string ReferenceNo { get; set; }

        /// <summary>
        /// ReferenceType is never null. TransferTo uses the same TransactionType enum but may be
        /// null, and TransferType is a plain int.
        /// </summary>
        public TransactionType ReferenceType { get; set; }

        public string Remarks { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime RemittancePaymentDate { get; set; }

        public Guid RemittancePaymentGuid { get; set; }

        public long? RemittancePaymentNo { get; set; }

        public RemittancePaymentType RemittancePaymentType { get; set; }

        public decimal RemittancePaymentValue { get; set; }

        public decimal? SalesBenchmark { get; set; }

        public decimal? SalesBenchmarkSpot { get; set; }

        public decimal? SalesBenchmarkSpotPremium { get; set; }

        public decimal? Spot { get; set; }

        /// <summary>
        /// Nullable, as Status is on orders and forwards.
        /// </summary>
        public Status? Status { get; set; }

        public TransactionType? TransferTo { get; set; }

        public int? TransferType { get; set; }

        public long? UpdatedById { get; set; }

        // TableUpdate-11: the forward item a payment is booked against, and the user segment
        // TransactionBO.GetEEFCOutstandings filters on and the order margin rate it multiplies by.
        public long? ForwardItemId { get; set; }

        public string UserSegment { get; set; }

        public decimal? OrderMarginRate { get; set; }

        public BankEntity Bank { get; set; }

        public BorrowingEntity Borrowing { get; set; }

        public ForwardEntity Forward { get; set; }

        public ForwardItemEntity ForwardItem { get; set; }

        public InvoiceEntity Invoice { get; set; }

        public RemittancePaymentEntity LinkRemittancePayment { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public OrderEntity Order { get; set; }
    }
}
