using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// A join row with its own key, so nothing here stops the same company and address pair twice.
    /// </summary>
    public class CompanyAddressEntity
    {
        [Key]
        public long CompanyAddressId { get; set; }

        public long AddressId { get; set; }

        public long CompanyId { get; set; }

        public long MasterCompanyId { get; set; }

        public AddressEntity Address { get; set; }

        public CompanyEntity Company { get; set; }

        public CompanyEntity MasterCompany { get; set; }
    }
}
