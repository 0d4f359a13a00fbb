/*
 * A company's bank account with its staff contacts, the credit limits sanctioned on it and the
 * period of that sanction, plus the account's address and owning company.
 */
using System;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Bank
    {
        public Guid? BankGuid { get; set; }

        public string BankName { get; set; }

        public string BranchCode { get; set; }

        public string AccountNo { get; set; }

        public string AccountType { get; set; }

        public string BranchManager { get; set; }

        public string RM { get; set; }

        public string TreasuryDesk { get; set; }

        public string HSCode { get; set; }

        /// <summary>
        /// Nullable, like the limits below, so an account can be stored before any limit is
        /// sanctioned.
        /// </summary>
        public DateTime? LimitSanctionedFrom { get; set; }

        public DateTime? LimitSanctionedTo { get; set; }

        public decimal? DomesticWorkingCapitalLimit { get; set; }

        public decimal? ExportsPreshipmentLimit { get; set; }

        public decimal? ExportsPostshipmentLimit { get; set; }

        public decimal? ForwardLimit { get; set; }

        public decimal? LERLimit { get; set; }

        public decimal? ImportBorrowingLimit { get; set; }

        public string Remarks { get; set; }

        public Address Address { get; set; }

        public Company Company { get; set; }
    }
}
