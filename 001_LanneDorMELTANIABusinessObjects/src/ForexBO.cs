using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using MathNet.Numerics.Distributions;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Rates come from the forex database's ForexRate rows, which an outside market-data feed
    /// fills: a row quotes a pair by its Symbol (e.g. USDINR); spot rows have no ForwardDate,
    /// forward rows carry their value date, days and outright prices. Rates are read afresh on
    /// each call. The members nothing in the project calls throw NotImplementedException.
    /// </summary>
    public class ForexBO : Base, IForex
    {
        public ForexBO(MELTANIADatabaseContext dbContext, MELTANIAForexDatabaseContext fdbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor, IDistributedCache cache)
            : base(dbContext, fdbContext, appSetting, httpContextAccessor)
        {
        }

        public List<UserData> GetUserTickerData()
        {
            throw new NotImplementedException();
        }

        public Task<List<ForexRate>> GetLiveRates()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The latest spot rate of the pair, or null when none is stored.
        /// </summary>
        public async Task<ForexRate> GetLiveRate(string currencyName)
        {
            var entity = await FDbContext.ForexRates.Where(f => f.Symbol == currencyName && f.ForwardDate == null)
                .OrderByDescending(o => o.RateDate).ThenByDescending(o => o.CreatedOn).FirstOrDefaultAsync();
            return entity == null ? null : ToView(entity);
        }

        public Task<List<ForexRate>> GetTopLiveFwdRates(string currency, string desc)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The pair's forward rates for value dates after today, the latest one per date, in date
        /// order.
        /// </summary>
        public async Task<List<ForexRate>> GetLiveFwdRates(string currency)
        {
            DateTime today = DateTime.UtcNow.Date;
            var entities = await FDbContext.ForexRates.Where(f => f.Symbol == currency && f.ForwardDate != null && f.ForwardDate > today).ToListAsync();
            return entities.GroupBy(g => g.ForwardDate.Value.Date)
                .Select(g => g.OrderByDescending(o => o.RateDate).ThenByDescending(o => o.CreatedOn).First())
                .OrderBy(o => o.ForwardDate).Select(ToView).ToList();
        }

        public Task<List<ForexRate>> GetLiveFwdRates()
        {
            throw new NotImplementedException();
        }

        public Task<ForexRate> GetLiveMEFwdRate(string currency, int month)
        {
            throw new NotImplementedException();
        }

        public ForexRate GetMEFwdRate(List<ForexRate> fwdData, DateTime date, string currency)
        {
            throw new NotImplementedException();
        }

        public ForexRate GetMEFwdRate(List<ForexRate> fwdData, DateTime date, string currency, int month)
        {
            throw new NotImplementedException();
        }

        public Task<List<ForexRate>> GetDBSpotRates(string currencyName, RateChartType rateType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The stored spot rates dated from fromDate to toDate (whole days), of one pair when
        /// currencyName is given and of the listed pairs when currencies is, in date order.
        /// </summary>
        public async Task<List<ForexRate>> GetDBSpotRates(DateTime fromDate, DateTime toDate, string currencyName = "", List<string> currencies = null)
        {
            DateTime from = fromDate.Date, to = toDate.Date.AddDays(1);
            var entities = await FDbContext.ForexRates.Where(f => f.ForwardDate == null && f.RateDate >= from && f.RateDate < to
                    && (string.IsNullOrEmpty(currencyName) || f.Symbol == currencyName)
                    && (currencies == null || currencies.Contains(f.Symbol)))
                .OrderBy(o => o.RateDate).ThenBy(o => o.CreatedOn).ToListAsync();
            return entities.Select(ToView).ToList();
        }

        public Task<List<ForexRate>> GetYEDBFWDRates(DateTime fromDate, DateTime toDate, string currencyName = "", List<string> currencies = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The first of the rates dated on or after the date (of the pair, when given), e.g. for a
        /// Saturday the following Monday's; null when there is none.
        /// </summary>
        public ForexRate GetNextSpotRateDB(List<ForexRate> data, DateTime date, string currency = "")
        {
            return data?.Where(f => f.EffectiveDate.Date >= date.Date && (string.IsNullOrEmpty(currency) || f.Symbol == currency))
                .OrderBy(o => o.EffectiveDate).FirstOrDefault();
        }

        public Task<List<ForexRate>> CalcForwardRate(List<Calculator> request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The rate for the date, read off the forward curve: between the two forward rates around
        /// it in proportion to the days, between spot (today) and the first forward rate before
        /// that, and the last forward rate beyond the curve. For example spot 83.00 today and 83.60
        /// at 60 days give 83.30 at 30 days. A date today or earlier, or no forward rates, gives
        /// the spot rate.
        /// </summary>
        public ForexRate CalcForwardRate(string currency, DateTime date, List<ForexRate> fwdRates, ForexRate spotRate)
        {
            DateTime today = DateTime.UtcNow.Date;
            var points = new List<(DateTime Date, decimal Rate)>();
            if (spotRate != null && spotRate.LastTradedPrice.HasValue)
            {
                points.Add((today, spotRate.LastTradedPrice.Value));
            }
            if (fwdRates != null)
            {
                points.AddRange(fwdRates.Where(f => f.ForwardDate.HasValue && f.ForwardDate.Value.Date > today)
                    .Select(s => (s.ForwardDate.Value.Date, Outright(s))));
            }
            points = points.OrderBy(o => o.Date).ToList();
            if (date.Date <= today || points.Count == 0)
            {
                return spotRate;
            }

            var before = points.LastOrDefault(f => f.Date <= date.Date);
            var after = points.FirstOrDefault(f => f.Date >= date.Date);
            decimal rate;
            if (before.Date == default)
                rate = after.Rate;
            else if (after.Date == default || after.Date == before.Date)
                rate = before.Rate;
            else
                rate = before.Rate + (after.Rate - before.Rate) * (decimal)(date.Date - before.Date).TotalDays / (decimal)(after.Date - before.Date).TotalDays;

            return new ForexRate { Symbol = currency, ForwardDate = date.Date, Days = (date.Date - today).Days, LastTradedPrice = ToDecimal(rate, 4), EffectiveDate = today };
        }

        public Task<ForexRate> CalcForwardRate(string currency, DateTime date)
        {
            throw new NotImplementedException();
        }

        public OptionCalcResponse CalcOptionRate(OptionCalc request)
        {
            throw new NotImplementedException();
        }

        public decimal GetOptionPremium(OptionCalc request)
        {
            throw new NotImplementedException();
        }

        public decimal GetOptionPremium(Forward option)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The Black-Scholes premium per unit of an option expiring on the date, with Volatility
        /// and Interest as yearly percentages: a put for the bearish, downside and sell terms, a
        /// call for the others. An expired option is worth what it is in the money.
        /// </summary>
        public decimal GetOptionPremium(DateTime date, decimal spotRate, decimal strike, ContractTerm contractTerm)
        {
            bool isPut = contractTerm == ContractTerm.Put_Buy_Sell_Synthetic || contractTerm == ContractTerm.BearishOption || contractTerm == ContractTerm.BearishOptionWithKO
                || contractTerm == ContractTerm.Buy_Sell_Downside || contractTerm == ContractTerm.DnOS || contractTerm == ContractTerm.COPDnO;
            double s = (double)spotRate;
            double k = (double)strike;
            double t = (date.Date - DateTime.UtcNow.Date).TotalDays / 365.0;
            double sigma = (double)Volatility / 100;
            double r = (double)Interest / 100;
            if (s <= 0 || k <= 0 || t <= 0)
            {
                return ToDecimal(Math.Max(isPut ? strike - spotRate : spotRate - strike, 0), 4);
            }

            double d1 = (Math.Log(s / k) + (r + sigma * sigma / 2) * t) / (sigma * Math.Sqrt(t));
            double d2 = d1 - sigma * Math.Sqrt(t);
            double premium = isPut
                ? k * Math.Exp(-r * t) * Normal.CDF(0, 1, -d2) - s * Normal.CDF(0, 1, -d1)
                : s * Normal.CDF(0, 1, d1) - k * Math.Exp(-r * t) * Normal.CDF(0, 1, d2);
            return ToDecimal((decimal)premium, 4);
        }

        public decimal GetForwardPremium(DateTime fromDate, DateTime toDate, List<ForexRate> fwdRates, string currencyName)
        {
            throw new NotImplementedException();
        }

        public Task<List<BackTestingCalcResponse>> CalcBackTesting(Calculator request)
        {
            throw new NotImplementedException();
        }

        public Task<List<PerformanceRealisationCalc>> CalcPerformanceRealisation(System.Data.DataTable dt)
        {
            throw new NotImplementedException();
        }

        public Task<FutureMTMCalcResponse> CalcFutureMTM(FutureMTMCalc request)
        {
            throw new NotImplementedException();
        }

        public Task<List<AdditionalHedgeCalc>> CalcAdditionalHedgeCalc(AdditionalHedgeCalcRequest request)
        {
            throw new NotImplementedException();
        }

        public Task<EDCPremiumCalc> CalcEDCPremuim(string currencyName, ContractType contractType, DateTime date)
        {
            throw new NotImplementedException();
        }

        public Task<PivotTableCalc> CalcPivotTable(string currencyName)
        {
            throw new NotImplementedException();
        }

        public Task<StrategyCalcResponse> CalcStrategy(StrategyCalcRequest request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A forward rate's outright price is the middle of buy and sell, or the one given.
        /// </summary>
        private static decimal Outright(ForexRate rate)
        {
            decimal buy = rate.OutrightBuyPrice ?? 0, sell = rate.OutrightSellPrice ?? 0;
            if (buy > 0 && sell > 0) return (buy + sell) / 2;
            return buy > 0 ? buy : sell > 0 ? sell : rate.LastTradedPrice ?? 0;
        }

        /// <summary>
        /// A spot row's code is the pair's first currency; its exchange rate is the close.
        /// </summary>
        private static ForexRate ToView(ForexRateEntity entity)
        {
            return new ForexRate
            {
                Symbol = entity.Symbol,
                LastTradedPrice = entity.LastTradedPrice,
                ForwardDate = entity.ForwardDate,
                Days = entity.Days,
                OutrightBuyPrice = entity.OutrightBuyPrice,
                OutrightSellPrice = entity.OutrightSellPrice,
                CurrencyCode = entity.Symbol != null && entity.Symbol.Length >= 3 ? entity.Symbol.Substring(0, 3) : entity.Symbol,
                EffectiveDate = entity.RateDate,
                CurrencyExchangeRate = entity.ClosePrice,
                LiveRate = entity.LastTradedPrice,
            };
        }
    }
}
