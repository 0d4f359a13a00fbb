/*
 * Reads remittance payment rows for the current MasterCompanyId, skipping deleted ones, and maps
 * each row to a view model through entityToModel.View. One lookup selects credit-note, debit-note
 * or loan rows for a single reference. Two others pair each credit with the rows that point back
 * to it through LinkRemittancePaymentId and work out what is still outstanding. The last builds
 * running balances per currency, with an average rate and a mark-to-market value against a live
 * rate from iForex. The company-based queries also apply the HasAdminRole / UserCompanies access
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.BusinessObjects.Helpers;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        #region Get

        /// <summary>
        /// refType decides which branch of the first Where can match. CreditNote matches CreditNote
        /// rows on the order whose OrderGuid is refGuid. DebitNote matches DebitNote rows on that
        /// invoice. OrderPayment matches Loan rows linked to the borrowing found for refGuid. Any
        /// other refType returns an empty list. TransactionType.None turns off the ReferenceType
        /// filter. Rows come back in creation order.
        /// </summary>
        public List<RemittancePayment> GetRemittancePayments(Guid refGuid, DTable refType, TransactionType referenceType)
        {
            // The value stays 0 unless refType is OrderPayment, and only the OrderPayment branch
            // reads it. It must be set before the query, which captures it.
            var linkBorrowingId = 0L;
            if (refType == DTable.OrderPayment) linkBorrowingId = GetBorrowingId(refGuid);

            var mData = new List<RemittancePayment>();
            var dbRemPay = DbContext.RemittancePayments
                .Include(o => o.Order).ThenInclude(c => c.Currency)
                .Include(o => o.Order).ThenInclude(c => c.Company).ThenInclude(c => c.Currency)
                .Include(i => i.Invoice).Include(f => f.Forward)
                .Include(f => f.Forward).ThenInclude(c => c.FromCurrency)
                .Include(f => f.Forward).ThenInclude(c => c.ToCurrency)
                .Include(f => f.ForwardItem).Include(b => b.Borrowing)
                .Include(b => b.Borrowing).ThenInclude(c => c.FCYCurrency)
                .Include(b => b.Bank)
                .Where(r =>
                    (refType == DTable.CreditNote && r.Order != null && r.Order.OrderGuid == refGuid &&
                     r.RemittancePaymentType == RemittancePaymentType.CreditNote && !r.Order.IsDeleted) ||
                    (refType == DTable.DebitNote && r.Invoice != null && r.Invoice.InvoiceGuid == refGuid &&
                     r.RemittancePaymentType == RemittancePaymentType.DebitNote && !r.Invoice.IsDeleted) ||
                    (refType == DTable.OrderPayment && r.LinkBorrowingId.HasValue &&
                     r.LinkBorrowingId == linkBorrowingId && r.RemittancePaymentType == RemittancePaymentType.Loan))
                .Where(r => (referenceType == TransactionType.None || r.ReferenceType == referenceType) &&
                            r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).OrderBy(o => o.CreatedTimestamp).ToList();
            // An empty result gives an empty list, not null.
            if (dbRemPay != null && dbRemPay.Count > 0)
                foreach (var dbRem in dbRemPay)
                {
                    var mRem = entityToModel.View(dbRem);
                    mData.Add(mRem);
                }

            return mData;
        }

        /// <summary>
        /// The credit-note rows on the order act as advances. Debit-note rows on the same order
        /// that carry an InvoiceId and a LinkRemittancePaymentId are the amounts applied against
        /// those advances.
        /// </summary>
        public async Task<List<RemittancePayment>> GetAdvanceRemittancePayments(Guid orderGuid,
            Guid linkRemittancePaymentGuid)
        {
            var mData = new List<RemittancePayment>();
            var dbOrderRemPay = await DbContext.RemittancePayments.Include(r => r.Order).ThenInclude(o => o.Currency)
                .Where(r => r.Order.OrderGuid == orderGuid &&
                            r.RemittancePaymentType == RemittancePaymentType.CreditNote &&
                            r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).ToListAsync();
            // Both sets are loaded once, and each advance is matched to its linked rows in memory
            // rather than by one query per advance.
            var dbInvoiceRemPay = await DbContext.RemittancePayments.Where(r =>
                r.LinkRemittancePaymentId.HasValue && r.Order.OrderGuid == orderGuid && r.InvoiceId.HasValue &&
                r.RemittancePaymentType == RemittancePaymentType.DebitNote && r.MasterCompanyId == MasterCompanyId &&
                !r.IsDeleted).ToListAsync();
            if (dbOrderRemPay != null && dbOrderRemPay.Count > 0)
                foreach (var entity in dbOrderRemPay)
                {
                    var invRemPays = dbInvoiceRemPay.FindAll(f =>
                        f.LinkRemittancePaymentId == entity.RemittancePaymentId);
                    var mRemPay = entityToModel.View(entity);
                    // For example, an advance of 1000 with linked debits of 300 and 200 gives 500
                    // outstanding.
                    if (invRemPays != null && invRemPays.Count > 0)
                        mRemPay.OutstandingBalance = mRemPay.RemittancePaymentValue -
                                                     invRemPays.Sum(s => s.RemittancePaymentValue);
                    else
                        mRemPay.OutstandingBalance = mRemPay.RemittancePaymentValue;
                    // An advance that is used up (0) or over-applied (negative) is dropped, unless
                    // its guid equals linkRemittancePaymentGuid. That keeps the caller's own
                    // linked advance in the list even when nothing is left of it.
                    if (mRemPay.OutstandingBalance.Value > 0 ||
                        mRemPay.RemittancePaymentGuid == linkRemittancePaymentGuid) mData.Add(mRemPay);
                }

            return mData;
        }

        /// <summary>
        /// The company's EEFC credits (order receipts and opening balances, the rows
        /// GetEEFCRemittancePayments lists) with what is left of each after the payments linked to
        /// it, in the way of GetAdvanceRemittancePayments: used-up credits are dropped except the
        /// one named by remittancePaymentGuid.
        /// </summary>
        public List<RemittancePayment> GetEEFCList(Guid companyGuid, Guid remittancePaymentGuid)
        {
            var mData = new List<RemittancePayment>();
            var dbRemPay = DbContext.RemittancePayments.Include(r => r.Order).ThenInclude(o => o.Currency)
                .Where(r => r.Order.Company.CompanyGuid == companyGuid &&
                            (HasAdminRole || UserCompanies.Contains(r.Order.CompanyId)) &&
                            (r.ReferenceType == TransactionType.Order ||
                             r.RemittancePaymentType == RemittancePaymentType.OpeningBalance) &&
                            r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).OrderBy(o => o.RemittancePaymentDate)
                .ThenBy(o => o.CreatedTimestamp).ToList();
            // Ids are cast to long? so Contains can compare against the nullable
            // LinkRemittancePaymentId. One query then fetches the linked rows for every credit at
            // once.
            var ids = dbRemPay.Select(s => (long?)s.RemittancePaymentId).ToList();
            var dbLinkedRemPay = DbContext.RemittancePayments.Where(r => ids.Contains(r.LinkRemittancePaymentId) &&
                r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).ToList();
            foreach (var entity in dbRemPay)
            {
                var mRemPay = entityToModel.View(entity);
                // Summing an empty FindAll gives 0, so a credit with no linked rows keeps its full
                // value.
                mRemPay.OutstandingBalance = mRemPay.RemittancePaymentValue - dbLinkedRemPay
                    .FindAll(f => f.LinkRemittancePaymentId == entity.RemittancePaymentId).Sum(s => s.RemittancePaymentValue);
                if (mRemPay.OutstandingBalance.Value > 0 ||
                    mRemPay.RemittancePaymentGuid == remittancePaymentGuid) mData.Add(mRemPay);
            }

            return mData;
        }

        /// <summary>
        /// Returns every matching row for the company in request.CurrencyId, ordered by order,
        /// date, then creation time. Each row is enriched with running figures; if no currency code
        /// can be formed, the list is empty.
        /// </summary>
        public async Task<List<RemittancePayment>> GetEEFCRemittancePayments(TableRequest request)
        {
            var mData = new List<RemittancePayment>();
            var dbRemPay = await DbContext.RemittancePayments.Include(r => r.Order).ThenInclude(o => o.Company)
                .Include(r => r.Invoice)
                .Where(r => r.Order.Company.CompanyGuid == request.CompanyGuid &&
                            (HasAdminRole || UserCompanies.Contains(r.Order.CompanyId)) &&
                            r.Order.CurrencyId == request.CurrencyId &&
                            (r.ReferenceType == TransactionType.Order ||
                             r.RemittancePaymentType == RemittancePaymentType.OpeningBalance) &&
                            r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).OrderBy(o => o.OrderId)
                .ThenBy(o => o.RemittancePaymentDate).ThenBy(o => o.CreatedTimestamp).ToListAsync();
            if (dbRemPay != null && dbRemPay.Count > 0)
            {
                var currencies = iGeneric.GetCurrencies();
                // Builds a pair code from the request currency's code followed by the company
                // currency's code, for example "USD" + "INR" gives "USDINR". The company is read
                // from the first row, since every row is filtered to the same CompanyGuid. A
                // missed lookup adds nothing to the string.
                var currencyCode = currencies.Find(f => f.CurrencyId == request.CurrencyId)?.CurrencyCode +
                                   currencies.Find(f => f.CurrencyId == dbRemPay[0].Order.Company.CurrencyId)
                                       ?.CurrencyCode;
                if (!string.IsNullOrEmpty(currencyCode))
                {
                    // One live-rate call serves the whole list.
                    var liveRate = await iForex.GetLiveRate(currencyCode);
                    foreach (var entity in dbRemPay)
                    {
                        var remPay = entityToModel.View(entity);
                        // The SalesBenchmark is the row value times its own exchange rate, rounded
                        // to 4 places.
                        remPay.SalesBenchmark = ToDecimal(remPay.RemittancePaymentValue * remPay.ExchangeRate, 4);
                        // Running totals use every row dated on or before this row, not its
                        // position in the list. Rows that share a date therefore get the same
                        // balances.
                        var dateRemPays = dbRemPay.FindAll(f =>
                            f.RemittancePaymentDate <= remPay.RemittancePaymentDate);
                        if (dateRemPays != null && dateRemPays.Count > 0)
                        {
                            // Order-contract rows add to the balance; invoice-contract or
                            // credit-note rows subtract. For example, receipts of 1000 and 500 and
                            // an invoice of 400 give 1100.
                            remPay.ClosingBalance =
                                ToDecimal(dateRemPays.FindAll(f => f.ContractType == ContractType.Order).Sum(s =>
                                    s.RemittancePaymentValue), 4) - ToDecimal(dateRemPays.FindAll(f =>
                                    f.ContractType == ContractType.Invoice ||
                                    f.RemittancePaymentType == RemittancePaymentType.CreditNote).Sum(s =>
                                    s.RemittancePaymentValue), 4);

                            // This is the same difference, but with each row converted at its own
                            // rate. For example, 1000 at 80, 500 at 82 and 400 at 81 give 80000 +
                            // 41000 − 32400 = 88600.
                            remPay.ConversionClosingBalance =
                                ToDecimal(
                                    dateRemPays.FindAll(f => f.ContractType == ContractType.Order).Sum(s =>
                                        s.RemittancePaymentValue * s.ExchangeRate), 4) - ToDecimal(dateRemPays.FindAll(
                                    f => f.ContractType == ContractType.Invoice ||
                                         f.RemittancePaymentType == RemittancePaymentType.CreditNote).Sum(s =>
                                    s.RemittancePaymentValue * s.ExchangeRate), 4);
                            // The average rate is set only when both balances are non-zero, which
                            // avoids dividing by zero. For example, 88600 / 1100 gives 80.5455.
                            if (remPay.ClosingBalance != null && remPay.ClosingBalance != 0 &&
                                remPay.ConversionClosingBalance != null && remPay.ConversionClosingBalance != 0)
                                remPay.AverageRate = ToDecimal(
                                    remPay.ConversionClosingBalance / remPay.ClosingBalance, 4);

                            // The MTM value is (live price − average rate) × closing balance. For
                            // example, a live price of 83 gives (83 − 80.5455) × 1100 = 2699.95.
                            // Without a live price, the mapped MTMValue is left as it is.
                            if (liveRate != null && liveRate.LastTradedPrice.HasValue)
                                remPay.MTMValue = ToDecimal((liveRate.LastTradedPrice.Value - ToDecimal(remPay.AverageRate, 4)) *
                                                            ToDecimal(remPay.ClosingBalance, 4), 4);
                        }

                        // A row is added whether or not its average rate or MTM value could be
                        // computed.
                        mData.Add(remPay);
                    }
                }
            }

            return mData;
        }

        #endregion
    }
}
