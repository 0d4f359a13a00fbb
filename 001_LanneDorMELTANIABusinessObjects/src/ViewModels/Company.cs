/*
 * View models for company data: the Company itself, a master company's display settings,
 * company-currency links, divisions, monthly turnover, per-currency exposure and marketing users.
 * Company nests its contact, addresses, modules and encryption key, and the others refer back to
 * Company or CompanyDivision.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A company, either a tenant (master) company or one of its companies.
    /// </summary>
    public class Company
    {
        public Guid? CompanyGuid { get; set; }

        /// <summary>
        /// Links a company to its master company, and IsMaster marks the master itself.
        /// </summary>
        public Guid? MasterCompanyGuid { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// Each company carries its own connection string and encryption key.
        /// </summary>
        public string ConnectionString { get; set; }

        public EncryptionKey EncryptionKey { get; set; }

        public List<Module> Modules { get; set; }

        public DateTime? ExpiresOn { get; set; }

        public bool IsMaster { get; set; }

        public string Tenant { get; set; }

        public Currency Currency { get; set; }

        /// <summary>
        /// Billing and hedge currencies are lists of integers, not Currency objects.
        /// </summary>
        public List<int> BillingCurrencies { get; set; }

        public List<int> HedgeCurrencies { get; set; }

        public string CINNumber { get; set; }

        public string ExportLicensee { get; set; }

        public string ImportLicensee { get; set; }

        public string DGFTRegistrationNo { get; set; }

        public string Remarks { get; set; }

        public Contact Contact { get; set; }

        public string Logo { get; set; }

        public List<Address> Addresses { get; set; }
    }

    /// <summary>
    /// Headings, texts and logo of a tenant (master) company.
    /// </summary>
    public class CompanySetting
    {
        public Guid? MasterCompanyGuid { get; set; }

        public string Heading1 { get; set; }

        public string Heading2 { get; set; }

        public string Heading3 { get; set; }

        public string ShortText { get; set; }

        public string MediumText { get; set; }

        public string LongText { get; set; }

        public string ShortTextHtml { get; set; }

        public string MediumTextHtml { get; set; }

        public string LongTextHtml { get; set; }

        public string Logo { get; set; }
    }

    /// <summary>
    /// A currency linked to a company.
    /// </summary>
    public class CompanyCurrency
    {
        public Company Company { get; set; }

        public Currency Currency { get; set; }
    }

    /// <summary>
    /// The three CompanyDivision fields below repeat the division's identity under other names.
    /// </summary>
    public class CompanyDivision
    {
        public Guid? DivisionGuid { get; set; }

        public string DivisionName { get; set; }

        public string Remarks { get; set; }

        public Company Company { get; set; }

        /// <summary>
        /// Set only by TransactionBO.GetOrderList.
        /// </summary>
        public Guid? CompanyDivisionGuid { get; set; }

        /// <summary>
        /// Set only by TransactionBO.GetOrderList.
        /// </summary>
        public string CompanyDivisionCode { get; set; }

        /// <summary>
        /// Set only by TransactionBO.GetOrderList.
        /// </summary>
        public string CompanyDivisionName { get; set; }
    }

    public class CompanyTurnover
    {
        /// <summary>
        /// The month as a number alongside its display name.
        /// </summary>
        public int Month { get; set; }

        public string MonthName { get; set; }

        public decimal? TurnoverAmount { get; set; }
    }

    /// <summary>
    /// One currency's exposure value with the base rate it is stated against.
    /// </summary>
    public class CompanyExposure
    {
        public Currency Currency { get; set; }

        public decimal? ExposureValue { get; set; }

        public decimal? BaseRate { get; set; }
    }

    /// <summary>
    /// A marketing user ties a contact to one division.
    /// </summary>
    public class MarketingUser
    {
        public Guid? MarketingUserGuid { get; set; }

        public CompanyDivision Division { get; set; }

        public Contact Contact { get; set; }
    }
}
