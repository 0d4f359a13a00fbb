/*
 * Data holders for forward and option contracts. A Forward carries its parties, dates and rates,
 * plus a list of ForwardItem rows, each with its own order and hedge value. Utilisation and
 * Cancellation each point back at one Forward, but Forward keeps no list of them. Forward and
 * ForwardItem link both ways, so an object graph filled in from both directions is cyclic.
 */
using System;
using System.Collections.Generic;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.ViewModels
{
    /// <summary>
    /// A forward or option contract.
    /// </summary>
    public class Forward
    {
        public Guid? ForwardGuid { get; set; }

        /// <summary>
        /// Non-nullable enums start at their zero member on a new instance: ContractType is All,
        /// ForwardType is None, TradeType is Normal and Term is Undefined.
        /// </summary>
        public ContractType ContractType { get; set; }

        public ForwardType ForwardType { get; set; }

        public TradeType TradeType { get; set; }

        public ContractTerm Term { get; set; }

        public string ContractNo { get; set; }

        public string OrderReference { get; set; }

        public string Remarks { get; set; }

        public Company Company { get; set; }

        public Order Order { get; set; }

        public Bank Bank { get; set; }

        public HedgeCurrency HedgeCurrency { get; set; }

        public DateTime DateofBooking { get; set; }

        public DateTime DeliveryStartDate { get; set; }

        public DateTime DeliveryEndDate { get; set; }

        public decimal HedgeValue { get; set; }

        /// <summary>
        /// The booked spot rate; unlike Order.SpotRate and Invoice.SpotRate this is a number.
        /// </summary>
        public decimal SpotRate { get; set; }

        /// <summary>
        /// Strike is nullable, but PremiumValue and BankMargin are not, so those two read 0 rather
        /// than null when never set.
        /// </summary>
        public decimal? Strike { get; set; }

        public decimal PremiumValue { get; set; }

        public decimal BankMargin { get; set; }

        /// <summary>
        /// The rate the contract was booked at, as stored by SaveForward.
        /// </summary>
        public decimal? NetRate { get; set; }

        public decimal? ConversionValue { get; set; }

        /// <summary>
        /// Status has no member for 0, so it is held as Status? and an unset status is null. Its
        /// only named value is 1, called Active or Enabled.
        /// </summary>
        public Status? Status { get; set; }

        /// <summary>
        /// Each item holds a Forward back-reference plus its own Order and OrderReference, so an
        /// item can name a different order from the contract's.
        /// </summary>
        public List<ForwardItem> Items { get; set; }

        public decimal? OutstandingValue { get; set; }

        public decimal? Realised { get; set; }

        public decimal? Cancelled { get; set; }

        public decimal? CancelledPL { get; set; }

        /// <summary>
        /// A ForexRate object, not a plain number like SpotRate.
        /// </summary>
        public ForexRate ForwardRate { get; set; }

        public decimal? MTMPremium { get; set; }

        public decimal? MTMValue { get; set; }
    }

    public class ForwardItem
    {
        public Guid? ForwardItemGuid { get; set; }

        public Forward Forward { get; set; }

        public long ForwardItemNo { get; set; }

        public ContractCategory ContractCategory { get; set; }

        public Order Order { get; set; }

        public string OrderReference { get; set; }

        public decimal HedgeValue { get; set; }
    }

    /// <summary>
    /// FCUtilisedAmount is non-nullable and reads 0 when unset, while BalanceAmount and MTM are
    /// nullable.
    /// </summary>
    public class Utilisation
    {
        public Guid? UtilisationGuid { get; set; }

        public DateTime UtilisationDate { get; set; }

        public decimal FCUtilisedAmount { get; set; }

        public decimal? BalanceAmount { get; set; }

        public decimal? MTM { get; set; }

        public Forward Forward { get; set; }

        public Status? Status { get; set; }

        public string Remarks { get; set; }
    }

    public class Cancellation
    {
        public Guid? CancellationGuid { get; set; }

        public DateTime CancellationDate { get; set; }

        public decimal FCCancelledAmount { get; set; }

        public decimal? CancellationPL { get; set; }

        /// <summary>
        /// The cancellation keeps its own spot, premium, margin and net rates as plain decimals,
        /// apart from the Forward's booked values.
        /// </summary>
        public decimal SpotRate { get; set; }

        public decimal PremiumRate { get; set; }

        public decimal BankMargin { get; set; }

        public decimal? NetRate { get; set; }

        public Status? Status { get; set; }

        public string Remarks { get; set; }

        public Forward Forward { get; set; }
    }
}
