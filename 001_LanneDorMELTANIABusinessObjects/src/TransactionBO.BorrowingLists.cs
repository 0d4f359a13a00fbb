/*
 * Reads borrowing records from the shared DbContext and maps each entity to a Borrowing view model
 * through entityToModel.View. All four queries keep only rows of the current MasterCompanyId that
 * are not soft-deleted, and unless HasAdminRole is set, only rows whose CompanyId is in
 * UserCompanies. The list methods add optional filters that are skipped when their argument has no
 * value, and they sort by creation time. The single-record lookup also loads the parent borrowing
 * and forward links, and it decrypts the remarks.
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
        /// <summary>
        /// The only optional filters are the request's ContractType and CompanyGuid. A null value
        /// for either turns that filter off, so an empty request returns every visible borrowing,
        /// oldest first.
        /// </summary>
        public List<Borrowing> GetBorrowings(TableRequest request)
        {
            var borrowings = new List<Borrowing>();
            // The company filter checks that f.Company is not null before comparing its guid. Once
            // a CompanyGuid is given, borrowings without a company never match.
            var query = DbContext.Borrowings.Include(b => b.Company)
                                                  .Include(d => d.Order)
                                                  .Include(d => d.Invoice)
                                                  .Include(c => c.Bank)
                                                  .Include(c => c.FCYCurrency)
                                                  .Where(f => f.MasterCompanyId == MasterCompanyId &&
                                                              (HasAdminRole || UserCompanies.Contains(f.CompanyId)) &&
                                                              (!request.ContractType.HasValue || f.ContractType == request.ContractType) &&
                                                              (!request.CompanyGuid.HasValue || (f.Company != null && f.Company.CompanyGuid == request.CompanyGuid)) &&
                                                              !f.IsDeleted)
                                                  .OrderBy(o => o.CreatedTimestamp)
                                                  .ToList();

            if (query != null && query.Count > 0)
            {
                foreach (var q in query)
                {
                    // Entities are mapped one by one in the query's order, so the returned list
                    // keeps the CreatedTimestamp ordering.
                    var borrowing = entityToModel.View(q);
                    borrowings.Add(borrowing);
                }
            }

            return borrowings;
        }

        /// <summary>
        /// The same kind of synchronous query runs inside Task.Run, so awaiting callers get the
        /// list from a thread-pool thread. The database call is still blocking.
        /// </summary>
        public async Task<List<Borrowing>> GetBorrowingList(Guid? companyGuid = null, ContractType? contractType = null, Guid? orderGuid = null, TransactionType? category = null, Guid? borrowingGuid = null, DateTime? date = null)
        {
            return await Task.Run(() =>
            {
                var borrowings = new List<Borrowing>();
                // Invoice is not included here, unlike GetBorrowings and GetBorrowingById. Each
                // non-null argument narrows the result further: company, contract type, order,
                // category and a single borrowing guid.
                var query = DbContext.Borrowings.Include(c => c.Company)
                                                      .Include(o => o.Order)
                                                      .Include(c => c.Bank)
                                                      .Include(c => c.FCYCurrency)
                                                      .Where(f => f.MasterCompanyId == MasterCompanyId &&
                                                                  (HasAdminRole || UserCompanies.Contains(f.CompanyId)) &&
                                                                  (!companyGuid.HasValue || (f.Company != null && f.Company.CompanyGuid == companyGuid)) &&
                                                                  (!contractType.HasValue || f.ContractType == contractType) &&
                                                                  (!orderGuid.HasValue || (f.Order != null && f.Order.OrderGuid == orderGuid)) &&
                                                                  (!category.HasValue || f.Category == category) &&
                                                                  (!borrowingGuid.HasValue || f.BorrowingGuid == borrowingGuid) &&
                                                                      !f.IsDeleted)
                                                      .OrderBy(o => o.CreatedTimestamp)
                                                      .ToList();
                if (query != null && query.Count > 0)
                {
                    foreach (var q in query)
                    {
                        var borrowing = entityToModel.View(q);
                        borrowings.Add(borrowing);
                    }
                }

                return borrowings;
            });
        }

        /// <summary>
        /// Returns borrowings that still have an outstanding amount, with a category derived from
        /// category or transferCategory. When neither has a value other than Undefined, the result
        /// is an empty list.
        /// </summary>
        public List<Borrowing> GetBorrowingListForOutstanding(Guid? companyGuid = null, TransactionType? category = null, TransactionType? transferCategory = null, Guid? borrowingGuid = null)
        {
            var borrowings = new List<Borrowing>();
            var queryFilteredBorrowings = new List<BorrowingEntity>();            
            // The query is not run yet, so each branch below adds its own Where and ordering. The
            // filtered include attaches only remittance payments that are not deleted and are
            // neither balance nor write-off payments. These are the payments present on each
            // entity passed to entityToModel.View.
            var query = DbContext.Borrowings.Include(c => c.Company)
                                                  .Include(o => o.Order)
                                                  .Include(c => c.Bank)
                                                  .Include(c => c.FCYCurrency)
                                                  .Include(rm => rm.RemittancePayments.Where(f => (int)f.ReferenceType != (int)InwardRemittanceOutstandingRefType.RemittanceBalancePayment && (int)f.ReferenceType != (int)InwardRemittanceOutstandingRefType.WriteOffPayment && !f.IsDeleted))
                                                  .Where(f => f.MasterCompanyId == MasterCompanyId &&
                                                              (!companyGuid.HasValue || (f.Company != null && f.Company.CompanyGuid == companyGuid)) &&
                                                              (HasAdminRole || UserCompanies.Contains(f.CompanyId)) &&                                                              
                                                              !f.IsDeleted);                                                  

            // category wins over transferCategory. PaymentTransfer selects Payment rows,
            // ReceiptTransfer selects Receipt rows, and Funding selects both, sorted by Category
            // and then by timestamp. Any other defined category leaves the list empty, and
            // transferCategory is not consulted in that case.
            if (category.HasValue && category.Value != TransactionType.Undefined)
            {
                if (category == TransactionType.PaymentTransfer)
                    queryFilteredBorrowings = query.Where(f => f.Category == TransactionType.Payment).OrderBy(o => o.CreatedTimestamp).ToList();
                else if (category == TransactionType.ReceiptTransfer)
                    queryFilteredBorrowings = query.Where(f => f.Category == TransactionType.Receipt).OrderBy(o => o.CreatedTimestamp).ToList();
                else if (category == TransactionType.Funding)
                    queryFilteredBorrowings = query.Where(f => f.Category == TransactionType.Payment || f.Category == TransactionType.Receipt).OrderBy(o => o.Category).ThenBy(o => o.CreatedTimestamp).ToList();
            }
            else if (transferCategory.HasValue && transferCategory.Value != TransactionType.Undefined)
            {
                // Here transferCategory is compared directly with the stored Category, with no
                // mapping between types.
                queryFilteredBorrowings = query.Where(f => f.Category == transferCategory).OrderBy(o => o.CreatedTimestamp).ToList();
            }                                      

            if (queryFilteredBorrowings != null && queryFilteredBorrowings.Count > 0)
            {
                foreach (var q in queryFilteredBorrowings)
                {
                    var borrowing = entityToModel.View(q);                    
                    // Only borrowings with OutstandingValue above zero are kept. The one whose
                    // guid equals borrowingGuid is the exception and is kept even when settled.
                    // For example, a row with OutstandingValue 0 is dropped unless it is that
                    // borrowing.
                    if (borrowing.OutstandingValue > 0 || borrowing.BorrowingGuid == borrowingGuid)
                        borrowings.Add(borrowing);                    
                }
            }

            return borrowings;
        }

        /// <summary>
        /// Returns null when no row matches. This includes rows that exist but are deleted, belong
        /// to another master company, or belong to a company the non-admin user cannot see.
        /// </summary>
        public Borrowing GetBorrowingById(Guid borrowingGuid)
        {
            var query = DbContext.Borrowings.Include(b => b.Company)
                                                  .Include(d => d.Order)
                                                  .Include(i => i.Invoice)
                                                  .Include(c => c.Bank)
                                                  .Include(c => c.FCYCurrency)
                                                  .Include(b => b.ParentBorrowing)
                                                  .Include(f => f.Forward)
                                                  .Where(f => f.MasterCompanyId == MasterCompanyId &&
                                                              (HasAdminRole || UserCompanies.Contains(f.CompanyId)) &&
                                                              f.BorrowingGuid == borrowingGuid &&
                                                              !f.IsDeleted
                                                  ).FirstOrDefault();

            if (query != null)
            {
                var borrowing = entityToModel.View(query);
                // Remarks are stored encrypted. The decrypted text overwrites whatever value View
                // put on the model, so this must run after the mapping.
                borrowing.Remarks = Encryption.Decrypt(query.Remarks);
                return borrowing;
            }

            return null;
        }
    }
}
