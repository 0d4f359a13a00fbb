/*
 * Builds lookup lists for the current master company: companies, users, clients, brands, products
 * and banks. Each method runs one Entity Framework query against DbContext from the base class.
 * The query keeps only rows of MasterCompanyId that are not soft-deleted, and ToList runs it on
 * the database. Encrypted columns are then decrypted row by row into view models. Companies, users
 * and clients are sorted after decryption; brands, products and banks keep the order the query
 * returned them in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using LanneDor.MELTANIA.BusinessObjects.Helpers;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public partial class TransactionBO : Base, ITransaction
    {
        private readonly EntityToModel entityToModel;
        private readonly IForex iForex;
        private readonly IGeneric iGeneric;

        /// <summary>
        /// Each helper gets the same context, settings and http context accessor instances given to
        /// the base, so they work against the same contexts as this object; only ForexBO also
        /// receives the distributed cache.
        /// </summary>
        public TransactionBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, MELTANIAForexDatabaseContext fdbContext,
            AppSetting appSetting, IHttpContextAccessor httpContextAccessor, IDistributedCache cache) 
            : base(authContext, dbContext, fdbContext, appSetting, httpContextAccessor)
        {
            entityToModel = new EntityToModel(dbContext, appSetting, httpContextAccessor);
            iForex = new ForexBO(dbContext, fdbContext, appSetting, httpContextAccessor, cache);
            iGeneric = new GenericBO(authContext, dbContext, appSetting, httpContextAccessor);
        }
        /// <summary>
        /// The master company and the companies under it, as AdminBO.GetCompanies lists them;
        /// non-admin users get only their own companies. Names are decrypted and sorted in memory.
        /// </summary>
        public List<Company> GetCompanyList()
        {
            try
            {
                List<Company> companies = new();
                // A company qualifies if it is the master company itself or lists it as master;
                // with MasterCompanyId 5, ids 5 and children with MasterCompanyId 5 pass. Admins
                // skip the UserCompanies check, and Currency is included so ToView has it loaded.
                var dbCompanies = DbContext.Companies.Include(c => c.Currency).Where(f => (f.CompanyId == MasterCompanyId || f.MasterCompanyId == MasterCompanyId) && (HasAdminRole || UserCompanies.Contains(f.CompanyId)) && !f.IsDeleted).ToList();
                foreach (var item in dbCompanies)
                {
                    Company company = new() { CompanyGuid = item.CompanyGuid, CompanyName = Encryption.Decrypt(item.CompanyName), IsMaster = item.IsMaster };
                    // A company without a currency keeps Currency at its default in the view
                    // model.
                    if (item.Currency != null) company.Currency = ToView(item.Currency);
                    companies.Add(company);
                }
                // Ordering must happen here, after decryption, because the database holds the
                // names as ciphertext and sorting there would not be alphabetical.
                return companies.OrderBy(o => o.CompanyName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public List<User> GetUsers()
        {
            try
            {
                List<User> users = new();
                // Users are limited only by master company and soft delete, not by UserCompanies
                // or admin role. Contact is included so Copy below reads loaded data.
                var dbUsers = DbContext.Users.Include(c => c.Contact).Where(f => f.MasterCompanyId == MasterCompanyId && !f.IsDeleted).ToList();
                // When the query finds no users, the loop is skipped and an empty list is
                // returned.
                if (dbUsers != null && dbUsers.Count > 0)
                {
                    foreach (var item in dbUsers)
                    {
                        User user = new() { Contact = new Contact() };
                        user.UserGuid = item.UserGuid;
                        user.UserName = item.UserName;
                        // The Contact created in the initializer is replaced by a copy of the
                        // entity's contact.
                        user.Contact = item.Contact.Copy<Contact>();
                        users.Add(user);
                    }
                }
                // Sorting uses the copied contact's first name, not the user name.
                return users.OrderBy(o => o.Contact.FirstName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<Client> GetClients(Guid companyGuid, ClientType clientType)
        {
            try
            {
                List<Client> clients = new();
                // ClientType.None acts as a wildcard: with None every client type of the company
                // passes, otherwise only the matching type. The company is matched by its Guid
                // through the navigation property.
                List<ClientEntity>? dbClients = DbContext.Clients.Include(c => c.LimitCurrency).Where(f => f.Company.CompanyGuid == companyGuid && f.MasterCompanyId == MasterCompanyId && (clientType == ClientType.None || f.ClientType == clientType) && !f.IsDeleted).ToList();
                if (dbClients != null && dbClients.Count > 0)
                {
                    foreach (var item in dbClients)
                    {
                        Client client = new() { ClientGuid = item.ClientGuid, ClientName = Encryption.Decrypt(item.ClientName), ClientCode = Encryption.Decrypt(item.ClientCode) };
                        // The stored limit is decrypted to a nullable decimal, so a client without
                        // a limit yields null.
                        client.LimitAssigned = Encryption.Decrypt<decimal?>(item.LimitAssigned);
                        // A missing limit currency stays null instead of going through ToView.
                        client.LimitCurrency = item.LimitCurrency == null ? null : ToView(item.LimitCurrency);
                        clients.Add(client);
                    }
                }
                // Clients are sorted by decrypted name, so ordering reflects plain text.
                return clients.OrderBy(o => o.ClientName).ToList();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<Brand> GetBrands(Guid companyGuid)
        {
            try
            {
                List<Brand> brands = new();
                // The join to Companies lets the caller pass the company Guid and also drops
                // brands whose company is soft-deleted, even if the brand itself is not.
                List<BrandEntity> dbBrands = DbContext.Brands.Join(DbContext.Companies, p => p.CompanyId, co => co.CompanyId, (p, co) => new { p, co })
                    .Where(h => h.co.CompanyGuid == companyGuid && h.p.MasterCompanyId == MasterCompanyId && !h.p.IsDeleted && !h.co.IsDeleted)
                    .Select(h => h.p)
                    .ToList();
                if (dbBrands != null && dbBrands.Count > 0)
                {
                    foreach (var item in dbBrands)
                    {
                        // Only Guid, code and name are copied; codes and names are stored
                        // encrypted.
                        Brand brand = new() { BrandGuid = item.BrandGuid, BrandCode = Encryption.Decrypt(item.BrandCode), BrandName = Encryption.Decrypt(item.BrandName) };
                        brands.Add(brand);
                    }
                }
                // Brands are returned in query order, without sorting.
                return brands;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<Product> GetProductsByCompanyId(Guid companyGuid)
        {
            try
            {
                List<Product> products = new();
                // Same join pattern as for brands: products of a soft-deleted company are
                // excluded.
                List<ProductEntity> dbProducts = DbContext.Products.Join(DbContext.Companies, p => p.CompanyId, co => co.CompanyId, (p, co) => new { p, co })
                    .Where(h => h.co.CompanyGuid == companyGuid && h.p.MasterCompanyId == MasterCompanyId && !h.p.IsDeleted && !h.co.IsDeleted)
                    .Select(h => h.p)
                    .ToList();
                if (dbProducts != null && dbProducts.Count > 0)
                {
                    foreach (var item in dbProducts)
                    {
                        Product product = new() { ProductGuid = item.ProductGuid, ProductCode = Encryption.Decrypt(item.ProductCode), ProductName = Encryption.Decrypt(item.ProductName), SubProductName = Encryption.Decrypt(item.SubProductName) };
                        products.Add(product);
                    }
                }
                // Products are returned in query order, without sorting.
                return products;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<Product> GetProductsByBrandId(Guid brandGuid)
        {
            try
            {
                List<Product> products = new();
                // Here the join is to Brands, so a product is excluded when its brand is
                // soft-deleted; the master company check applies to the product row.
                List<ProductEntity> dbProducts = DbContext.Products.Join(DbContext.Brands, p => p.BrandId, co => co.BrandId, (p, co) => new { p, co })
                    .Where(h => h.co.BrandGuid == brandGuid && h.p.MasterCompanyId == MasterCompanyId && !h.p.IsDeleted && !h.co.IsDeleted)
                    .Select(h => h.p)
                    .ToList();
                if (dbProducts != null && dbProducts.Count > 0)
                {
                    foreach (var item in dbProducts)
                    {
                        // Same field mapping as GetProductsByCompanyId, including the decrypted
                        // sub-product name.
                        Product product = new() { ProductGuid = item.ProductGuid, ProductCode = Encryption.Decrypt(item.ProductCode), ProductName = Encryption.Decrypt(item.ProductName), SubProductName = Encryption.Decrypt(item.SubProductName) };
                        products.Add(product);
                    }
                }
                return products;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public List<Bank> GetBanks(Guid companyGuid)
        {
            try
            {
                List<Bank> banks = new();
                // Banks are joined to Companies to filter by company Guid and to skip banks of
                // soft-deleted companies.
                List<BankEntity> dbBanks = DbContext.Banks.Join(DbContext.Companies, b => b.CompanyId, co => co.CompanyId, (b, co) => new { b, co })
                   .Where(h => h.co.CompanyGuid == companyGuid && h.b.MasterCompanyId == MasterCompanyId && !h.b.IsDeleted && !h.co.IsDeleted)
                   .Select(h => h.b)
                   .ToList();
                if (dbBanks != null && dbBanks.Count > 0)
                {
                    foreach (var item in dbBanks)
                    {
                        Bank bank = new() { BankGuid = item.BankGuid, BankName = Encryption.Decrypt(item.BankName), BranchCode = Encryption.Decrypt(item.BranchCode), AccountType = Encryption.Decrypt(item.AccountType) };
                        // The account number is decrypted to plain text first, then passed through
                        // MaskAccountNo before being exposed.
                        string accountNo = Encryption.Decrypt(item.AccountNo);
                        // A null or empty decrypted number leaves AccountNo unset rather than
                        // masking an empty value.
                        if (!string.IsNullOrEmpty(accountNo))
                        {
                            bank.AccountNo = MaskAccountNo(accountNo);
                        }
                        // The three limits are decrypted to nullable decimals, so an absent limit
                        // comes back as null.
                        bank.LERLimit = Encryption.Decrypt<decimal?>(item.LERLimit);
                        bank.ExportsPreshipmentLimit = Encryption.Decrypt<decimal?>(item.ExportsPreshipmentLimit);
                        bank.ExportsPostshipmentLimit = Encryption.Decrypt<decimal?>(item.ExportsPostshipmentLimit);
                        banks.Add(bank);
                    }
                }
                // Banks are returned in query order, without sorting.
                return banks;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
