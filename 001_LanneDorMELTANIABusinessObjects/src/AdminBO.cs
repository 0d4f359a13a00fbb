/*
 * Runs the administration work of one tenant: companies and their addresses, currencies, turnover
 * and exposure figures, divisions, users and marketing users, clients with contacts and billing
 * currencies, products, banks, vessels and brands, plus a paged audit-log query. Most queries are
 * scoped by the inherited MasterCompanyId and skip rows flagged IsDeleted, and most deletes set
 * that flag instead of removing rows. Text fields are stored through Encryption.Encrypt and turned
 * back with Encryption.Decrypt when mapped to view models. Mapping and several saves go to an
 * AdminCommonBO, while country and hedge lookups go to a GenericBO. Saves validate, load the
 * tenant's row or build a new one, call SaveChanges and then write a Logger entry, with auth-side
 * data read from AuthContext and the rest from DbContext.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Implements IAdmin on top of Base. The members used below without a local declaration
    /// (DbContext, AuthContext, MasterCompanyId, MasterCompanyGuid, UserId, UserGuid, Role, Logger
    /// and the Get...Id lookups) come from that base, so every method works for the tenant and user
    /// that the base was built for.
    /// </summary>
    public class AdminBO : Base, IAdmin
    {
        /// <summary>
        /// Helper that maps entities to view models and back, and runs the company, user, module
        /// and activation-link saves that this class hands on. It is built from the same context
        /// objects that this instance receives.
        /// </summary>
        private readonly AdminCommonBO commonBO;
        /// <summary>
        /// Source of country and hedge-currency lookups, held through its interface and built from
        /// the same contexts as this instance.
        /// </summary>
        private readonly IGeneric iGeneric;

        /// <summary>
        /// Both helpers are created here for each AdminBO rather than injected, so each AdminBO
        /// gets its own AdminCommonBO and GenericBO, built from the contexts, settings and HTTP
        /// accessor passed to this constructor.
        /// </summary>
        public AdminBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting,
                                   IHttpContextAccessor httpContextAccessor) : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
            commonBO = new AdminCommonBO(authContext, dbContext, appSetting, httpContextAccessor);
            iGeneric = new GenericBO(authContext, dbContext, appSetting, httpContextAccessor);
        }

        /// <summary>
        /// The currencies of every company of the tenant, each with its company.
        /// </summary>
        public List<CompanyCurrency> GetCurrencies()
        {
            try
            {
                List<CompanyCurrency> currencies = new List<CompanyCurrency>();
                // Company and Currency are included because the loop reads both. Rows whose
                // company is flagged deleted are dropped in the query, so a deleted subsidiary's
                // currencies never show up even though the currency link row itself stays.
                var entities = this.DbContext.CompanyCurrencies.Include(c => c.Company)
                                                                .Include(c => c.Currency)
                                                                .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                            && f.Company.IsDeleted == false).ToList();

                // With no matching rows the method returns an empty list, never null, and the same
                // holds for the other list getters below.
                if (entities != null && entities.Count > 0)
                {
                    foreach (CompanyCurrencyEntity entity in entities)
                    {
                        var model = new CompanyCurrency();
                        model.Company = new Company();
                        model.Company.CompanyGuid = entity.Company.CompanyGuid;
                        // Company names are stored encrypted, so the name is decrypted here, and
                        // only the guid and name are copied, not the full company.
                        model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                        model.Currency = this.ToView(entity.Currency);
                        // ToView fills the currency view first, and then CurrencyName is set from
                        // the entity's CurrencyTitle, so the title is what callers see as the
                        // name.
                        model.Currency.CurrencyName = entity.Currency.CurrencyTitle;
                        currencies.Add(model);
                    }
                }
                return currencies;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The hedge pairs of every company of the tenant. Without includeNonExposure, only the
        /// pairs whose currency has a company exposure row (of any year) are given.
        /// </summary>
        public List<HedgeCurrency> GetHedgeCurrencies(bool includeNonExposure = true)
        {
            try
            {
                List<HedgeCurrency> hedgeCurrencies = new List<HedgeCurrency>();
                // The company set is the master company itself (its CompanyId equals
                // MasterCompanyId) plus every subsidiary that points to it through
                // MasterCompanyId, with deleted ones left out.
                var companyGuids = this.DbContext.Companies.Where(f => (f.CompanyId == this.MasterCompanyId || f.MasterCompanyId == this.MasterCompanyId)
                                                                        && f.IsDeleted == false).Select(s => s.CompanyGuid).ToList();
                // All of the tenant's live exposure rows are loaded once into memory, so the
                // Exists check inside the loop does not query the database for each hedge pair.
                var exposures = this.DbContext.CompanyExposures.Where(f => f.MasterCompanyId == this.MasterCompanyId && f.IsDeleted == false).ToList();

                foreach (Guid companyGuid in companyGuids)
                {
                    // Pairs are gathered company by company in the order of companyGuids. With
                    // includeNonExposure false, a pair for company 7 whose ToCurrency is currency
                    // 3 is kept only if some exposure row has CompanyId 7 and CurrencyId 3,
                    // whatever its year. With true, the condition short-circuits and every pair is
                    // kept.
                    hedgeCurrencies.AddRange(this.iGeneric.GetAllHedgeCurrencies(companyGuid)
                                                            .Where(f => includeNonExposure || exposures.Exists(e => e.CompanyId == f.CompanyId && e.CurrencyId == f.ToCurrency.CurrencyId)));
                }
                return hedgeCurrencies;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The oldest borrowing of the master company, drawn on or before the date, that still has
        /// an outstanding value; null when there is none.
        /// </summary>
        public BorrowingEntity GetFifoBorrowing(DateTime date, long masterCompanyId, List<BorrowingEntity> borrowings)
        {
            // A null list gives null, and so does a list with no match. Ties on BorrowingDate are
            // settled by the lower BorrowingId. Example for day 20: id 9 on day 5 with outstanding
            // 0 is skipped, and ids 4 and 2 are both on day 10, so id 2 is returned.
            return borrowings?.Where(f => f.MasterCompanyId == masterCompanyId && f.BorrowingDate <= date && f.OutstandingValue > 0)
                              .OrderBy(o => o.BorrowingDate).ThenBy(o => o.BorrowingId).FirstOrDefault();
        }

        /// <summary>
        /// Lists the tenant's companies only while the tenant's master record in the auth database
        /// is live. An expired or deleted master record gives an empty list, even though the
        /// company rows exist.
        /// </summary>
        public List<Company> GetCompanies()
        {
            try
            {
                List<Company> companies = new List<Company>();
                // The master record counts as live when ExpiresOn is unset or its date is today or
                // later, compared on UTC dates. A master expiring today is still returned, and one
                // that expired yesterday is not.
                var masterCompany = AuthContext.Companies.Where(f => f.MasterCompanyGuid == this.MasterCompanyGuid
                                                                        && f.IsMaster == true
                                                                        && (!f.ExpiresOn.HasValue || f.ExpiresOn.Value.Date >= DateTime.UtcNow.Date)
                                                                        && f.IsDeleted == false).FirstOrDefault();

                if (masterCompany != null)
                {
                    // Contact and Currency are included for the EntityToView mapping. As in
                    // GetHedgeCurrencies, the set is the master company plus its non-deleted
                    // subsidiaries.
                    List<CompanyEntity> entities = this.DbContext.Companies.Include(c => c.Contact)
                                                                .Include(c => c.Currency)
                                                                   .Where(f => (f.CompanyId == this.MasterCompanyId || f.MasterCompanyId == this.MasterCompanyId)
                                                                               && f.IsDeleted == false).ToList();

                    if (entities != null && entities.Count > 0)
                    {
                        foreach (CompanyEntity entity in entities)
                        {
                            Company model = this.commonBO.EntityToView(entity);
                            // Every company view, subsidiaries included, carries the master
                            // record's ExpiresOn, so the whole tenant shows one expiry.
                            model.ExpiresOn = masterCompany.ExpiresOn;
                            companies.Add(model);
                        }
                    }
                }
                return companies;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Company GetCompanyById(Guid companyGuid)
        {
            try
            {
                // The tenant id is passed along so the lookup in AdminCommonBO is scoped to the
                // caller's master company. The false argument is passed as it stands.
                return commonBO.GetCompanyById(companyGuid, false, MasterCompanyId);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool DeleteCompany(Guid companyGuid)
        {
            // Only a subsidiary can be deleted here: IsMaster must be false and MasterCompanyId
            // must match the tenant. A guid of the master company, of another tenant's company or
            // of one already deleted gives false.
            var entity = this.DbContext.Companies.Include(c => c.Contact)
                                                    .Where(f => f.CompanyGuid == companyGuid 
                                                                    && f.MasterCompanyId == this.MasterCompanyId 
                                                                        && f.IsMaster == false 
                                                                            && f.IsDeleted == false).FirstOrDefault();

            if (entity != null)
            {
                // The company and its contact are flagged rather than removed, with UserId
                // recorded as the updater.
                entity.IsDeleted = true;
                entity.UpdatedById = this.UserId;
                entity.Contact.IsDeleted = true;
                entity.Contact.UpdatedById = this.UserId;

                // Links are treated in two ways: CompanyAddresses link rows are removed outright
                // (the Address rows themselves are left alone), while divisions, clients, products
                // and banks of the company are only flagged deleted. Each set is loaded with
                // ToList so the flags are set on tracked entities.
                this.DbContext.CompanyAddresses.RemoveRange(this.DbContext.CompanyAddresses.Where(f => f.CompanyId == entity.CompanyId).ToList());
                this.DbContext.CompanyDivisions.Where(f => f.CompanyId == entity.CompanyId).ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = this.UserId; });
                this.DbContext.Clients.Where(f => f.CompanyId == entity.CompanyId).ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = this.UserId; });
                this.DbContext.Products.Where(f => f.CompanyId == entity.CompanyId).ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = this.UserId; });
                this.DbContext.Banks.Where(f => f.CompanyId == entity.CompanyId).ToList().ForEach(f => { f.IsDeleted = true; f.UpdatedById = this.UserId; });

                // One SaveChanges commits the company, its contact, the removed links and every
                // flagged child together. On a relational EF Core provider this runs as a single
                // transaction, so a failure leaves none of them applied.
                this.DbContext.SaveChanges();

                // The log entry is written only after the save has succeeded, keyed by the company
                // guid.
                this.Logger.SaveLog(LogTypes.CompanyDeleted, "Company Deleted", companyGuid, DTable.Companies);
                return true;
            }

            // False means no live subsidiary of this tenant matched the guid; nothing was changed.
            return false;
        }

        public bool DeleteCompanyLogo(Guid companyGuid)
        {
            // Unlike DeleteCompany, this also accepts the master company itself, or any
            // non-deleted subsidiary of the tenant.
            var entity = this.DbContext.Companies.Include(c => c.Contact)
                                                    .Where(f => f.CompanyGuid == companyGuid
                                                                    && ((f.IsMaster == true && f.CompanyId == this.MasterCompanyId) 
                                                                            || (f.IsMaster == false && f.MasterCompanyId == this.MasterCompanyId))
                                                                                && f.IsDeleted == false).FirstOrDefault();

            if (entity != null)
            {
                // The logo file is named after the company guid with a ".logo" extension inside
                // LogoStoragePath, so the guid alone locates it.
                var path = Path.Combine(LogoStoragePath, entity.CompanyGuid.ToString() + ".logo");

                // A missing file still returns true, since the company exists. The log entry is
                // written only when a file was actually deleted.
                if (File.Exists(path))
                {
                    File.Delete(path);
                    this.Logger.SaveLog(LogTypes.CompanyLogoDeleted, "Company Logo Deleted", companyGuid, DTable.Companies);
                }
                return true;
            }

            return false;
        }

        public Company SaveCompany(Company model)
        {
            // The contact id handed back through the out parameter is not used here; only the
            // saved company is returned.
            return this.commonBO.SaveCompany(model, out long contactId);
        }

        /// <summary>
        /// Returns the non-deleted addresses linked to the given company. A company guid that
        /// belongs to another tenant matches nothing and gives an empty list.
        /// </summary>
        public List<Address> GetCompanyAddresses(Guid companyGuid)
        {
            try
            {
                List<Address> addresses = new List<Address>();
                // Addresses are linked to the company through CompanyAddresses, which carries the
                // tenant.
                var items = from ca in this.DbContext.CompanyAddresses
                            join c in this.DbContext.Companies
                            on ca.CompanyId equals c.CompanyId
                            join a in this.DbContext.Addresses.Include(a => a.Country)
                            on ca.AddressId equals a.AddressId
                            where c.CompanyGuid == companyGuid
                                    && ca.MasterCompanyId == this.MasterCompanyId
                                    && a.IsDeleted == false
                            select a;
                var entities = items.ToList();

                // Each address goes through the common EntityToView; Country is included in the
                // query so that mapping can read it.
                if (entities != null && entities.Count > 0)
                {
                    foreach (AddressEntity entity in entities)
                    {
                        addresses.Add(this.commonBO.EntityToView(entity));
                    }
                }
                return addresses;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Address GetAddressById(Guid addressGuid)
        {
            try
            {
                // The CompanyAddresses join is there only to check that the address belongs to
                // this tenant; the company itself is not read. An address flagged deleted gives
                // null.
                var items = from ca in this.DbContext.CompanyAddresses
                            join a in this.DbContext.Addresses.Include(a => a.Country)
                            on ca.AddressId equals a.AddressId
                            where a.AddressGuid == addressGuid
                                    && ca.MasterCompanyId == this.MasterCompanyId
                                    && a.IsDeleted == false
                            select a;
                var entity = items.FirstOrDefault();

                if (entity != null)
                {
                    return this.commonBO.EntityToView(entity);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates one address of a company, choosing the branch by whether the model
        /// already carries an AddressGuid, and returns the same model with its guid filled in.
        /// </summary>
        public Address SaveCompanyAddress(Guid companyGuid, Address model)
        {
            // The address is validated before anything is read or written.
            ValidateModel(model);

            AddressEntity entity;
            // For an update the address must be linked to this company through a CompanyAddresses
            // row of this tenant; a guid linked to a different company does not match. When no row
            // matches, nothing is written.
            if (model.AddressGuid.HasValue)    // Update scenario
            {
                var items = from ca in this.DbContext.CompanyAddresses
                            join c in this.DbContext.Companies
                            on ca.CompanyId equals c.CompanyId
                            join a in this.DbContext.Addresses
                            on ca.AddressId equals a.AddressId
                            where c.CompanyGuid == companyGuid
                                    && ca.MasterCompanyId == this.MasterCompanyId
                                    && a.AddressGuid == model.AddressGuid
                                    && a.IsDeleted == false
                            select a;
                entity = items.FirstOrDefault();

                if (entity != null)
                {
                    // ViewToEntity with an existing entity copies the model onto that tracked
                    // entity, so SaveChanges writes the new values to the same row.
                    entity = this.commonBO.ViewToEntity(model, entity);
                    entity.UpdatedById = this.UserId;
                    DbContext.SaveChanges();
                }
            }
            else    // Save(Add) scenario
            {
                // The address is saved first so that its generated AddressId exists for the link.
                entity = this.commonBO.ViewToEntity(model);
                entity.CreatedById = this.UserId;
                DbContext.Addresses.Add(entity);
                DbContext.SaveChanges();

                CompanyAddressEntity companyAddress = new CompanyAddressEntity();
                companyAddress.AddressId = entity.AddressId;
                // The company guid is turned into its numeric id for the link row; the link also
                // carries the tenant id, which is what the read queries filter on.
                companyAddress.CompanyId = GetCompanyId(companyGuid);
                companyAddress.MasterCompanyId = MasterCompanyId;
                DbContext.CompanyAddresses.Add(companyAddress);
                // A second SaveChanges commits the link. The address is already saved at this
                // point, so if this save fails the address row stays without a company link.
                DbContext.SaveChanges();
            }

            // The branch is decided from the incoming model again: for an add its AddressGuid is
            // still empty here, so the created path copies the entity's AddressGuid back for the
            // caller and logs a Created entry.
            if (model.AddressGuid.HasValue == false)
            {
                model.AddressGuid = entity.AddressGuid;
                this.Logger.SaveLog(LogTypes.Created, "Company address created, Address Name: " + model.AddressName, model, companyGuid, DTable.Companies);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.Updated, "Company address updated, Address Name: " + model.AddressName, model, companyGuid, DTable.Companies);
            }

            return model;
        }

        public bool DeleteAddress(Guid addressGuid)
        {
            try
            {
                // The company is selected with the address because its guid is needed for the log
                // entry; tenant scope again comes from the CompanyAddresses row.
                var items = from ca in this.DbContext.CompanyAddresses
                            join c in this.DbContext.Companies
                            on ca.CompanyId equals c.CompanyId
                            join a in this.DbContext.Addresses
                            on ca.AddressId equals a.AddressId
                            where a.AddressGuid == addressGuid
                                    && ca.MasterCompanyId == this.MasterCompanyId
                                    && a.IsDeleted == false
                            select new { Address = a, Company = c };
                var item = items.FirstOrDefault();

                if (item != null)
                {
                    // The address row is flagged; its company link stays.
                    item.Address.IsDeleted = true;
                    item.Address.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    // The stored name is encrypted, so it is decrypted for the log message. The
                    // log is keyed by the company guid, not the address guid.
                    this.Logger.SaveLog(LogTypes.Deleted, "Company address deleted, Address Name: " + Encryption.Decrypt(item.Address.AddressName), item.Company.CompanyGuid, DTable.Companies);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        /// <summary>
        /// Makes the master company's currency set equal to the given list: ids not yet stored are
        /// added and stored ids not in the list are removed, all in one SaveChanges. Example:
        /// stored {1, 2} and list {2, 3} add 3 and remove 1. Subsidiaries' currency rows are left
        /// alone.
        /// </summary>
        public bool SaveCompanyCurrency(List<Currency> currencyList)
        {
            // Rows are picked by CompanyId equal to the master company id, so only the master's
            // own currencies take part in the comparison.
            var masterCompanyCurrency = DbContext.CompanyCurrencies.Where(f => f.CompanyId == MasterCompanyId).ToList();

            foreach (Currency currency in currencyList)
            {
                // CurrencyId is read through .Value, so a currency in the list without an id
                // throws InvalidOperationException before anything is saved.
                if (masterCompanyCurrency.Exists(f => f.CurrencyId == currency.CurrencyId.Value) == false)
                {
                    var item = new CompanyCurrencyEntity()
                    {
                        CompanyId = MasterCompanyId,
                        MasterCompanyId = MasterCompanyId,
                        CurrencyId = currency.CurrencyId.Value
                    };

                    DbContext.CompanyCurrencies.Add(item);
                }
            }

            foreach (CompanyCurrencyEntity currency in masterCompanyCurrency)
            {
                // Currencies dropped from the list are removed from the table outright rather than
                // flagged deleted.
                if (currencyList.Exists(f => f.CurrencyId.Value == currency.CurrencyId) == false)
                {
                    DbContext.CompanyCurrencies.Remove(currency);
                }
            }
            DbContext.SaveChanges();

            // The method always returns true when it gets here; failures surface as exceptions.
            return true;
        }

        public Dictionary<int, string> GetCompanyModules()
        {
            try
            {
                Dictionary<int, string> modules = new Dictionary<int, string>();

                // Module ids come from the auth database, matched by the tenant's
                // MasterCompanyGuid.
                List<Module> moduleList = AuthContext.CompanyModules.Where(f => f.MasterCompanyGuid == this.MasterCompanyGuid)
                                                                        .Select(s => s.ModuleId).Distinct().ToList();  // Distinct is mandatory

                if (moduleList != null && moduleList.Count > 0)
                {
                    foreach (Module module in moduleList)
                    {
                        // Dictionary.Add throws on a repeated key, which is why the ids are made
                        // distinct first. The key is the enum's integer value and the value is its
                        // name as given by ToString.
                        modules.Add((int)module, module.ToString());
                    }
                }

                return modules;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the stored monthly turnover of a company for one year. With no stored rows it
        /// instead returns a default row for each month from GetMonths, carrying Month and
        /// MonthName with TurnoverAmount left at its default.
        /// </summary>
        public List<CompanyTurnover> GetCompanyTurnover(Guid companyGuid, int year)
        {
            try
            {
                List<CompanyTurnover> turnovers = new List<CompanyTurnover>();
                // The company is matched by guid and the rows by tenant, year and the deleted
                // flag, so rows of another tenant or of a flagged month never appear.
                var items = from ct in this.DbContext.CompanyTurnovers
                            join c in this.DbContext.Companies
                            on ct.CompanyId equals c.CompanyId
                            where c.CompanyGuid == companyGuid
                             && ct.MasterCompanyId == this.MasterCompanyId
                             && ct.Year == year
                             && ct.IsDeleted == false
                            select ct;
                var entities = items.ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (var entity in entities)
                    {
                        var model = new CompanyTurnover();
                        model.Month = entity.Month;
                        // Month names come from the current thread culture, so the same month
                        // number can give a different name per request culture.
                        model.MonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(entity.Month);
                        model.TurnoverAmount = entity.TurnoverAmount;
                        turnovers.Add(model);
                    }
                }
                else
                {
                    //  Default entries for the months
                    var months = this.GetMonths(YearType.Previous1Year);

                    foreach (var month in months)
                    {
                        var model = new CompanyTurnover();
                        model.Month = month;
                        model.MonthName = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
                        turnovers.Add(model);
                    }
                }
                return turnovers;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Upserts monthly turnover for one company and year, keyed by Month. Stored months that
        /// are missing from the list are left as they are. Example: stored months 1 and 2 with a
        /// list of 2 and 3 updates 2, adds 3 and keeps 1.
        /// </summary>
        public void SaveCompanyTurnover(Guid companyGuid, int year, List<CompanyTurnover> turnovers)
        {
            var companyId = GetCompanyId(companyGuid);
            // The existing rows are loaded once; the loop matches against this in-memory list
            // rather than querying for each month. Rows flagged deleted are part of it, since the
            // filter has no IsDeleted test.
            var entities = this.DbContext.CompanyTurnovers.Where(f => f.CompanyId == companyId
                                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                                && f.Year == year).ToList();

            foreach (CompanyTurnover turnover in turnovers)
            {
                // Find returns the first row with that month, so each month is expected at most
                // once per company and year.
                var entity = entities.Find(f => f.Month == turnover.Month);

                if (entity == null)
                {
                    // A new row gets a fresh TurnoverGuid and the company, tenant, year and month
                    // keys. The creator is recorded here, while an existing row only gets
                    // UpdatedById.
                    entity = new CompanyTurnoverEntity();
                    entity.TurnoverGuid = Guid.NewGuid();
                    entity.CompanyId = companyId;
                    entity.MasterCompanyId = MasterCompanyId;
                    entity.Year = year;
                    entity.Month = turnover.Month;
                    entity.CreatedById = this.UserId;
                    this.DbContext.CompanyTurnovers.Add(entity);
                }
                else
                {
                    entity.UpdatedById = this.UserId;
                }
                // The amount is written in both branches, so an existing month takes the new value
                // and a new one is created with it.
                entity.TurnoverAmount = turnover.TurnoverAmount;
            }

            // All inserts and updates are committed by this single SaveChanges, and the log entry
            // with the full list follows only after it succeeds.
            DbContext.SaveChanges();

            Logger.SaveLog(LogTypes.CompanyTurnoverSaved, $"Company turnover saved, Year: {year}", turnovers, companyGuid, DTable.CompanyTurnovers);
        }

        /// <summary>
        /// Returns the stored exposures of a company for one year. Unlike turnover there are no
        /// default rows: a year with no data gives an empty list.
        /// </summary>
        public List<CompanyExposure> GetCompanyExposure(Guid companyGuid, int year)
        {
            try
            {
                List<CompanyExposure> exposures = new List<CompanyExposure>();
                // As for turnover, the company is matched by Guid and the rows by tenant and year.
                var items = from ce in this.DbContext.CompanyExposures.Include(e => e.Currency)
                            join c in this.DbContext.Companies
                            on ce.CompanyId equals c.CompanyId
                            where c.CompanyGuid == companyGuid
                             && ce.MasterCompanyId == this.MasterCompanyId
                             && ce.Year == year
                             && ce.IsDeleted == false
                            select ce;
                var entities = items.ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (var entity in entities)
                    {
                        var model = new CompanyExposure();
                        // Currency is included in the query because ToView reads it; only
                        // currency, value and base rate are copied to each view.
                        model.Currency = this.ToView(entity.Currency);
                        model.ExposureValue = entity.ExposureValue;
                        model.BaseRate = entity.BaseRate;
                        exposures.Add(model);
                    }
                }
                return exposures;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Makes the stored exposures for one company and year match the list, keyed by currency:
        /// matching rows are updated, new currencies inserted and rows whose currency is missing
        /// from the list removed. Example: stored currencies 5 and 6 with a list of 6 and 7 update
        /// 6, add 7 and delete 5.
        /// </summary>
        public void SaveCompanyExposure(Guid companyGuid, int year, List<CompanyExposure> exposures)
        {
            var companyId = GetCompanyId(companyGuid);
            var entities = this.DbContext.CompanyExposures.Where(f => f.CompanyId == companyId
                                                                              && f.MasterCompanyId == this.MasterCompanyId
                                                                              && f.Year == year).ToList();

            foreach (CompanyExposure exposure in exposures)
            {
                // Each exposure must carry a Currency, because its CurrencyId is read for the
                // lookup.
                var entity = entities.Find(f => f.CurrencyId == exposure.Currency.CurrencyId);

                if (entity == null)
                {
                    entity = new CompanyExposureEntity();
                    entity.ExposureGuid = Guid.NewGuid();
                    entity.CompanyId = companyId;
                    entity.MasterCompanyId = MasterCompanyId;
                    entity.Year = year;
                    // CurrencyId is read through .Value for a new row, so an exposure whose
                    // currency has no id throws InvalidOperationException.
                    entity.CurrencyId = exposure.Currency.CurrencyId.Value;
                    entity.CreatedById = this.UserId;
                    this.DbContext.CompanyExposures.Add(entity);
                }
                else
                {
                    entity.UpdatedById = this.UserId;
                }
                entity.ExposureValue = exposure.ExposureValue;
                entity.BaseRate = exposure.BaseRate;
            }

            // Only rows loaded before the loop are checked for removal, so rows added in this call
            // are never removed here. The removal is outright, not a deleted flag.
            foreach (CompanyExposureEntity entity in entities)
            {
                if (exposures.Exists(f => f.Currency.CurrencyId == entity.CurrencyId) == false)
                {
                    DbContext.CompanyExposures.Remove(entity);
                }
            }

            // Inserts, updates and removals are committed together, and the log entry records the
            // whole list sent.
            DbContext.SaveChanges();

            Logger.SaveLog(LogTypes.CompanyExposureSaved, $"Company exposure saved, Year: {year}", exposures, companyGuid, DTable.CompanyExposures);
        }

        /// <summary>
        /// With no company guid the filter drops out and every non-deleted division of the tenant
        /// is returned; with a guid only that company's divisions are returned.
        /// </summary>
        public List<CompanyDivision> GetCompanyDivisions(Guid? companyGuid = null)
        {
            try
            {
                List<CompanyDivision> models = new List<CompanyDivision>();
                var items = from cd in this.DbContext.CompanyDivisions
                            join c in this.DbContext.Companies
                            on cd.CompanyId equals c.CompanyId
                            where (companyGuid == null || c.CompanyGuid == companyGuid)
                                    && cd.MasterCompanyId == this.MasterCompanyId
                                    && cd.IsDeleted == false
                            select new { Division = cd, Company = c };
                var entities = items.ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (var item in entities)
                    {
                        CompanyDivision model = new CompanyDivision();
                        // Each division view gets only the company guid, not its name, together
                        // with the division guid and the decrypted name. Remarks are not filled in
                        // this list.
                        model.Company = new Company() { CompanyGuid = item.Company.CompanyGuid };
                        model.DivisionGuid = item.Division.DivisionGuid;
                        model.DivisionName = Encryption.Decrypt(item.Division.DivisionName);
                        models.Add(model);
                    }
                }
                return models;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public CompanyDivision GetCompanyDivisionById(Guid divisionGuid)
        {
            try
            {
                // The join to Companies is there only to require that the division's company row
                // exists; the company is not used in the result.
                var items = from cd in this.DbContext.CompanyDivisions
                            join c in this.DbContext.Companies
                            on cd.CompanyId equals c.CompanyId
                            where cd.DivisionGuid == divisionGuid
                                  && cd.MasterCompanyId == this.MasterCompanyId
                                  && cd.IsDeleted == false
                            select new { Division = cd, Company = c };
                var entity = items.Select(s => s.Division).FirstOrDefault();

                if (entity != null)
                {
                    // The single-division view adds the decrypted Remarks, which the list method
                    // leaves out, but carries no company.
                    return new CompanyDivision()
                    {
                        DivisionGuid = entity.DivisionGuid,
                        DivisionName = Encryption.Decrypt(entity.DivisionName),
                        Remarks = Encryption.Decrypt(entity.Remarks)
                    };
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a division under a company. The name must pass IsValidString; Remarks is
        /// not validated, only encrypted.
        /// </summary>
        public CompanyDivision SaveCompanyDivision(Guid companyGuid, CompanyDivision model)
        {
            if (Validations.IsValidString(model.DivisionName) == false)
            {
                throw new Exception(this.InvalidValue("Division Name"));
            }

            CompanyDivisionEntity entity;
            if (model.DivisionGuid.HasValue)    // Update scenario
            {
                // For an update the division must belong to the given company and to this tenant.
                // When nothing matches, no change is made, and the method still saves and returns
                // the model.
                var items = from cd in this.DbContext.CompanyDivisions
                            join c in this.DbContext.Companies
                            on cd.CompanyId equals c.CompanyId
                            where c.CompanyGuid == companyGuid
                                    && cd.MasterCompanyId == this.MasterCompanyId
                                    && cd.DivisionGuid == model.DivisionGuid
                                    && cd.IsDeleted == false
                            select new { Division = cd, Company = c };
                entity = items.Select(s => s.Division).FirstOrDefault();

                if (entity != null)
                {
                    // Name and remarks are stored encrypted on update and on insert alike.
                    entity.DivisionName = Encryption.Encrypt(model.DivisionName);
                    entity.Remarks = Encryption.Encrypt(model.Remarks);
                    entity.UpdatedById = this.UserId;
                }
            }
            else    // Save(Add) scenario
            {
                // A new division gets a fresh DivisionGuid here, before the save, so the guid is
                // known without reading it back from the database.
                entity = new CompanyDivisionEntity();
                entity.DivisionGuid = Guid.NewGuid();
                entity.CompanyId = GetCompanyId(companyGuid);
                entity.MasterCompanyId = MasterCompanyId;
                entity.DivisionName = Encryption.Encrypt(model.DivisionName);
                entity.Remarks = Encryption.Encrypt(model.Remarks);
                entity.CreatedById = this.UserId;
                this.DbContext.CompanyDivisions.Add(entity);
            }

            // One SaveChanges serves both branches, because neither branch needs a generated id
            // before saving.
            this.DbContext.SaveChanges();

            // A model that arrived without a guid is treated as created: the new guid is copied
            // back and the log is keyed by it.
            if (model.DivisionGuid.HasValue == false)
            {
                model.DivisionGuid = entity.DivisionGuid;
                this.Logger.SaveLog(LogTypes.CompanyDivisionCreated, $"Company division created, Division Name: {model.DivisionName}", model, model.DivisionGuid, DTable.CompanyDivisions);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.CompanyDivisionUpdated, $"Company division updated, Division Name: {model.DivisionName}", model, model.DivisionGuid, DTable.CompanyDivisions);
            }

            return model;
        }

        public bool DeleteCompanyDivision(Guid divisionGuid)
        {
            try
            {
                // MarketingUsers are included so the delete can flag the division's marketing
                // users along with the division.
                CompanyDivisionEntity entity = this.DbContext.CompanyDivisions.Include(cd=>cd.MarketingUsers)
                                                                .Where(cd => cd.DivisionGuid == divisionGuid
                                                                                && cd.MasterCompanyId == this.MasterCompanyId
                                                                                && cd.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;

                    // Only marketing users are flagged; their contacts are left as they are,
                    // unlike DeleteMarketingUser, which flags the contact too.
                    if (entity.MarketingUsers != null && entity.MarketingUsers.Count > 0)
                    {
                        // Also mark Marketing users as deleted
                        foreach (MarketingUserEntity userEntity in entity.MarketingUsers)
                        {
                            userEntity.IsDeleted = true;
                            userEntity.UpdatedById = this.UserId;
                        }
                    }
                    // The division and all of its marketing users are committed in one
                    // SaveChanges.
                    this.DbContext.SaveChanges();

                    // The stored division name is encrypted, so it is decrypted for the log
                    // message.
                    this.Logger.SaveLog(LogTypes.CompanyDivisionDeleted, "Company division deleted, Division Name: " + Encryption.Decrypt(entity.DivisionName), divisionGuid, DTable.CompanyDivisions);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<User> GetUsers()
        {
            try
            {
                List<User> users = new List<User>();
                // Contact is included because it is copied into the view below.
                var entities = this.DbContext.Users.Include(c => c.Contact)
                                                        .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                        && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (UserEntity entity in entities)
                    {
                        // Users and their contacts are converted with the generic Copy, and
                        // Contact is dereferenced for each user.
                        var model = entity.Copy<User>();
                        model.Contact = entity.Contact.Copy<Contact>();
                        users.Add(model);
                    }
                }
                return users;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public User GetUserById(Guid userGuid)
        {
            // Contact, Address and MasterCompany are included because each is read below: the
            // first two are copied, and the master company's guid drives the module lookup for
            // company admins.
            var entity = this.DbContext.Users.Include(u=>u.Contact)
                                                .Include(u=>u.Address)
                                                .Include(u => u.MasterCompany)
                                                .Where(f => f.UserGuid == userGuid
                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                  && f.IsDeleted == false).FirstOrDefault();
            if (entity != null)
            {
                User model = entity.Copy<User>();
                model.Contact = entity.Contact.Copy<Contact>();
                model.Address = entity.Address.Copy<Address>();

                // A CompanyAdmin's modules are the tenant's module set, fetched by the master
                // company's guid; any other role gets the modules stored for that user through
                // GetUserModules.
                if (entity.Role == UserRole.CompanyAdmin)
                {
                    model.Modules = this.commonBO.GetCompanyModules(entity.MasterCompany.CompanyGuid);
                }
                else
                {
                    model.Modules = GetUserModules(userGuid);
                }

                // The country is filled only when the user has an address whose CountryId is set,
                // by a separate lookup through GenericBO.
                if (model.Address != null && entity.Address != null)
                {
                    if (entity.Address.CountryId.HasValue)
                    {
                        model.Address.Country = iGeneric.GetCountryById(entity.Address.CountryId.Value);
                    }
                }

                // CompanyList is the guids of the companies linked to the user through
                // UserCompanies for this tenant, leaving out companies flagged deleted.
                var items = from uc in this.DbContext.UserCompanies
                            join c in this.DbContext.Companies
                            on uc.CompanyId equals c.CompanyId
                            where uc.UserId == entity.UserId
                            && c.IsDeleted == false
                            && uc.MasterCompanyId == this.MasterCompanyId
                            select c.CompanyGuid;

                model.CompanyList = items.ToList();

                return model;
            }

            return null;
        }

        public List<Module> GetUserModules(Guid userGuid)
        {
            try
            {
                List<Module> modules = new List<Module>();
                // The guid is turned into the numeric user id first, then the module rows are
                // filtered by user and tenant, so one user's modules in another tenant are not
                // included.
                var userId = GetUserId(userGuid);
                var moduleList = this.DbContext.UserModules.Where(f => f.UserId == userId && f.MasterCompanyId == MasterCompanyId).ToList();

                if (moduleList != null && moduleList.Count > 0)
                {
                    foreach (UserModuleEntity module in moduleList)
                    {
                        modules.Add(module.ModuleId);
                    }
                }

                return modules;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Saving a user is handed entirely to AdminCommonBO.
        /// </summary>
        public User SaveUser(User model)
        {
            return this.commonBO.SaveUser(model);
        }

        public bool DeleteUser(Guid userGuid)
        {
            try
            {
                // A super admin deletes only the auth record, in any tenant, since that query has
                // no tenant filter; the application's user, contact and address rows are left as
                // they are.
                if (this.HasSuperAdminRole)
                {
                    var authUser = AuthContext.Users.Where(f => f.UserGuid == userGuid && f.IsDeleted == false).FirstOrDefault();
                    if (authUser != null)
                    {
                        authUser.IsDeleted = true;
                        authUser.UpdatedByGuid = this.UserGuid;
                        authUser.UpdatedTimestamp = DateTime.UtcNow;
                        AuthContext.SaveChanges();

                        return true;
                    }
                }
                else
                {
                    // For other roles the application user must belong to this tenant; Contact and
                    // Address are included because both are flagged along with the user.
                    var entity = this.DbContext.Users.Include(c => c.Contact)
                                                        .Include(c => c.Address)
                                                            .Where(f => f.UserGuid == userGuid
                                                                            && f.MasterCompanyId == this.MasterCompanyId
                                                                              && f.IsDeleted == false).FirstOrDefault();

                    if (entity != null)
                    {
                        // The user, contact and address are flagged deleted together and committed
                        // before the auth database is touched.
                        entity.IsDeleted = true;
                        entity.UpdatedById = this.UserId;
                        entity.Contact.IsDeleted = true;
                        entity.Contact.UpdatedById = this.UserId;
                        entity.Address.IsDeleted = true;
                        entity.Address.UpdatedById = this.UserId;
                        DbContext.SaveChanges();

                        // Update Auth user
                        var authUser = this.AuthContext.Users.Where(f => f.UserGuid == userGuid
                                                                        && f.MasterCompanyGuid == this.MasterCompanyGuid
                                                                        && f.IsDeleted == false).FirstOrDefault();
                        // The auth record is flagged in a second save on AuthContext. The two
                        // contexts are saved separately, so a failure here leaves the application
                        // user flagged while the auth user stays active.
                        if (authUser != null)
                        {
                            authUser.IsDeleted = true;
                            authUser.UpdatedByGuid = this.UserGuid;
                            authUser.UpdatedTimestamp = DateTime.UtcNow;
                            AuthContext.SaveChanges();
                        }
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // False is reached only on the super admin path, when no live auth user matched the
            // guid.
            return false;
        }

        /// <summary>
        /// Only a model with a UserGuid is handled; without one the method returns null without
        /// touching anything.
        /// </summary>
        public string SendActivationLink(User model)
        {
            try
            {
                if (model.UserGuid.HasValue)
                {
                    // The user is reloaded through GetUserById, so the link is sent only for a
                    // user of this tenant. The returned string is whatever EmailActivationLink
                    // gives back.
                    User user = this.GetUserById(model.UserGuid.Value);
                    return commonBO.EmailActivationLink(user);
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public string ResetPassword(User model)
        {
            try
            {
                // A super admin may reset a password in any tenant; other callers only within
                // their own tenant. A deleted or unknown user gives null.
                var authUser = AuthContext.Users.Where(f => f.UserGuid == model.UserGuid
                                                            && (this.HasSuperAdminRole || f.MasterCompanyGuid == this.MasterCompanyGuid)
                                                            && f.IsDeleted == false).FirstOrDefault();
                if (authUser != null)
                {
                    // A new password is generated and passed as both password arguments of
                    // UpdateUserPassword, together with true.
                    string newPassword = Helper.GetSecurePassword();
                    this.UpdateUserPassword(model.UserGuid.Value, newPassword, newPassword, true);

                    // The new password is returned in plain text to the caller, which is expected
                    // to pass it on to the user.
                    return newPassword;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool LockUnlockUser(User model)
        {
            try
            {
                // Same scope as ResetPassword: any tenant for a super admin, otherwise only the
                // caller's tenant.
                var authUser = AuthContext.Users.Where(f => f.UserGuid == model.UserGuid
                                                        && (this.HasSuperAdminRole || f.MasterCompanyGuid == this.MasterCompanyGuid)
                                                        && f.IsDeleted == false).FirstOrDefault();
                if (authUser != null)
                {
                    // IsLocked is read through .Value, so a model without a lock state throws
                    // InvalidOperationException before the record is saved.
                    authUser.IsLocked = model.IsLocked;
                    if (model.IsLocked.Value)
                    {
                        authUser.LockedOn = DateTime.UtcNow;
                    }
                    else
                    {
                        // Unlocking stamps UnlockedOn and resets FailedLoginCount to 0, so
                        // failed-login counting starts over after an unlock; locking only stamps
                        // LockedOn.
                        authUser.UnlockedOn = DateTime.UtcNow;
                        authUser.FailedLoginCount = 0;
                    }
                    authUser.UpdatedByGuid = this.UserGuid;
                    AuthContext.SaveChanges();

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        /// <summary>
        /// The tenant id is passed along so the module rows are written for this tenant.
        /// </summary>
        public bool SaveUserModules(Guid userGuid, List<Module> modules)
        {
            return this.commonBO.SaveUserModules(userGuid, this.MasterCompanyId, modules);
        }

        public List<MarketingUser> GetMarketingUsers(Guid? divisionGuid = null)
        {
            long divisionId;

            try
            {
                // The division guid is resolved before the query, since the query compares numeric
                // DivisionId values.
                divisionId = GetDivisionId(divisionGuid);

                List<MarketingUser> users = new List<MarketingUser>();
                // Without a division guid the division test is skipped and all live marketing
                // users of the tenant are returned. Division and Contact are included because both
                // are read in the loop.
                var entities = this.DbContext.MarketingUsers.Include(m => m.Division)
                                                            .Include(c => c.Contact)
                                                                .Where(f => (divisionGuid.HasValue == false || f.DivisionId == divisionId)
                                                                              && f.MasterCompanyId == this.MasterCompanyId
                                                                              && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (MarketingUserEntity entity in entities)
                    {
                        var user = new MarketingUser();
                        // Each view carries only the division guid, the marketing user guid and a
                        // copy of the contact.
                        user.Division = new CompanyDivision() { DivisionGuid = entity.Division.DivisionGuid };
                        user.MarketingUserGuid = entity.MarketingUserGuid;
                        user.Contact = entity.Contact.Copy<Contact>();
                        users.Add(user);
                    }
                }
                return users;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public MarketingUser GetMarketingUserById(Guid marketingUserGuid)
        {
            try
            {
                var entity = this.DbContext.MarketingUsers.Include(c => c.Contact)
                                                            .Where(f => f.MarketingUserGuid == marketingUserGuid
                                                                          && f.MasterCompanyId == this.MasterCompanyId
                                                                          && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    // The single lookup returns the guid and contact but no division, unlike the
                    // list.
                    return new MarketingUser()
                    {
                        MarketingUserGuid = entity.MarketingUserGuid,
                        Contact = entity.Contact.Copy<Contact>()
                    };
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds or updates a marketing user, validating the contact first. On update only the
        /// contact changes; the divisionGuid argument is used only when adding.
        /// </summary>
        public MarketingUser SaveMarketingUser(Guid divisionGuid, MarketingUser model)
        {
            ValidateModel(model.Contact);

            MarketingUserEntity entity;
            if (model.MarketingUserGuid.HasValue) // Update scenario
            {
                entity = this.DbContext.MarketingUsers.Include(c => c.Contact)
                                                        .Where(f => f.MarketingUserGuid == model.MarketingUserGuid
                                                                      && f.MasterCompanyId == this.MasterCompanyId
                                                                      && f.IsDeleted == false).FirstOrDefault();
                if (entity != null)
                {
                    // CopyToEntity writes the model's contact onto the tracked contact entity, so
                    // SaveChanges updates the existing contact row.
                    model.Contact.CopyToEntity(entity.Contact);
                    entity.Contact.UpdatedById = this.UserId;
                    DbContext.SaveChanges();
                }
            }
            else    // Save(Add) scenario
            {
                // The contact is saved first so that its generated ContactId exists when the
                // marketing user row is built.
                ContactEntity contactEntity = model.Contact.CopyToEntity<ContactEntity>();
                contactEntity.CreatedById = this.UserId;

                DbContext.Contacts.Add(contactEntity);
                this.DbContext.SaveChanges();

                entity = new MarketingUserEntity();
                entity.MarketingUserGuid = Guid.NewGuid();
                // The division guid is turned into its numeric id, and the new row gets a fresh
                // MarketingUserGuid and the tenant id.
                entity.DivisionId = this.GetDivisionId(divisionGuid);
                entity.MasterCompanyId = MasterCompanyId;
                entity.ContactId = contactEntity.ContactId;

                this.DbContext.MarketingUsers.Add(entity);
                DbContext.SaveChanges();
            }

            // A model without a guid on entry is treated as created: the new guid is copied back
            // and logged with the email address.
            if (model.MarketingUserGuid.HasValue == false)
            {
                model.MarketingUserGuid = entity.MarketingUserGuid;
                this.Logger.SaveLog(LogTypes.MarketingUserCreated, "Marketing user created, Email Id: " + model.Contact.EmailAddress, model, model.MarketingUserGuid, DTable.MarketingUsers);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.MarketingUserUpdated, "Marketing user updated, Email Id: " + model.Contact.EmailAddress, model, model.MarketingUserGuid, DTable.MarketingUsers);
            }

            return model;
        }

        public bool DeleteMarketingUser(Guid marketingUserGuid)
        {
            try
            {
                var entity = this.DbContext.MarketingUsers.Include(c => c.Contact)
                                                            .Where(f => f.MarketingUserGuid == marketingUserGuid
                                                                            && f.MasterCompanyId == this.MasterCompanyId
                                                                            && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;
                    // The contact is flagged along with the marketing user, and both are committed
                    // in one save.
                    entity.Contact.IsDeleted = true;
                    entity.Contact.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    // The email is placed in the message as it is stored on the contact.
                    this.Logger.SaveLog(LogTypes.MarketingUserDeleted, "Marketing user deleted, Email Id: " + entity.Contact.EmailAddress, entity.MarketingUserGuid, DTable.MarketingUsers);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<Client> GetClients()
        {
            try
            {
                List<Client> clients = new List<Client>();
                // Company, Address and LimitCurrency are included because the loop reads all
                // three, each only when present.
                var entities = this.DbContext.Clients.Include(c => c.Company)
                                                    .Include(c => c.Address)
                                                    .Include(c => c.LimitCurrency)
                                                    .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (ClientEntity entity in entities)
                    {
                        var model = new Client();
                        model.ClientGuid = entity.ClientGuid;
                        model.ClientType = entity.ClientType;
                        model.ClientName = Encryption.Decrypt(entity.ClientName);
                        model.ClientCode = Encryption.Decrypt(entity.ClientCode);
                        // LimitAssigned is stored encrypted and is decrypted back to a nullable
                        // decimal.
                        model.LimitAssigned = Encryption.Decrypt<decimal?>(entity.LimitAssigned);

                        if (entity.LimitCurrency != null)
                        {
                            model.LimitCurrency = this.ToView(entity.LimitCurrency);
                        }

                        if (entity.Company != null)
                        {
                            model.Company = new Company();
                            model.Company.CompanyGuid = entity.Company.CompanyGuid;
                            model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                        }

                        if (entity.Address != null)
                        {
                            model.Address = this.commonBO.EntityToView(entity.Address);
                            if (entity.Address.CountryId.HasValue)
                            {
                                // The country comes from a separate GenericBO lookup for each
                                // client whose address has a CountryId, so a long list issues one
                                // lookup per such client.
                                model.Address.Country = this.iGeneric.GetCountryById(entity.Address.CountryId.Value);
                            }
                        }
                        clients.Add(model);
                    }
                }
                return clients;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Client GetClientById(Guid clientGuid)
        {
            var entity = this.DbContext.Clients.Include(c => c.Company)
                                                .Include(c => c.Address)
                                                .Include(c => c.LimitCurrency)
                                                .Where(f => f.ClientGuid == clientGuid
                                                            && f.MasterCompanyId == this.MasterCompanyId
                                                            && f.IsDeleted == false).FirstOrDefault();
            if (entity != null)
            {
                var model = new Client();
                model.ClientGuid = entity.ClientGuid;
                model.ClientType = entity.ClientType;
                model.ClientName = Encryption.Decrypt(entity.ClientName);
                model.ClientCode = Encryption.Decrypt(entity.ClientCode);
                model.LimitAssigned = Encryption.Decrypt<decimal?>(entity.LimitAssigned);

                if (entity.LimitCurrency != null)
                {
                    model.LimitCurrency = this.ToView(entity.LimitCurrency);
                }

                // The single-client view also carries the decrypted Remarks, which the list leaves
                // out.
                model.Remarks = Encryption.Decrypt(entity.Remarks);

                // Billing currencies are returned as plain currency ids read from the
                // ClientCurrencies link rows.
                model.BillingCurrencies = this.DbContext.ClientCurrencies.Where(f => f.ClientId == entity.ClientId)
                                                                          .Select(s => s.CurrencyId).ToList();

                if (entity.Company != null)
                {
                    model.Company = new Company();
                    model.Company.CompanyGuid = entity.Company.CompanyGuid;
                    model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                }

                if (entity.Address != null)
                {
                    model.Address = this.commonBO.EntityToView(entity.Address);
                    if (entity.Address.CountryId.HasValue)
                    {
                        model.Address.Country = this.iGeneric.GetCountryById(entity.Address.CountryId.Value);
                    }
                }
                return model;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a client together with its address and billing-currency links. Name and
        /// code must be valid strings, remarks are checked only when given, and the address goes
        /// through ValidateModel, so a bad value throws before anything is read or written.
        /// </summary>
        public Client SaveClient(Client model)
        {
            ClientEntity entity;

            if (Validations.IsValidString(model.ClientName) == false)
            {
                throw new Exception(this.InvalidValue("Client Name"));
            }

            if (Validations.IsValidString(model.ClientCode) == false)
            {
                throw new Exception(this.InvalidValue("Client Code"));
            }

            if (string.IsNullOrEmpty(model.Remarks) == false &&
                Validations.IsValidString(model.Remarks) == false)
            {
                throw new Exception(this.InvalidValue("Remarks"));
            }

            ValidateModel(model.Address);

            // For an update the client must be a live client of this tenant; when none matches, no
            // change is made and the method still logs and returns the model.
            if (model.ClientGuid.HasValue)    // Update scenario
            {
                entity = this.DbContext.Clients.Include(c => c.Address)
                                                .Where(f => f.ClientGuid == model.ClientGuid
                                                            && f.MasterCompanyId == this.MasterCompanyId
                                                            && f.IsDeleted == false).FirstOrDefault();
                if (entity != null)
                {
                    entity.ClientType = model.ClientType;
                    entity.ClientName = Encryption.Encrypt(model.ClientName);
                    entity.ClientCode = Encryption.Encrypt(model.ClientCode);
                    entity.LimitAssigned = Encryption.Encrypt(model.LimitAssigned);
                    // The limit currency and company are changed only when the model carries them;
                    // leaving either out keeps the stored value instead of clearing it.
                    if (model.LimitCurrency != null)
                    {
                        entity.LimitCurrencyId = model.LimitCurrency.CurrencyId;
                    }
                    entity.Remarks = Encryption.Encrypt(model.Remarks);
                    entity.UpdatedById = this.UserId;

                    if (model.Company != null)
                    {
                        entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
                    }

                    // The existing address entity is updated in place rather than replaced, so the
                    // client keeps its AddressId.
                    entity.Address = this.commonBO.ViewToEntity(model.Address, entity.Address);
                    entity.Address.UpdatedById = this.UserId;

                    // Client and address changes are committed before the billing-currency links
                    // are compared and changed.
                    this.DbContext.SaveChanges();

                    // A null BillingCurrencies list leaves the links untouched, while an empty
                    // list removes all of them through the removal loop below.
                    if (model.BillingCurrencies != null)
                    {
                        List<ClientCurrencyEntity> currencyEntities = this.DbContext.ClientCurrencies.Where(f=>f.ClientId==entity.ClientId).ToList();

                        foreach (int currencyId in model.BillingCurrencies)
                        {
                            // Ids already linked are skipped and new ones added, so sending the
                            // same set again makes no change. Example: linked {1, 2} and sent {2,
                            // 3} add 3 and remove 1.
                            if (currencyEntities.Exists(f => f.CurrencyId == currencyId) == false)
                            {
                                ClientCurrencyEntity currencyEntity = new ClientCurrencyEntity();
                                currencyEntity.ClientId = entity.ClientId;
                                currencyEntity.CurrencyId = currencyId;
                                DbContext.ClientCurrencies.Add(currencyEntity);
                            }
                        }

                        foreach (ClientCurrencyEntity currencyEntity in currencyEntities)
                        {
                            if (model.BillingCurrencies.Exists(f=> f== currencyEntity.CurrencyId)==false)
                            {
                                // Links for currencies no longer listed are removed outright.
                                DbContext.ClientCurrencies.Remove(currencyEntity);
                            }
                        }
                    }
                    // The link changes are committed by a separate call after the client row has
                    // been saved.
                    DbContext.SaveChangesWithoutBase();
                }
            }
            else    // Save scenario
            {
                // For a new client the address is saved first so that its generated AddressId can
                // be set on the client.
                AddressEntity addressEntity = this.commonBO.ViewToEntity(model.Address);
                addressEntity.CreatedById = this.UserId;
                DbContext.Addresses.Add(addressEntity);
                this.DbContext.SaveChanges();

                // The client gets a fresh ClientGuid, the tenant id and encrypted name, code,
                // limit and remarks before it is added.
                entity = new ClientEntity();
                entity.ClientGuid = Guid.NewGuid();
                entity.ClientType = model.ClientType;
                entity.MasterCompanyId = MasterCompanyId;
                entity.ClientName = Encryption.Encrypt(model.ClientName);
                entity.ClientCode = Encryption.Encrypt(model.ClientCode);
                entity.LimitAssigned = Encryption.Encrypt(model.LimitAssigned);

                if (model.LimitCurrency != null)
                {
                    entity.LimitCurrencyId = model.LimitCurrency.CurrencyId;
                }
                entity.Remarks = Encryption.Encrypt(model.Remarks);
                entity.CreatedById = this.UserId;

                if (model.Company != null)
                {
                    entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
                }

                entity.AddressId = addressEntity.AddressId;
                DbContext.Clients.Add(entity);
                // The client is saved before its links are built so that its generated ClientId
                // exists.
                DbContext.SaveChanges();

                // Each listed currency id becomes a link row; no existing links are checked here,
                // since the client is new.
                if (model.BillingCurrencies != null)
                {
                    foreach (int currencyId in model.BillingCurrencies)
                    {
                        ClientCurrencyEntity currencyEntity = new ClientCurrencyEntity();
                        currencyEntity.ClientId = entity.ClientId;
                        currencyEntity.CurrencyId = currencyId;
                        DbContext.ClientCurrencies.Add(currencyEntity);
                    }
                }
                DbContext.SaveChangesWithoutBase();
            }

            // A model without a guid on entry is treated as created: the new guid is copied back
            // and the log is keyed by it.
            if (model.ClientGuid.HasValue == false)
            {
                model.ClientGuid = entity.ClientGuid;
                this.Logger.SaveLog(LogTypes.ClientCreated, "Client created, Client Name: " + model.ClientName, model, model.ClientGuid, DTable.Clients);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.ClientUpdated, "Client updated, Client Name: " + model.ClientName, model, model.ClientGuid, DTable.Clients);
            }

            return model;
        }

        public bool DeleteClient(Guid clientGuid)
        {
            try
            {
                ClientEntity entity = this.DbContext.Clients.Include(c => c.Address)
                                                                .Where(f => f.ClientGuid == clientGuid
                                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                                && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;
                    // The client's address is flagged along with the client and both are committed
                    // together; contacts and billing links stay as they are.
                    entity.Address.IsDeleted = true;
                    entity.Address.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    this.Logger.SaveLog(LogTypes.ClientDeleted, "Client deleted, Client Name: " + Encryption.Decrypt(entity.ClientName), clientGuid, DTable.Clients);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<Contact> GetClientContacts(Guid clientGuid)
        {
            try
            {
                List<Contact> contacts = new List<Contact>();
                // Contacts are scoped through their client, which carries the tenant.
                var items = from cc in this.DbContext.ClientContacts
                            join cl in this.DbContext.Clients
                            on cc.ClientId equals cl.ClientId
                            join ct in this.DbContext.Contacts
                            on cc.ContactId equals ct.ContactId
                            where cl.ClientGuid == clientGuid
                                    && cl.MasterCompanyId == this.MasterCompanyId
                                    && cl.IsDeleted == false
                                    && ct.IsDeleted == false
                            select ct;
                var entities = items.ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (ContactEntity entity in entities)
                    {
                        // Each contact goes through the common EntityToView. Contacts of a deleted
                        // client are not returned, because the query requires a live client.
                        contacts.Add(this.commonBO.EntityToView(entity));
                    }
                }
                return contacts;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Contact GetClientContactById(Guid contactGuid)
        {
            try
            {
                // The contact must be linked to a live client of this tenant; a contact whose
                // client is flagged deleted gives null.
                var items = from cc in this.DbContext.ClientContacts
                            join cl in this.DbContext.Clients
                            on cc.ClientId equals cl.ClientId
                            join ct in this.DbContext.Contacts
                            on cc.ContactId equals ct.ContactId
                            where ct.ContactGuid == contactGuid
                                    && cl.MasterCompanyId == this.MasterCompanyId
                                    && cl.IsDeleted == false
                                    && ct.IsDeleted == false
                            select ct;
                var entity = items.FirstOrDefault();

                if (entity != null)
                {
                    return this.commonBO.EntityToView(entity);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a contact of a client, following the same pattern as SaveCompanyAddress,
        /// with ClientContacts as the link table.
        /// </summary>
        public Contact SaveClientContact(Guid clientGuid, Contact model)
        {
            ValidateModel(model);

            ContactEntity entity;
            // For an update the contact must be linked to the given client, which must be live and
            // belong to this tenant.
            if (model.ContactGuid.HasValue)    // Update scenario
            {
                var items = from cc in this.DbContext.ClientContacts
                            join cl in this.DbContext.Clients
                            on cc.ClientId equals cl.ClientId
                            join ct in this.DbContext.Contacts
                            on cc.ContactId equals ct.ContactId
                            where cl.ClientGuid == clientGuid
                                    && cl.MasterCompanyId == this.MasterCompanyId
                                    && cl.IsDeleted == false
                                    && ct.ContactGuid == model.ContactGuid
                                    && ct.IsDeleted == false
                            select ct;
                entity = items.FirstOrDefault();

                if (entity != null)
                {
                    // The model is copied onto the tracked contact, so SaveChanges updates the
                    // existing row.
                    entity = this.commonBO.ViewToEntity(model, entity);
                    entity.UpdatedById = this.UserId;
                    DbContext.SaveChanges();
                }
            }
            else    // Save(Add) scenario
            {
                // The contact is saved first so that its generated ContactId exists for the link.
                entity = this.commonBO.ViewToEntity(model);
                entity.CreatedById = this.UserId;
                DbContext.Contacts.Add(entity);
                DbContext.SaveChanges();

                ClientContactEntity clientContact = new ClientContactEntity();
                // The contact is saved first so that its ContactId exists, then the client guid is
                // resolved and the link is saved in a second SaveChanges.
                clientContact.ClientId = GetClientId(clientGuid);
                clientContact.ContactId = entity.ContactId;
                DbContext.ClientContacts.Add(clientContact);
                DbContext.SaveChanges();
            }

            // A model without a guid on entry gets the new contact's guid back, and both log
            // entries are keyed by the client guid.
            if (model.ContactGuid.HasValue == false)
            {
                model.ContactGuid = entity.ContactGuid;
                this.Logger.SaveLog(LogTypes.Created, "Client contact created, Email Id: " + model.EmailAddress, model, clientGuid, DTable.Clients);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.Updated, "Client contact updated, Email Id: " + model.EmailAddress, model, clientGuid, DTable.Clients);
            }

            return model;
        }

        public bool DeleteClientContact(Guid contactGuid)
        {
            try
            {
                // The client is selected with the contact so its guid can key the log entry.
                var items = from cc in this.DbContext.ClientContacts
                            join cl in this.DbContext.Clients
                            on cc.ClientId equals cl.ClientId
                            join ct in this.DbContext.Contacts
                            on cc.ContactId equals ct.ContactId
                            where ct.ContactGuid == contactGuid
                                    && cl.MasterCompanyId == this.MasterCompanyId
                                    && cl.IsDeleted == false
                                    && ct.IsDeleted == false
                            select new { Contact = ct, Client = cl };
                var item = items.FirstOrDefault();

                if (item != null)
                {
                    // Only the contact is flagged; the ClientContacts link row stays.
                    item.Contact.IsDeleted = true;
                    item.Contact.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    this.Logger.SaveLog(LogTypes.Deleted, "Client contact deleted, Email Id: " + Encryption.Decrypt(item.Contact.EmailAddress), item.Client.ClientGuid, DTable.Clients);
                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<Product> GetProducts()
        {
            try
            {
                List<Product> products = new List<Product>();
                // Company and Brand are included for the mapping; the company view then gets only
                // its guid and decrypted name.
                var entities = this.DbContext.Products.Include(c => c.Company)
                                                        .Include(b => b.Brand)
                                                        .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                        && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (ProductEntity entity in entities)
                    {
                        var model = this.commonBO.EntityToView(entity);
                        if (entity.Company != null)
                        {
                            model.Company = new Company();
                            model.Company.CompanyGuid = entity.Company.CompanyGuid;
                            model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                        }
                        products.Add(model);
                    }
                }
                return products;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Same mapping as GetProducts for a single live product of this tenant, or null when none
        /// matches.
        /// </summary>
        public Product GetProductById(Guid productGuid)
        {
            var entity = this.DbContext.Products.Include(c => c.Company)
                                                    .Include(c => c.Brand)
                                                    .Where(f => f.ProductGuid == productGuid
                                                                    && f.MasterCompanyId == this.MasterCompanyId
                                                                        && f.IsDeleted == false).FirstOrDefault();
            if (entity != null)
            {
                var model = this.commonBO.EntityToView(entity);
                if (entity.Company != null)
                {
                    model.Company = new Company();
                    model.Company.CompanyGuid = entity.Company.CompanyGuid;
                    model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                }
                return model;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a product. A brand with a guid and a valid ProductCode are required, and
        /// the other text fields are checked only when given, so every check runs before any
        /// database access.
        /// </summary>
        public Product SaveProduct(Product model)
        {
            ProductEntity entity;

            if (model.Brand == null || model.Brand.BrandGuid.HasValue == false)
            {
                throw new Exception(this.MissingValue("Brand"));
            }

            if (Validations.IsValidString(model.ProductCode) == false)
            {
                throw new Exception(this.InvalidValue("ProductCode"));
            }

            // Each optional field is validated only when it is not null or empty, so an empty
            // value passes and an invalid non-empty one throws.
            if (string.IsNullOrEmpty(model.ProductName) == false &&
                Validations.IsValidString(model.ProductName) == false)
            {
                throw new Exception(this.InvalidValue("Product Name"));
            }

            if (string.IsNullOrEmpty(model.SubProductName) == false &&
                Validations.IsValidString(model.SubProductName) == false)
            {
                throw new Exception(this.InvalidValue("Sub Product Name"));
            }

            if (string.IsNullOrEmpty(model.ProductSerialNo) == false &&
                Validations.IsValidString(model.ProductSerialNo) == false)
            {
                throw new Exception(this.InvalidValue("Product Serial No"));
            }

            if (string.IsNullOrEmpty(model.TradeMarkRegistration) == false &&
                Validations.IsValidString(model.TradeMarkRegistration) == false)
            {
                throw new Exception(this.InvalidValue("Trade Mark Registration"));
            }

            if (string.IsNullOrEmpty(model.ITHCode) == false &&
                Validations.IsValidString(model.ITHCode) == false)
            {
                throw new Exception(this.InvalidValue("ITH Code"));
            }

            if (string.IsNullOrEmpty(model.HSCode) == false &&
                Validations.IsValidString(model.HSCode) == false)
            {
                throw new Exception(this.InvalidValue("HS Code"));
            }

            if (string.IsNullOrEmpty(model.Remarks) == false &&
                Validations.IsValidString(model.Remarks) == false)
            {
                throw new Exception(this.InvalidValue("Remarks"));
            }

            // For an update the product must be a live product of this tenant.
            if (model.ProductGuid.HasValue)    // Update scenario
            {
                entity = this.DbContext.Products.Where(f => f.ProductGuid == model.ProductGuid
                                                          && f.MasterCompanyId == this.MasterCompanyId
                                                          && f.IsDeleted == false).FirstOrDefault();
                if (entity != null)
                {
                    entity = this.commonBO.ViewToEntity(model, entity);
                    entity.UpdatedById = this.UserId;
                }
                else
                {
                    // A missing product throws ExceptionEx here, where SaveCompanyDivision or
                    // SaveClient would just leave the row unchanged.
                    throw new ExceptionEx("Product does not exist!");
                }
            }
            else    // Save scenario
            {
                // A new product gets the tenant id and creator, and ViewToEntity builds the rest.
                entity = this.commonBO.ViewToEntity(model);
                entity.MasterCompanyId = MasterCompanyId;
                entity.CreatedById = this.UserId;
                DbContext.Products.Add(entity);
            }

            // The company is set only when the model carries one; otherwise the stored company
            // stays.
            if (model.Company != null)
            {
                entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
            }

            // Brand cannot be null here because of the first check, so the brand guid is always
            // resolved and written.
            if (model.Brand != null)
            {
                entity.BrandId = GetBrandId(model.Brand.BrandGuid);
            }
            // A single SaveChanges commits the add or the update together with the company and
            // brand ids.
            DbContext.SaveChanges();
            
            if (model.ProductGuid.HasValue == false)
            {
                model.ProductGuid = entity.ProductGuid;
                this.Logger.SaveLog(LogTypes.ProductCreated, "Product created, Product Name: " + model.ProductName, model, model.ProductGuid, DTable.Products);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.ProductUpdated, "Product updated, Product Name: " + model.ProductName, model, model.ProductGuid, DTable.Products);
            }

            return model;
        }

        public bool DeleteProduct(Guid productGuid)
        {
            try
            {
                ProductEntity entity = this.DbContext.Products.Where(f => f.ProductGuid == productGuid
                                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                                && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    // The stored product name is encrypted, so it is decrypted for the log
                    // message.
                    this.Logger.SaveLog(LogTypes.ProductDeleted, "Product deleted, Product Name: " + Encryption.Decrypt(entity.ProductName), productGuid, DTable.Products);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<Bank> GetBanks()
        {
            try
            {
                List<Bank> banks = new List<Bank>();
                // Company and Address are included for the mapping. Unlike GetBankById, the list
                // does not look up countries.
                var entities = this.DbContext.Banks.Include(c => c.Company)
                                                    .Include(c => c.Address)
                                                        .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                        && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (BankEntity entity in entities)
                    {
                        var model = this.commonBO.EntityToView(entity);
                        if (entity.Company != null)
                        {
                            model.Company = new Company();
                            model.Company.CompanyGuid = entity.Company.CompanyGuid;
                            model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                        }
                        banks.Add(model);
                    }
                }
                return banks;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Bank GetBankById(Guid bankGuid)
        {
            var entity = this.DbContext.Banks.Include(c => c.Company)
                                                .Include(c => c.Address)
                                                .Where(f => f.BankGuid == bankGuid
                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                && f.IsDeleted == false).FirstOrDefault();
            if (entity != null)
            {
                var model = this.commonBO.EntityToView(entity);
                if (entity.Company != null)
                {
                    model.Company = new Company();
                    model.Company.CompanyGuid = entity.Company.CompanyGuid;
                    model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                }

                // The country is filled only when both the mapped and the stored address exist and
                // the stored one has a CountryId.
                if (model.Address != null && entity.Address != null)
                {
                    if (entity.Address.CountryId.HasValue)
                    {
                        model.Address.Country = iGeneric.GetCountryById(entity.Address.CountryId.Value);
                    }
                }
                return model;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a bank with its address. Bank name, account number, branch code and
        /// account type are required; branch manager, RM, treasury desk, HS code and remarks are
        /// checked only when given.
        /// </summary>
        public Bank SaveBank(Bank model)
        {
            BankEntity entity;

            if (Validations.IsValidString(model.BankName) == false)
            {
                throw new Exception(this.InvalidValue("Bank Name"));
            }

            if (Validations.IsValidString(model.AccountNo) == false)
            {
                throw new Exception(this.InvalidValue("Account No"));
            }

            if (Validations.IsValidString(model.BranchCode) == false)
            {
                throw new Exception(this.InvalidValue("Branch Code"));
            }

            if (Validations.IsValidString(model.AccountType) == false)
            {
                throw new Exception(this.InvalidValue("Account Type"));
            }

            if (string.IsNullOrEmpty(model.BranchManager) == false &&
                Validations.IsValidString(model.BranchManager) == false)
            {
                throw new Exception(this.InvalidValue("Branch Manager"));
            }

            if (string.IsNullOrEmpty(model.RM) == false &&
                Validations.IsValidString(model.RM) == false)
            {
                throw new Exception(this.InvalidValue("RM"));
            }

            if (string.IsNullOrEmpty(model.TreasuryDesk) == false &&
                Validations.IsValidString(model.TreasuryDesk) == false)
            {
                throw new Exception(this.InvalidValue("Treasury Desk"));
            }

            if (string.IsNullOrEmpty(model.HSCode) == false &&
                Validations.IsValidString(model.HSCode) == false)
            {
                throw new Exception(this.InvalidValue("HS Code"));
            }

            if (string.IsNullOrEmpty(model.Remarks) == false &&
                Validations.IsValidString(model.Remarks) == false)
            {
                throw new Exception(this.InvalidValue("Remarks"));
            }

            // For an update the bank must be a live bank of this tenant; when none matches, no
            // change is made and the method still logs and returns the model.
            if (model.BankGuid.HasValue)    // Update scenario
            {
                entity = this.DbContext.Banks.Include(c => c.Address)
                                                .Where(f => f.BankGuid == model.BankGuid
                                                              && f.MasterCompanyId == this.MasterCompanyId
                                                              && f.IsDeleted == false).FirstOrDefault();
                if (entity != null)
                {
                    entity = this.commonBO.ViewToEntity(model, entity);
                    entity.UpdatedById = this.UserId;

                    // The existing address entity is updated in place, so the bank keeps its
                    // AddressId.
                    entity.Address = this.commonBO.ViewToEntity(model.Address, entity.Address);
                    entity.Address.UpdatedById = this.UserId;

                    if (model.Company != null)
                    {
                        entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
                    }

                    DbContext.SaveChanges();
                }
            }
            else    // Save scenario
            {
                // A new bank's address is saved first so that its generated AddressId can be set
                // on the bank.
                AddressEntity addressEntity = this.commonBO.ViewToEntity(model.Address);
                addressEntity.CreatedById = this.UserId;
                DbContext.Addresses.Add(addressEntity);
                this.DbContext.SaveChanges();

                // ViewToEntity builds the bank, and the tenant, address id, creator and optional
                // company are set before the second save.
                entity = this.commonBO.ViewToEntity(model);
                entity.MasterCompanyId = MasterCompanyId;
                entity.AddressId = addressEntity.AddressId;
                entity.CreatedById = this.UserId;

                if (model.Company != null)
                {
                    entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
                }

                DbContext.Banks.Add(entity);
                DbContext.SaveChanges();
            }

            if (model.BankGuid.HasValue == false)
            {
                model.BankGuid = entity.BankGuid;
                this.Logger.SaveLog(LogTypes.BankCreated, "Bank created, Bank Name: " + model.BankName, model, model.BankGuid, DTable.Banks);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.BankUpdated, "Bank updated, Bank Name: " + model.BankName, model, model.BankGuid, DTable.Banks);
            }

            return model;
        }

        public bool DeleteBank(Guid bankGuid)
        {
            try
            {
                BankEntity entity = this.DbContext.Banks.Include(c => c.Address)
                                                                .Where(f => f.BankGuid == bankGuid
                                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                                && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;
                    // The bank's address is flagged along with the bank in the same save.
                    entity.Address.IsDeleted = true;
                    entity.Address.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    this.Logger.SaveLog(LogTypes.BankDeleted, "Bank deleted, Bank Name: " + Encryption.Decrypt(entity.BankName), bankGuid, DTable.Banks);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<Vessel> GetVessels()
        {
            try
            {
                List<Vessel> vessels = new List<Vessel>();
                // Company is included so each vessel view can carry the company's guid and
                // decrypted name.
                var entities = this.DbContext.Vessels.Include(c => c.Company)
                                                        .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                        && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (VesselEntity entity in entities)
                    {
                        var model = this.commonBO.EntityToView(entity);
                        if (entity.Company != null)
                        {
                            model.Company = new Company();
                            model.Company.CompanyGuid = entity.Company.CompanyGuid;
                            model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                        }
                        vessels.Add(model);
                    }
                }
                return vessels;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Vessel GetVesselById(Guid vesselGuid)
        {
            // A live vessel of this tenant is returned with its company guid and decrypted name,
            // or null when none matches.
            var entity = this.DbContext.Vessels.Include(c => c.Company)
                                                    .Where(f => f.VesselGuid == vesselGuid
                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                && f.IsDeleted == false).FirstOrDefault();
            if (entity != null)
            {
                var model = this.commonBO.EntityToView(entity);
                if (entity.Company != null)
                {
                    model.Company = new Company();
                    model.Company.CompanyGuid = entity.Company.CompanyGuid;
                    model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                }

                return model;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a vessel. The name is required and code and remarks are checked only
        /// when given. A missing vessel on update throws ExceptionEx.
        /// </summary>
        public Vessel SaveVessel(Vessel model)
        {
            VesselEntity entity;

            if (Validations.IsValidString(model.VesselName) == false)
            {
                throw new Exception(this.InvalidValue("Vessel Name"));
            }

            if (string.IsNullOrEmpty(model.VesselCode) == false &&
                Validations.IsValidString(model.VesselCode) == false)
            {
                throw new Exception(this.InvalidValue("Vessel Code"));
            }

            if (string.IsNullOrEmpty(model.Remarks) == false &&
                Validations.IsValidString(model.Remarks) == false)
            {
                throw new Exception(this.InvalidValue("Remarks"));
            }

            if (model.VesselGuid.HasValue)    // Update scenario
            {
                entity = this.DbContext.Vessels.Where(f => f.VesselGuid == model.VesselGuid
                                                              && f.MasterCompanyId == this.MasterCompanyId
                                                              && f.IsDeleted == false).FirstOrDefault();
                if (entity != null)
                {
                    entity = this.commonBO.ViewToEntity(model, entity);
                    entity.UpdatedById = this.UserId;
                }
                else
                {
                    throw new ExceptionEx("Vessel does not exist!");
                }
            }
            else    // Save scenario
            {
                entity = this.commonBO.ViewToEntity(model);
                entity.MasterCompanyId = MasterCompanyId;
                entity.CreatedById = this.UserId;
                DbContext.Vessels.Add(entity);
            }

            // The company is set only when given, so an update without a company keeps the stored
            // one.
            if (model.Company != null)
            {
                entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
            }

            // Name, code and remarks are written encrypted after the mapping in both branches, so
            // whatever ViewToEntity put in these fields is overwritten.
            entity.VesselName = Encryption.Encrypt(model.VesselName);
            entity.VesselCode = Encryption.Encrypt(model.VesselCode);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            // One SaveChanges commits either the new vessel or the update.
            DbContext.SaveChanges();

            if (model.VesselGuid.HasValue == false)
            {
                model.VesselGuid = entity.VesselGuid;
                this.Logger.SaveLog(LogTypes.VesselCreated, "Vessel created, Vessel Name: " + model.VesselName, model, model.VesselGuid, DTable.Vessels);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.VesselUpdated, "Vessel updated, Vessel Name: " + model.VesselName, model, model.VesselGuid, DTable.Vessels);
            }

            return model;
        }

        public bool DeleteVessel(Guid vesselGuid)
        {
            try
            {
                VesselEntity entity = this.DbContext.Vessels.Where(f => f.VesselGuid == vesselGuid
                                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                                && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;
                    this.DbContext.SaveChanges();

                    // The stored vessel name is encrypted, so it is decrypted for the log message.
                    this.Logger.SaveLog(LogTypes.Deleted, "Vessel deleted, Vessel Name: " + Encryption.Decrypt(entity.VesselName), vesselGuid, DTable.Vessels);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        public List<Brand> GetBrands()
        {
            try
            {
                List<Brand> brands = new List<Brand>();
                // Company is included so each brand view can carry the company's guid and
                // decrypted name.
                var entities = this.DbContext.Brands.Include(c => c.Company)
                                                        .Where(f => f.MasterCompanyId == this.MasterCompanyId
                                                                        && f.IsDeleted == false).ToList();

                if (entities != null && entities.Count > 0)
                {
                    foreach (BrandEntity entity in entities)
                    {
                        var model = this.commonBO.EntityToView(entity);
                        if (entity.Company != null)
                        {
                            model.Company = new Company();
                            model.Company.CompanyGuid = entity.Company.CompanyGuid;
                            model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                        }
                        brands.Add(model);
                    }
                }
                return brands;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public Brand GetBrandById(Guid brandGuid)
        {
            // A live brand of this tenant is returned with its company guid and decrypted name, or
            // null when none matches.
            var entity = this.DbContext.Brands.Include(c => c.Company)
                                                    .Where(f => f.BrandGuid == brandGuid
                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                && f.IsDeleted == false).FirstOrDefault();
            if (entity != null)
            {
                var model = this.commonBO.EntityToView(entity);
                if (entity.Company != null)
                {
                    model.Company = new Company();
                    model.Company.CompanyGuid = entity.Company.CompanyGuid;
                    model.Company.CompanyName = Encryption.Decrypt(entity.Company.CompanyName);
                }

                return model;
            }

            return null;
        }

        /// <summary>
        /// Adds or updates a brand in the same way as SaveVessel: the name is required, code and
        /// remarks are checked only when given, and a missing brand on update throws ExceptionEx.
        /// </summary>
        public Brand SaveBrand(Brand model)
        {
            BrandEntity entity;

            if (Validations.IsValidString(model.BrandName) == false)
            {
                throw new Exception(this.InvalidValue("Brand Name"));
            }

            if (string.IsNullOrEmpty(model.BrandCode) == false &&
                Validations.IsValidString(model.BrandCode) == false)
            {
                throw new Exception(this.InvalidValue("Brand Code"));
            }

            if (string.IsNullOrEmpty(model.Remarks) == false &&
                Validations.IsValidString(model.Remarks) == false)
            {
                throw new Exception(this.InvalidValue("Remarks"));
            }

            if (model.BrandGuid.HasValue)    // Update scenario
            {
                entity = this.DbContext.Brands.Where(f => f.BrandGuid == model.BrandGuid
                                                              && f.MasterCompanyId == this.MasterCompanyId
                                                              && f.IsDeleted == false).FirstOrDefault();
                if (entity != null)
                {
                    entity = this.commonBO.ViewToEntity(model, entity);
                    entity.UpdatedById = this.UserId;
                }
                else
                {
                    throw new ExceptionEx("Brand does not exist!");
                }
            }
            else    // Save scenario
            {
                entity = this.commonBO.ViewToEntity(model);
                entity.MasterCompanyId = MasterCompanyId;
                entity.CreatedById = this.UserId;
                DbContext.Brands.Add(entity);
            }

            if (model.Company != null)
            {
                entity.CompanyId = GetCompanyId(model.Company.CompanyGuid);
            }

            // Name, code and remarks are written encrypted after the mapping, overwriting what
            // ViewToEntity set, on add and update alike.
            entity.BrandName = Encryption.Encrypt(model.BrandName);
            entity.BrandCode = Encryption.Encrypt(model.BrandCode);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            DbContext.SaveChanges();

            if (model.BrandGuid.HasValue == false)
            {
                model.BrandGuid = entity.BrandGuid;
                this.Logger.SaveLog(LogTypes.BrandCreated, "Brand created, Brand Name: " + model.BrandName, model, model.BrandGuid, DTable.Brands);
            }
            else
            {
                this.Logger.SaveLog(LogTypes.Updated, "Brand updated, Brand Name: " + model.BrandName, model, model.BrandGuid, DTable.Brands);
            }

            return model;
        }

        public bool DeleteBrand(Guid brandGuid)
        {
            try
            {
                // Products are included so the brand's products can be flagged in the same delete.
                BrandEntity entity = this.DbContext.Brands.Include(b=>b.Products)
                                                            .Where(f => f.BrandGuid == brandGuid
                                                                                && f.MasterCompanyId == this.MasterCompanyId
                                                                                && f.IsDeleted == false).FirstOrDefault();

                if (entity != null)
                {
                    entity.IsDeleted = true;
                    entity.UpdatedById = this.UserId;

                    // Every product of the brand is flagged, whatever its own deleted state, and
                    // all are committed with the brand in one SaveChanges.
                    if (entity.Products != null && entity.Products.Count > 0)
                    {
                        // Also mark products as deleted
                        foreach (ProductEntity productEntity in entity.Products)
                        {
                            productEntity.IsDeleted = true;
                            productEntity.UpdatedById = this.UserId;
                        }
                    }

                    this.DbContext.SaveChanges();

                    this.Logger.SaveLog(LogTypes.Deleted, "Brand deleted, Branc Name: " + Encryption.Decrypt(entity.BrandName), brandGuid, DTable.Brands);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return false;
        }

        /// <summary>
        /// Returns one page of audit log entries for a DataTables-style grid, filtered by log
        /// types, date range and search text. Callers other than a super admin see only their own
        /// tenant's logs and never the JSON or HTML payloads.
        /// </summary>
        public async Task<DataTableResponse<Log>> GetLogs(LogRequest request)
        {
            try
            {
                DataTableResponse<Log> response = new DataTableResponse<Log>();
                List<Log> logs = new List<Log>();

                // LogTypes arrives as a comma-separated list of enum numbers. An empty or absent
                // list leaves logTypes empty, so the Contains filter matches no row and the page
                // is empty.
                List<LogTypes> logTypes = new List<LogTypes>();
                if (string.IsNullOrEmpty(request.LogTypes) == false)
                {
                    foreach (string item in request.LogTypes.Split(',').ToList())
                    {
                        // Each item goes through Convert.ToInt32, so an item that is not a number
                        // throws FormatException. A number outside the enum is cast anyway and
                        // then dropped by the IsDefined check, so "3,999" keeps only 3 when 999 is
                        // not defined.
                        var logType = (LogTypes)Convert.ToInt32(item);

                        if (Enum.IsDefined(typeof(LogTypes), logType))
                        {
                            logTypes.Add(logType);
                        }
                    }
                }

                // The date bounds are inclusive and each applies only when set. A super admin sees
                // logs of every tenant; anyone else only rows with their MasterCompanyGuid.
                var items = this.AuthContext.Logs.Include(u => u.User)
                                                   .Where(f => (request.FromDate.HasValue == false || f.LoggedOn >= request.FromDate) &&
                                                               (request.ToDate.HasValue == false || f.LoggedOn <= request.ToDate) &&
                                                               logTypes.Contains(f.LogType) &&
                                                               (this.Role == UserRole.SuperAdmin
                                                                || f.MasterCompanyGuid == this.MasterCompanyGuid));  // Super admin will see all the logs

                if (string.IsNullOrEmpty(request.SearchText) == false)
                {
                    // EF.Functions.ILike is a case-insensitive LIKE; the text is wrapped in %, so
                    // it matches anywhere in the log message, the stored user name or the linked
                    // user's name. A % or _ typed by the user acts as a wildcard.
                    items = items.Where(x => EF.Functions.ILike(x.LogMessage, $"%{request.SearchText}%")
                                            || (string.IsNullOrEmpty(x.UserName) == false && EF.Functions.ILike(x.UserName, $"%{request.SearchText}%"))
                                            || (x.User != null && EF.Functions.ILike(x.User.UserName, $"%{request.SearchText}%")));
                }

                // The count runs after every filter, search included, so it is already the
                // filtered total; RecordsFiltered is set to the same number.
                response.RecordsTotal = await items.CountAsync();
                response.RecordsFiltered = response.RecordsTotal;
                // Newest entries come first, and the page is cut with Skip(start) and
                // Take(Length): start 20 with length 10 gives entries 21 to 30.
                var entities = await items.OrderByDescending(o => o.LoggedOn).Skip(request.start).Take(request.Length).ToListAsync();

                if (entities != null && entities.Count > 0)
                {
                    // Log JSON is decrypted with an Encryption instance built from
                    // AppSetting.EncryptionKey, not with the static Encryption calls used
                    // elsewhere.
                    var encryption = new Encryption(this.AppSetting.EncryptionKey);

                    foreach (AuditLogEntity entity in entities)
                    {
                        var log = new Log();
                        log.User = new User();
                        log.LogGuid = entity.LogGuid;
                        log.LogType = entity.LogType;
                        log.LogTypeTitle = Helper.ToTitleCase(log.LogType.ToString());
                        log.LoggedOn = entity.LoggedOn;
                        log.LogMessage = entity.LogMessage;
                        log.HostAddress = entity.HostAddress;
                        log.Dns = entity.Dns;
                        log.UserAgent = entity.UserAgent;
                        log.Size = entity.Size;
                        log.ContractType = entity.ContractType;
                        log.UserName = entity.UserName;

                        if (entity.User != null)
                        {
                            log.User.UserName = entity.User.UserName;

                            // The stored UserName wins; only when it is empty does the linked
                            // user's name fill it.
                            if (string.IsNullOrEmpty(log.UserName))
                            {
                                log.UserName = log.User.UserName;
                            }
                        }

                        // Load Log JSON and HTML only for the super admins
                        if (this.Role == UserRole.SuperAdmin)
                        {
                            // These payload fields are filled only for a super admin; for other
                            // roles they stay at their defaults.
                            log.HasHTMLLog = entity.HasHTMLLog;
                            log.LogHTML = entity.LogHTML;

                            if (string.IsNullOrEmpty(entity.LogJson) == false)
                            {
                                try
                                {
                                    // The decrypted JSON is parsed without a fixed type. A
                                    // decryption or parse failure is swallowed, leaving HasJsonLog
                                    // false and LogData unset, so one bad entry does not fail the
                                    // page.
                                    var scriptObject = JsonConvert.DeserializeObject(encryption.Decrypt(entity.LogJson));
                                    if (scriptObject != null)
                                    {
                                        log.LogData = scriptObject;
                                        log.HasJsonLog = true;
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }

                        logs.Add(log);
                    }
                }

                // Draw is echoed back from the request so the grid can match this response to the
                // request that asked for it.
                response.Draw = request.Draw;
                response.Data = logs;
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
