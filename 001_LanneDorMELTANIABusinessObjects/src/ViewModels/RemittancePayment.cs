/*
 * Data holder for one remittance or payment row, with its rates, balances and profit-and-loss
 * figures. It can point at an order, invoice, forward, forward item, two borrowings, a bank and
 * another RemittancePayment.
 */
using System;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A remittance or payment against an order, invoice, forward or borrowing.
    /// </summary>
    public class RemittancePayment
    {
        /// <summary>
        /// The row has two identities: this nullable Guid and the numeric RemittancePaymentId.
        /// </summary>
        public Guid? RemittancePaymentGuid { get; set; }

        public long RemittancePaymentId { get; set; }

        public ContractType ContractType { get; set; }

        /// <summary>
        /// Typed as TransactionType, not the Common ReferenceType enum, and reads None (0) on a new
        /// instance.
        /// </summary>
        public TransactionType ReferenceType { get; set; }

        /// <summary>
        /// RemittancePaymentType has no member for 0, so a new instance holds an unnamed value
        /// here. Several names share a number: CreditNote, Advance, Remittance and
        /// RemittanceAdvance are all 1, so they cannot be told apart once set.
        /// </summary>
        public RemittancePaymentType RemittancePaymentType { get; set; }

        public string ReferenceNo { get; set; }

        public string Remarks { get; set; }

        public DateTime RemittancePaymentDate { get; set; }

        public decimal RemittancePaymentValue { get; set; }

        public decimal ExchangeRate { get; set; }

        public decimal? ForeignBankCharges { get; set; }

        public TransactionType? TransferTo { get; set; }

        public Order Order { get; set; }

        public Invoice Invoice { get; set; }

        public Forward Forward { get; set; }

        public ForwardItem ForwardItem { get; set; }

        public Borrowing Borrowing { get; set; }

        public Borrowing LinkBorrowing { get; set; }

        public Bank Bank { get; set; }

        /// <summary>
        /// Points at another RemittancePayment of the same type, so rows can form a chain.
        /// Borrowing and LinkBorrowing are likewise two separate links.
        /// </summary>
        public RemittancePayment LinkRemittancePayment { get; set; }

        public decimal? EDCPremium { get; set; }

        public decimal? BankMargin { get; set; }

        public decimal? Spot { get; set; }

        public decimal? CashSpot { get; set; }

        public decimal? OutstandingBalance { get; set; }

        public decimal? SalesBenchmark { get; set; }

        public decimal? SalesBenchmarkSpot { get; set; }

        public decimal? SalesBenchmarkSpotPremium { get; set; }

        public Status? Status { get; set; }

        public decimal? ClosingBalance { get; set; }

        public decimal? ConversionClosingBalance { get; set; }

        public decimal? AverageRate { get; set; }

        public decimal? MTMValue { get; set; }

        public decimal? RemittanceAmountFC { get; set; }

        public decimal? Debit { get; set; }

        public decimal? Credit { get; set; }

        public string CreditReference { get; set; }

        public decimal? Balance { get; set; }

        public decimal? RealisedPL { get; set; }

        public decimal? RealisedDifference { get; set; }

        public decimal? UnrealisedPlPerDay { get; set; }

        public decimal? UnrealisedDifferentialPL { get; set; }

        public decimal? OrderMarginRate { get; set; }
    }
}
