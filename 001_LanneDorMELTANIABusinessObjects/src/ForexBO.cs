using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public class ForexBO : Base, IForex
    {
        public ForexBO(MELTANIADatabaseContext dbContext, MELTANIAForexDatabaseContext fdbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor, IDistributedCache cache)
            : base(dbContext, fdbContext, appSetting, httpContextAccessor)
        {
        }
        public List<UserData> GetUserTickerData() => throw new NotImplementedException();
        public Task<List<ForexRate>> GetLiveRates() => throw new NotImplementedException();
        public Task<ForexRate> GetLiveRate(string currencyName) => throw new NotImplementedException();
        public Task<List<ForexRate>> GetTopLiveFwdRates(string currency, string desc) => throw new NotImplementedException();
        public Task<List<ForexRate>> GetLiveFwdRates(string currency) => throw new NotImplementedException();
        public Task<List<ForexRate>> GetLiveFwdRates() => throw new NotImplementedException();
        public Task<ForexRate> GetLiveMEFwdRate(string currency, int month) => throw new NotImplementedException();
        public ForexRate GetMEFwdRate(List<ForexRate> fwdData, DateTime date, string currency) => throw new NotImplementedException();
        public ForexRate GetMEFwdRate(List<ForexRate> fwdData, DateTime date, string currency, int month) => throw new NotImplementedException();
        public Task<List<ForexRate>> GetDBSpotRates(string currencyName, RateChartType rateType) => throw new NotImplementedException();
        public Task<List<ForexRate>> GetDBSpotRates(DateTime fromDate, DateTime toDate, string currencyName = "", List<string> currencies = null) => throw new NotImplementedException();
        public Task<List<ForexRate>> GetYEDBFWDRates(DateTime fromDate, DateTime toDate, string currencyName = "", List<string> currencies = null) => throw new NotImplementedException();
        public ForexRate GetNextSpotRateDB(List<ForexRate> data, DateTime date, string currency = "") => throw new NotImplementedException();
        public Task<List<ForexRate>> CalcForwardRate(List<Calculator> request) => throw new NotImplementedException();
        public ForexRate CalcForwardRate(string currency, DateTime date, List<ForexRate> fwdRates, ForexRate spotRate) => throw new NotImplementedException();
        public Task<ForexRate> CalcForwardRate(string currency, DateTime date) => throw new NotImplementedException();
        public OptionCalcResponse CalcOptionRate(OptionCalc request) => throw new NotImplementedException();
        public decimal GetOptionPremium(OptionCalc request) => throw new NotImplementedException();
        public decimal GetOptionPremium(Forward option) => throw new NotImplementedException();
        public decimal GetOptionPremium(DateTime date, decimal spotRate, decimal strike, ContractTerm contractTerm) => throw new NotImplementedException();
        public decimal GetForwardPremium(DateTime fromDate, DateTime toDate, List<ForexRate> fwdRates, string currencyName) => throw new NotImplementedException();
        public Task<List<BackTestingCalcResponse>> CalcBackTesting(Calculator request) => throw new NotImplementedException();
        public Task<List<PerformanceRealisationCalc>> CalcPerformanceRealisation(System.Data.DataTable dt) => throw new NotImplementedException();
        public Task<FutureMTMCalcResponse> CalcFutureMTM(FutureMTMCalc request) => throw new NotImplementedException();
        public Task<List<AdditionalHedgeCalc>> CalcAdditionalHedgeCalc(AdditionalHedgeCalcRequest request) => throw new NotImplementedException();
        public Task<EDCPremiumCalc> CalcEDCPremuim(string currencyName, ContractType contractType, DateTime date) => throw new NotImplementedException();
        public Task<PivotTableCalc> CalcPivotTable(string currencyName) => throw new NotImplementedException();
        public Task<StrategyCalcResponse> CalcStrategy(StrategyCalcRequest request) => throw new NotImplementedException();
    }
}
