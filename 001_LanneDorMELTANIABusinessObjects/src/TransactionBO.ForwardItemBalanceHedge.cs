/*
 * Lists a company's hedge forward items together with their outstanding hedge balance. One
 * filtered query, ordered by creation time, runs twice: first for items tied to the given order,
 * then for the rest, so that order's items lead the list. Each item's forward is mapped to a view
 * model, and its outstanding value is derived from remittances, cancellations and borrowings
 * against that forward. Only items with a positive balance, or the one named by forwardItemGuid,
 * are returned.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        public async Task<List<ForwardItem>> GetForwardOrderItemBalanceHedge(Guid? companyGuid = null, ContractType? contractType = null, Guid? orderGuid = null, Guid? forwardItemGuid = null)
        {
            List<ForwardItemEntity> dbForwardOrderItems;

            // Admins skip the company access check. A null contractType matches any contract type.
            // Deleted items, forwards and companies are dropped.
            IOrderedQueryable<ForwardItemEntity> dbForwardOrderItemsQuery = DbContext.ForwardItems
           .Include(f => f.Order)
           .Include(f => f.Forward).ThenInclude(f => f.Company)
           .Include(f => f.Forward).ThenInclude(f => f.Bank)
           .Include(f => f.Forward).ThenInclude(f => f.FromCurrency)
           .Include(f => f.Forward).ThenInclude(f => f.ToCurrency)
           .Where(f => f.Forward.MasterCompanyId == MasterCompanyId &&
                       f.Forward.Company.CompanyGuid == companyGuid &&
                       f.Forward.ForwardType == ForwardType.Hedge &&
                       (contractType == null || f.Forward.ContractType == contractType) &&
                       (HasAdminRole || UserCompanies.Contains(f.Forward.CompanyId)) &&
                       !f.IsDeleted &&
                       !f.Forward.IsDeleted &&
                       !f.Forward.Company.IsDeleted
           ).OrderBy(o => o.CreatedTimestamp);

            // With orderGuid equal to Guid.Empty this loads every matching item, which leaves the
            // second query empty.
            dbForwardOrderItems = await dbForwardOrderItemsQuery.Where(f => orderGuid == Guid.Empty || (f.OrderId.HasValue && f.Order.OrderGuid == orderGuid)).ToListAsync();

            // Reuses the same query but excludes the IDs already loaded, so no item appears twice
            // and the order's items keep their place ahead of the rest.
            List<ForwardItemEntity> remainingItems = await dbForwardOrderItemsQuery
                                                            .Where(f => !dbForwardOrderItems.Select(s => s.ForwardItemId).Contains(f.ForwardItemId))
                                                            .ToListAsync();
            dbForwardOrderItems.AddRange(remainingItems);

            List<ForwardItem> items = new List<ForwardItem>();

            if (dbForwardOrderItems != null && dbForwardOrderItems.Count > 0)
            {
                foreach (ForwardItemEntity f in dbForwardOrderItems)
                {
                    Forward forward = entityToModel.View(f.Forward);
                    ForwardItem forwardItem = entityToModel.View(f);
                    forwardItem.Forward = forward;

                    // All three deductions are taken per forward, so items sharing one forward get
                    // the same outstanding value.
                    decimal utilised = GetRemittanceRealisedByForward(forward.ForwardGuid.Value);
                    decimal cancelled = 0;

                    List<Cancellation> cancellations = await GetCancellations(forward.ForwardGuid.Value);

                    if (cancellations != null && cancellations.Count > 0)
                    {
                        cancelled = cancellations.Sum(s => s.FCCancelledAmount);
                    }

                    decimal borrowing= GetBorrowingRealisedByForward(forward.ForwardGuid.Value);

                    // For example, a hedge of 1000 less 400 utilised, 100 cancelled and 500
                    // borrowed gives 0, rounded to 4 places.
                    forward.OutstandingValue = ToDecimal(forward.HedgeValue - utilised - cancelled - borrowing, 4);

                    // The requested item is kept even at zero or negative balance, so the caller
                    // can still see the item it asked for.
                    if (forward.OutstandingValue > 0 || forwardItem.ForwardItemGuid == forwardItemGuid)
                    {
                        items.Add(forwardItem);
                    }
                }
            }

            return items;
        }
    }
}
