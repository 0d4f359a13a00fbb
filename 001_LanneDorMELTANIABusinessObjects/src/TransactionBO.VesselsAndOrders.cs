/*
 * Reads the current master company's vessels and orders from the EF Core context and turns them
 * into view-model objects, decrypting the text columns that are stored encrypted. Every query
 * filters on MasterCompanyId and on IsDeleted flags. The order queries also keep only the user's
 * own companies unless HasAdminRole is set. GetOrders and GetOrderById hand each entity to
 * entityToModel.View. GetOrderList instead left-joins Marketings, projects into an anonymous shape
 * and builds each Order by hand, so marketing data can override order fields.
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
        #region Methods
        /// <summary>
        /// Joins to Companies so the caller's company guid can be matched and vessels of a
        /// soft-deleted company are excluded. Returns an empty list when nothing matches.
        /// </summary>
        public List<Vessel> GetVessels(Guid companyGuid)
        {
            try
            {
                var response = new List<Vessel>();
                // ToList runs the query first, so the decryption in the loop below works on rows
                // already in memory.
                var data = (from p in DbContext.Vessels
                            join co in DbContext.Companies on p.CompanyId equals co.CompanyId
                            where co.CompanyGuid == companyGuid && p.MasterCompanyId == MasterCompanyId
                                    && p.IsDeleted == false && co.IsDeleted == false
                            select p).ToList();

                if (data != null && data.Count > 0)
                {
                    foreach (var item in data)
                    {
                        Vessel vessel = new Vessel();
                        vessel.VesselGuid = item.VesselGuid;
                        // Only the guid, name and code are copied; name and code are stored
                        // encrypted and are decrypted one row at a time.
                        vessel.VesselName = Encryption.Decrypt(item.VesselName);
                        vessel.VesselCode = Encryption.Decrypt(item.VesselCode);
                        response.Add(vessel);
                    }
                }
                return response;
            }
            catch (Exception ex)
            {
                // Any query or decryption failure reaches the caller as an exception rather than
                // an empty list.
                throw ex;
            }
        }
        /// <summary>
        /// Returns the accessible, non-deleted orders sorted oldest first by CreatedTimestamp. A
        /// null ContractType or CompanyGuid on the request means no filter on that field.
        /// </summary>
        public List<Order> GetOrders(TableRequest request)
        {


            List<Order> response = new List<Order>();
            // The Include and ThenInclude calls eager-load the related company, division, client,
            // brand, product, currency and marketing user contact that View reads. Without them
            // those navigation properties would not be loaded.
            var data = DbContext.Orders.Include(c => c.Company).Include(d=> d.Division).Include(c => c.Client).Include(b => b.Brand)
                                    .Include(p => p.Product).Include(c => c.Currency).Include(u => u.MarketingUser).ThenInclude(c=>c.Contact)
                                .Where(f => f.MasterCompanyId == this.MasterCompanyId &&
                                (this.HasAdminRole || this.UserCompanies.Contains(f.CompanyId)) &&
                                (request.ContractType == null || (f.OrderType == request.ContractType)) &&
                                (request.CompanyGuid == null || f.Company.CompanyGuid == request.CompanyGuid) && f.IsDeleted == false && f.Company.IsDeleted == false)
                .OrderBy(o => o.CreatedTimestamp).ToList();
            if (data != null && data.Count > 0)
            {
                // Each loaded entity is mapped through entityToModel.View in query order, so the
                // list keeps the CreatedTimestamp ordering.
                foreach (var item in data)
                {
                    // Order model
                    Order order = entityToModel.View(item);
                    response.Add(order);
                }
            }
            return response;
        }

        /// <summary>
        /// Every parameter is optional, and a null parameter adds no filter. When an order has a
        /// linked Marketing row, that row's ContractType and Reference replace the order's
        /// OrderType and OrderReference, and ReferenceType becomes Marketing. The type filter only
        /// passes when refType is null or Marketing. For example, type set with refType =
        /// DTable.Order makes the condition false for every row, so the result is empty.
        /// </summary>
        public async Task<List<Order>> GetOrderList(Guid? companyGuid = null, ContractType? type = null,DTable? refType=null, Guid? orderGuid = null)
        {
            List<Order> response = new List<Order>();
            // The join into marketingp followed by DefaultIfEmpty is a left join, so orders with
            // no MarketingId still appear, with marketing as null. Encryption.Decrypt appears only
            // in the final select, where EF Core can apply it after reading the rows.
            var data = await (from p in DbContext.Orders
                              join m in DbContext.Marketings on p.MarketingId equals m.MarketingId into marketingp
                              from marketing in marketingp.DefaultIfEmpty()
                              where p.MasterCompanyId == this.MasterCompanyId &&
                              (this.HasAdminRole || this.UserCompanies.Contains(p.CompanyId)) &&
                              (!companyGuid.HasValue || p.Company.CompanyGuid == companyGuid) &&
                              (type == null || ((refType == null || refType == DTable.Marketing) && ((marketing != null && marketing.ContractType == type) || (marketing == null && p.OrderType == type)))) &&
                              (orderGuid == null || p.OrderGuid == orderGuid) && p.IsDeleted == false
                              select new
                              {
                                  // The nullable casts on BrandGuid and ProductGuid, and the
                                  // Division null checks, let an order with no related brand,
                                  // product or division project nulls. The null checks on product
                                  // text and Remarks skip decryption when the stored value is
                                  // null.
                                  Quantity = p.Quantity,
                                  CompanyGuid = p.Company.CompanyGuid,
                                  OrderGuid = p.OrderGuid,
                                  ClientName = Encryption.Decrypt(p.Client.ClientName),
                                  OrderDate = p.OrderDate,
                                  DeliveryPeriod = p.DeliveryPeriod,
                                  ExpiryDate = p.ExpiryDate,
                                  OrderNumber = p.OrderNo.ToString(),
                                  OrderType = marketing != null ? marketing.ContractType : p.OrderType,
                                  OrderPrice = p.ProductPrice,
                                  Tolerance = p.Tolerance,
                                  CurrencyName = p.Currency.CurrencyCode,
                                  CurrencyGuid = p.Currency.CurrencyId.ToString(),
                                  CurrencyUnit = p.Currency.CurrencySymbol,

                                  BrandGuid = (Guid?)p.Brand.BrandGuid,
                                  BrandName = Encryption.Decrypt(p.Brand.BrandName),
                                  BrandCode = Encryption.Decrypt(p.Brand.BrandCode),
                                  ConsumedQuantity = p.ConsumedQuantity,
                                  OrderDetailGuid = p.OrderDetailGuid,
                                  OrderDetailCode = p.OrderDetailCode,
                                  IsBufferSecured = p.IsBufferSecured,
                                  IsClosed = p.IsClosed,

                                  ProductGuid = (Guid?)p.Product.ProductGuid,
                                  ProductName = p.Product.ProductName != null ? Encryption.Decrypt(p.Product.ProductName) : null,
                                  ProductCode = p.Product.ProductCode != null ? Encryption.Decrypt(p.Product.ProductCode) : null,

                                  GenderName = p.Product.GenderName,
                                  GenderGuid = p.Product.GenderGuid,
                                  ColorName = p.Product.ColorName,
                                  ColorGuid = p.Product.ColorGuid,
                                  SeasonGuid = p.Product.SeasonGuid,
                                  SeasonName = p.Product.SeasonName,
                                  CategoryGuid = p.Product.CategoryGuid,
                                  CategoryName = p.Product.CategoryName,
                                  CategoryTypeGuid = p.Product.CategoryTypeGuid,
                                  CategoryTypeName = p.Product.CategoryTypeName,
                                  TheirRef = marketing != null ? marketing.Reference : p.OrderReference,
                                  ItemDescription = p.Product.ItemDescription != null ? Encryption.Decrypt(p.Product.ItemDescription) : null,
                                  Remarks = p.Remarks != null ? Encryption.Decrypt(p.Remarks) : null,
                                  IsDisable=p.IsDisable,
                                  CompanyDivisionGuid=p.Division!=null?(Guid?)p.Division.DivisionGuid:null,
                                  CompanyDivisionCode=p.Division!=null?p.Division.DivisionCode:null,
                                  CompanyDivisionName=p.Division!=null?Encryption.Decrypt(p.Division.DivisionName):null,
                                  ReferenceType = marketing != null ? DTable.Marketing : DTable.Order,
                                  AdditionInformation = marketing != null ? marketing.AdditionInformation : null
                                  
                              }).ToListAsync();

            // This second mapping runs in memory over the materialised rows. Brand, Company,
            // Client, Product and Currency objects are always created, even when their fields are
            // null. Division is created only when a division guid was found. CurrencyGuid carries
            // the CurrencyId converted to a string, and QuantityDiscount is always null.
            return data.Select(c => new Order
            {
                QuantityDiscount=null,
                IsDisable=c.IsDisable,
                Quantity = c.Quantity,
                OrderPrice = c.OrderPrice,
                OrderDate = c.OrderDate,
                DeliveryPeriod = c.DeliveryPeriod,
                ExpiryDate = c.ExpiryDate,
                ConsumedQuantity = c.ConsumedQuantity,
                IsBufferSecured = c.IsBufferSecured,
                ItemDescription = c.ItemDescription,
                OrderNumber = c.OrderNumber,
                Remarks = c.Remarks,
                TheirRef = c.TheirRef,
                Tolerance = c.Tolerance,
                Brand = new Brand{ BrandGuid= c.BrandGuid,BrandCode=c.BrandCode,BrandName=c.BrandName },
                Company = new Company { CompanyGuid = c.CompanyGuid },
                Client = new Client { ClientName = c.ClientName },
                Division=c.CompanyDivisionGuid!=null?new CompanyDivision { CompanyDivisionGuid=(Guid)c.CompanyDivisionGuid,CompanyDivisionCode=c.CompanyDivisionCode,CompanyDivisionName=c.CompanyDivisionName}:null,
                Product = new Product { ProductGuid = c.ProductGuid, ProductName = c.ProductName, ProductCode = c.ProductCode },
                OrderGuid = c.OrderGuid,
                Currency = new Currency { CurrencyGuid = c.CurrencyGuid, CurrencyName = c.CurrencyName, CurrencyUnit = c.CurrencyUnit },
                OrderType = c.OrderType,
                IsClosed = c.IsClosed,
                ReferenceType = c.ReferenceType,
                AdditionInformation = c.AdditionInformation
                
            }).ToList();
        }

        /// <summary>
        /// Returns null when no non-deleted order with this guid exists or when the user may not
        /// see its company. The filtered Include loads only shipments whose IsDeleted is false.
        /// </summary>
        public Order GetOrderById(Guid orderGuid)
        {
            var data = this.DbContext.Orders.Include(s => s.Shipments.Where(s => s.IsDeleted == false)).Include(c => c.Company).Include(d => d.Division).Include(c => c.Client).Include(b => b.Brand)
                                   .Include(p => p.Product).Include(c => c.Currency).Include(u => u.MarketingUser).ThenInclude(c => c.Contact)
                               .Where(f => f.MasterCompanyId == this.MasterCompanyId && (this.HasAdminRole || this.UserCompanies.Contains(f.CompanyId)) &&
                                f.OrderGuid == orderGuid && f.IsDeleted == false).FirstOrDefault();
            // FirstOrDefault yields null when nothing matched, so this check separates a found
            // order from the null return below.
            if (data != null)
            {
                var response = entityToModel.View(data);
                // Remarks is overwritten with a value decrypted from the raw entity, whatever View
                // assigned to it.
                response.Remarks = Encryption.Decrypt(data.Remarks);
                return response;
            }
            return null;
        }
        #endregion
    }
}
