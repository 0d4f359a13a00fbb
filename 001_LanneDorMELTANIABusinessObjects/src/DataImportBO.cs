/*
 * Reads the current master company's records from the database into memory so that import rows
 * given as plain text can be matched to existing ids. It also has two small helpers: one turns a
 * cell into a bool, the other draws the next order number from a PostgreSQL sequence. Most list
 * readers filter the same way: rows of MasterCompanyId that are not soft-deleted and, unless the
 * user has the admin role, belong to one of UserCompanies. Encrypted text columns are decrypted in
 * the projection, so callers compare against readable names and codes. Orders and invoices get an
 * outstanding value computed after loading.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class DataImportBO : Base, IDataImport
    {
        private readonly IAdmin iAdmin;
        private readonly IGeneric iGeneric;
        public DataImportBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
            // Both helper business objects get the same contexts, settings and accessor that this
            // object received, so they work through the same DbContext instances as these list
            // readers.
            iAdmin = new AdminBO(authContext, dbContext, appSetting, httpContextAccessor);
            iGeneric = new GenericBO(authContext, dbContext, appSetting, httpContextAccessor);
        }

        async Task<List<CompanyEntity>> GetCompanyList()
        {
            try
            {
                // The master company itself (its CompanyId is the MasterCompanyId) and the companies
                // under it, limited like the lists below. The name comes back decrypted, so rows
                // are matched on the name the user typed.
                return await DbContext.Companies.Where(c => (c.CompanyId == MasterCompanyId || c.MasterCompanyId == MasterCompanyId) && (HasAdminRole || UserCompanies.Contains(c.CompanyId)) && !c.IsDeleted).Select(c => new CompanyEntity()
                {
                    CompanyId = c.CompanyId,
                    CompanyGuid = c.CompanyGuid,
                    CompanyName = Encryption.Decrypt(c.CompanyName),
                    CurrencyId = c.CurrencyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The next number of the OrderNumbers sequence, the one the database draws a new order's
        /// OrderNo from when it is left empty.
        /// </summary>
        async Task<long?> GetNextOrderNo()
        {
            // nextval is PostgreSQL's sequence call, and the alias "Value" is the column name EF
            // Core maps a scalar SqlQueryRaw result from when the query is composed with
            // SingleAsync. Each call consumes a number even if no order is saved with it, so gaps
            // in OrderNo are possible.
            return await DbContext.Database.SqlQueryRaw<long>("SELECT nextval('\"OrderNumbers\"') AS \"Value\"").SingleAsync();
        }

        /// <summary>
        /// A Yes/No or True/False cell as a bool; anything else, and an empty cell, is false.
        /// </summary>
        bool ToBoolean(object value)
        {
            // For example, " YES " trims to "YES" and matches case-insensitively, giving true.
            // "False" parses but yields false, and "1" or "Y" fail TryParse and give false.
            string text = ToString(value).Trim();
            return string.Equals(text, "yes", StringComparison.OrdinalIgnoreCase) || (bool.TryParse(text, out bool result) && result);
        }

        async Task<List<CompanyDivisionEntity>> GetDivisionList()
        {
            try
            {
                // Divisions are limited by their own MasterCompanyId and CompanyId. CompanyId is
                // kept in the projection so a division can be matched within the company named on
                // the same row.
                return await DbContext.CompanyDivisions.Where(cd => cd.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(cd.CompanyId)) && !cd.IsDeleted).Select(cd => new CompanyDivisionEntity()
                {
                    DivisionId = cd.DivisionId,
                    DivisionName = Encryption.Decrypt(cd.DivisionName),
                    CompanyId = cd.CompanyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<MarketingUserEntity>> GetMarketingUserList()
        {
            try
            {
                // Unlike the other readers, this one applies no admin or UserCompanies filter. It
                // returns whole tracked rows with Division and Contact loaded instead of a
                // decrypted projection.
                return await DbContext.MarketingUsers.Include(d => d.Division).Include(c => c.Contact).Where(f => f.MasterCompanyId == MasterCompanyId && !f.IsDeleted).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<ClientEntity>> GetClientList()
        {
            try
            {
                // Both ClientName and ClientCode are decrypted, so a row can be matched on either.
                // CompanyId is kept so a client can be checked against its company.
                return await DbContext.Clients.Where(c => c.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(c.CompanyId.Value)) && !c.IsDeleted).Select(c => new ClientEntity()
                {
                    ClientId = c.ClientId,
                    ClientName = Encryption.Decrypt(c.ClientName),
                    ClientCode = Encryption.Decrypt(c.ClientCode),
                    ClientType = c.ClientType,
                    CompanyId = c.CompanyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<BrandEntity>> GetBrandList()
        {
            try
            {
                // BrandName and BrandCode are decrypted for matching, and CompanyId ties each
                // brand to a company.
                return await DbContext.Brands.Where(p => p.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(p.CompanyId.Value)) && !p.IsDeleted).Select(p => new BrandEntity()
                {
                    BrandId = p.BrandId,
                    BrandName = Encryption.Decrypt(p.BrandName),
                    BrandCode = Encryption.Decrypt(p.BrandCode),
                    CompanyId = p.CompanyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<ProductEntity>> GetProductList()
        {
            try
            {
                // BrandId and CompanyId are carried along so a product can be resolved under the
                // brand and company of the same row. The name, sub-name, code and serial number
                // all come back decrypted.
                return await DbContext.Products.Where(p => p.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(p.CompanyId.Value)) && !p.IsDeleted).Select(p => new ProductEntity()
                {
                    ProductId = p.ProductId,
                    ProductName = Encryption.Decrypt(p.ProductName),
                    SubProductName = Encryption.Decrypt(p.SubProductName),
                    ProductCode = Encryption.Decrypt(p.ProductCode),
                    ProductSerialNo = Encryption.Decrypt(p.ProductSerialNo),
                    BrandId = p.BrandId,
                    CompanyId = p.CompanyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<BankEntity>> GetBankList()
        {
            try
            {
                // BankName, BranchCode and AccountNo are all decrypted, so a bank can be
                // identified by any of them.
                return await DbContext.Banks.Where(b => b.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(b.CompanyId.Value)) && !b.IsDeleted).Select(b => new BankEntity()
                {
                    BankId = b.BankId,
                    BankName = Encryption.Decrypt(b.BankName),
                    BranchCode = Encryption.Decrypt(b.BranchCode),
                    AccountNo = Encryption.Decrypt(b.AccountNo),
                    CompanyId = b.CompanyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<VesselEntity>> GetVesselList()
        {
            try
            {
                // VesselName and VesselCode are decrypted for matching.
                return await DbContext.Vessels.Where(b => b.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(b.CompanyId.Value)) && !b.IsDeleted).Select(b => new VesselEntity()
                {
                    VesselId = b.VesselId,
                    VesselName = Encryption.Decrypt(b.VesselName),
                    VesselCode = Encryption.Decrypt(b.VesselCode),
                    CompanyId = b.CompanyId
                }).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<OrderEntity>> GetOrderList()
        {
            try
            {
                // The filtered Include loads only the order's debit-note payments that are not
                // deleted. Orders whose company is soft-deleted are dropped even if the order
                // itself is not.
                List<OrderEntity> dbOrder = await DbContext.Orders.Include(c => c.Company).Include(rp => rp.RemittancePayments.Where(f => f.RemittancePaymentType == RemittancePaymentType.DebitNote && !f.IsDeleted)).Where(f => f.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && !f.IsDeleted && !f.Company.IsDeleted).ToListAsync();
                if (dbOrder != null)
                {
                    foreach (OrderEntity entity in dbOrder)
                    {
                        // Outstanding equals sales in foreign currency less the loaded debit
                        // notes. For example, SalesFC 1000 with debit notes of 300 and 200 gives
                        // 500. With no debit notes the sum is 0, so OutstandingValue equals
                        // SalesFC.
                        entity.OutstandingValue = entity.SalesFC - entity.RemittancePayments.Sum(s => s.RemittancePaymentValue);
                    }
                }
                return dbOrder;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<ShipmentEntity>> GetShipmentList()
        {
            try
            {
                // Shipments have no company filter of their own. Access is decided through the
                // parent order's master company, company and deleted flags, so a shipment of a
                // deleted order is left out.
                return await DbContext.Shipments.Include(o => o.Order).ThenInclude(c => c.Company).Where(f => f.Order.MasterCompanyId == MasterCompanyId && !f.Order.IsDeleted && (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) && !f.IsDeleted && !f.Order.Company.IsDeleted).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<ForwardItemEntity>> GetForwardItemList()
        {
            try
            {
                // Forward items are filtered through their parent Forward in the same way that
                // shipments are filtered through their order.
                return await DbContext.ForwardItems.Include(o => o.Forward).ThenInclude(f => f.Company).Where(f => f.Forward.MasterCompanyId == MasterCompanyId && !f.Forward.IsDeleted && (HasAdminRole || UserCompanies.Contains(f.Forward.CompanyId)) && !f.IsDeleted && !f.Forward.Company.IsDeleted).ToListAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<InvoiceEntity>> GetInvoiceList()
        {
            try
            {
                // Only invoices linked to an order are returned, because access and deletion are
                // checked through that order and its company. The same filtered debit-note Include
                // as for orders feeds the outstanding value below.
                List<InvoiceEntity> dbInvoice = await DbContext.Invoices.Include(o => o.Order).ThenInclude(c => c.Company).Include(rp => rp.RemittancePayments.Where(f => f.RemittancePaymentType == RemittancePaymentType.DebitNote && !f.IsDeleted)).Where(f => f.MasterCompanyId == MasterCompanyId && f.Order != null && !f.Order.IsDeleted && (HasAdminRole || UserCompanies.Contains(f.Order.CompanyId)) && !f.IsDeleted && !f.Order.Company.IsDeleted).ToListAsync();
                if (dbInvoice != null)
                {
                    foreach (InvoiceEntity entity in dbInvoice)
                    {
                        // Computed as for orders. For example, SalesFC 800 with one debit note of
                        // 800 gives 0.
                        entity.OutstandingValue = entity.SalesFC - entity.RemittancePayments.Sum(s => s.RemittancePaymentValue);
                    }
                }
                return dbInvoice;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        async Task<List<RemittancePaymentEntity>> GetAdvanceRemittancePayments()
        {
            List<RemittancePaymentEntity> remittancePayments = new List<RemittancePaymentEntity>();
            // Advance payments are those of type 1, limited through their order's company like the
            // lists above. Each one's outstanding balance is its value minus the value of the
            // type-2 payments linked to it through LinkRemittancePaymentId.
            List<RemittancePaymentEntity> dbOrderRemPay = await DbContext.RemittancePayments.Include(r => r.Order).ThenInclude(o => o.Currency).Where(r => r.RemittancePaymentType == RemittancePaymentType.Advance && r.MasterCompanyId == MasterCompanyId && (HasAdminRole || UserCompanies.Contains(r.Order.CompanyId)) && !r.IsDeleted).ToListAsync();
            // All linked debit notes of the master company are loaded in one query and matched to
            // their advances in memory below. This query has no UserCompanies filter, but only
            // children of the advances loaded above are ever used.
            List<RemittancePaymentEntity> dbInvoiceRemPay = await DbContext.RemittancePayments.Where(r => r.LinkRemittancePaymentId != null && r.InvoiceId != null && r.RemittancePaymentType == RemittancePaymentType.DebitNote && r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).ToListAsync();
            if (dbOrderRemPay != null && dbOrderRemPay.Count > 0)
            {
                foreach (RemittancePaymentEntity entity in dbOrderRemPay)
                {
                    List<RemittancePaymentEntity> childRecords = dbInvoiceRemPay.FindAll(f => f.LinkRemittancePaymentId == entity.RemittancePaymentId);
                    if (childRecords != null && childRecords.Count > 0)
                    {
                        // For example, an advance of 1000 with linked debit notes of 600 and 400
                        // leaves 0. With only the 600 note, it leaves 400.
                        entity.OutstandingBalance = entity.RemittancePaymentValue - childRecords.Sum(s => s.RemittancePaymentValue);
                    }
                    else
                    {
                        entity.OutstandingBalance = entity.RemittancePaymentValue;
                    }
                    // Only advances with a positive balance are kept, so fully used or overdrawn
                    // advances are dropped.
                    if (entity.OutstandingBalance.Value > 0)
                    {
                        remittancePayments.Add(entity);
                    }
                }
            }
            return remittancePayments;
        }

        async Task<List<RemittancePaymentEntity>> GetRemittancePayments(RemittancePaymentType remittancePaymentType)
        {
            // Returns payments of the given type with their order and its currency loaded. There
            // is no admin or UserCompanies filter and no outstanding balance, unlike
            // GetAdvanceRemittancePayments.
            return await DbContext.RemittancePayments.Include(r => r.Order).ThenInclude(o => o.Currency).Where(r => r.RemittancePaymentType == remittancePaymentType && r.MasterCompanyId == MasterCompanyId && !r.IsDeleted).ToListAsync();
        }
    }
}
