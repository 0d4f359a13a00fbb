/*
 * Reads forward contracts, forward items, invoices and realised amounts for the current master
 * company, and maps each entity to a view model through entityToModel.View. Every query filters on
 * MasterCompanyId and skips soft-deleted rows of the queried table, and optional arguments narrow
 * the results only when they carry a value. GetForwards and GetInvoices also limit rows to
 * UserCompanies unless HasAdminRole is set, and they return an empty list when nothing matches.
 * GetForwardList, GetForwardItemList and GetForwardOutstandingList return null in that case. The
 * private helpers sum borrowing or payment values tied to one forward or borrowing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Npgsql;
using MathNet.Numerics;
using Newtonsoft.Json;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.BusinessObjects.Helpers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        /// <summary>
        /// A null forwardType and ForwardType.None both mean every type. request must not be null,
        /// because its ContractType and CompanyGuid are read inside the filter without a check.
        /// </summary>
        public List<Forward> GetForwards(ForwardType? forwardType, TableRequest request)
        {
            var forwardsList = new List<Forward>();
            // The Includes eagerly load the company, order, bank and both currencies onto each
            // entity before it goes to View. Rows come back oldest CreatedTimestamp first.
            var forwards = DbContext.Forwards
                .Include(c => c.Company)
                .Include(d => d.Order)
                .Include(c => c.Bank)
                .Include(c => c.FromCurrency)
                .Include(c => c.ToCurrency)
                .Where(f => f.MasterCompanyId == MasterCompanyId
                && (!forwardType.HasValue || forwardType== ForwardType.None || f.ForwardType == forwardType)
                && (HasAdminRole || UserCompanies.Contains(f.CompanyId))
                && (!request.ContractType.HasValue || f.ContractType == request.ContractType)
                && (!request.CompanyGuid.HasValue || f.Company.CompanyGuid == request.CompanyGuid)
                && !f.IsDeleted)
                .OrderBy(o => o.CreatedTimestamp).ToList();
            
            // With no matching rows the loop is skipped, so callers get the empty forwardsList
            // rather than null.
            if(forwards != null && forwards.Count > 0)
            {
                foreach (var f in forwards)
                {
                    var forward = entityToModel.View(f);
                    forwardsList.Add(forward);
                }
            }
            return forwardsList;
        }

        /// <summary>
        /// A null companyGuid and Guid.Empty both mean any company. Results are ordered by
        /// ForwardId from highest to lowest. The query runs synchronously through ToList, because
        /// the method contains no await.
        /// </summary>
        public async Task<List<Forward>> GetForwardList(Guid? companyGuid = null, ContractType? contractType = null, Guid? refGuid = null, DTable? refType = null, Guid? forwardGuid = null)
        {
            var forwards = DbContext.Forwards
                .Include(c => c.Company)
                .Include(d => d.Order)
                .Include(c => c.Bank)
                .Where(f => f.MasterCompanyId == MasterCompanyId
                && (!companyGuid.HasValue || companyGuid == Guid.Empty || f.Company.CompanyGuid == companyGuid)
                && (!contractType.HasValue || f.ContractType == contractType)
                && (!forwardGuid.HasValue || f.ForwardGuid == forwardGuid)
                && !f.IsDeleted)
                .OrderByDescending(o => o.ForwardId).ToList();
            if (forwards != null && forwards.Count > 0)
            {
                var forwardsList = new List<Forward>();
                foreach (var f in forwards)
                {
                    var forward = entityToModel.View(f);
                    forwardsList.Add(forward);
                }
                return forwardsList;
            }
            // Callers must handle null here, since this differs from the empty list GetForwards
            // returns.
            return null;
        }

        /// <summary>
        /// Unlike GetForwardList, this method does not treat Guid.Empty for companyGuid as any
        /// company; it then matches only a company whose CompanyGuid equals Guid.Empty.
        /// </summary>
        public async Task<List<ForwardItem>> GetForwardItemList(Guid? companyGuid, Guid? orderGuid, ContractType? contractType = null, Guid? forwardItemGuid = null)
        {
            // Master company, company, bank and contract type are all read through the parent
            // Forward, while orderGuid is matched against the item's own Order. IsDeleted is
            // tested on the item only. Items are ordered by ForwardItemId from highest to lowest.
            var forwards = DbContext.ForwardItems
               .Include(c => c.Forward).ThenInclude(c => c.Company)
               .Include(d => d.Order)
               .Include(c => c.Forward).ThenInclude(c => c.Bank)
               .Where(f => f.Forward.MasterCompanyId == MasterCompanyId
               && (!companyGuid.HasValue || f.Forward.Company.CompanyGuid == companyGuid)
               && (!orderGuid.HasValue || f.Order.OrderGuid == orderGuid)
               && (!contractType.HasValue || f.Forward.ContractType == contractType)
               && (!forwardItemGuid.HasValue || f.ForwardItemGuid == forwardItemGuid)
               && !f.IsDeleted)
               .OrderByDescending(o => o.ForwardItemId).ToList();

            if(forwards != null && forwards.Count > 0)
            {
                var forwardsList = new List<ForwardItem>();
                foreach (var f in forwards)
                {
                    var forward = entityToModel.View(f);
                    forwardsList.Add(forward);
                }
                return forwardsList;
            }
            return null;
        }
       
        /// <summary>
        /// Only forwards whose ContractStatus is OPEN are returned. A null or zero currencyId means
        /// any currency; otherwise it is matched against ToCurrencyId. No navigation properties are
        /// eagerly loaded here. The Company.CompanyGuid test in the filter is still translated into
        /// SQL by EF Core.
        /// </summary>
        public async Task<List<Forward>> GetForwardOutstandingList(Guid? companyGuid = null, ContractType? contractType = null, int? currencyId = null)
        {
            var forwards = DbContext.Forwards
                .Where(f => f.MasterCompanyId == MasterCompanyId
                && (!companyGuid.HasValue || companyGuid == Guid.Empty || f.Company.CompanyGuid == companyGuid)
                && (!contractType.HasValue || f.ContractType == contractType)
                && (!currencyId.HasValue || currencyId == 0 || f.ToCurrencyId == currencyId)
                && f.ContractStatus == ContractStatus.OPEN
                && f.IsDeleted == false)
                .OrderByDescending(o => o.CreatedTimestamp).ToList();

            if (forwards!=null && forwards.Count > 0)
            {
                var forwardsList = new List<Forward>();
                foreach (var f in forwards)
                {
                    var forward = entityToModel.View(f);
                    forwardsList.Add(forward);
                }
                return forwardsList;
            }
            return null;
        }

        /// <summary>
        /// Joins borrowings to forwards on ForwardId and sums FCYValue over the non-deleted
        /// borrowings of the forward with this guid. For example, borrowings of 1000 and 2500 give
        /// 3500. Only the borrowing's IsDeleted flag is tested, not the forward's.
        /// </summary>
        private decimal GetBorrowingRealisedByForward(Guid forwardGuid)
        {
            var borrowingRealised = DbContext.Borrowings
                .Join(DbContext.Forwards, b => b.ForwardId, f => f.ForwardId, (b, f) => new { b, f })
                .Where(h => h.f.ForwardGuid == forwardGuid && h.b.IsDeleted == false)
                .Select(h => h.b)
                .Sum(s => s.FCYValue);
            return borrowingRealised;
        }

        /// <summary>
        /// Works like GetBorrowingRealisedByForward, but sums RemittancePaymentValue over the
        /// non-deleted remittance payments linked to the forward.
        /// </summary>
        private decimal GetRemittanceRealisedByForward(Guid forwardGuid)
        {
            var remittanceRealised = DbContext.RemittancePayments
                .Join(DbContext.Forwards, rp => rp.ForwardId, f => f.ForwardId, (rp, f) => new { rp, f })
                .Where(h => h.f.ForwardGuid == forwardGuid && h.rp.IsDeleted == false)
                .Select(h => h.rp)
                .Sum(s => s.RemittancePaymentValue);
            return remittanceRealised;
        }

        /// <summary>
        /// Loads the payments of this borrowing, excluding the BorrowingByBorrowing and
        /// BorrowingSettlement reference types. With category left at Undefined, every other type
        /// counts; otherwise only payments of that type are included. The total is built in memory,
        /// one payment at a time.
        /// </summary>
        private decimal GetRemittanceRealisedByBorrowing(Guid borrowingGuid, TransactionType category = TransactionType.Undefined)
        {
            decimal remittanceRealised = 0;
            var borrowingPayments = DbContext.RemittancePayments.Include(b => b.Borrowing)
                                           .Where(f => f.Borrowing != null && f.Borrowing.BorrowingGuid == borrowingGuid && f.ReferenceType != TransactionType.BorrowingByBorrowing && f.ReferenceType != TransactionType.BorrowingSettlement
                                                  && (category==TransactionType.Undefined || f.ReferenceType == category) 
                                                  && !f.IsDeleted).ToList();
            if(borrowingPayments != null && borrowingPayments.Count > 0)
            {
                foreach(var payment in borrowingPayments)
                {
                    //if payment is received in the borrowing Currency then we will use the same else we will convert value into borrowingCurrency using ExchangeRate
                    if (payment.LinkBorrowingId.HasValue)
                    {
                        // Each linked payment triggers its own query for the non-deleted borrowing
                        // named by LinkBorrowingId.
                        var borrowingEntity = DbContext.Borrowings.Where(f => f.BorrowingId == payment.LinkBorrowingId && f.IsDeleted == false).FirstOrDefault();
                        if (borrowingEntity != null && borrowingEntity.FCYCurrencyId != payment.Borrowing.FCYCurrencyId)
                        {
                            // The two borrowings use different currencies, so the value is
                            // converted with the payment's ExchangeRate. For example, 1000 at a
                            // rate of 0.9 adds 900.
                            remittanceRealised += payment.RemittancePaymentValue * payment.ExchangeRate;
                        }
                        else
                        {
                            // Both borrowings share a currency, or the linked borrowing is missing
                            // or deleted, so the value is added unconverted.
                            remittanceRealised += payment.RemittancePaymentValue;
                        }
                    }
                    else
                    {
                        // A payment with no linked borrowing is counted at face value.
                        remittanceRealised += payment.RemittancePaymentValue;
                    }
                }
            }
            return remittanceRealised;
        }

        /// <summary>
        /// Get List of Invoice
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<List<Invoice>> GetInvoices(TableRequest request)
        {
            var invoiceList = new List<Invoice>();
            // A null request skips the query and yields an empty list.
            if (request != null)
            {
                // The string Include paths load the invoice's company and the borrowings drawn
                // against it (their bank, company, currency and the company's home currency). The
                // non-deleted invoices of the master company visible to the user, narrowed by the
                // request's contract type and company, are fetched oldest first.
                var transactionEntities = DbContext.Invoices.Include("Order.Company").Include("Borrowings.Bank")
                    .Include("Borrowings.Company").Include("Borrowings.FCYCurrency")
                    .Include("Borrowings.Company.Currency").Include(x => x.Order).Include(c => c.RemittancePayments)
                    .Where(r => !r.IsDeleted && r.MasterCompanyId == MasterCompanyId
                    && (HasAdminRole || UserCompanies.Contains(r.Order.CompanyId))
                    && (!request.ContractType.HasValue || r.ContractType == request.ContractType)
                    && (!request.CompanyGuid.HasValue || r.Order.Company.CompanyGuid == request.CompanyGuid))
                    .OrderBy(o => o.CreatedTimestamp).ToList();
                
                // Each invoice is mapped through View in CreatedTimestamp order. With no matches,
                // the empty invoiceList is returned.
                if (transactionEntities != null && transactionEntities.Count > 0)
                {
                    foreach (var transactionEntity in transactionEntities)
                    {
                        var transaction = entityToModel.View(transactionEntity);
                        invoiceList.Add(transaction);
                    }
                }
            }
            return invoiceList;
        }
    }
}
