using System.ComponentModel.DataAnnotations;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// A marketing record an order may point to through OrderEntity.MarketingId; its contract type
    /// and reference take the place of the order's own in TransactionBO.GetOrderList
    /// (TableUpdate-11).
    /// </summary>
    public class MarketingEntity
    {
        [Key]
        public long MarketingId { get; set; }

        public ContractType ContractType { get; set; }

        public string Reference { get; set; }

        public string AdditionInformation { get; set; }
    }
}
