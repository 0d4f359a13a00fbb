/*
 * Data holders for an order and its planned shipments. An Order lists its Shipment rows and each
 * Shipment points back at its Order, so a graph filled in both ways is cyclic.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    public class Order
    {
        public Guid? OrderGuid { get; set; }

        /// <summary>
        /// OrderNo is a nullable number; the OrderNumber string further down is a separate member.
        /// </summary>
        public long? OrderNo { get; set; }

        /// <summary>
        /// The order's ContractType, which is All (0) on a new instance.
        /// </summary>
        public ContractType OrderType { get; set; }

        public string OrderReference { get; set; }

        public string InvoiceNumber { get; set; }

        public string LCNumber { get; set; }

        public string Remarks { get; set; }

        public string InflowEntity { get; set; }

        public DateTime OrderDate { get; set; }

        public Company Company { get; set; }

        public CompanyDivision Division { get; set; }

        public MarketingUser MarketingUser { get; set; }

        public Client Client { get; set; }

        public Brand Brand { get; set; }

        public Product Product { get; set; }

        public Currency Currency { get; set; }

        public decimal? ProductPrice { get; set; }

        public decimal? Quantity { get; set; }

        public decimal SalesFC { get; set; }

        /// <summary>
        /// SalesFC and BenchmarkCost are non-nullable and read 0 until set. The MTM values below
        /// are measured against BenchmarkCost.
        /// </summary>
        public decimal BenchmarkCost { get; set; }

        public decimal? SpotBenchmarkRate { get; set; }

        public decimal? PremiumValue { get; set; }

        public decimal? NetRate { get; set; }

        public DateTime? BLDate { get; set; }

        public Status? Status { get; set; }

        public List<Shipment> Shipments { get; set; }

        /// <summary>
        /// A ForexRate object rather than a number, unlike SpotBenchmarkRate and NetRate.
        /// </summary>
        public ForexRate SpotRate { get; set; }

        public decimal? Realised { get; set; }

        public decimal? RealisedPL { get; set; }

        public decimal? OutstandingValue { get; set; }

        /// <summary>
        /// Set by GetOrderCalc: the outstanding value at SpotRate against BenchmarkCost, and the
        /// same for what is open of the order's invoices.
        /// </summary>
        public decimal? MTMValue { get; set; }

        public decimal? InvoiceMTMValue { get; set; }

        // The members below are set only by TransactionBO.GetOrderList.

        public decimal? QuantityDiscount { get; set; }

        public bool? IsDisable { get; set; }

        public decimal? OrderPrice { get; set; }

        public DateTime? DeliveryPeriod { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public decimal? ConsumedQuantity { get; set; }

        public bool? IsBufferSecured { get; set; }

        public string ItemDescription { get; set; }

        public string OrderNumber { get; set; }

        public string TheirRef { get; set; }

        public decimal? Tolerance { get; set; }

        public bool? IsClosed { get; set; }

        /// <summary>
        /// Typed as DTable, not the Common ReferenceType enum of the same name. It holds values
        /// such as Orders (20) or Shipments (23), and reads Banks (0) on a new instance.
        /// </summary>
        public DTable ReferenceType { get; set; }

        public string AdditionInformation { get; set; }
    }

    /// <summary>
    /// ShipmentNo and SalesValue are non-nullable and read 0 on a new instance. CreditPeriod and
    /// ExpectedRemittanceDate are independent members.
    /// </summary>
    public class Shipment
    {
        public Guid? ShipmentGuid { get; set; }

        public Order Order { get; set; }

        public long ShipmentNo { get; set; }

        public string ReferenceId { get; set; }

        public DateTime? ExpectedRemittanceDate { get; set; }

        public int? CreditPeriod { get; set; }

        public DateTime? ExpectedShipmentDate { get; set; }

        public decimal SalesValue { get; set; }
    }
}
