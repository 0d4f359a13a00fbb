/*
 * One borrowing under a contract, with links to the company, bank, order, invoice and forward
 * involved, an optional parent borrowing, its foreign-currency value and dates, and the rates and
 * charges behind it.
 */
using System;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Borrowing
    {
        public Guid? BorrowingGuid { get; set; }

        public ContractType ContractType { get; set; }

        public BorrowingType BorrowingType { get; set; }

        /// <summary>
        /// Category and TransferType share the TransactionType enum; only TransferType may be
        /// absent.
        /// </summary>
        public TransactionType Category { get; set; }

        public TransactionType? TransferType { get; set; }

        public Company Company { get; set; }

        /// <summary>
        /// Points to another Borrowing, so borrowings can form a chain.
        /// </summary>
        public Borrowing ParentBorrowing { get; set; }

        public Order Order { get; set; }

        public Invoice Invoice { get; set; }

        public Bank Bank { get; set; }

        public Forward Forward { get; set; }

        public string OrderReference { get; set; }

        public string InvoiceReference { get; set; }

        public string ReferenceNo { get; set; }

        public string ContractNo { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// These dates are not nullable and hold DateTime.MinValue when not set.
        /// </summary>
        public DateTime BorrowingDate { get; set; }

        public DateTime DueEndDate { get; set; }

        public Currency FCYCurrency { get; set; }

        public decimal FCYValue { get; set; }

        public decimal? OutstandingValue { get; set; }

        /// <summary>
        /// Set by GetBorrowingCalc: the outstanding value at the forward or spot rate against the
        /// conversion rate.
        /// </summary>
        public decimal? MTMValue { get; set; }

        public decimal? EDC { get; set; }

        public decimal? ConversionRate { get; set; }

        public decimal? Spot { get; set; }

        public decimal? Premium { get; set; }

        public decimal? BankMargin { get; set; }

        public decimal? BankInterestCharge { get; set; }

        public decimal? OtherCharge { get; set; }

        public decimal? InterestRate { get; set; }

        public Status? Status { get; set; }
    }
}
