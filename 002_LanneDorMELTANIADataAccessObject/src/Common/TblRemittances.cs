namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// Remittance payment types under the names TransactionBO compares them by.
    /// </summary>
    public static class TblRemittances
    {
        /// <summary>
        /// The payments that settle an invoice: the debit notes booked against it.
        /// </summary>
        public const RemittancePaymentType SettlementPayout = RemittancePaymentType.DebitNote;
    }
}
