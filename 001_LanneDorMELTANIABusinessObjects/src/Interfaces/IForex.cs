/*
 * Declares rate lookups and calculators, most of which return Tasks. The synchronous overloads of
 * GetMEFwdRate, GetNextSpotRateDB, CalcForwardRate and GetForwardPremium instead take a
 * List<ForexRate> from the caller, so a list returned by one of the awaitable getters can be
 * passed to them. CalcOptionRate and all three GetOptionPremium overloads are synchronous.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects.Interfaces
{
    public interface IForex
    {
        List<UserData> GetUserTickerData();
        Task<List<ForexRate>> GetLiveRates();
        Task<ForexRate> GetLiveRate(string currencyName);
        Task<List<ForexRate>> GetTopLiveFwdRates(string currency, string desc);
        Task<List<ForexRate>> GetLiveFwdRates(string currency);
        Task<List<ForexRate>> GetLiveFwdRates();
        Task<ForexRate> GetLiveMEFwdRate(string currency, int month);
        ForexRate GetMEFwdRate(List<ForexRate> fwdData, DateTime date, string currency);
        /// <summary>
        /// Same as the overload above, plus a month argument.
        /// </summary>
        ForexRate GetMEFwdRate(List<ForexRate> fwdData, DateTime date, string currency, int month);
        Task<List<ForexRate>> GetDBSpotRates(string currencyName, RateChartType rateType);
        /// <summary>
        /// currencyName and currencies are both optional, and GetYEDBFWDRates takes the same four
        /// parameters.
        /// </summary>
        Task<List<ForexRate>> GetDBSpotRates(DateTime fromDate, DateTime toDate, string currencyName = "", List<string> currencies = null);
        Task<List<ForexRate>> GetYEDBFWDRates(DateTime fromDate, DateTime toDate, string currencyName = "", List<string> currencies = null);
        ForexRate GetNextSpotRateDB(List<ForexRate> data, DateTime date, string currency = "");
        /// <summary>
        /// There are three CalcForwardRate overloads. This one takes a Calculator list, the next
        /// takes preloaded forward rates and a spot rate, and the last needs only a currency and a
        /// date.
        /// </summary>
        Task<List<ForexRate>> CalcForwardRate(List<Calculator> request);
        ForexRate CalcForwardRate(string currency, DateTime date, List<ForexRate> fwdRates, ForexRate spotRate);
        Task<ForexRate> CalcForwardRate(string currency, DateTime date);
        OptionCalcResponse CalcOptionRate(OptionCalc request);
        decimal GetOptionPremium(OptionCalc request);
        decimal GetOptionPremium(Forward option);
        /// <summary>
        /// The other two overloads take a request model or a Forward. This one takes the date,
        /// spot, strike and term directly.
        /// </summary>
        decimal GetOptionPremium(DateTime date, decimal spotRate, decimal strike, ContractTerm contractTerm);
        decimal GetForwardPremium(DateTime fromDate, DateTime toDate, List<ForexRate> fwdRates, string currencyName);
        Task<List<BackTestingCalcResponse>> CalcBackTesting(Calculator request);
        /// <summary>
        /// Takes a raw DataTable, like the IDataImport methods.
        /// </summary>
        Task<List<PerformanceRealisationCalc>> CalcPerformanceRealisation(System.Data.DataTable dt);
        Task<FutureMTMCalcResponse> CalcFutureMTM(FutureMTMCalc request);
        Task<List<AdditionalHedgeCalc>> CalcAdditionalHedgeCalc(AdditionalHedgeCalcRequest request);
        Task<EDCPremiumCalc> CalcEDCPremuim(string currencyName, ContractType contractType, DateTime date);
        Task<PivotTableCalc> CalcPivotTable(string currencyName);
        Task<StrategyCalcResponse> CalcStrategy(StrategyCalcRequest request);
    }
}
