/*
 * Loads, values, saves and soft-deletes forward contracts and their items for the current master
 * company. Every query is limited to the user's companies unless the user holds the admin role.
 * GetForwardCalc builds a view model, totals its cancellations, fetches live and forward rates,
 * fills mark-to-market figures and, for translation trades, converts the result into the company
 * currency. SaveForwardItems creates or updates items one at a time and builds each item's
 * reference id from its forward's contract number. DeleteForward soft-deletes a forward and its
 * linked rows in a single save, while DeleteForwardItem and GetForwardItems work on items only.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    #region Transaction BO
    public partial class TransactionBO : Base, Interfaces.ITransaction
    {
        /// <summary>
        /// Returns null when no undeleted forward with this guid is visible to the user in the
        /// current master company.
        /// </summary>
        public async Task<Forward> GetForwardCalc(Guid forwardGuid)
        {
            // The filtered includes load only undeleted remittance payments and borrowings, so the
            // mapped view never carries deleted children.
            var itemDb = await DbContext.Forwards
                .Include(item => item.Company)
                .ThenInclude(item => item.Currency)
                .Include(item => item.FromCurrency)
                .Include(item => item.ToCurrency)
                .Include(rm => rm.RemittancePayments.Where(f => !f.IsDeleted))
                .Include(b => b.Borrowings.Where(f => !f.IsDeleted))
                .FirstOrDefaultAsync(f => f.MasterCompanyId == MasterCompanyId
                        && (HasAdminRole || UserCompanies.Contains(f.CompanyId))
                        && f.ForwardGuid == forwardGuid
                        && f.IsDeleted == false);
            if (itemDb is not null)
            {
                var item = entityToModel.View(itemDb);

                // Cancelled starts at zero, so a forward without cancellations reports 0.
                // OutstandingValue is only recomputed when cancellations exist.
                item.Cancelled = 0;
                var cancellations = await GetCancellations(forwardGuid);
                if (cancellations is not null && cancellations.Count > 0)
                {
                    item.Cancelled = ToDecimal(cancellations.Sum(s => s.FCCancelledAmount), decimals: 4);
                    item.CancelledPL = ToDecimal(cancellations.Sum(s => s.CancellationPL ?? 0), decimals: 4);
                    // Null Realised and Cancelled count as zero. For example, HedgeValue 100000,
                    // Realised 30000 and Cancelled 20000 give 50000.
                    item.OutstandingValue = ToDecimal(item.HedgeValue - (item.Realised ?? 0) - (item.Cancelled ?? 0), decimals: 4);
                }

                // Contracts of type OP are valued at the delivery end date and all others at the
                // delivery start date.
                var fwdDate = item.DeliveryStartDate;
                if (item.ContractType == ContractType.OP)
                    fwdDate = item.DeliveryEndDate;

                item.ForwardRate = await iForex.GetLiveRate(item.HedgeCurrency.HedgeName);
                // When no live rate comes back, every MTM step below is skipped and the item keeps
                // the values set by View.
                if (item.ForwardRate is not null)
                {
                    switch (item.ForwardType)
                    {
                        case ForwardType.Simple:
                            // Only a valuation date strictly after today's UTC date derives a
                            // forward rate from the live forward points. A date of today or
                            // earlier is valued at spot.
                            if (fwdDate > DateTime.UtcNow.Date)
                            {
                                var rates = await iForex.GetLiveFwdRates(item.HedgeCurrency.HedgeName);
                                item.ForwardRate = iForex.CalcForwardRate(item.HedgeCurrency.HedgeName, fwdDate, rates, item.ForwardRate);
                                entityToModel.CalcForwardMTM(item);
                            }
                            else
                            {
                                entityToModel.CalcForwardMTMSpot(item);
                            }
                            break;
                        case ForwardType.Option:
                            // Null last traded price and strike are passed as 0 to the premium
                            // calculation.
                            item.MTMPremium = iForex.GetOptionPremium(fwdDate, item.ForwardRate.LastTradedPrice ?? 0, item.Strike ?? 0, item.Term);
                            entityToModel.CalcOptionMTM(item);
                            break;
                    }
                }

                // Translation trades restate MTMValue in the company's currency. The pair is the
                // two codes joined, so a hedge to-currency of USD and a company currency of GBP
                // gives USDGBP. An MTM of 1000 at a rate of 0.8 then becomes 800. With no rate the
                // value is left as it was, and a null price yields 0.
                if (item.TradeType == TradeType.Translation
                    && item.Company is not null
                    && item.Company.Currency is not null)
                {
                    var pair = item.HedgeCurrency.ToCurrency.CurrencyCode + item.Company.Currency.CurrencyCode;
                    var rate = await iForex.GetLiveRate(pair);
                    if (rate is not null)
                        item.MTMValue = ToDecimal((item.MTMValue ?? 0) * (rate.LastTradedPrice ?? 0), decimals: 4);
                }
                return item;
            }
            return null;
        }
        /// <summary>
        /// Saves each item and commits it before the next, so an item that fails leaves earlier
        /// items saved. With a null forwardEntity each item's own forward gives the parent id and
        /// the contract number of the reference id.
        /// </summary>
        public async Task SaveForwardItems(List<ForwardItem> forwardItems, ForwardEntity forwardEntity = default)
        {
            // A null list saves nothing and raises no error.
            if (forwardItems is not null)
            {
                foreach (var item in forwardItems)
                {
                    ForwardItemEntity itemDb = null;
                    // isNew is read before the guid is assigned below, because that assignment
                    // would otherwise make every item look existing. The flag decides which log
                    // entry is written.
                    var isNew = item.ForwardItemGuid is null;
                    if (item.ForwardItemGuid is null)
                    {
                        item.ForwardItemGuid = Guid.NewGuid();
                        itemDb = new ForwardItemEntity();
                        // With no forwardEntity, the parent id is resolved from the item's own
                        // forward guid, so item.Forward must be set for new items.
                        itemDb.ForwardId = forwardEntity is null
                            ? GetForwardId(item.Forward.ForwardGuid) : forwardEntity.ForwardId;
                        itemDb.ForwardItemGuid = item.ForwardItemGuid.Value;
                        itemDb.CreatedById = UserId;
                        itemDb.CreatedTimestamp = DateTime.UtcNow;
                        DbContext.ForwardItems.Add(itemDb);
                    }
                    else
                    {
                        // The lookup applies the same company scope as the reads. A missing,
                        // deleted or inaccessible item throws and stops the loop, while items
                        // committed earlier stay saved.
                        itemDb = await DbContext.ForwardItems
                                    .FirstOrDefaultAsync(f => f.Forward.MasterCompanyId == MasterCompanyId
                                        && (HasAdminRole || UserCompanies.Contains(f.Forward.CompanyId))
                                        && f.ForwardItemGuid == item.ForwardItemGuid
                                        && f.IsDeleted == false);
                        if (itemDb is null)
                            throw new ExceptionEx("Forward item does not exist!");
                        itemDb.UpdatedById = UserId;
                        itemDb.UpdatedTimestamp = DateTime.UtcNow;
                    }
                    // The forward is needed only for its ContractNo in the reference id.
                    var forward = forwardEntity ?? DbContext.Forwards.Find(itemDb.ForwardId);
                    itemDb.ForwardItemNo = item.ForwardItemNo;
                    itemDb.ContractCategory = item.ContractCategory;
                    var orderLinked = false;
                    // Payment items with an order guid store the order id and use the order's
                    // reference. The format is contract/reference/category/two-digit item number,
                    // so FW001, PO9, Payment and item 3 give FW001/PO9/Payment/03.
                    if (item.ContractCategory == ContractCategory.Payment && item.Order is not null)
                    {
                        if (item.Order.OrderGuid.HasValue)
                        {
                            itemDb.OrderId = GetOrderId(item.Order.OrderGuid);
                            itemDb.ReferenceId = $"{forward.ContractNo}/{item.Order.OrderReference}/{item.ContractCategory}/{item.ForwardItemNo:D2}";
                            orderLinked = true;
                        }
                    }
                    // Items not linked to an order store their own reference text. A "-" fills the
                    // middle of the reference id when that text is empty.
                    if (!orderLinked)
                    {
                        itemDb.OrderReference = item.OrderReference;
                        if (!string.IsNullOrEmpty(item.OrderReference))
                        {
                            itemDb.ReferenceId = $"{forward.ContractNo}/{item.OrderReference}/{item.ContractCategory}/{item.ForwardItemNo:D2}";
                        }
                        else
                            itemDb.ReferenceId = $"{forward.ContractNo}/-/{item.ContractCategory}/{item.ForwardItemNo:D2}";
                    }
                    itemDb.HedgeValue = item.HedgeValue;
                    // Each item is committed here, before the next item is processed.
                    await DbContext.SaveChangesAsync();
                    if (isNew)
                    {
                        Logger.SaveLog(LogTypes.Create_ForwardItem, $"Forward item created, Contract Category: {item.ContractCategory}",
                            item, item.ForwardItemGuid, DTable.ForwardItem);
                    }
                    else
                    {
                        Logger.SaveLog(LogTypes.Update_ForwardItem, $"Forward item updated, Contract Category: {item.ContractCategory}",
                            item, item.ForwardItemGuid, DTable.ForwardItem);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when no undeleted forward with this guid is visible to the user.
        /// </summary>
        public bool DeleteForward(Guid forwardGuid)
        {
            var result = false;
            var entity = DbContext.Forwards
                .FirstOrDefault(f => f.MasterCompanyId == MasterCompanyId
                            && (HasAdminRole || UserCompanies.Contains(f.CompanyId))
                            && f.ForwardGuid == forwardGuid
                            && f.IsDeleted == false);
            if (entity is not null)
            {
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;
                // Payments, borrowings and cancellations tied to this forward are flagged whatever
                // their current state. One SaveChanges writes them together with the forward.
                DbContext.RemittancePayments.Where(rm => rm.ForwardId != null && rm.ForwardId == entity.ForwardId)
                    .ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = UserId; });
                DbContext.Borrowings.Where(b => b.ForwardId != null && b.ForwardId == entity.ForwardId)
                    .ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = UserId; });
                DbContext.Cancellations.Where(b => b.ForwardId == entity.ForwardId)
                    .ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = UserId; });
                DbContext.SaveChanges();
                // A log entry is written only for simple and option forwards. Any other type is
                // deleted without a log.
                if (entity.ForwardType == ForwardType.Simple)
                {
                    Logger.SaveLog(LogTypes.Delete_Forward, $"Forward deleted, Contract Type: {entity.ContractType}, Contract No: {entity.ContractNo}",
                        entity.ContractType, forwardGuid, DTable.Forward);
                }
                else if (entity.ForwardType == ForwardType.Option)
                {
                    Logger.SaveLog(LogTypes.Delete_Option, $"Option deleted, Contract Type: {entity.ContractType}, Contract No: {entity.ContractNo}",
                        entity.ContractType, forwardGuid, DTable.Forward);
                }
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Only the item is flagged as deleted, and its parent forward is left untouched. Returns
        /// false when no matching visible item exists.
        /// </summary>
        public async Task<bool> DeleteForwardItem(Guid forwardItemGuid)
        {
            var result = false;
            var entity = await DbContext.ForwardItems
                .FirstOrDefaultAsync(f => f.Forward.MasterCompanyId == MasterCompanyId
                            && (HasAdminRole || UserCompanies.Contains(f.Forward.CompanyId))
                            && f.ForwardItemGuid == forwardItemGuid
                            && f.IsDeleted == false);
            if (entity is not null)
            {
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;
                await DbContext.SaveChangesAsync();
                Logger.SaveLog(LogTypes.Delete_ForwardItem, $"Forward item deleted, Contract Category: {entity.ContractCategory}",
                    entity.ForwardItemGuid, DTable.ForwardItem);
                result = true;
            }
            return result;
        }
        public async Task<List<ForwardItem>> GetForwardItems(Guid forwardGuid)
        {
            var forwardItems = new List<ForwardItem>();

            // Items are returned only while both the item and its forward are undeleted. With no
            // matches the result is an empty list, never null.
            var list = await DbContext.ForwardItems
                            .Where(f => f.Forward.MasterCompanyId == MasterCompanyId
                                && (HasAdminRole || UserCompanies.Contains(f.Forward.CompanyId))
                                && f.Forward.ForwardGuid == forwardGuid
                                && f.Forward.IsDeleted == false
                                && f.IsDeleted == false)
                            .ToListAsync();
            if (list is not null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    var forwardItem = entityToModel.View(item);
                    forwardItems.Add(forwardItem);
                }
            }
            return forwardItems;
        }
    }
    #endregion TransactionBO
}
