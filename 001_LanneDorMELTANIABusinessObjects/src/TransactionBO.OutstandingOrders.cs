/*
 * Lists the current master company's orders that still carry an unpaid balance. Loaded orders are
 * mapped to view models, their cash remittances are summed into realised amounts, and SalesFC
 * minus the realised sum decides which are returned.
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
        public async Task<List<Order>> GetOutstandingOrders(Guid? companyGuid, ContractType? type, DTable? refType, Guid? orderGuid)
        {
            var orders = new List<Order>();

            // A null companyGuid, or a null or All type, skips that filter; non-admins see only
            // orders of companies in UserCompanies, and deleted orders or companies are excluded.
            var entities = await DbContext.Orders.Include(c => c.Company).Include(c => c.Currency).Where(
                            f => ((f.MasterCompanyId == MasterCompanyId)) &&
                                        (companyGuid.HasValue ? f.Company.CompanyGuid == companyGuid.Value : true) &&
                                            (!type.HasValue || type == ContractType.All || f.OrderType == type) &&
                                                    (HasAdminRole || UserCompanies.Contains(f.CompanyId)) &&
                                                        (!f.IsDeleted && !f.Company.IsDeleted)).ToListAsync();

            if (entities != null && entities.Count > 0)
            {
                foreach (var entity in entities)
                {
                    var model = entityToModel.View(entity);
                    var remittances = GetRemittancePayments(model.OrderGuid.Value, DTable.Order, TransactionType.Cash);
                    // Zeroed first so orders with no cash remittances report nothing realised.
                    model.Realised = model.RealisedPL = 0;
                    if (remittances != null && remittances.Count > 0)
                    {
                        model.Realised = ToDecimal(remittances.Sum(s => s.RemittancePaymentValue), 4);
                        model.RealisedPL = ToDecimal(remittances.Sum(s => s.RemittanceAmountFC), 4);
                    }

                    model.OutstandingValue = model.SalesFC - model.Realised;
                    // E.g. SalesFC 1000 less Realised 1000 gives 0, dropping the order unless it
                    // matches orderGuid, which is kept whatever its balance.
                    if (model.OutstandingValue > 0 || model.OrderGuid == orderGuid)
                        orders.Add(model);

                }
            }
            return orders;
        }
    }
}
