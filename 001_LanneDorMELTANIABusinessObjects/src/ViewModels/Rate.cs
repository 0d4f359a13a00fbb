using System;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A forex rate as returned by IForex.
    /// </summary>
    public class ForexRate
    {
        public decimal? LastTradedPrice { get; set; }

        /// <summary>
        /// The pair the rate quotes, e.g. USDINR.
        /// </summary>
        public string Symbol { get; set; }

        /// <summary>
        /// Set on forward rates only: the value date and its days from spot.
        /// </summary>
        public DateTime? ForwardDate { get; set; }

        public int? Days { get; set; }

        public decimal? OutrightBuyPrice { get; set; }

        public decimal? OutrightSellPrice { get; set; }

        /// <summary>
        /// The first currency of the pair, e.g. USD of USDINR.
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// The date the rate is for (ForexRateEntity.RateDate).
        /// </summary>
        public DateTime EffectiveDate { get; set; }

        /// <summary>
        /// The closing rate of the day.
        /// </summary>
        public decimal? CurrencyExchangeRate { get; set; }

        public decimal? NetOrderRate { get; set; }

        /// <summary>
        /// The last traded rate.
        /// </summary>
        public decimal? LiveRate { get; set; }
    }

    public class Rate
    {
        public decimal TodaysRate { get; set; }

        public decimal PremiumRate { get; set; }

        public decimal SpotRate { get; set; }

        public decimal ForwardRate { get; set; }
    }

    public class MonthYear
    {
        public int Month { get; set; }

        public int Year { get; set; }
    }
}
