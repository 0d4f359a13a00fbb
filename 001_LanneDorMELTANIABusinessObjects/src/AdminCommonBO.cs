/*
 * Handles admin-side work on companies and users, and maps stored entities to view models and
 * back, encrypting text fields on the way in and decrypting them on the way out. Saves touch two
 * stores: DbContext holds tenant data (companies, contacts, addresses, users, module and currency
 * links), and AuthContext holds login records and master-company rows. Each store is committed by
 * its own SaveChanges call, so a failure part way leaves the earlier saves in place. Every query
 * is scoped by the caller's Role, MasterCompanyId and MasterCompanyGuid: a SuperAdmin reaches
 * across master companies, while other roles stay inside their own. SaveUser and UpdateUser finish
 * by calling SaveUserModules and SaveUserCompanies, and UpdateUser may call SaveCompany to create
 * the user's company first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using System.Linq.Expressions;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// The caller identity (UserId, UserGuid, Role, MasterCompanyId, MasterCompanyGuid), both
    /// contexts, Encryption, Logger, Mailer and LogoStoragePath are inherited from Base and are
    /// read by nearly every method here.
    /// </summary>
    public class AdminCommonBO : Base, IAdminCommon
    {
        #region "Private Objects"
        /// <summary>
        /// Supplies the mail body formats and the signature that SaveUser and EmailActivationLink
        /// fill in with string.Format; it is built from the configured storage path.
        /// </summary>
        private readonly Template template;
        /// <summary>
        /// Used only for the currency lookup in GetCompanyCurrencies.
        /// </summary>
        private readonly IGeneric iGeneric;
        #endregion
        #region "Constructor"
        public AdminCommonBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor)
            : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
            template = new Template(appSetting.StoragePath);
            // GenericBO receives the same context, setting and accessor objects that this instance
            // was built with.
            iGeneric = new GenericBO(authContext, dbContext, appSetting, httpContextAccessor);
        }
        #endregion

        #region "Public Methods"

        #region "Company"
        /// <summary>
        /// Returns whatever GenericBO returns; GetCompanyById splits this list into billing and
        /// hedge ids.
        /// </summary>
        public List<Currency> GetCompanyCurrencies(Guid companyGuid)
        {
            return iGeneric.GetCompanyCurrencies(companyGuid);
        }

        /// <summary>
        /// With isMaster true, the first clause of the filter is always false, so only master
        /// companies match. With isMaster false and masterCompanyId 5, a company whose
        /// MasterCompanyId is 5 matches, and so does any master company. Deleted companies are
        /// always excluded, and null is returned when nothing matches.
        /// </summary>
        public Company GetCompanyById(Guid companyGuid, bool isMaster = true, long? masterCompanyId = null)
        {
            try
            {
                CompanyEntity company = DbContext.Companies.Include(c => c.Contact)
                                                            .Include(c => c.Currency)
                                                            .Where(f => f.CompanyGuid == companyGuid && ((!isMaster && f.MasterCompanyId == masterCompanyId) || f.IsMaster) && !f.IsDeleted)
                                                            .FirstOrDefault();

                if (company != null)
                {
                    Company model = EntityToView(company);
                    // Guarantees a non-null Currency so callers can read CurrencyId without
                    // checking; SaveCompany's update path needs model.Currency to be set.
                    if (model.Currency == null)
                    {
                        model.Currency = new Currency();
                    }
                    model.Modules = GetCompanyModules(companyGuid);
                    List<Currency> currencies = GetCompanyCurrencies(companyGuid);
                    // A currency typed Both becomes a billing id and one typed Hedge becomes a
                    // hedge id. A currency of any other type lands in neither list. Example: rows
                    // (1, Both), (2, Hedge), (3, another type) give billing [1] and hedge [2].
                    model.BillingCurrencies = currencies.Where(f => f.CurrencyType == CurrencyType.Both).Select(x => (int)x.CurrencyId).ToList();
                    model.HedgeCurrencies = currencies.Where(f => f.CurrencyType == CurrencyType.Hedge).Select(x => (int)x.CurrencyId).ToList();
                    return model;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Joins the module rows to their company by CompanyId and keeps the rows for the given
        /// company guid. A caller who is not SuperAdmin sees only the rows stamped with their own
        /// MasterCompanyId. The result is an empty list, never null, when there are no rows.
        /// </summary>
        public List<Module> GetCompanyModules(Guid companyGuid)
        {
            try
            {
                List<Module> moduleList = new List<Module>();
                List<CompanyModuleEntity> cmList = DbContext.CompanyModules.Join(DbContext.Companies,
                                                                                cm => cm.CompanyId,
                                                                                c => c.CompanyId,
                                                                                (cm, c) => new { cm, c })
                                                                                .Where(h => h.c.CompanyGuid == companyGuid && (Role == UserRole.SuperAdmin || h.cm.MasterCompanyId == MasterCompanyId))
                                                                                .Select(h => h.cm).ToList();
                if (cmList != null && cmList.Count > 0)
                {
                    foreach (CompanyModuleEntity cm in cmList)
                    {
                        moduleList.Add(cm.ModuleId);
                    }
                }

                return moduleList;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Validates the model, then updates the company when CompanyGuid is set or inserts a new
        /// one when it is null, syncs its currency links and stores its logo. On an update,
        /// companyId receives the existing id. On an insert, it receives the new id. It stays 0
        /// when the guid matches no visible company, and in that case nothing is saved except the
        /// logo.
        /// </summary>
        public Company SaveCompany(Company model, out long companyId)
        {
            // Company name is mandatory. The other text fields are checked only when they are
            // non-empty, so null or "" passes.
            if (!Validations.IsValidString(model.CompanyName))
            {
                throw new Exception(InvalidValue("Company Name"));
            }
            if (!string.IsNullOrEmpty(model.CINNumber) && !Validations.IsValidString(model.CINNumber))
            {
                throw new Exception(InvalidValue("CIN Number"));
            }
            if (!string.IsNullOrEmpty(model.ExportLicensee) && !Validations.IsValidString(model.ExportLicensee))
            {
                throw new Exception(InvalidValue("Export Licensee"));
            }
            if (!string.IsNullOrEmpty(model.ImportLicensee) && !Validations.IsValidString(model.ImportLicensee))
            {
                throw new Exception(InvalidValue("Import Licensee"));
            }
            if (!string.IsNullOrEmpty(model.DGFTRegistrationNo) && !Validations.IsValidString(model.DGFTRegistrationNo))
            {
                throw new Exception(InvalidValue("DGFT Registration No"));
            }
            if (!string.IsNullOrEmpty(model.Remarks) && !Validations.IsValidString(model.Remarks))
            {
                throw new Exception(InvalidValue("Remarks"));
            }
            ValidateModel(model.Contact);
            // Assigned before the branches so the out parameter has a value on every path,
            // including the "guid given but company not found" path.
            companyId = 0;

            if (model.CompanyGuid != null)
            {
                // The company being updated must belong to the caller's master company or be a
                // master company itself, and it must not be deleted.
                CompanyEntity entity = DbContext.Companies.Include(c => c.Contact)
                                                            .Where(f => f.CompanyGuid == model.CompanyGuid.Value && (f.MasterCompanyId == MasterCompanyId || f.IsMaster) && !f.IsDeleted)
                                                            .FirstOrDefault();
                if (entity != null)
                {
                    companyId = entity.CompanyId;
                    // Re-encrypts every text field from the model with the default key. CurrencyId
                    // is then set directly, so on this path model.Currency must not be null.
                    entity = ViewToEntity(model, entity);
                    entity.CurrencyId = model.Currency.CurrencyId;
                    entity.UpdatedById = UserId;

                    // The existing tracked contact row is overwritten in place, so the company
                    // keeps the same ContactId.
                    model.Contact.CopyToEntity(entity.Contact);
                    entity.Contact.UpdatedById = UserId;

                    DbContext.SaveChanges();

                    // A master company also has a row in the auth store. Its name is copied there
                    // as plain text: entity.CompanyName was just encrypted by ViewToEntity, so
                    // decrypting it gives back model.CompanyName.
                    if (entity.IsMaster == true)
                    {
                        MasterCompanyEntity comp = AuthContext.Companies.Where(f => f.MasterCompanyGuid == entity.CompanyGuid && !f.IsDeleted).FirstOrDefault();
                        comp.CompanyName = Encryption.Decrypt(entity.CompanyName);
                        comp.UpdatedByGuid = UserGuid;
                        AuthContext.SaveChanges();
                    }
                    // Currencies are synced only when at least one list is supplied. Two null
                    // lists leave the links untouched, while two empty lists remove every link.
                    // The missing list is replaced by an empty one so the Union below has two
                    // operands.
                    if (model.BillingCurrencies != null || model.HedgeCurrencies != null)
                    {
                        if (model.BillingCurrencies == null)
                        {
                            model.BillingCurrencies = new List<int>();
                        }
                        if (model.HedgeCurrencies == null)
                        {
                            model.HedgeCurrencies = new List<int>();
                        }
                        List<CompanyCurrencyEntity> companyCurrencies = DbContext.CompanyCurrencies.Where(f => f.CompanyId == entity.CompanyId && (Role == UserRole.SuperAdmin || f.MasterCompanyId == MasterCompanyId)).ToList();
                        // Billing and hedge ids are merged without duplicates. Example: existing
                        // links {1, 2}, billing [2, 3] and hedge null give {2, 3}, so 3 is added
                        // and 1 is removed.
                        List<int> currencies = model.BillingCurrencies.Union(model.HedgeCurrencies).ToList();
                        foreach (var currencyId in currencies)
                        {
                            if (companyCurrencies.Exists(f => f.CurrencyId == currencyId) == false)
                            {
                                CompanyCurrencyEntity companyCurrency = new CompanyCurrencyEntity();
                                companyCurrency.CompanyId = entity.CompanyId;
                                // A SuperAdmin stamps the link with the company's own id as its
                                // master id; any other caller stamps it with their own
                                // MasterCompanyId.
                                if (Role == UserRole.SuperAdmin)
                                {
                                    companyCurrency.MasterCompanyId = entity.CompanyId;
                                }
                                else
                                {
                                    companyCurrency.MasterCompanyId = MasterCompanyId;
                                }
                                companyCurrency.CurrencyId = currencyId;
                                DbContext.CompanyCurrencies.Add(companyCurrency);
                            }
                        }
                        foreach (CompanyCurrencyEntity companyCurrencyEntity in companyCurrencies)
                        {
                            if (currencies.Exists(f => f == companyCurrencyEntity.CurrencyId) == false)
                            {
                                DbContext.CompanyCurrencies.Remove(companyCurrencyEntity);
                            }
                        }
                    }
                    DbContext.SaveChangesWithoutBase();

                    // Logged after the company and currency changes are saved; the log receives
                    // the model and the company guid.
                    Logger.SaveLog(LogTypes.CompanyUpdate, "Company updated, Company: " + model.CompanyName, model, entity.CompanyGuid, DTable.Company);
                }
            }
            else
            {
                // Insert path: the contact is saved first so the database supplies ContactId, and
                // only then can the company row reference it. The new company belongs to the
                // caller's master company.
                CompanyEntity entity = ViewToEntity(model, entity: null);
                entity.MasterCompanyId = MasterCompanyId;
                entity.CreatedById = UserId;
                ContactEntity contact = model.Contact.CopyToEntity<ContactEntity>();
                contact.CreatedById = UserId;
                DbContext.Contacts.Add(contact);
                DbContext.SaveChanges();

                entity.ContactId = contact.ContactId;
                DbContext.Companies.Add(entity);
                // The company is saved before the currency links are built, because each link
                // needs the generated CompanyId.
                DbContext.SaveChanges();
                companyId = entity.CompanyId;
                if (model.BillingCurrencies != null || model.HedgeCurrencies != null)
                {
                    if (model.BillingCurrencies == null)
                    {
                        model.BillingCurrencies = new List<int>();
                    }
                    if (model.HedgeCurrencies == null)
                    {
                        model.HedgeCurrencies = new List<int>();
                    }
                    List<int> currencyList = model.BillingCurrencies.Union(model.HedgeCurrencies).ToList();
                    foreach (var currencyId in currencyList)
                    {
                        CompanyCurrencyEntity companyCurrency = new CompanyCurrencyEntity();
                        companyCurrency.CompanyId = entity.CompanyId;
                        // On insert, every link uses the caller's MasterCompanyId whatever the
                        // role, unlike the update path above.
                        companyCurrency.MasterCompanyId = MasterCompanyId;
                        companyCurrency.CurrencyId = currencyId;
                        DbContext.CompanyCurrencies.Add(companyCurrency);
                    }
                }
                DbContext.SaveChangesWithoutBase();

                Logger.SaveLog(LogTypes.CompanyCreate, "Company created, Company: " + model.CompanyName, model, entity.CompanyGuid, DTable.Company);
                // The new guid is copied back so the logo file below and the caller both use it.
                model.CompanyGuid = entity.CompanyGuid;
            }
            // The logo is kept as text in a file named after the company guid plus ".logo" under
            // LogoStoragePath. EntityToView(CompanyEntity) reads the same name back. Any file
            // error is swallowed, so a company saved above is still returned.
            try
            {
                if (!string.IsNullOrEmpty(model.Logo))
                {
                    if (Directory.Exists(LogoStoragePath) == false)
                    {
                        Directory.CreateDirectory(LogoStoragePath);
                    }

                    File.WriteAllText(Path.Combine(LogoStoragePath, model.CompanyGuid + ".logo"), model.Logo);
                    Logger.SaveLog(LogTypes.CompanyLogo, "Company logo uploaded, Company: " + model.CompanyName, model.CompanyGuid, DTable.Company);
                }
            }
            catch { }

            return model;
        }
        #endregion

        #region "User"
        /// <summary>
        /// Creates a user when model.UserGuid is null, otherwise forwards to UpdateUser. companyId,
        /// when given, puts a new user under that company instead of the caller's master company.
        /// </summary>
        public User SaveUser(User model, long? companyId = null)
        {
            try
            {
                ValidateModel(model.Contact);
                // A caller can't grant a role above their own: only a SuperAdmin may assign
                // SuperAdmin, and a Normal caller may not assign Admin. An Admin caller assigning
                // Admin passes both checks.
                if (model.Role == UserRole.SuperAdmin && Role != UserRole.SuperAdmin)
                {
                    throw new ExceptionEx(InvalidValue("User Role"));
                }
                else if (model.Role == UserRole.Admin && Role == UserRole.Normal)
                {
                    throw new ExceptionEx(InvalidValue("User Role"));
                }
                if (model.UserGuid == null)
                {
                    // Duplicate emails are refused before anything is written; the duplicate case
                    // is handled in the else branch below.
                    if (IsUserExists(model.Contact.EmailAddress) == false)
                    {
                        // Address and contact are added together and saved in one call, which
                        // supplies both generated ids for the user row.
                        ValidateModel(model.Address);
                        AddressEntity address = model.Address.CopyToEntity<AddressEntity>();
                        address.CountryId = model.Address.Country.CountryId;
                        address.CreatedById = UserId;
                        DbContext.Addresses.Add(address);

                        ContactEntity contact = model.Contact.CopyToEntity<ContactEntity>();
                        contact.CreatedById = UserId;
                        DbContext.Contacts.Add(contact);
                        DbContext.SaveChanges();

                        UserEntity entity = model.CopyToEntity<UserEntity>();
                        entity.MasterCompanyId = companyId != null ? companyId.Value : MasterCompanyId;
                        // The login name is the email in lower case; UpdateUser compares against
                        // this same lowered form.
                        entity.UserName = model.Contact.EmailAddress.ToLower();
                        entity.Role = model.Role;
                        entity.IsApproved = model.IsApproved;
                        entity.ContactId = contact.ContactId;
                        entity.AddressId = address.AddressId;
                        entity.CreatedById = UserId;
                        DbContext.Users.Add(entity);
                        DbContext.SaveChanges();

                        // The auth record is written after the tenant user is saved, so
                        // entity.UserGuid holds the value stored with the user and both stores
                        // share one guid.
                        AuthUserEntity authUserEntity = new AuthUserEntity();
                        authUserEntity.UserGuid = entity.UserGuid;
                        authUserEntity.UserName = model.Contact.EmailAddress.ToLower();
                        authUserEntity.FirstName = model.Contact.FirstName;
                        authUserEntity.LastName = model.Contact.LastName;
                        authUserEntity.Role = model.Role;
                        // ActivatedOn is set now, so UpdateActivationCode never matches this user.
                        // The user sets a first password through the reset link instead, and the
                        // reset code expires three days after creation (UTC).
                        authUserEntity.ActivatedOn = DateTime.UtcNow;
                        authUserEntity.PasswordResetCode = Guid.NewGuid();
                        authUserEntity.IsPasswordResetRequired = true;
                        authUserEntity.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(3);
                        authUserEntity.IsApproved = model.IsApproved;
                        // For an explicit companyId, the tenant company's guid becomes the auth
                        // master-company guid; otherwise the caller's master guid is used.
                        authUserEntity.MasterCompanyGuid = companyId != null ? DbContext.Companies.Where(f => f.CompanyId == companyId.Value).Select(s => s.CompanyGuid).FirstOrDefault() : MasterCompanyGuid;
                        AuthContext.Users.Add(authUserEntity);
                        AuthContext.SaveChanges();

                        // Module and company assignments apply only to Normal users. Admins and
                        // SuperAdmins get no rows here.
                        if (model.Role == UserRole.Normal)
                        {
                            SaveUserModules(entity.UserGuid, companyId != null ? companyId.Value : MasterCompanyId, model.Modules);
                            SaveUserCompanies(entity.UserId, model.CompanyList);
                        }

                        Logger.SaveLog(LogTypes.Create, "User created, Email Id: " + model.Contact.EmailAddress, model, entity.UserGuid, DTable.User);

                        // The body format is filled with full name, email, reset link and
                        // signature, in that order. Example link: WebUrl followed by
                        // "/account/resetpassword?resetcode=" and the new reset code.
                        string subject = string.Format("{0} - Account", AppSetting.AppName);
                        string resetLink = string.Format("{0}/account/resetpassword?resetcode={1}", AppSetting.WebUrl, authUserEntity.PasswordResetCode);
                        string body = string.Format(template.RegistrationInternal, model.Contact.FirstName + " " + model.Contact.LastName, model.Contact.EmailAddress, resetLink, template.Signature);

                        Mailer.SendEmail(model.Contact.EmailAddress, body, subject);

                        Logger.SaveLog(LogTypes.PasswordResetLink, "Password create link sent, Email Id: " + model.Contact.EmailAddress, model.Contact.EmailAddress, entity.UserGuid, DTable.User);
                        model.UserGuid = entity.UserGuid;
                    }
                    else
                    {
                        Logger.SaveLog(LogTypes.Create, "User already exists., Email Id: " + model.Contact.EmailAddress);
                        // A duplicate email is logged and reported with HTTP 409 Conflict; nothing
                        // was written before this point.
                        throw new ExceptionEx(HttpStatusCode.Conflict, "User already exists.");
                    }
                }
                else
                {
                    // For an existing user, any MasterCompany sent by the caller is replaced with
                    // the caller's own master guid. UpdateUser then looks that company up instead
                    // of creating one through SaveCompany.
                    model.MasterCompany = new Company();
                    model.MasterCompany.CompanyGuid = MasterCompanyGuid;
                    UpdateUser(model);
                }

                return model;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Updates both the tenant user row and the matching auth row, and can move the user to
        /// another company. model.MasterCompany must not be null. A null CompanyGuid on it makes
        /// SaveCompany create a new company from it, and the user is moved there.
        /// </summary>
        public User UpdateUser(User model)
        {
            try
            {
                ValidateModel(model.Contact);
                if (model.UserGuid != null)
                {
                    // The tenant row is visible only inside the caller's master company unless the
                    // caller is SuperAdmin. The auth row is found by guid alone.
                    UserEntity userEntity = DbContext.Users.Include(c => c.Contact)
                                                                .Include(c => c.Address)
                                                                .Where(f => f.UserGuid == model.UserGuid && (Role == UserRole.SuperAdmin || f.MasterCompanyId == MasterCompanyId) && !f.IsDeleted).FirstOrDefault();

                    AuthUserEntity authUserEntity = AuthContext.Users.Where(f => f.UserGuid == model.UserGuid && !f.IsDeleted).FirstOrDefault();

                    long companyId;
                    Guid? masterCompanyGuid = model.MasterCompany.CompanyGuid;
                    // An existing company is resolved to its id under the same visibility rule
                    // SaveCompany uses: the caller's own companies or any master company.
                    if (model.MasterCompany.CompanyGuid != null)
                    {
                        companyId = DbContext.Companies.Where(f => f.CompanyGuid == model.MasterCompany.CompanyGuid && (f.MasterCompanyId == MasterCompanyId || f.IsMaster) && !f.IsDeleted).FirstOrDefault().CompanyId;
                    }
                    else
                    {
                        masterCompanyGuid = SaveCompany(model.MasterCompany, out companyId).CompanyGuid;
                    }

                    // When the tenant user isn't found, nothing is changed on the user, but a
                    // company created above stays saved.
                    if (userEntity != null)
                    {
                        if (userEntity.UserName != model.Contact.EmailAddress.ToLower() && IsUserExists(model.Contact.EmailAddress) == true)
                        {
                            Logger.SaveLog(LogTypes.Update, "User already exists.", model.Contact.EmailAddress);
                            throw new ExceptionEx(HttpStatusCode.Conflict, "User already exists.");
                        }
                        // Both stores are repointed to the resolved company before the role check,
                        // but nothing is saved if the check throws.
                        userEntity.MasterCompanyId = companyId;
                        authUserEntity.MasterCompanyGuid = masterCompanyGuid;
                        // Same role rule as SaveUser: no SuperAdmin unless the caller is one, and
                        // no Admin from a Normal caller.
                        if (model.Role == UserRole.SuperAdmin && Role != UserRole.SuperAdmin)
                        {
                            throw new ExceptionEx(InvalidValue("User Role"));
                        }
                        else if (model.Role == UserRole.Admin && Role == UserRole.Normal)
                        {
                            throw new ExceptionEx(InvalidValue("User Role"));
                        }
                        userEntity.UserName = model.Contact.EmailAddress.ToLower();
                        userEntity.Role = model.Role;
                        userEntity.IsApproved = model.IsApproved;
                        userEntity.UpdatedById = UserId;

                        authUserEntity.UserName = model.Contact.EmailAddress.ToLower();
                        authUserEntity.FirstName = model.Contact.FirstName;
                        authUserEntity.LastName = model.Contact.LastName;
                        authUserEntity.Role = model.Role;
                        authUserEntity.IsApproved = model.IsApproved;
                        authUserEntity.UpdatedByGuid = UserGuid;
                        model.Contact.CopyToEntity(userEntity.Contact);
                        userEntity.Contact.UpdatedById = UserId;

                        // The address is validated and copied only after the contact. Country must
                        // be set, because its CountryId is read directly.
                        ValidateModel(model.Address);
                        model.Address.CopyToEntity(userEntity.Address);
                        userEntity.Address.CountryId = model.Address.Country.CountryId;
                        userEntity.Address.UpdatedById = UserId;
                        // The tenant store is committed first and the auth store second.
                        DbContext.SaveChanges();
                        AuthContext.SaveChanges();

                        Logger.SaveLog(LogTypes.Update, "User updated, Email Id: " + userEntity.UserName, model, userEntity.UserGuid, DTable.User);
                        if (model.Role == UserRole.Normal)
                        {
                            // companyId is the company resolved or created above, so module rows
                            // follow the user's new company.
                            SaveUserModules(userEntity.UserGuid, companyId, model.Modules);
                            SaveUserCompanies(userEntity.UserId, model.CompanyList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return model;
        }
        /// <summary>
        /// Replaces a user's module set. Returns false and leaves the current rows untouched when
        /// the list is null or empty, or when the user isn't found.
        /// </summary>
        public bool SaveUserModules(Guid userGuid, long companyId, List<Module> modules)
        {
            if (modules != null && modules.Count > 0)
            {
                // A SuperAdmin finds the user inside companyId, and an Admin finds the user inside
                // their own master company. A Normal caller matches no user, so the method returns
                // false.
                UserEntity userEntity = DbContext.Users.Where(f => f.UserGuid == userGuid && ((Role == UserRole.SuperAdmin && f.MasterCompanyId == companyId) || (Role == UserRole.Admin && f.MasterCompanyId == MasterCompanyId)) && !f.IsDeleted).FirstOrDefault();
                if (userEntity != null)
                {
                    List<MasterCompanyModuleEntity> ccmList = new List<MasterCompanyModuleEntity>();
                    // Callers who are not SuperAdmin may grant only the modules licensed to their
                    // master company in the auth store. A SuperAdmin skips this filter, so ccmList
                    // stays empty.
                    if (Role != UserRole.SuperAdmin)
                    {
                        ccmList = AuthContext.CompanyModules.Where(f => f.MasterCompanyGuid == MasterCompanyGuid).ToList();
                    }
                    // Every existing row for the user under their current master company is
                    // removed and saved before the new rows are added.
                    List<UserModuleEntity> ucm = DbContext.UserModules.Where(f => f.UserId == userEntity.UserId && f.MasterCompanyId == userEntity.MasterCompanyId).ToList();
                    foreach (UserModuleEntity userModuleEntity in ucm)
                    {
                        DbContext.UserModules.Remove(userModuleEntity);
                    }
                    DbContext.SaveChangesWithoutBase();
                    foreach (Module module in modules)
                    {
                        // Example: an Admin whose master company licenses {A, B} requests {B, C};
                        // only B is stored and C is dropped silently.
                        if (Role == UserRole.SuperAdmin || ccmList.Exists(f => f.ModuleId == module))
                        {
                            UserModuleEntity cm = new UserModuleEntity();
                            cm.ModuleId = module;
                            cm.UserId = userEntity.UserId;
                            // The stored master id follows the caller: companyId for a SuperAdmin,
                            // the caller's own MasterCompanyId otherwise.
                            if (Role == UserRole.SuperAdmin)
                            {
                                cm.MasterCompanyId = companyId;
                            }
                            else
                            {
                                cm.MasterCompanyId = MasterCompanyId;
                            }

                            DbContext.UserModules.Add(cm);
                        }
                    }
                    DbContext.SaveChangesWithoutBase();
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Syncs a user's company links within the caller's master company. A null or empty list
        /// returns false and keeps every current link.
        /// </summary>
        public bool SaveUserCompanies(long userId, List<Guid> companyList)
        {
            if (companyList != null && companyList.Count > 0)
            {
                // Current links are read through the company table, so links to deleted companies
                // are neither matched nor removed here.
                List<CompanyEntity> ucList = DbContext.UserCompanies.Join(DbContext.Companies,
                                                                            uc => uc.CompanyId,
                                                                            c => c.CompanyId,
                                                                            (uc, c) => new { uc, c })
                                                                           .Where(h => h.uc.UserId == userId && h.uc.MasterCompanyId == MasterCompanyId && !h.c.IsDeleted)
                                                                           .Select(h => h.c).ToList();

                // Example: current {X, Y} and list [Y, Z] add Z, then remove X. Additions are
                // saved before removals.
                foreach (Guid companyGuid in companyList)
                {
                    if (ucList.Exists(f => f.CompanyGuid == companyGuid) == false)
                    {
                        UserCompanyEntity userCompanyEntity = new UserCompanyEntity();
                        // GetCompanyId turns each guid into the company's numeric id.
                        userCompanyEntity.CompanyId = GetCompanyId(companyGuid);
                        userCompanyEntity.UserId = userId;
                        userCompanyEntity.MasterCompanyId = MasterCompanyId;

                        DbContext.UserCompanies.Add(userCompanyEntity);
                    }
                }
                DbContext.SaveChangesWithoutBase();
                foreach (CompanyEntity companyEntity in ucList)
                {
                    if (companyList.Exists(f => f == companyEntity.CompanyGuid) == false)
                    {
                        // The row to remove is found by user and company only, without the
                        // master-company filter used when the links were read.
                        DbContext.UserCompanies.Remove(DbContext.UserCompanies.Where(f => f.UserId == userId && f.CompanyId == companyEntity.CompanyId).FirstOrDefault());
                    }
                }
                DbContext.SaveChangesWithoutBase();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds modules missing from the company and removes those no longer listed, along with the
        /// user module rows that depend on them. A null or empty list returns false and changes
        /// nothing, so this method can't clear every module.
        /// </summary>
        public bool SaveCompanyModules(Guid companyGuid, List<Module> modules)
        {
            if (modules != null && modules.Count > 0)
            {
                // The company is found by guid alone, with no master-company or deleted filter.
                CompanyEntity companyEntity = DbContext.Companies.Where(f => f.CompanyGuid == companyGuid).FirstOrDefault();
                if (companyEntity != null)
                {
                    List<Module> cmList = DbContext.CompanyModules.Join(DbContext.Companies,
                                                                                cm => cm.CompanyId,
                                                                                c => c.CompanyId,
                                                                                (cm, c) => new { cm, c })
                                                                            .Where(h => h.c.CompanyGuid == companyGuid)
                                                                            .Select(h => h.cm.ModuleId).ToList();
                    foreach (Module module in modules)
                    {
                        if (cmList.Exists(f => f == module) == false)
                        {
                            CompanyModuleEntity ucm = new CompanyModuleEntity();
                            ucm.ModuleId = module;
                            ucm.CompanyId = companyEntity.CompanyId;
                            // New company module rows are stamped with the caller's
                            // MasterCompanyId.
                            ucm.MasterCompanyId = MasterCompanyId;
                            DbContext.CompanyModules.Add(ucm);
                        }
                    }
                    foreach (Module module in cmList)
                    {
                        if (modules.Exists(f => f == module) == false)
                        {
                            CompanyModuleEntity ucm = DbContext.CompanyModules.Where(f => f.ModuleId == module && f.CompanyId == companyEntity.CompanyId).FirstOrDefault();
                            // The user rows removed are those whose MasterCompanyId equals this
                            // company's id. That matches how SaveUserModules stamps rows for a
                            // SuperAdmin caller (cm.MasterCompanyId = companyId).
                            List<UserModuleEntity> userModuleEntityList = DbContext.UserModules.Where(f => f.ModuleId == module && f.MasterCompanyId == companyEntity.CompanyId).ToList();
                            foreach (UserModuleEntity userModuleEntity in userModuleEntityList)
                            {
                                DbContext.UserModules.Remove(userModuleEntity);
                            }
                            DbContext.CompanyModules.Remove(ucm);
                        }
                    }
                    // All additions and removals are committed together here.
                    DbContext.SaveChangesWithoutBase();
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region "Email Activation"
        /// <summary>
        /// Issues a new activation code and mails the link. Returns the link, or null when user is
        /// null or the auth user is already activated, deleted or missing. user.UserGuid must have
        /// a value. Example: WebUrl followed by "/account/registrationactivation?activationcode="
        /// and the new code.
        /// </summary>
        public string EmailActivationLink(User user)
        {
            if (user != null)
            {
                Guid activationCode = Guid.NewGuid();
                if (UpdateActivationCode(user.UserGuid.Value, activationCode))
                {
                    string url = string.Format("{0}/account/registrationactivation?activationcode={1}", AppSetting.WebUrl, activationCode);

                    // Filled with full name, user name, link and signature, in that order. The
                    // mail goes to UserName, which SaveUser sets to the lowered email.
                    string body = string.Format(template.Registration, user.Contact.FirstName + " " + user.Contact.LastName, user.UserName, url, template.Signature);
                    string subject = string.Format("{0} - Signup", AppSetting.AppName);
                    Mailer.SendEmail(user.UserName, body, subject);

                    Logger.SaveLog(LogTypes.ActivationLink, "Activation link sent, Email Id: " + user.UserName, user.UserName, user.UserGuid, DTable.User);
                    return url;
                }
            }
            return null;
        }
        /// <summary>
        /// Matches only auth users with no ActivatedOn. Users created by SaveUser always have it
        /// set, so only other records qualify. It stores the code, sets a three-day expiry from now
        /// (UTC), flags a password reset and returns true.
        /// </summary>
        private bool UpdateActivationCode(Guid userGuid, Guid activationCode)
        {
            try
            {
                AuthUserEntity userEntity = AuthContext.Users.Where(f => f.UserGuid == userGuid && !f.ActivatedOn.HasValue && !f.IsDeleted).FirstOrDefault();
                if (userEntity != null)
                {
                    userEntity.ActivationCode = activationCode;
                    userEntity.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(3);
                    userEntity.IsPasswordResetRequired = true;
                    userEntity.UpdatedByGuid = UserGuid;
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
        #endregion

        #region "Common"
        #region "Entity To View"
        /// <summary>
        /// Maps a master company from the auth store. No field is decrypted, so values are used as
        /// stored. The flat contact and address columns become one Contact and a single-item
        /// Addresses list. MasterModules must be loaded and non-null for the module list.
        /// </summary>
        public Company EntityToView(MasterCompanyEntity entity)
        {
            Company model = new Company();

            model.Contact = new Contact();
            model.Addresses = new List<Address>();

            model.MasterCompanyGuid = entity.MasterCompanyGuid;
            model.Tenant = entity.Tenant;
            model.CompanyName = entity.CompanyName;

            model.Contact.FirstName = entity.ContactFirstName;
            model.Contact.LastName = entity.ContactLastName;
            model.Contact.EmailAddress = entity.EmailAddress;
            model.Contact.ContactNumber = entity.ContactNo;
            model.Addresses.Add(new Address()
            {
                AddressLine1 = entity.AddressLine1,
                AddressLine2 = entity.AddressLine2,
                AddressLine3 = entity.AddressLine3,
                City = entity.City,
                Region = entity.Region,
                PostCode = entity.PostCode,
                Country = new Country()
                {
                    CountryId = entity.CountryId,
                    CountryName = entity.Country?.CountryName
                }
            });

            model.IsMaster = entity.IsMaster;
            model.ExpiresOn = entity.ExpiresOn;
            model.Modules = entity.MasterModules.Select(s => s.ModuleId).ToList();
            return model;
        }
        /// <summary>
        /// Maps a tenant company, decrypting its text fields. Contact is copied with
        /// Copy&lt;Contact&gt;() rather than through the decrypting contact mapper further down.
        /// </summary>
        public Company EntityToView(CompanyEntity entity)
        {
            Company model = new Company();
            model.CompanyGuid = entity.CompanyGuid;

            model.IsMaster = entity.IsMaster;
            model.ExpiresOn = entity.ExpiresOn;
            model.Currency = ToView(entity.Currency);
            model.Contact = entity.Contact.Copy<Contact>();
            model.CompanyName = Encryption.Decrypt(entity.CompanyName);
            model.CINNumber = Encryption.Decrypt(entity.CINNumber);
            model.ExportLicensee = Encryption.Decrypt(entity.ExportLicensee);
            model.ImportLicensee = Encryption.Decrypt(entity.ImportLicensee);
            model.DGFTRegistrationNo = Encryption.Decrypt(entity.DGFTRegistrationNo);
            model.Remarks = Encryption.Decrypt(entity.Remarks);
            // Uses the same file name SaveCompany writes. When no file exists, Logo keeps its
            // default.
            string fileName = Path.Combine(LogoStoragePath, model.CompanyGuid + ".logo");
            if (File.Exists(fileName))
            {
                model.Logo = File.ReadAllText(fileName);
            }
            return model;
        }
        #endregion

        #region "View To Entity"
        /// <summary>
        /// Forwards with no key, so the default Encryption instance is used.
        /// </summary>
        public CompanyEntity ViewToEntity(Company model, CompanyEntity entity = null)
        {
            return ViewToEntity(model, null, entity);
        }
        /// <summary>
        /// With a key entity, its Key and IV build a separate Encryption, so the company's fields
        /// can be encrypted under a key other than the default. A null entity gets a new row and a
        /// new guid, while an existing one keeps its guid.
        /// </summary>
        public CompanyEntity ViewToEntity(Company model, EncryptionKeyEntity encryptionKeyEntity = null, CompanyEntity entity = null)
        {
            Encryption encryption = null;
            if (encryptionKeyEntity != null)
            {
                encryption = new Encryption(encryptionKeyEntity.Key, encryptionKeyEntity.IV);
            }
            else
            {
                encryption = Encryption;
            }
            if (entity == null)
            {
                entity = new CompanyEntity();
                entity.CompanyGuid = Guid.NewGuid();
            }
            // A null Currency clears CurrencyId instead of throwing.
            entity.CurrencyId = model.Currency?.CurrencyId;
            entity.CompanyName = encryption.Encrypt(model.CompanyName);
            entity.CINNumber = encryption.Encrypt(model.CINNumber);
            entity.ExportLicensee = encryption.Encrypt(model.ExportLicensee);
            entity.ImportLicensee = encryption.Encrypt(model.ImportLicensee);
            entity.DGFTRegistrationNo = encryption.Encrypt(model.DGFTRegistrationNo);
            entity.Remarks = encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion

        #region "Address"
        /// <summary>
        /// A null entity yields an empty Address, not null, so callers such as the bank mapper
        /// always get an object.
        /// </summary>
        public Address EntityToView(AddressEntity entity)
        {
            Address model = new Address();
            if (entity != null)
            {
                model.AddressGuid = entity.AddressGuid;
                model.AddressType = entity.AddressType;
                model.AddressName = Encryption.Decrypt(entity.AddressName);
                model.AddressLine1 = Encryption.Decrypt(entity.AddressLine1);
                model.AddressLine2 = Encryption.Decrypt(entity.AddressLine2);
                model.AddressLine3 = Encryption.Decrypt(entity.AddressLine3);
                model.City = Encryption.Decrypt(entity.City);
                model.Region = Encryption.Decrypt(entity.Region);
                model.PostCode = Encryption.Decrypt(entity.PostCode);
                model.Country = entity.Country.Copy<Country>();
                model.Remarks = Encryption.Decrypt(entity.Remarks);
            }
            return model;
        }
        public AddressEntity ViewToEntity(Address model, AddressEntity entity = null)
        {
            if (entity == null)
            {
                entity = new AddressEntity();
                entity.AddressGuid = Guid.NewGuid();
            }
            entity.AddressType = model.AddressType;
            entity.AddressName = Encryption.Encrypt(model.AddressName);
            entity.AddressLine1 = Encryption.Encrypt(model.AddressLine1);
            entity.AddressLine2 = Encryption.Encrypt(model.AddressLine2);
            entity.AddressLine3 = Encryption.Encrypt(model.AddressLine3);
            entity.City = Encryption.Encrypt(model.City);
            entity.Region = Encryption.Encrypt(model.Region);
            entity.PostCode = Encryption.Encrypt(model.PostCode);
            // Without a Country, an existing row keeps its current CountryId and a new one keeps
            // the default.
            if (model.Country != null)
            {
                entity.CountryId = model.Country.CountryId;
            }
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion

        #region "Contact"
        /// <summary>
        /// A null entity yields an empty Contact. All other text fields are decrypted one by one
        /// with the default key.
        /// </summary>
        public Contact EntityToView(ContactEntity entity)
        {
            Contact model = new Contact();
            if (entity != null)
            {
                model.ContactGuid = entity.ContactGuid;
                model.EmailAddress = Encryption.Decrypt(entity.EmailAddress);
                model.Title = Encryption.Decrypt(entity.Title);
                model.FirstName = Encryption.Decrypt(entity.FirstName);
                model.LastName = Encryption.Decrypt(entity.LastName);
                model.JobTitle = Encryption.Decrypt(entity.JobTitle);
                model.CompanyName = Encryption.Decrypt(entity.CompanyName);
                model.ContactNumber = Encryption.Decrypt(entity.ContactNumber);
                model.FaxNumber = Encryption.Decrypt(entity.FaxNumber);
                model.MobileNumber = Encryption.Decrypt(entity.MobileNumber);
                model.Remarks = Encryption.Decrypt(entity.Remarks);
            }
            return model;
        }
        /// <summary>
        /// Mirror of the contact mapper above: every text field is encrypted, and a new row gets a
        /// fresh ContactGuid.
        /// </summary>
        public ContactEntity ViewToEntity(Contact model, ContactEntity entity = null)
        {
            if (entity == null)
            {
                entity = new ContactEntity();
                entity.ContactGuid = Guid.NewGuid();
            }
            entity.EmailAddress = Encryption.Encrypt(model.EmailAddress);
            entity.Title = Encryption.Encrypt(model.Title);
            entity.FirstName = Encryption.Encrypt(model.FirstName);
            entity.LastName = Encryption.Encrypt(model.LastName);
            entity.JobTitle = Encryption.Encrypt(model.JobTitle);
            entity.CompanyName = Encryption.Encrypt(model.CompanyName);
            entity.ContactNumber = Encryption.Encrypt(model.ContactNumber);
            entity.FaxNumber = Encryption.Encrypt(model.FaxNumber);
            entity.MobileNumber = Encryption.Encrypt(model.MobileNumber);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion
        #region "Product"
        /// <summary>
        /// Brand is filled in only when the navigation is loaded; otherwise the model's Brand keeps
        /// its default.
        /// </summary>
        public Product EntityToView(ProductEntity entity)
        {
            Product model = new Product();
            model.ProductGuid = entity.ProductGuid;
            if (entity.Brand != null)
            {
                model.Brand = new Brand
                {
                    BrandGuid = entity.Brand.BrandGuid,
                    BrandCode = Encryption.Decrypt(entity.Brand.BrandCode),
                    BrandName = Encryption.Decrypt(entity.Brand.BrandName)
                };
            }
            model.ProductCode = Encryption.Decrypt(entity.ProductCode);
            model.ProductName = Encryption.Decrypt(entity.ProductName);
            model.SubProductName = Encryption.Decrypt(entity.SubProductName);
            model.ProductSerialNo = Encryption.Decrypt(entity.ProductSerialNo);
            model.TradeMarkRegistration = Encryption.Decrypt(entity.TradeMarkRegistration);
            model.ITHCode = Encryption.Decrypt(entity.ITHCode);
            model.HSCode = Encryption.Decrypt(entity.HSCode);
            model.Remarks = Encryption.Decrypt(entity.Remarks);
            return model;
        }
        /// <summary>
        /// Encrypts each text field. A new row gets a fresh guid, while an existing row keeps its
        /// guid and BrandId.
        /// </summary>
        public ProductEntity ViewToEntity(Product model, ProductEntity entity = null)
        {
            if (entity == null)
            {
                entity = new ProductEntity();
                entity.ProductGuid = Guid.NewGuid();
            }
            entity.ProductCode = Encryption.Encrypt(model.ProductCode);
            entity.ProductName = Encryption.Encrypt(model.ProductName);
            entity.SubProductName = Encryption.Encrypt(model.SubProductName);
            entity.ProductSerialNo = Encryption.Encrypt(model.ProductSerialNo);
            entity.TradeMarkRegistration = Encryption.Encrypt(model.TradeMarkRegistration);
            entity.ITHCode = Encryption.Encrypt(model.ITHCode);
            entity.HSCode = Encryption.Encrypt(model.HSCode);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion

        #region "Bank"
        /// <summary>
        /// Text fields are decrypted as strings. Limits are decrypted into nullable decimals
        /// through Decrypt&lt;decimal?&gt;, and the sanction dates are copied as stored. The
        /// address goes through the address mapper, so it is never null.
        /// </summary>
        public Bank EntityToView(BankEntity entity)
        {
            Bank model = new Bank();
            model.BankGuid = entity.BankGuid;
            model.BankName = Encryption.Decrypt(entity.BankName);
            model.BranchCode = Encryption.Decrypt(entity.BranchCode);
            model.AccountNo = Encryption.Decrypt(entity.AccountNo);
            model.AccountType = Encryption.Decrypt(entity.AccountType);
            model.BranchManager = Encryption.Decrypt(entity.BranchManager);
            model.RM = Encryption.Decrypt(entity.RM);
            model.TreasuryDesk = Encryption.Decrypt(entity.TreasuryDesk);
            model.HSCode = Encryption.Decrypt(entity.HSCode);
            model.LimitSanctionedFrom = entity.LimitSanctionedFrom;
            model.LimitSanctionedTo = entity.LimitSanctionedTo;
            model.DomesticWorkingCapitalLimit = Encryption.Decrypt<decimal?>(entity.DomesticWorkingCapitalLimit);
            model.ExportsPreshipmentLimit = Encryption.Decrypt<decimal?>(entity.ExportsPreshipmentLimit);
            model.ExportsPostshipmentLimit = Encryption.Decrypt<decimal?>(entity.ExportsPostshipmentLimit);
            model.ForwardLimit = Encryption.Decrypt<decimal?>(entity.ForwardLimit);
            model.LERLimit = Encryption.Decrypt<decimal?>(entity.LERLimit);
            model.ImportBorrowingLimit = Encryption.Decrypt<decimal?>(entity.ImportBorrowingLimit);
            model.Remarks = Encryption.Decrypt(entity.Remarks);
            model.Address = EntityToView(entity.Address);
            return model;
        }
        /// <summary>
        /// Limits go through Encrypt with decimal? values, the same pairing that
        /// Decrypt&lt;decimal?&gt; reverses in EntityToView(BankEntity). The sanction dates are
        /// stored without encryption. The bank's address is not written here.
        /// </summary>
        public BankEntity ViewToEntity(Bank model, BankEntity entity = null)
        {
            if (entity == null)
            {
                entity = new BankEntity();
                entity.BankGuid = Guid.NewGuid();
            }
            entity.BankName = Encryption.Encrypt(model.BankName);
            entity.BranchCode = Encryption.Encrypt(model.BranchCode);
            entity.AccountNo = Encryption.Encrypt(model.AccountNo);
            entity.AccountType = Encryption.Encrypt(model.AccountType);
            entity.BranchManager = Encryption.Encrypt(model.BranchManager);
            entity.RM = Encryption.Encrypt(model.RM);
            entity.TreasuryDesk = Encryption.Encrypt(model.TreasuryDesk);
            entity.HSCode = Encryption.Encrypt(model.HSCode);
            entity.LimitSanctionedFrom = model.LimitSanctionedFrom;
            entity.LimitSanctionedTo = model.LimitSanctionedTo;
            entity.DomesticWorkingCapitalLimit = Encryption.Encrypt(model.DomesticWorkingCapitalLimit);
            entity.ExportsPreshipmentLimit = Encryption.Encrypt(model.ExportsPreshipmentLimit);
            entity.ExportsPostshipmentLimit = Encryption.Encrypt(model.ExportsPostshipmentLimit);
            entity.ForwardLimit = Encryption.Encrypt(model.ForwardLimit);
            entity.LERLimit = Encryption.Encrypt(model.LERLimit);
            entity.ImportBorrowingLimit = Encryption.Encrypt(model.ImportBorrowingLimit);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion
        #region "Vessel"
        /// <summary>
        /// Decrypts the three text fields with the default key.
        /// </summary>
        public Vessel EntityToView(VesselEntity entity)
        {
            Vessel model = new Vessel();
            model.VesselGuid = entity.VesselGuid;
            model.VesselName = Encryption.Decrypt(entity.VesselName);
            model.VesselCode = Encryption.Decrypt(entity.VesselCode);
            model.Remarks = Encryption.Decrypt(entity.Remarks);
            return model;
        }
        /// <summary>
        /// A new row gets a fresh VesselGuid; an existing row keeps its guid and only its three
        /// text fields are overwritten.
        /// </summary>
        public VesselEntity ViewToEntity(Vessel model, VesselEntity entity = null)
        {
            if (entity == null)
            {
                entity = new VesselEntity();
                entity.VesselGuid = Guid.NewGuid();
            }
            entity.VesselName = Encryption.Encrypt(model.VesselName);
            entity.VesselCode = Encryption.Encrypt(model.VesselCode);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion
        #region "Brand"
        /// <summary>
        /// Decrypts code, name and remarks; the product mapper builds its Brand inline without
        /// Remarks.
        /// </summary>
        public Brand EntityToView(BrandEntity entity)
        {
            Brand model = new Brand();
            model.BrandGuid = entity.BrandGuid;
            model.BrandName = Encryption.Decrypt(entity.BrandName);
            model.BrandCode = Encryption.Decrypt(entity.BrandCode);
            model.Remarks = Encryption.Decrypt(entity.Remarks);
            return model;
        }
        /// <summary>
        /// A new row gets a fresh BrandGuid; an existing row keeps its guid and only its three text
        /// fields are overwritten.
        /// </summary>
        public BrandEntity ViewToEntity(Brand model, BrandEntity entity = null)
        {
            if (entity == null)
            {
                entity = new BrandEntity();
                entity.BrandGuid = Guid.NewGuid();
            }
            entity.BrandName = Encryption.Encrypt(model.BrandName);
            entity.BrandCode = Encryption.Encrypt(model.BrandCode);
            entity.Remarks = Encryption.Encrypt(model.Remarks);
            return entity;
        }
        #endregion
        #endregion

        #endregion
    }
}
