/*
 * Declares lookups for countries, currencies, hedge currencies, and address and year types.
 * Results come back as view models, KeyValue lists or dictionaries keyed by int.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface IGeneric
    {
        List<Country> GetAuthCountries();
        List<Currency> GetAuthCurrencies();
        List<Country> GetCountries();
        Country GetCountryById(int countryId);
        List<Currency> GetCurrencies();
        List<Currency> GetCompanyCurrencies(Guid companyGuid);

        /// <summary>
        /// defaultCurrency defaults to true. GetAllHedgeCurrencies takes the company Guid with no
        /// trade type.
        /// </summary>
        List<HedgeCurrency> GetHedgeCurrencies(Guid companyGuid, TradeType tradeType, bool defaultCurrency = true);
        List<HedgeCurrency> GetAllHedgeCurrencies(Guid companyGuid);
        Dictionary<int, string> GetAddressTypes();
        Dictionary<int, string> GetYearTypes();

        List<KeyValue> GetYearsByType(YearType yearType);
        /// <summary>
        /// Returns a single string for one company and currency id.
        /// </summary>
        string GetHedgeCurrency(Guid companyGuid, int currencyId);
    }
}
