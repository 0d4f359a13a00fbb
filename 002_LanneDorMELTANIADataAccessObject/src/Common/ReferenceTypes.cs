namespace LanneDor.MELTANIA.Common
{
    /// <summary>
    /// Reference types of remittance payments under the names the data import compares them by.
    /// </summary>
    public static class ReferenceTypes
    {
        /// <summary>
        /// A commission payment: it does not reduce the outstanding value of the borrowing it is
        /// booked against.
        /// </summary>
        public const TransactionType CommissionPayment = TransactionType.CommissionPayment;

        /// <summary>
        /// An insurance payment: it does not reduce the outstanding value of the borrowing it is
        /// booked against.
        /// </summary>
        public const TransactionType InsurancePayment = TransactionType.InsurancePayment;
    }
}
