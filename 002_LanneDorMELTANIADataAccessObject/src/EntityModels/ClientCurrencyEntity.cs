using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ClientCurrencyEntity
    {
        [Key]
        public long ClientCurrencyId { get; set; }

        public long ClientId { get; set; }

        /// <summary>
        /// An int to match CurrencyEntity's int key, unlike the long ids used elsewhere.
        /// </summary>
        public int CurrencyId { get; set; }

        public ClientEntity Client { get; set; }

        public CurrencyEntity Currency { get; set; }

        // Written by DataImportBO.ImportClientAsync (TableUpdate-11).
        public bool IsDeleted { get; set; }
    }
}
