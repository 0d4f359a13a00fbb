/*
 * Data holder for an invoice raised against an Order and a Shipment. It carries the vessel,
 * pricing, credit terms and one flag per shipping document.
 */
using System;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Invoice
    {
        public Guid? InvoiceGuid { get; set; }

        public string InvoiceNumber { get; set; }

        public decimal? OutstandingValue { get; set; }

        public string Remarks { get; set; }

        public ForexRate SpotRate { get; set; }

        /// <summary>
        /// Set by GetInvoiceCalc: the outstanding value at SpotRate against BenchmarkCost.
        /// </summary>
        public decimal? MTMValue { get; set; }

        /// <summary>
        /// This member is non-nullable, so a new Invoice reads 0 here, which ShipmentStatus names
        /// both None and Unknown. ContractType likewise starts as All.
        /// </summary>
        public ShipmentStatus ShipmentStatus { get; set; }

        /// <summary>
        /// The Vessel object and the VesselNo text are separate members, and nothing in this class
        /// keeps them in step.
        /// </summary>
        public Vessel Vessel { get; set; }

        public string VesselNo { get; set; }

        public Order Order { get; set; }

        public ContractType ContractType { get; set; }

        public Shipment Shipment { get; set; }

        public DateTime? InvoiceDate { get; set; }

        public decimal? ProductPrice { get; set; }

        public decimal? Quantity { get; set; }

        public decimal SalesFC { get; set; }

        public decimal BenchmarkCost { get; set; }

        public int? CreditPeriod { get; set; }

        public DateTime? ExpectedRemittanceDate { get; set; }

        public DateTime? BLDate { get; set; }

        /// <summary>
        /// Each document flag is bool?, so it has three states: true, false, or null when never
        /// set.
        /// </summary>
        public bool? CommercialInvoiceDoc { get; set; }

        public bool? LadingBillDoc { get; set; }

        public bool? OriginCertificateDoc { get; set; }

        public bool? WeightQualityCertificateDoc { get; set; }

        public bool? PackingListsDoc { get; set; }

        public bool? FumigationCertificatesDoc { get; set; }

        public bool? PhytosanitaryCertificatesDoc { get; set; }

        public bool? NonGMOCertificatesDoc { get; set; }

        public bool? VesselsHoldCleanlinessCertificatesDoc { get; set; }

        public bool? HealthCertificateDoc { get; set; }

        public bool? ShippingBillDoc { get; set; }

        public bool? AnalysisCertificateDoc { get; set; }
    }
}
