using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class InvoiceEntity : BaseEntity
    {
        [Key]
        public long InvoiceId { get; set; }

        public bool? AnalysisCertificateDoc { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? BLDate { get; set; }

        public decimal BenchmarkCost { get; set; }

        public bool? CommercialInvoiceDoc { get; set; }

        public ContractType ContractType { get; set; }

        public long? CreatedById { get; set; }

        public int? CreditPeriod { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? ExpectedRemittanceDate { get; set; }

        public bool? FumigationCertificatesDoc { get; set; }

        public bool? HealthCertificateDoc { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime? InvoiceDate { get; set; }

        public Guid InvoiceGuid { get; set; }

        [Required]
        [Column(TypeName = "varchar(200)")]
        public string InvoiceNumber { get; set; }

        public bool? LadingBillDoc { get; set; }

        public long MasterCompanyId { get; set; }

        public bool? NonGMOCertificatesDoc { get; set; }

        public long OrderId { get; set; }

        public bool? OriginCertificateDoc { get; set; }

        public bool? PackingListsDoc { get; set; }

        public bool? PhytosanitaryCertificatesDoc { get; set; }

        public decimal? ProductPrice { get; set; }

        public decimal? Quantity { get; set; }

        public string Remarks { get; set; }

        public decimal SalesFC { get; set; }

        public long? ShipmentId { get; set; }

        public ShipmentStatus ShipmentStatus { get; set; }

        public bool? ShippingBillDoc { get; set; }

        public long? UpdatedById { get; set; }

        public long? VesselId { get; set; }

        public string VesselNo { get; set; }

        public bool? VesselsHoldCleanlinessCertificatesDoc { get; set; }

        public bool? WeightQualityCertificateDoc { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public OrderEntity Order { get; set; }

        public ShipmentEntity Shipment { get; set; }

        public VesselEntity Vessel { get; set; }

        public ICollection<RemittancePaymentEntity> RemittancePayments { get; set; } = new List<RemittancePaymentEntity>();

        /// <summary>
        /// The borrowings drawn against this invoice (BorrowingEntity.Invoice seen from here).
        /// </summary>
        public ICollection<BorrowingEntity> Borrowings { get; set; } = new List<BorrowingEntity>();
    }
}
