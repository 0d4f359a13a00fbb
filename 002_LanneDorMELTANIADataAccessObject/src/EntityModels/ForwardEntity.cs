using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using LanneDor.MELTANIA.Common;

namespace LanneDor.MELTANIA.EntityModels
{
    public class ForwardEntity : BaseEntity
    {
        [Key]
        public long ForwardId { get; set; }

        public decimal? AutoPremiumValue { get; set; }

        public decimal? AutoSpotRate { get; set; }

        public long BankId { get; set; }

        public decimal BankMargin { get; set; }

        public long CompanyId { get; set; }

        public int ContractCategory { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string ContractNo { get; set; }

        public ContractType ContractType { get; set; }

        public decimal? ConversionValue { get; set; }

        public long? CreatedById { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime DateofBooking { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime DeliveryEndDate { get; set; }

        [Column(TypeName = "timestamp without time zone")]
        public DateTime DeliveryStartDate { get; set; }

        public Guid ForwardGuid { get; set; }

        public long? ForwardNo { get; set; }

        public ForwardType ForwardType { get; set; }

        public int? FromCurrencyId { get; set; }

        public decimal HedgeValue { get; set; }

        public decimal? MTMValue { get; set; }

        public long MasterCompanyId { get; set; }

        public decimal? NetRate { get; set; }

        public long? OrderId { get; set; }

        [Column(TypeName = "varchar(200)")]
        public string OrderReference { get; set; }

        public decimal PremiumValue { get; set; }

        public decimal? RateDownside { get; set; }

        public decimal? RateUpside { get; set; }

        public string Remarks { get; set; }

        public decimal SpotRate { get; set; }

        public Status? Status { get; set; }

        public decimal? Strike { get; set; }

        public ContractTerm Term { get; set; }

        public int? ToCurrencyId { get; set; }

        public decimal? TodaysForwardRate { get; set; }

        public TradeType TradeType { get; set; }

        public long? UpdatedById { get; set; }

        // Queried by TransactionBO.GetForwardOutstandingList (TableUpdate-11); 0 = OPEN.
        public ContractStatus ContractStatus { get; set; }

        public BankEntity Bank { get; set; }

        public CompanyEntity Company { get; set; }

        public CurrencyEntity FromCurrency { get; set; }

        public CompanyEntity MasterCompany { get; set; }

        public OrderEntity Order { get; set; }

        public CurrencyEntity ToCurrency { get; set; }

        public ICollection<BorrowingEntity> Borrowings { get; set; } = new List<BorrowingEntity>();

        public ICollection<CancellationEntity> Cancellations { get; set; } = new List<CancellationEntity>();

        public ICollection<ForwardItemEntity> Items { get; set; } = new List<ForwardItemEntity>();

        public ICollection<RemittancePaymentEntity> RemittancePayments { get; set; } = new List<RemittancePaymentEntity>();
    }
}
