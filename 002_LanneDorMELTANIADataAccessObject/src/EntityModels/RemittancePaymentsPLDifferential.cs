using System;
using System.ComponentModel.DataAnnotations;

namespace LanneDor.MELTANIA.EntityModels
{
    /// <summary>
    /// The unrealised P/L of a remittance payment per currency, kept by
    /// TransactionBO.GetEEFCOutstandings (TableUpdate-11).
    /// </summary>
    public class RemittancePaymentsPLDifferential
    {
        [Key]
        public long RemittancePaymentsPLDifferentialId { get; set; }

        public Guid RemittancePaymentsPLDifferentialGuid { get; set; }

        public long? CreatedById { get; set; }

        public long MasterCompanyId { get; set; }

        public int RemittancePaymentId { get; set; }

        public int CurrencyId { get; set; }

        public decimal? UnrealisedPl { get; set; }

        public decimal? UnrealisedDifferentialPl { get; set; }
    }
}
