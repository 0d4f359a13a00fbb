using System;
using System.Collections.Generic;
using System.Linq;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Lookups shared by the other business objects: master countries and currencies, a company's
    /// currencies and hedge pairs, and the id-to-name lists of the address and year types.
    /// </summary>
    public class GenericBO : Base, IGeneric
    {
        public GenericBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor)
            : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
        }

        public List<Country> GetAuthCountries()
        {
            return AuthContext.Countries.OrderBy(o => o.CountryName).ToList().Select(s => s.Copy<Country>()).ToList();
        }

        public List<Currency> GetAuthCurrencies()
        {
            return AuthContext.Currencies.OrderBy(o => o.CurrencyCode).ToList().Select(s => new Currency(s)).ToList();
        }

        public List<Country> GetCountries()
        {
            return DbContext.Countries.OrderBy(o => o.CountryName).ToList().Select(s => s.Copy<Country>()).ToList();
        }

        public Country GetCountryById(int countryId)
        {
            return DbContext.Countries.Where(f => f.CountryId == countryId).FirstOrDefault().Copy<Country>();
        }

        public List<Currency> GetCurrencies()
        {
            return DbContext.Currencies.OrderBy(o => o.CurrencyCode).ToList().Select(s => new Currency(s)).ToList();
        }

        /// <summary>
        /// The currencies linked to a company that is not deleted.
        /// </summary>
        public List<Currency> GetCompanyCurrencies(Guid companyGuid)
        {
            var currencies = from cc in DbContext.CompanyCurrencies
                             join c in DbContext.Currencies on cc.CurrencyId equals c.CurrencyId
                             where cc.Company.CompanyGuid == companyGuid && !cc.Company.IsDeleted
                             orderby c.CurrencyCode
                             select c;
            return currencies.ToList().Select(s => new Currency(s)).ToList();
        }

        /// <summary>
        /// The company's hedge-type currencies, each paired with the company's own currency.
        /// </summary>
        public List<HedgeCurrency> GetHedgeCurrencies(Guid companyGuid, TradeType tradeType, bool defaultCurrency = true)
        {
            return GetAllHedgeCurrencies(companyGuid).Where(f => f.ToCurrency.CurrencyType == CurrencyType.Hedge).ToList();
        }

        /// <summary>
        /// Every currency of the company other than its own, paired with its own currency; the
        /// name joins the two codes, as rates are quoted (e.g. USDINR).
        /// </summary>
        public List<HedgeCurrency> GetAllHedgeCurrencies(Guid companyGuid)
        {
            CompanyEntity company = DbContext.Companies.Include(c => c.Currency).Where(f => f.CompanyGuid == companyGuid && !f.IsDeleted).FirstOrDefault();
            if (company?.Currency == null)
            {
                return new List<HedgeCurrency>();
            }

            var own = new Currency(company.Currency);
            return GetCompanyCurrencies(companyGuid).Where(f => f.CurrencyId != own.CurrencyId).Select(s => new HedgeCurrency
            {
                CompanyId = company.CompanyId,
                HedgeName = s.CurrencyCode + own.CurrencyCode,
                FromCurrency = own,
                ToCurrency = s,
            }).ToList();
        }

        public Dictionary<int, string> GetAddressTypes()
        {
            return Enum.GetValues<AddressType>().Distinct().ToDictionary(t => (int)t, t => t.ToString());
        }

        public Dictionary<int, string> GetYearTypes()
        {
            return Enum.GetValues<YearType>().Distinct().ToDictionary(t => (int)t, t => t.ToString());
        }

        /// <summary>
        /// The current and the previous year of the type, newest first: financial years (April to
        /// March) as "2025-2026", calendar years as "2025". The key is the starting year.
        /// </summary>
        public List<KeyValue> GetYearsByType(YearType yearType)
        {
            DateTime today = DateTime.UtcNow;
            int year = yearType == YearType.FinancialYear && today.Month < 4 ? today.Year - 1 : today.Year;
            return new[] { year, year - 1 }.Select(y => new KeyValue
            {
                Key = y,
                Value = yearType == YearType.FinancialYear ? $"{y}-{y + 1}" : y.ToString(),
            }).ToList();
        }

        /// <summary>
        /// The name of one of the company's hedge pairs, or null.
        /// </summary>
        public string GetHedgeCurrency(Guid companyGuid, int currencyId)
        {
            return GetAllHedgeCurrencies(companyGuid).Where(f => f.ToCurrency.CurrencyId == currencyId).Select(s => s.HedgeName).FirstOrDefault();
        }
    }
}
