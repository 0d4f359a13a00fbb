/*
 * Loads, saves, lists and soft-deletes orders and their shipments. Every lookup by guid is limited
 * to the caller's master company and, unless HasAdminRole is set, to the companies in
 * UserCompanies, and it skips rows with IsDeleted set. SaveOrder writes the order first, so its
 * OrderId exists, and then passes the shipment list to SaveShipments. Deleting an order sets
 * IsDeleted on the order and on its dependent rows in one save. Each create, update or delete is
 * logged through Logger after its save succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using LanneDor.MELTANIA.Common;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        public async Task<Order> GetOrderCalc(Guid orderGuid, TransactionType referenceType)
        {
            // Filtered includes keep only non-deleted invoices, their non-deleted remittance
            // payments, and the order's own non-deleted remittance payments; the company's
            // currency is loaded for the rate pair below.
            var entity = await DbContext.Orders.Include(i => i.Invoices.Where(f => !f.IsDeleted)).ThenInclude(rm => rm.RemittancePayments.Where(f => !f.IsDeleted)).Include(i => i.RemittancePayments.Where(f => !f.IsDeleted)).Include(c => c.Currency).Include(c => c.Company).ThenInclude(c => c.Currency).Where(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && f.OrderGuid == orderGuid && !f.IsDeleted).FirstOrDefaultAsync();
            if (entity != null)
            {
                var model = entityToModel.View(entity);
                // The rate symbol is the order currency code followed by the company currency
                // code, e.g. "USD" + "INR" gives "USDINR". SpotRate is set before either MTM
                // calculation runs.
                model.SpotRate = await iForex.GetLiveRate(entity.Currency.CurrencyCode + entity.Company.Currency.CurrencyCode);
                entityToModel.CalcOrderMTM(model);
                entityToModel.CalcOrderInvoiceMTM(model, entity.Invoices);
                return model;
            }
            else
            {
                // Null covers a missing order, a deleted one and one outside the caller's company
                // scope alike.
                return null;
            }
        }

        public async Task<Order> SaveOrder(Order model)
        {
            // Order reference is mandatory; the three fields below are checked only when they are
            // non-empty.
            if (!Validations.IsValidString(model.OrderReference))
                throw new Exception(InvalidValue("Order Reference"));

            if (!String.IsNullOrEmpty(model.InvoiceNumber) && !Validations.IsValidString(model.InvoiceNumber))
                throw new Exception(InvalidValue("PI Invoice No"));

            if (!String.IsNullOrEmpty(model.LCNumber) && !Validations.IsValidString(model.LCNumber))
                throw new Exception(InvalidValue("LC Number"));

            if (!String.IsNullOrEmpty(model.Remarks) && !Validations.IsValidString(model.Remarks))
                throw new Exception(InvalidValue("Remarks"));

            // model.Company must be non-null; the resolved id is used both for the duplicate check
            // and as the order's company.
            var companyId = GetCompanyId(model.Company.CompanyGuid);
            OrderEntity entity;

            if (model.OrderGuid != null)
            {
                // On update the order must exist inside the caller's scope, or the save stops
                // before anything is written.
                entity = await DbContext.Orders.Where(f => f.OrderGuid == model.OrderGuid && f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && !f.IsDeleted).FirstOrDefaultAsync();
                if (entity == null)
                    throw new ExceptionEx("Order does not exist!");
                entity.UpdatedById = UserId;

                // References are compared case-insensitively within the same company and order
                // type, ignoring this order and deleted ones; "PO-1" clashes with an existing
                // "po-1".
                if (await DbContext.Orders.AnyAsync(f => f.CompanyId == companyId && f.OrderType == model.OrderType && f.OrderReference.ToLower() == model.OrderReference.ToLower() && f.OrderGuid != model.OrderGuid && !f.IsDeleted))
                    throw new ExceptionEx("Order Reference already exists!");
            }
            else
            {
                // Same uniqueness rule for a new order, with no order to exclude.
                if (await DbContext.Orders.AnyAsync(f => f.CompanyId == companyId && f.OrderType == model.OrderType && f.OrderReference.ToLower() == model.OrderReference.ToLower() && !f.IsDeleted))
                    throw new ExceptionEx("Order Reference already exists!");

                entity = new OrderEntity();
                // OrderType and MasterCompanyId are set only here, so an update never changes
                // them.
                entity.OrderGuid = Guid.NewGuid();
                entity.OrderType = model.OrderType;
                entity.CreatedById = UserId;
                entity.MasterCompanyId = MasterCompanyId;
                // AddAsync only begins tracking; the row is inserted by the SaveChangesAsync call
                // further down.
                await DbContext.Orders.AddAsync(entity);
            }

            entity.InflowEntity = model.InflowEntity;
            entity.OrderReference = model.OrderReference;
            entity.OrderDate = model.OrderDate;
            entity.CompanyId = companyId;
            // Each optional link is overwritten only when the model carries its guid; on update,
            // an omitted link keeps its stored id.
            if (model.Division != null && model.Division.DivisionGuid != null) entity.DivisionId = GetDivisionId(model.Division.DivisionGuid);
            if (model.MarketingUser != null && model.MarketingUser.MarketingUserGuid != null) entity.MarketingUserId = GetMarketingUserId(model.MarketingUser.MarketingUserGuid);
            if (model.Client != null && model.Client.ClientGuid != null) entity.ClientId = GetClientId(model.Client.ClientGuid);
            if (model.Brand != null && model.Brand.BrandGuid != null) entity.BrandId = GetBrandId(model.Brand.BrandGuid);
            if (model.Product != null && model.Product.ProductGuid != null) entity.ProductId = GetProductId(model.Product.ProductGuid);

            entity.InvoiceNumber = model.InvoiceNumber;
            entity.LCNumber = model.LCNumber;
            // Currency and its CurrencyId are required; reading .Value on a null id throws.
            entity.CurrencyId = model.Currency.CurrencyId.Value;
            entity.ProductPrice = model.ProductPrice;
            entity.Quantity = model.Quantity;
            entity.SalesFC = model.SalesFC;
            entity.BenchmarkCost = model.BenchmarkCost;
            entity.SpotBenchmarkRate = model.SpotBenchmarkRate;
            entity.PremiumValue = model.PremiumValue;
            entity.NetRate = model.NetRate;
            entity.BLDate = model.BLDate;
            entity.Status = model.Status;
            // Remarks are stored encrypted, not as entered.
            entity.Remarks = Encryption.Encrypt(model.Remarks);

            // Saved before the shipments so a new order's OrderId is filled in for them to
            // reference.
            await DbContext.SaveChangesAsync();

            if (model.Shipments != null)
            {
                await SaveShipments(model.Shipments, entity.OrderId);
            }

            // OrderNo is read from the entity after the save, so a value produced on insert is
            // returned to the caller.
            model.OrderNo = entity.OrderNo;

            // A null guid on the incoming model means this call created the order; the new guid is
            // copied back before logging.
            if (model.OrderGuid == null)
            {
                model.OrderGuid = entity.OrderGuid;
                Logger.SaveLog(LogTypes.CreateOrder, string.Format("Order created, Order Type: {0}, Order No: {1}", model.OrderType, model.OrderNo), model, model.OrderType, model.OrderGuid, DTable.Orders);
            }
            else
            {
                Logger.SaveLog(LogTypes.UpdateOrder, string.Format("Order updated, Order Type: {0}, Order No: {1}", model.OrderType, model.OrderNo), model, model.OrderType, model.OrderGuid, DTable.Orders);
            }

            return model;
        }

        /// <summary>
        /// Each shipment gets its own SaveChangesAsync, so if one fails, the shipments before it
        /// stay saved. A null list does nothing.
        /// </summary>
        public async Task SaveShipments(List<Shipment> shipments, long? orderId = null)
        {
            if (shipments != null)
            {
                foreach (var shipment in shipments)
                {
                    ShipmentEntity entity;
                    // A shipment with no guid is treated as new; any other guid must match an
                    // existing shipment.
                    bool isNew = shipment.ShipmentGuid == null;
                    if (isNew)
                    {
                        entity = new ShipmentEntity();
                        // The new guid is written back onto the caller's shipment so both the
                        // caller and the log entry see it.
                        shipment.ShipmentGuid = Guid.NewGuid();
                        // Without an orderId argument the order is resolved from shipment.Order,
                        // which then must be non-null.
                        entity.OrderId = (orderId != null ? orderId.Value : GetOrderId(shipment.Order.OrderGuid));
                        entity.ShipmentGuid = shipment.ShipmentGuid.Value;
                        entity.CreatedById = UserId;
                        await DbContext.Shipments.AddAsync(entity);
                    }
                    else
                    {
                        // An existing shipment is only found inside the caller's company scope and
                        // while not deleted; if nothing matches, it reads as "does not exist".
                        entity = await DbContext.Shipments.Where(f => f.Order.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) && f.ShipmentGuid == shipment.ShipmentGuid && !f.IsDeleted).FirstOrDefaultAsync();
                        if (entity == null)
                            throw new ExceptionEx("Shipment does not exist!");
                        entity.UpdatedById = UserId;
                    }

                    // These fields are copied for new and existing shipments alike; an existing
                    // shipment keeps its OrderId.
                    entity.ShipmentNo = shipment.ShipmentNo;
                    entity.ReferenceId = shipment.ReferenceId;
                    entity.ExpectedRemittanceDate = shipment.ExpectedRemittanceDate;
                    entity.CreditPeriod = shipment.CreditPeriod;
                    entity.ExpectedShipmentDate = shipment.ExpectedShipmentDate;
                    entity.SalesValue = shipment.SalesValue;

                    await DbContext.SaveChangesAsync();

                    if (isNew)
                    {
                        Logger.SaveLog(LogTypes.CreateOrderShipment, "Shipment created, Reference Id: " + shipment.ReferenceId, shipment, shipment.ShipmentGuid, DTable.Shipments);
                    }
                    else
                    {
                        Logger.SaveLog(LogTypes.UpdateOrderShipment, "Shipment updated, Reference Id: " + shipment.ReferenceId, shipment, shipment.ShipmentGuid, DTable.Shipments);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when no order matches in scope; otherwise it sets IsDeleted on the order
        /// and everything linked to it, and no rows are removed.
        /// </summary>
        public bool DeleteOrder(Guid orderGuid)
        {
            bool result = false;
            var entity = DbContext.Orders.Where(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && f.OrderGuid == orderGuid && !f.IsDeleted).FirstOrDefault();

            if (entity != null)
            {
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;
                // The dependent queries match on OrderId only, so rows that are already deleted
                // are marked again and get a new UpdatedById.
                DbContext.Shipments.Where(i => i.OrderId == entity.OrderId).ToList().ForEach((f) =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                DbContext.Invoices.Where(i => i.OrderId == entity.OrderId).ToList().ForEach((f) =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                DbContext.RemittancePayments.Where(rm => rm.OrderId != null && rm.OrderId == entity.OrderId).ToList().ForEach((f) =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                DbContext.Forwards.Where(rm => rm.OrderId != null && rm.OrderId == entity.OrderId).ToList().ForEach((f) =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                DbContext.Borrowings.Where(rm => rm.OrderId != null && rm.OrderId == entity.OrderId).ToList().ForEach((f) =>
                {
                    f.IsDeleted = true;
                    f.UpdatedById = UserId;
                });

                // One save writes the order flag and all dependent flags together.
                DbContext.SaveChanges();

                // The log uses the entity's type and number because no model exists here.
                Logger.SaveLog(LogTypes.DeleteOrder, string.Format("Order deleted, Order Type: {0}, Order No: {1}", entity.OrderType, entity.OrderNo), entity.OrderType, orderGuid, DTable.Orders);

                result = true;
            }
            return result;
        }

        public async Task<List<Shipment>> GetShipmentList(Guid orderGuid)
        {
            List<Shipment> shipments = new List<Shipment>();
            // Shipments belonging to a deleted order are excluded even when the shipment itself is
            // not deleted.
            var entities = await DbContext.Shipments.Include(o => o.Order).Where(f => f.Order.MasterCompanyId == MasterCompanyId && f.Order.OrderGuid == orderGuid && (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) && !f.IsDeleted && !f.Order.IsDeleted).ToListAsync();

            if (entities != null && entities.Count > 0)
            {
                foreach (var entity in entities)
                {
                    Shipment shipment = entityToModel.View(entity);
                    shipments.Add(shipment);
                }
            }

            // An empty list, never null, is returned when nothing matches.
            return shipments;
        }

        public async Task<bool> DeleteShipment(Guid shipmentGuid)
        {
            bool result = false;
            // Scope is checked through the shipment's order, as in SaveShipments.
            var entity = await DbContext.Shipments.Where(f => f.Order.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) && f.ShipmentGuid == shipmentGuid && !f.IsDeleted).FirstOrDefaultAsync();

            if (entity != null)
            {
                // Only the shipment is flagged; its order and other shipments are left unchanged.
                entity.IsDeleted = true;
                entity.UpdatedById = UserId;

                await DbContext.SaveChangesAsync();

                Logger.SaveLog(LogTypes.DeleteOrderShipment, "Shipment deleted, Reference Id: " + entity.ReferenceId, entity.ShipmentGuid, DTable.Shipments);
                // True only after the save and the log call have both completed.
                result = true;
            }
            return result;
        }
    }
}
