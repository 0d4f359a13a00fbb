using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Currency
    {
        public Currency()
        {
        }

        /// <summary>
        /// Copies the members the entity has under the same name.
        /// </summary>
        public Currency(CurrencyEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            CurrencyId = entity.CurrencyId;
            CurrencyCode = entity.CurrencyCode;
            CurrencySymbol = entity.CurrencySymbol;
            CurrencyType = entity.CurrencyType;
        }

        public int? CurrencyId { get; set; }

        public string CurrencyCode { get; set; }

        public string CurrencySymbol { get; set; }

        public CurrencyType CurrencyType { get; set; }

        public string CurrencyName { get; set; }

        /// <summary>
        /// Another name for CurrencyCode, read by the company import (ProcessCompanyExcelData).
        /// </summary>
        public string Code
        {
            get => CurrencyCode;
            set => CurrencyCode = value;
        }

        /// <summary>
        /// Another name for CurrencyCode, read by the client import (ProcessClientExcelData), which
        /// matches it against the currency column of the sheet.
        /// </summary>
        public string Name
        {
            get => CurrencyCode;
            set => CurrencyCode = value;
        }

        public string CurrencyGuid { get; set; }

        public string CurrencyUnit { get; set; }

        public decimal? CurrencyExchangeRate { get; set; }

        public decimal? NetOrderRate { get; set; }

        public decimal LiveRate { get; set; }

        /// <summary>
        /// Read from TableRequest.LiveRatesList (GetEEFCOutstandings).
        /// </summary>
        public decimal? SpotRate { get; set; }
    }

    public class HedgeCurrency
    {
        public long CompanyId { get; set; }

        public string HedgeName { get; set; }

        public Currency FromCurrency { get; set; }

        public Currency ToCurrency { get; set; }
    }
}
