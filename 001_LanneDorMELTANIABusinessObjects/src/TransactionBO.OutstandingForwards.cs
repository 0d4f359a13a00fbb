/*
 * Lists the master company's undeleted simple forward contracts that the current user may see,
 * each with its outstanding hedge value. GetForwards loads the entities with their company, order,
 * bank and currencies, maps each to a view model, and subtracts realised remittances, cancelled
 * amounts and realised borrowings from the hedge value. Only forwards with value left are kept,
 * plus the one asked for by forwardGuid. The interface method reuses this list and narrows it by
 * to-currency.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        public async Task<List<Forward>> GetForwards(ContractType? contractType, Guid? companyGuid, Guid? forwardGuid = null)
        {
            List<Forward> forwards = new List<Forward>();
            // A null contractType or companyGuid drops that filter, and users without the admin
            // role see only their own companies' forwards, oldest first.
            List<ForwardEntity> forwardEntities = await DbContext.Forwards.Include(f => f.Company)
                .Include(f => f.Order).Include(f => f.Bank)
                .Include(f => f.FromCurrency).Include(f => f.ToCurrency)
                .Where(f => f.MasterCompanyId == this.MasterCompanyId &&
                f.ForwardType == ForwardType.Simple
                && (contractType == null || (f.ContractType == contractType.Value))
                && (companyGuid == null || (f.Company != null && f.Company.CompanyGuid == companyGuid))
                && (HasAdminRole || UserCompanies.Contains(f.CompanyId))
                && !f.IsDeleted && !f.Company.IsDeleted
            ).OrderBy(o => o.CreatedTimestamp).ToListAsync();
            if (forwardEntities != null && forwardEntities.Count > 0)
            {
                foreach (ForwardEntity forwardEntity in forwardEntities)
                {
                    Forward forward = entityToModel.View(forwardEntity);
                    // The cast throws if the mapped model has no ForwardGuid.
                    decimal forwardRealised = GetRemittanceRealisedByForward((Guid)forward.ForwardGuid);
                    decimal cancelled = 0;
                    // A null or empty cancellation list leaves the cancelled total at 0.
                    List<Cancellation> cancellations = await GetCancellations((Guid)forward.ForwardGuid);
                    if (cancellations != null && cancellations.Count > 0)
                    {
                        cancelled = cancellations.Sum(s => s.FCCancelledAmount);
                    }
                    decimal borrowingValue = GetBorrowingRealisedByForward((Guid)forward.ForwardGuid);
                    // Example: hedge 1000, remitted 400, cancelled 100 and borrowed 200 leave 300.
                    forward.OutstandingValue = ToDecimal(forward.HedgeValue - forwardRealised - cancelled - borrowingValue, 4);
                    // The && binds tighter than ||, so the forward matching forwardGuid is kept
                    // even when its outstanding value is 0 or negative.
                    if (forward.OutstandingValue != null && forward.OutstandingValue > 0.00M || (forward.ForwardGuid == forwardGuid))
                    {
                        forwards.Add(forward);
                    }
                    forward = null;
                }
            }

            return forwards;
        }

        /// <summary>
        /// ITransaction's outstanding list, served by the overload above (the public
        /// GetForwardOutstandingList only filters on ContractStatus): the forwards with hedge value
        /// left after remittances, cancellations and borrowings, of the given to-currency when one
        /// other than 0 is given.
        /// </summary>
        async Task<List<Forward>> ITransaction.GetForwardOutstandingList(Guid? companyGuid, ContractType? contractType, int? currencyId)
        {
            List<Forward> forwards = await GetForwards(contractType, companyGuid);
            // A null or 0 currencyId keeps every forward, and forwards without a hedge to-currency
            // never match a real id.
            return forwards.FindAll(f => !currencyId.HasValue || currencyId == 0 || f.HedgeCurrency?.ToCurrency?.CurrencyId == currencyId);
        }
    }
}
