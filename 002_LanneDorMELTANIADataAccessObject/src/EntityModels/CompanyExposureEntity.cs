/*
 * Holds one company's exposure figures for a year in one currency. EF Core maps it with
 * navigations to the company, the master company and the currency.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class CompanyExposureEntity : BaseEntity
    {
        [Key]
        public long ExposureId { get; set; }

        /// <summary>
        /// Nullable, so a missing rate stays null, and lifted arithmetic on it gives null rather
        /// than zero.
        /// </summary>
        public decimal? BaseRate { get; set; }

        public long CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public int CurrencyId { get; set; }

        public Guid ExposureGuid { get; set; }

        public decimal? ExposureValue { get; set; }

        public long MasterCompanyId { get; set; }

        public string Remarks { get; set; }

        public long? UpdatedById { get; set; }

        public int Year { get; set; }

        public CompanyEntity Company { get; set; }

        public CurrencyEntity Currency { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
