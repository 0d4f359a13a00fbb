using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// A join row with its own key. CurrencyId is an int to match CurrencyEntity.
    /// </summary>
    public class CompanyCurrencyEntity
    {
        [Key]
        public long CompanyCurrencyId { get; set; }

        public long CompanyId { get; set; }

        public int CurrencyId { get; set; }

        public long MasterCompanyId { get; set; }

        public CompanyEntity Company { get; set; }

        public CurrencyEntity Currency { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
