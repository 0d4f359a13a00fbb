/*
 * Holds one quoted forex rate row per Guid. It carries open, high, low, close and last prices, buy
 * and sell figures and change values. A symbol, instrument and segment identify the quote, which
 * also has a rate date, a creation time and optional source and forward dates.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ForexRateEntity
    {
        [Key]
        public Guid RateGuid { get; set; }

        /// <summary>
        /// The price and percent fields are non-nullable decimals, so a field left unset is stored
        /// as 0 and cannot be told apart from a real zero quote.
        /// </summary>
        public decimal BestBuyPrice { get; set; }

        public decimal BestSellPrice { get; set; }

        public decimal ClosePrice { get; set; }

        /// <summary>
        /// All four DateTime columns are timestamp without time zone, so no offset is stored and
        /// values read back carry no UTC or local marking.
        /// </summary>
        [Column(TypeName = "timestamp without time zone")]
        public DateTime CreatedOn { get; set; }

        public string CurrencyName { get; set; }

        public int? Days { get; set; }

        public string Description { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ForwardDate { get; set; }

        public decimal HighPrice { get; set; }

        public string Instrument { get; set; }

        public decimal LastTradedPrice { get; set; }

        public decimal LowPrice { get; set; }

        public decimal NetChange { get; set; }

        public decimal OpenPrice { get; set; }

        public int? OrderNo { get; set; }

        public decimal OutrightBuyPercent { get; set; }

        public decimal OutrightBuyPrice { get; set; }

        public decimal OutrightSellPercent { get; set; }

        public decimal OutrightSellPrice { get; set; }

        public int PairType { get; set; }

        public decimal PercentChange { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime RateDate { get; set; }

        public int RateSource { get; set; }

        public string RefCode { get; set; }

        public string Segment { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? SourceDateTime { get; set; }

        public string Symbol { get; set; }
    }
}
