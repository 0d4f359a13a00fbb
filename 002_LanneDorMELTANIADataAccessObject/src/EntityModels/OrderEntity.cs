using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class OrderEntity : BaseEntity
    {
        [Key]
        public long OrderId { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? BLDate { get; set; }

        public decimal BenchmarkCost { get; set; }

        public long? BrandId { get; set; }

        public long? ClientId { get; set; }

        public long CompanyId { get; set; }

        public long? CreatedById { get; set; }

        public int? CreditPeriod { get; set; }

        public int CurrencyId { get; set; }

        public long? DivisionId { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpectedRemittanceDate { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpectedShipmentDate { get; set; }

        public string InflowEntity { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string InvoiceNumber { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string LCNumber { get; set; }

        public long? MarketingUserId { get; set; }

        public long MasterCompanyId { get; set; }

        public decimal? NetRate { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime OrderDate { get; set; }

        public Guid OrderGuid { get; set; }

        public long? OrderNo { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string OrderReference { get; set; }

        public ContractType OrderType { get; set; }

        public decimal? PremiumValue { get; set; }

        public long? ProductId { get; set; }

        public decimal? ProductPrice { get; set; }

        public decimal? Quantity { get; set; }

        public string Remarks { get; set; }

        public decimal SalesFC { get; set; }

        public decimal? SpotBenchmarkRate { get; set; }

        public Status? Status { get; set; }

        public long? UpdatedById { get; set; }

        // Read by TransactionBO.GetOrderList (TableUpdate-11).
        public long? MarketingId { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? DeliveryPeriod { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpiryDate { get; set; }

        public decimal? Tolerance { get; set; }

        public decimal? ConsumedQuantity { get; set; }

        public Guid? OrderDetailGuid { get; set; }

        public string OrderDetailCode { get; set; }

        public bool? IsBufferSecured { get; set; }

        public bool? IsClosed { get; set; }

        public bool? IsDisable { get; set; }

        public BrandEntity Brand { get; set; }

        public ClientEntity Client { get; set; }

        public CompanyEntity Company { get; set; }

        public CurrencyEntity Currency { get; set; }

        public CompanyDivisionEntity Division { get; set; }

        public MarketingUserEntity MarketingUser { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public ProductEntity Product { get; set; }

        public ICollection<InvoiceEntity> Invoices { get; set; } = new List<InvoiceEntity>();

        public ICollection<RemittancePaymentEntity> RemittancePayments { get; set; } = new List<RemittancePaymentEntity>();

        public ICollection<ShipmentEntity> Shipments { get; set; } = new List<ShipmentEntity>();
    }
}
