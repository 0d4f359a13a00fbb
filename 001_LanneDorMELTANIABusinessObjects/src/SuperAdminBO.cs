/*
 * Manages master companies and their users from a super-admin position, across a shared auth store
 * and one PostgreSQL database per master company. Creating a master account validates the company,
 * creates and migrates a new database, and stores an encrypted connection string and a per-company
 * key in the auth store. It then writes company, contact, currency and user rows into the new
 * database through the meltaniaDBContext field. Reads and settings writes use the company's own
 * key when one is stored and the app-wide key otherwise. Logos live as text files named by master
 * company guid. The registration methods list, mail or delete pending sign-ups, and UpdateAuthUser
 * moves a user from one master company's database to another.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Npgsql.EntityFrameworkCore.PostgreSQL.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.BusinessObjects
{
    /// <summary>
    /// Works against two stores. AuthContext holds master companies, encryption keys, module
    /// grants, settings and login users. The tenant contexts hold company, contact, address,
    /// currency and user rows for one master company.
    /// </summary>
    public class SuperAdminBO : Base, ISuperAdmin
    {
        #region Variables and constructor

        /// <summary>
        /// Shared helper for entity/view mapping, user module and company links and activation
        /// mail. The constructor builds it from the same auth context, tenant context, settings and
        /// HTTP accessor as this object.
        /// </summary>
        private readonly AdminCommonBO _commonBO;
        /// <summary>
        /// Used only to resolve a country by id when GetUserById fills in an address.
        /// </summary>
        private readonly IGeneric _iGeneric;
        /// <summary>
        /// Creates databases, applies migrations and imports seed CSV data for new master
        /// companies. It is the only collaborator injected as an interface rather than built here.
        /// </summary>
        private readonly IPostgresMigrationTools _iPostgresMigrationTools;
        /// <summary>
        /// Points at the database made by the current creation call. CreateMasterCompanyDatabase
        /// assigns it before migration runs, so it can be set even when migration failed. Each new
        /// master company replaces it.
        /// </summary>
        private MELTANIADatabaseContext meltaniaDBContext;
        /// <summary>
        /// Mail templates found under AppSetting.StoragePath. CreateUser formats
        /// RegistrationInternal and RegistrationApproved from it, each closed with Signature.
        /// </summary>
        private readonly Template _template;
        /// <summary>
        /// The same settings object passed to the base. The two settings methods read EncryptionKey
        /// through this field.
        /// </summary>
        private readonly AppSetting _appSetting;

        /// <summary>
        /// Both helper business objects get the same contexts and accessor as this instance, so
        /// their work goes through the same auth and tenant contexts.
        /// </summary>
        public SuperAdminBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor, IPostgresMigrationTools postgresMigrationTools) : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
            this._commonBO = new AdminCommonBO(authContext, dbContext, appSetting, httpContextAccessor);
            this._iGeneric = new GenericBO(authContext, dbContext, appSetting, httpContextAccessor);
            this._iPostgresMigrationTools = postgresMigrationTools;
            this._template = new Template(appSetting.StoragePath);
            this._appSetting = appSetting;
        }

        #endregion

        #region Master Company

        /// <summary>
        /// Lists master companies that are not soft-deleted, mapped to view models with remarks
        /// decrypted company by company.
        /// </summary>
        public List<Company> GetMasterCompanies()
        {
            try
            {
                var list = new List<Company>();
                // Include loads each key row in the same query, so choosing a key below needs no
                // further lookup.
                var companies = AuthContext.Companies.Include(ek => ek.EncryptionKey).Where(f => f.IsMaster && !f.IsDeleted).ToList();
                if (companies != null && companies.Count > 0)
                {
                    foreach (var item in companies)
                    {
                        Encryption encryption = null;
                        // A company with no key row falls back to the app-wide key. Rows made by
                        // CreateMasterCompany are always linked to a newly generated key.
                        if (item.EncryptionKey != null)
                        {
                            encryption = new Encryption(item.EncryptionKey.Key, item.EncryptionKey.IV);
                        }
                        else
                        {
                            encryption = new Encryption(AppSetting.EncryptionKey);
                        }

                        var model = _commonBO.EntityToView(item);
                        // EntityToView maps the other fields. Remarks is then overwritten with the
                        // decrypted text, so the returned list carries plain remarks.
                        model.Remarks = encryption.Decrypt(item.Remarks);
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Lighter listing with no key lookup or decryption, ordered by company name, and excluding
        /// soft-deleted companies.
        /// </summary>
        public async Task<List<Company>> GetAuthMasterCompanies()
        {
            try
            {
                var list = new List<Company>();
                var companies = await AuthContext.Companies.Where(f => f.IsMaster && !f.IsDeleted).OrderBy(o => o.CompanyName).ToListAsync();
                if (companies != null && companies.Count > 0)
                {
                    foreach (var item in companies)
                    {
                        var model = new Company();
                        // The view's CompanyGuid carries the auth MasterCompanyGuid, which
                        // CreateMasterCompany also gives the tenant company row.
                        model.CompanyGuid = item.MasterCompanyGuid;
                        model.CompanyName = item.CompanyName;
                        model.ExpiresOn = item.ExpiresOn;
                        model.IsMaster = item.IsMaster;
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches on master guid with no IsDeleted filter, so a soft-deleted company is still
        /// returned. It loads the key and master modules together and returns null when no row
        /// matches.
        /// </summary>
        public Company GetMasterCompanyById(Guid companyGuid)
        {
            try
            {
                var company = AuthContext.Companies.Include(ek => ek.EncryptionKey).Include(m => m.MasterModules).Where(f => f.MasterCompanyGuid == companyGuid).FirstOrDefault();
                if (company != null)
                {
                    Encryption encryption = null;
                    if (company.EncryptionKey != null)
                    {
                        encryption = new Encryption(company.EncryptionKey.Key, company.EncryptionKey.IV);
                    }
                    else
                    {
                        encryption = new Encryption(AppSetting.EncryptionKey);
                    }

                    var model = _commonBO.EntityToView(company);
                    model.Remarks = encryption.Decrypt(company.Remarks);
                    return model;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns the module ids granted to the master company in the auth store. An unknown guid
        /// gives an empty list, not null.
        /// </summary>
        public List<Module> GetCompanyModules(Guid companyGuid)
        {
            try
            {
                var list = new List<Module>();
                var companyModules = AuthContext.CompanyModules.Where(f => f.MasterCompanyGuid == companyGuid).ToList();
                if (companyModules != null && companyModules.Count > 0)
                {
                    foreach (var item in companyModules)
                    {
                        list.Add(item.ModuleId);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// With a registration user, the company takes that user's contact and address, and the
        /// registration is marked processed. Without one, an approved Admin user is built from the
        /// company contact.
        /// </summary>
        public void CreateMasterAccount(Company companyModel, User userModel = null)
        {
            if (userModel != null)
            {
                // Only the user's single address is used; CreateMasterCompany reads the first
                // entry of Addresses.
                companyModel.Contact = userModel.Contact;
                companyModel.Addresses = new List<Address>() { userModel.Address };

                var companyModelCopy = CreateMasterCompany(companyModel, out long companyId);

                // The registration must match both UserGuid and RegistrationGuid and must not be
                // deleted. If nothing matches, the company and its database still exist but no
                // user is created.
                var existingRegistration = AuthContext.Users.Include(r => r.Registration).Where(f => f.UserGuid == userModel.UserGuid && f.RegistrationGuid == userModel.RegistrationGuid && !f.IsDeleted).FirstOrDefault();
                if (existingRegistration != null)
                {
                    userModel.MasterCompany = companyModelCopy;

                    // These changes are tracked but not saved here. CreateUser's update branch
                    // saves them with its AuthContext.SaveChanges call.
                    existingRegistration.Registration.UpdatedTimestamp = DateTime.UtcNow;
                    existingRegistration.Registration.IsProcessed = true;

                    // Passing the found auth user sends CreateUser down its update path (reassign,
                    // unlock, undelete) instead of creating a new login.
                    CreateUser(userModel, companyId, existingRegistration);
                }
            }
            else
            {
                // The returned model is the same instance passed in. It now carries the new guids
                // and the tenant connection string.
                var companyModelCopy = CreateMasterCompany(companyModel, out long companyId);

                var model = new User();
                model.MasterCompany = companyModelCopy;
                model.Contact = companyModelCopy.Contact;
                model.Address = new Address();
                model.Address.Country = new Country() { CountryId = 83 };
                model.IsApproved = true;
                model.Role = UserRole.Admin;

                // Compares the company email with existing user names, ignoring case. A hit reuses
                // that login for the new company; a miss creates a new login and mails a
                // create-password link.
                var existingUser = AuthContext.Users.Where(f => f.UserName.ToLower() == companyModelCopy.Contact.EmailAddress.ToLower()).FirstOrDefault();
                CreateUser(model, companyId, existingUser);
            }
        }

        /// <summary>
        /// Order matters: validate, provision the database, save auth-side rows, then write tenant
        /// rows with meltaniaDBContext, which only CreateMasterCompanyDatabase assigns.
        /// </summary>
        private Company CreateMasterCompany(Company model, out long companyId)
        {
            // The name is checked first. Tenant is optional, but when given it must pass
            // IsValidString and be unique ignoring case across all auth companies, deleted ones
            // included.
            if (!Validations.IsValidString(model.CompanyName))
            {
                throw new Exception(InvalidValue("Company Name"));
            }

            if (!string.IsNullOrEmpty(model.Tenant))
            {
                if (!Validations.IsValidString(model.Tenant))
                {
                    throw new Exception(InvalidValue("Tenant"));
                }

                if (AuthContext.Companies.Any(f => f.Tenant.ToLower() == model.Tenant.ToLower()))
                {
                    throw new Exception("Tenant already exists.");
                }
            }
            ValidateModel(model.Contact);
            // A past or missing expiry date is refused before anything is created.
            if (model.ExpiresOn == null || model.ExpiresOn.Value.Date < DateTime.UtcNow.Date)
            {
                throw new Exception(InvalidValue("Expires On"));
            }
            // The out parameter stays 0 until the tenant company row is saved further down.
            companyId = 0;
            var entity = new MasterCompanyEntity();
            entity.MasterCompanyGuid = Guid.NewGuid();
            entity.Tenant = model.Tenant;
            entity.CompanyName = model.CompanyName;
            entity.ContactFirstName = model.Contact?.FirstName;
            entity.ContactLastName = model.Contact?.LastName;
            entity.EmailAddress = model.Contact?.EmailAddress;
            entity.ContactNo = model.Contact?.ContactNumber;
            if (model.Addresses != null && model.Addresses.Count > 0)
            {
                entity.AddressLine1 = model.Addresses[0].AddressLine1;
                entity.AddressLine2 = model.Addresses[0].AddressLine2;
                entity.AddressLine3 = model.Addresses[0].AddressLine3;
                entity.City = model.Addresses[0].City;
                entity.Region = model.Addresses[0].Region;
                entity.PostCode = model.Addresses[0].PostCode;
                entity.CountryId = model.Addresses[0].Country?.CountryId;
            }
            entity.ExpiresOn = model.ExpiresOn;
            entity.CreatedByGuid = UserGuid;
            entity.CreatedTimestamp = DateTime.UtcNow;
            // For now this holds the caller's server template, so CreateMasterCompanyDatabase can
            // use it instead of the app default. It is replaced by the encrypted full string
            // before the row is saved.
            entity.ConnectionString = model.ConnectionString;
            entity.IsMaster = true;
            // model.ConnectionString now holds the tenant connection string, or empty when
            // creating or migrating the database reported false.
            model.ConnectionString = CreateMasterCompanyDatabase(entity);

            CompanyEntity companyEntity = null;
            ContactEntity contactEntity = null;
            // Both checks are needed, because a failed migration leaves meltaniaDBContext set but
            // returns an empty string. No auth row has been added before this point.
            if (!string.IsNullOrEmpty(model.ConnectionString) && meltaniaDBContext != null)
            {
                // Each company gets its own new key and IV. The key row and company row are added
                // to the same context and saved by one call.
                var encryptionKeyEntity = GenerateEncryptionKey();
                AuthContext.EncryptionKeys.Add(encryptionKeyEntity);

                // The tenant-side company entity is built with the new key. Its guid is forced to
                // the master guid so both stores share one company id, and its Remarks value is
                // copied onto the auth row.
                companyEntity = _commonBO.ViewToEntity(model, encryptionKeyEntity);
                companyEntity.CompanyGuid = entity.MasterCompanyGuid;
                entity.EncryptionKeyGuid = encryptionKeyEntity.EncryptionKeyGuid;
                entity.Remarks = companyEntity.Remarks;
                // Only the encrypted form is stored. UpdateAuthUser later decrypts it with this
                // company's key and IV.
                entity.ConnectionString = new Encryption(encryptionKeyEntity.Key, encryptionKeyEntity.IV).Encrypt(model.ConnectionString);

                AuthContext.Companies.Add(entity);
                AuthContext.SaveChangesWithoutBase();
            }
            else
            {
                throw new Exception("Master company could not be setup, kindly contact administrator!");
            }

            // Module grants go to the auth store in their own save. A null or empty list adds
            // none.
            if (model.Modules != null && model.Modules.Count > 0)
            {
                foreach (var item in model.Modules)
                {
                    var moduleEntity = new MasterCompanyModuleEntity();
                    moduleEntity.MasterCompanyModuleGuid = Guid.NewGuid();
                    moduleEntity.MasterCompanyGuid = entity.MasterCompanyGuid;
                    moduleEntity.ModuleId = item;
                    AuthContext.CompanyModules.Add(moduleEntity);
                }

                AuthContext.SaveChangesWithoutBase();
            }

            companyEntity.IsMaster = true;
            companyEntity.ExpiresOn = model.ExpiresOn;

            // The contact is saved first so its generated ContactId exists before the company row
            // references it.
            contactEntity = model.Contact.CopyToEntity<ContactEntity>();
            meltaniaDBContext.Contacts.Add(contactEntity);
            meltaniaDBContext.SaveChanges();

            companyEntity.ContactId = contactEntity.ContactId;
            meltaniaDBContext.Companies.Add(companyEntity);
            meltaniaDBContext.SaveChanges();
            // CompanyId is read only after the save, when the database has generated it.
            // CreateUser uses it as the user's MasterCompanyId.
            companyId = companyEntity.CompanyId;

            // Either list on its own is enough to enter here; the missing one becomes empty. Union
            // drops duplicates, so billing {1, 2} and hedge {2, 3} give rows for 1, 2 and 3, each
            // with CompanyId and MasterCompanyId set to the new company id.
            if (model.BillingCurrencies != null || model.HedgeCurrencies != null)
            {
                if (model.BillingCurrencies == null) model.BillingCurrencies = new List<int>();
                if (model.HedgeCurrencies == null) model.HedgeCurrencies = new List<int>();

                var currencies = model.BillingCurrencies.Union(model.HedgeCurrencies).ToList();

                foreach (var item in currencies)
                {
                    var currency = new CompanyCurrencyEntity();
                    currency.CompanyId = companyEntity.CompanyId;
                    currency.MasterCompanyId = companyEntity.CompanyId;
                    currency.CurrencyId = item;
                    meltaniaDBContext.CompanyCurrencies.Add(currency);
                }
            }

            // Saves the currency rows added above. When there are no currencies, nothing new is
            // written.
            meltaniaDBContext.SaveChangesWithoutBase();

            Logger.SaveLog(LogTypes.MasterCompanyCreated, $"Company created, Company: {model.CompanyName}", model, companyEntity.CompanyGuid, DTable.Companies);
            // Both guids become the tenant company guid, which equals the auth MasterCompanyGuid.
            // The logo file and later lookups therefore use the same key.
            model.CompanyGuid = companyEntity.CompanyGuid;
            model.MasterCompanyGuid = companyEntity.CompanyGuid;
            SaveLogo(model.Logo, model.MasterCompanyGuid);
            return model;
        }

        /// <summary>
        /// Writes the logo string as-is to "&lt;guid&gt;.logo" under LogoStoragePath, replacing any
        /// earlier file; a null or empty logo does nothing. Any exception from the write or the log
        /// call is caught and dropped, so the caller carries on.
        /// </summary>
        public void SaveLogo(string logo, Guid? masterCompanyGuid)
        {
            try
            {
                if (!string.IsNullOrEmpty(logo))
                {
                    if (!Directory.Exists(LogoStoragePath))
                    {
                        Directory.CreateDirectory(LogoStoragePath);
                    }

                    // GetMasterCompanySetting reads this same path back with File.ReadAllText.
                    File.WriteAllText(Path.Combine(LogoStoragePath, masterCompanyGuid.ToString() + ".logo"), logo);
                    Logger.SaveLog(LogTypes.MasterCompanyLogoUpdated, "Master Company logo uploaded", masterCompanyGuid, DTable.Companies);
                }
            }
            catch { }
        }

        /// <summary>
        /// Generates a new symmetric key pair for one company as Base64 strings; the company's
        /// encrypted remarks, settings and connection string are tied to it.
        /// </summary>
        private EncryptionKeyEntity GenerateEncryptionKey()
        {
            try
            {
                using RijndaelManaged rijndaelManaged = new RijndaelManaged();
                // The key is 256 bits, and the IV is one block of the default 128 bits. Base64
                // turns the 32-byte key into 44 characters and the 16-byte IV into 24.
                rijndaelManaged.KeySize = 256;
                rijndaelManaged.GenerateKey();
                var entity = new EncryptionKeyEntity
                {
                    EncryptionKeyGuid = Guid.NewGuid(),
                    Key = Convert.ToBase64String(rijndaelManaged.Key),
                    IV = Convert.ToBase64String(rijndaelManaged.IV),
                    CreatedTimestamp = DateTime.UtcNow
                };
                return entity;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates, migrates and seeds a PostgreSQL database for the master company and sets
        /// meltaniaDBContext. It returns the tenant connection string, or empty when creation or
        /// migration reports false.
        /// </summary>
        private string CreateMasterCompanyDatabase(MasterCompanyEntity entity)
        {
            // Database name is derived from the new company guid with dashes swapped for
            // underscores, e.g. "meltania_1a2b3c4d_..." for guid "1a2b3c4d-...".
            string dbName = $"meltania_{entity.MasterCompanyGuid.ToString().Replace("-", "_")}";
            // The connection string is a format template whose {0} slot takes an optional
            // "Database=...;" part. A template supplied on the company overrides the app default.
            string connectionString = AppSetting.DBConnectionString;
            if (!string.IsNullOrEmpty(entity.ConnectionString))
            {
                connectionString = entity.ConnectionString;
            }
            // Filling {0} with empty text connects at server level so the database can be created.
            // The name is "meltania_" plus the 36-character guid, 45 characters in all, within
            // PostgreSQL's 63-byte identifier limit.
            if (_iPostgresMigrationTools.CreateDatabase(string.Format(connectionString, string.Empty), dbName))
            {
                // The same template filled with "Database=meltania_...;" targets the new tenant
                // database, and this exact string is what the caller later encrypts and stores on
                // the master company.
                var databaseConnection = string.Format(connectionString, $"Database={dbName};");
                DbContextOptionsBuilder<MELTANIADatabaseContext> optionsBuilder = new DbContextOptionsBuilder<MELTANIADatabaseContext>();
                optionsBuilder.UseNpgsql(databaseConnection);
                meltaniaDBContext = new MELTANIADatabaseContext(optionsBuilder.Options);

                // The schema is applied through the new context first; master CSV data is imported
                // only after migration succeeds.
                if (_iPostgresMigrationTools.Migrate(meltaniaDBContext))
                {
                    _iPostgresMigrationTools.ImportMasterCSVData(databaseConnection);
                    return databaseConnection;
                }
            }
            // The caller treats this empty result as failure and throws before writing any auth
            // rows.
            return string.Empty;
        }

        /// <summary>
        /// Requires meltaniaDBContext to point at the new tenant database. A null authUserEntity creates
        /// a new auth user with a reset code valid for 3 days and mails the create-password link;
        /// otherwise the existing auth user is reassigned, unlocked and undeleted.
        /// </summary>
        private void CreateUser(User model, long companyId, AuthUserEntity authUserEntity = null)
        {
            // Role rules depend on the caller's Role. A SuperAdmin user can only be made by a
            // SuperAdmin caller, and an Admin user cannot be made by a User-role caller. For
            // example, an Admin caller may create Admin or User, but not SuperAdmin.
            ValidateModel(model.Contact);
            if (model.Role == UserRole.SuperAdmin && Role != UserRole.SuperAdmin)
            {
                throw new ExceptionEx(InvalidValue("User Role"));
            }
            if (model.Role == UserRole.Admin && Role == UserRole.User)
            {
                throw new ExceptionEx(InvalidValue("User Role"));
            }
            ValidateModel(model.Address);
            // New login path: the auth row is saved, a create-password link is mailed, and the new
            // guid is written back onto the model.
            if (authUserEntity == null)
            {
                authUserEntity = new AuthUserEntity();
                authUserEntity.UserGuid = Guid.NewGuid();
                // The user name is the lowercased email, which matches the case-insensitive lookup
                // in CreateMasterAccount.
                authUserEntity.UserName = model.Contact.EmailAddress.ToLower();
                authUserEntity.FirstName = model.Contact.FirstName;
                authUserEntity.LastName = model.Contact.LastName;
                authUserEntity.ActivatedOn = DateTime.UtcNow;
                authUserEntity.PasswordResetCode = Guid.NewGuid();
                authUserEntity.IsPasswordResetRequired = true;
                authUserEntity.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(3);
                authUserEntity.Role = model.Role;
                authUserEntity.IsApproved = model.IsApproved;
                authUserEntity.MasterCompanyGuid = model.MasterCompany.MasterCompanyGuid;
                authUserEntity.CreatedTimestamp = DateTime.UtcNow;
                AuthContext.Users.Add(authUserEntity);
                AuthContext.SaveChanges();

                Logger.SaveLog(LogTypes.UserCreated, $"User created, Email Id: {model.Contact.EmailAddress}", model, authUserEntity.UserGuid, DTable.Users);

                var subject = string.Format("{0} - Account", AppSetting.AppName);
                // The link is WebUrl followed by "/account/resetpassword?resetcode=" and the reset
                // guid. The template takes full name, email, link and signature in that order.
                var link = string.Format("{0}/account/resetpassword?resetcode={1}", AppSetting.WebUrl, authUserEntity.PasswordResetCode);
                var content = string.Format(_template.RegistrationInternal, $"{model.Contact.FirstName} {model.Contact.LastName}", model.Contact.EmailAddress, link, _template.Signature);
                Mailer.SendEmail(model.Contact.EmailAddress, content, subject);
                Logger.SaveLog(LogTypes.PasswordCreateLinkSent, $"Password create link sent, Email Id: {model.Contact.EmailAddress}", content, authUserEntity.UserGuid, DTable.Users);
                model.UserGuid = authUserEntity.UserGuid;
            }
            else
            {
                // Existing login path: role, approval and master company are overwritten, and the
                // delete and lock flags are cleared. This save also writes any registration
                // changes the caller made on the tracked entity.
                authUserEntity.Role = model.Role;
                authUserEntity.IsApproved = model.IsApproved;
                authUserEntity.MasterCompanyGuid = model.MasterCompany.MasterCompanyGuid;
                authUserEntity.IsDeleted = false;
                authUserEntity.IsLocked = false;
                authUserEntity.UpdatedTimestamp = DateTime.UtcNow;
                AuthContext.SaveChanges();

                // The approval mail goes out only when IsApproved is true; null or false sends
                // nothing.
                if (model.IsApproved.HasValue)
                {
                    if (model.IsApproved.Value)
                    {
                        var subject = string.Format("{0} - Account Approved", AppSetting.AppName);
                        var content = string.Format(_template.RegistrationApproved, $"{model.Contact.FirstName} {model.Contact.LastName}", model.Contact.EmailAddress, _template.Signature);
                        Mailer.SendEmail(model.Contact.EmailAddress, content, subject);
                        Logger.SaveLog(LogTypes.UserApproved, $"Account approved email sent, Email Id: {model.Contact.EmailAddress}", content, authUserEntity.UserGuid, DTable.Users);
                    }
                }

                Logger.SaveLog(LogTypes.UserUpdated, $"User processed, User Name: {authUserEntity.UserName} Processed By: {UserAuth.UserName}", authUserEntity.UserGuid, DTable.Users);
            }

            // Address and contact are saved together first so their generated ids exist before the
            // user row refers to them.
            var addressEntity = model.Address.CopyToEntity<AddressEntity>();
            addressEntity.CountryId = model.Address.Country.CountryId;
            meltaniaDBContext.Addresses.Add(addressEntity);

            var contactEntity = model.Contact.CopyToEntity<ContactEntity>();
            meltaniaDBContext.Contacts.Add(contactEntity);

            meltaniaDBContext.SaveChanges();

            // The tenant user row shares its UserGuid with the auth login, which links the two
            // stores. MasterCompanyId is the tenant company id from CreateMasterCompany.
            var userEntity = model.CopyToEntity<UserEntity>();
            userEntity.UserGuid = authUserEntity.UserGuid;
            userEntity.MasterCompanyId = companyId;
            userEntity.UserName = model.Contact.EmailAddress.ToLower();
            userEntity.Role = model.Role;
            userEntity.IsApproved = model.IsApproved;
            userEntity.ContactId = contactEntity.ContactId;
            userEntity.AddressId = addressEntity.AddressId;
            meltaniaDBContext.Users.Add(userEntity);
            meltaniaDBContext.SaveChanges();

            // Only the User role gets per-module and per-company assignments here; Admin and
            // SuperAdmin get none.
            if (model.Role == UserRole.User)
            {
                _commonBO.SaveUserModules(userEntity.UserGuid, companyId, model.Modules);
                _commonBO.SaveUserCompanies(userEntity.UserId, model.CompanyList);
            }

            // Adds an address row and links it to the company through CompanyAddresses. For a
            // master company, CompanyId and MasterCompanyId are both companyId.
            if (model.Address != null)
            {
                addressEntity = model.Address.CopyToEntity<AddressEntity>();
                addressEntity.CountryId = model.Address.Country.CountryId;
                meltaniaDBContext.Addresses.Add(addressEntity);
                meltaniaDBContext.SaveChanges();

                var companyAddressEntity = new CompanyAddressEntity();
                companyAddressEntity.AddressId = addressEntity.AddressId;
                companyAddressEntity.CompanyId = companyId;
                companyAddressEntity.MasterCompanyId = companyId;
                meltaniaDBContext.CompanyAddresses.Add(companyAddressEntity);
                meltaniaDBContext.SaveChanges();
            }
        }

        /// <summary>
        /// Updates only the auth record of a master company (name, tenant, contact, address,
        /// expiry) and reconciles its module grants. Tenant database rows are not touched, and an
        /// unknown guid changes nothing.
        /// </summary>
        public void UpdateMasterCompany(Company model)
        {
            if (!Validations.IsValidString(model.CompanyName))
            {
                throw new Exception(InvalidValue("Company Name"));
            }

            // Here tenant text is checked with IsValidTenant before the uniqueness test.
            if (!string.IsNullOrEmpty(model.Tenant))
            {
                if (!Validations.IsValidTenant(model.Tenant))
                {
                    throw new Exception(InvalidValue("Tenant"));
                }

                // The uniqueness test leaves out the company itself, so saving an unchanged tenant
                // passes.
                if (AuthContext.Companies.Any(f => f.Tenant.ToLower() == model.Tenant.ToLower() && f.MasterCompanyGuid != model.MasterCompanyGuid))
                {
                    throw new Exception("Tenant already exists.");
                }
            }
            ValidateModel(model.Contact);
            var masterEntity = AuthContext.Companies.Where(f => f.MasterCompanyGuid == model.MasterCompanyGuid).FirstOrDefault();
            if (masterEntity != null)
            {
                masterEntity.CompanyName = model.CompanyName;
                masterEntity.Tenant = model.Tenant;
                masterEntity.ContactFirstName = model.Contact?.FirstName;
                masterEntity.ContactLastName = model.Contact?.LastName;
                masterEntity.EmailAddress = model.Contact?.EmailAddress;
                masterEntity.ContactNo = model.Contact?.ContactNumber;
                // Address fields are overwritten only when at least one address is sent; otherwise
                // the stored address stays.
                if (model.Addresses != null && model.Addresses.Count > 0)
                {
                    masterEntity.AddressLine1 = model.Addresses[0].AddressLine1;
                    masterEntity.AddressLine2 = model.Addresses[0].AddressLine2;
                    masterEntity.AddressLine3 = model.Addresses[0].AddressLine3;
                    masterEntity.City = model.Addresses[0].City;
                    masterEntity.Region = model.Addresses[0].Region;
                    masterEntity.PostCode = model.Addresses[0].PostCode;
                    masterEntity.CountryId = model.Addresses[0].Country?.CountryId;
                }
                masterEntity.ExpiresOn = model.ExpiresOn;
                masterEntity.UpdatedByGuid = UserGuid;
                masterEntity.UpdatedTimestamp = DateTime.UtcNow;
                AuthContext.SaveChangesWithoutBase();

                // Reconciles grants with the model. With stored {A, B} and sent {B, C}, C is added
                // by the first loop and A removed by the second. A null or empty sent list removes
                // every grant.
                var masterModules = AuthContext.CompanyModules.Where(f => f.MasterCompanyGuid == masterEntity.MasterCompanyGuid).ToList();
                if (model.Modules != null && model.Modules.Count > 0)
                {
                    foreach (var module in model.Modules)
                    {
                        var moduleExists = masterModules.Exists(f => f.ModuleId == module);
                        if (!moduleExists)
                        {
                            var moduleEntity = new MasterCompanyModuleEntity();
                            moduleEntity.MasterCompanyModuleGuid = Guid.NewGuid();
                            moduleEntity.MasterCompanyGuid = masterEntity.MasterCompanyGuid;
                            moduleEntity.ModuleId = module;
                            AuthContext.CompanyModules.Add(moduleEntity);
                            // Adding the new row to the local list as well lets the removal loop
                            // see it and keep it.
                            masterModules.Add(moduleEntity);
                        }
                    }
                    AuthContext.SaveChangesWithoutBase();
                }

                // Any stored module not in model.Modules is removed, and one save at the end
                // writes all the removals.
                foreach (var moduleEntity in masterModules)
                {
                    var moduleExists = model.Modules != null && model.Modules.Exists(f => f == moduleEntity.ModuleId);
                    if (!moduleExists)
                    {
                        AuthContext.CompanyModules.Remove(moduleEntity);
                    }
                }
                AuthContext.SaveChangesWithoutBase();

                SaveLogo(model.Logo, masterEntity.MasterCompanyGuid);
            }
        }

        /// <summary>
        /// Creates or updates the single settings row for a master company. All nine text fields
        /// are encrypted before storing, and everything is saved by one SaveChangesAsync at the
        /// end.
        /// </summary>
        public async Task SaveMasterCompanySetting(CompanySetting model)
        {
            var company = await AuthContext.Companies.Include(enc => enc.EncryptionKey).Where(f => f.MasterCompanyGuid == model.MasterCompanyGuid).FirstOrDefaultAsync();
            var masterCompenySetting = await AuthContext.CompanySettings.Where(f => f.MasterCompanyGuid == model.MasterCompanyGuid).FirstOrDefaultAsync();
            EncryptionKey encryptionKey = null;
            // The company key is used only when a key guid is stored and the key row loaded;
            // otherwise the app-wide key is used. GetMasterCompanySetting applies the same rule,
            // so reads match writes.
            if (company.EncryptionKeyGuid.HasValue && company.EncryptionKey != null)
            {
                encryptionKey = new EncryptionKey
                {
                    Key = company.EncryptionKey.Key,
                    IV = company.EncryptionKey.IV
                };
            }
            else
            {
                encryptionKey = _appSetting.EncryptionKey;
            }
            var encryption = new Encryption(encryptionKey);

            // With no row yet, a new one is created with creator fields; an existing row gets
            // updater fields only.
            if (masterCompenySetting == null)
            {
                masterCompenySetting = new MasterCompanySettingEntity();
                masterCompenySetting.MasterCompanySettingGuid = Guid.NewGuid();
                masterCompenySetting.MasterCompanyGuid = model.MasterCompanyGuid.Value;
                masterCompenySetting.CreatedById = UserId;
                masterCompenySetting.CreatedTimestamp = DateTime.UtcNow;
                AuthContext.CompanySettings.Add(masterCompenySetting);
            }
            else
            {
                masterCompenySetting.UpdatedById = UserId;
                masterCompenySetting.UpdatedTimestamp = DateTime.UtcNow;
            }

            masterCompenySetting.Heading1 = encryption.Encrypt(model.Heading1);
            masterCompenySetting.Heading2 = encryption.Encrypt(model.Heading2);
            masterCompenySetting.Heading3 = encryption.Encrypt(model.Heading3);
            masterCompenySetting.ShortText = encryption.Encrypt(model.ShortText);
            masterCompenySetting.MediumText = encryption.Encrypt(model.MediumText);
            masterCompenySetting.LongText = encryption.Encrypt(model.LongText);

            masterCompenySetting.ShortTextHtml = encryption.Encrypt(model.ShortTextHtml);
            masterCompenySetting.MediumTextHtml = encryption.Encrypt(model.MediumTextHtml);
            masterCompenySetting.LongTextHtml = encryption.Encrypt(model.LongTextHtml);

            // The logo is written to disk at once, before the database save. A later save failure
            // therefore leaves the new logo file in place.
            if (!string.IsNullOrEmpty(model.Logo))
            {
                SaveLogo(model.Logo, masterCompenySetting.MasterCompanyGuid);
            }
            await AuthContext.SaveChangesAsync();
        }

        /// <summary>
        /// Mirrors SaveMasterCompanySetting: it picks the key the same way, decrypts each stored
        /// field and reads the logo file when it exists.
        /// </summary>
        public async Task<CompanySetting> GetMasterCompanySetting(Guid masterCompanyGuid)
        {
            var company = await AuthContext.Companies.Include(enc => enc.EncryptionKey).Where(f => f.MasterCompanyGuid == masterCompanyGuid).FirstOrDefaultAsync();
            // When no settings row exists, the null-conditional passes null to each Decrypt call.
            var masterCompanySetting = await AuthContext.CompanySettings.Where(f => f.MasterCompanyGuid == masterCompanyGuid).FirstOrDefaultAsync();

            EncryptionKey encryptionKey = null;
            if (company.EncryptionKeyGuid.HasValue && company.EncryptionKey != null)
            {
                encryptionKey = new EncryptionKey
                {
                    Key = company.EncryptionKey.Key,
                    IV = company.EncryptionKey.IV
                };
            }
            else
            {
                encryptionKey = _appSetting.EncryptionKey;
            }
            var encryption = new Encryption(encryptionKey);

            var model = new CompanySetting();
            model.Heading1 = encryption.Decrypt(masterCompanySetting?.Heading1);
            model.Heading2 = encryption.Decrypt(masterCompanySetting?.Heading2);
            model.Heading3 = encryption.Decrypt(masterCompanySetting?.Heading3);
            model.ShortText = encryption.Decrypt(masterCompanySetting?.ShortText);
            model.MediumText = encryption.Decrypt(masterCompanySetting?.MediumText);
            model.LongText = encryption.Decrypt(masterCompanySetting?.LongText);
            model.ShortTextHtml = encryption.Decrypt(masterCompanySetting?.ShortTextHtml);
            model.MediumTextHtml = encryption.Decrypt(masterCompanySetting?.MediumTextHtml);
            model.LongTextHtml = encryption.Decrypt(masterCompanySetting?.LongTextHtml);

            // The path is built from the master guid exactly as SaveLogo builds it.
            var logo = Path.Combine(LogoStoragePath, masterCompanyGuid.ToString() + ".logo");
            if (File.Exists(logo))
            {
                model.Logo = File.ReadAllText(logo);
            }
            return model;
        }

        /// <summary>
        /// Soft delete: the flag and updater are set, and the database, key and modules stay. It
        /// returns false when no row matches. GetMasterCompanies hides such rows;
        /// GetMasterCompanyById still returns them.
        /// </summary>
        public bool DeleteMasterCompany(Guid companyGuid)
        {
            var entity = AuthContext.Companies.Where(f => f.MasterCompanyGuid == companyGuid).FirstOrDefault();
            if (entity != null)
            {
                entity.IsDeleted = true;
                entity.UpdatedByGuid = UserGuid;
                AuthContext.SaveChanges();
                return true;
            }
            return false;
        }

        public Dictionary<int, string> GetModules()
        {
            try
            {
                // Maps each Module enum member to its integer value and name; a member with value
                // 2 becomes key 2 with its member name as text.
                return Enum.GetValues(typeof(Module)).Cast<Module>().ToDictionary((Module t) => (int)t, (Module t) => t.ToString());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        #endregion

        #region User

        /// <summary>
        /// Lists pending sign-ups held on auth users, as view models built from the registration
        /// fields.
        /// </summary>
        public List<User> GetRegistrations()
        {
            try
            {
                var list = new List<User>();
                // Pending means the user has a RegistrationGuid and its registration is neither
                // processed nor deleted. CreateMasterAccount marks a registration processed, which
                // takes it off this list.
                var registrations = AuthContext.Users.Include(r => r.Registration).Where(f => f.RegistrationGuid.HasValue && !f.Registration.IsProcessed && !f.Registration.IsDeleted && !f.IsDeleted).ToList();
                if (registrations != null && registrations.Count > 0)
                {
                    foreach (var item in registrations)
                    {
                        var model = new User();
                        model.UserGuid = item.UserGuid;
                        model.RegistrationGuid = item.RegistrationGuid;
                        model.UserName = item.UserName;
                        model.ActivatedOn = item.ActivatedOn;
                        model.Contact = new Contact
                        {
                            EmailAddress = item.Registration.EmailAddress,
                            Title = item.Registration.Title,
                            FirstName = item.Registration.FirstName,
                            LastName = item.Registration.LastName,
                            CompanyName = item.Registration.CompanyName,
                            ContactNumber = item.Registration.ContactNumber,
                            FaxNumber = item.Registration.FaxNumber,
                            MobileNumber = item.Registration.MobileNumber
                        };
                        model.Address = new Address
                        {
                            AddressLine1 = item.Registration.AddressLine1,
                            AddressLine2 = item.Registration.AddressLine2,
                            AddressLine3 = item.Registration.AddressLine3,
                            City = item.Registration.City,
                            Region = item.Registration.Region,
                            PostCode = item.Registration.PostCode,
                            Country = new Country
                            {
                                CountryId = item.Registration.CountryId,
                                CountryName = item.Registration.CountryName
                            }
                        };
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads the tenant DbContext given to this object, not the auth store. Returns null for a
        /// missing or soft-deleted user.
        /// </summary>
        public User GetUserById(Guid userGuid)
        {
            var user = DbContext.Users.Include(c => c.Contact).Include(c => c.Address)
                    .Where(f => f.UserGuid == userGuid && !f.IsDeleted).FirstOrDefault();
            if (user != null)
            {
                // Copy maps the user row's own members onto the view model; contact and address
                // follow separately.
                var model = user.Copy<User>();
                // Copy maps members of the same type only, so the included contact and address are
                // mapped to their view models here.
                model.Contact = user.Contact.Copy<Contact>();
                model.Address = user.Address.Copy<Address>();
                if (model.Address != null && user.Address != null)
                {
                    if (user.Address.CountryId.HasValue)
                    {
                        // The country is looked up through GenericBO only when the address has a
                        // CountryId; otherwise it is left as mapped.
                        model.Address.Country = _iGeneric.GetCountryById(user.Address.CountryId.Value);
                    }
                }
                return model;
            }
            return null;
        }

        /// <summary>
        /// Uses the same filters as GetRegistrations, narrowed to one user and registration pair.
        /// Returns null when the pair is processed, deleted or does not match.
        /// </summary>
        public User GetRegistrationById(Guid userGuid, Guid registrationGuid)
        {
            var registration = AuthContext.Users.Include(r => r.Registration)
                .Where(f => f.UserGuid == userGuid && f.RegistrationGuid == registrationGuid && !f.Registration.IsProcessed && !f.Registration.IsDeleted && !f.IsDeleted).FirstOrDefault();
            if (registration != null)
            {
                return new User
                {
                    UserGuid = userGuid,
                    UserName = registration.UserName,
                    Contact = new Contact
                    {
                        EmailAddress = registration.Registration.EmailAddress,
                        Title = registration.Registration.Title,
                        FirstName = registration.Registration.FirstName,
                        LastName = registration.Registration.LastName,
                        CompanyName = registration.Registration.CompanyName,
                        ContactNumber = registration.Registration.ContactNumber,
                        FaxNumber = registration.Registration.FaxNumber,
                        MobileNumber = registration.Registration.MobileNumber
                    },
                    Address = new Address
                    {
                        AddressLine1 = registration.Registration.AddressLine1,
                        AddressLine2 = registration.Registration.AddressLine2,
                        AddressLine3 = registration.Registration.AddressLine3,
                        City = registration.Registration.City,
                        Region = registration.Registration.Region,
                        PostCode = registration.Registration.PostCode,
                        Country = new Country
                        {
                            CountryId = registration.Registration.CountryId,
                            CountryName = registration.Registration.CountryName
                        }
                    }
                };
            }
            return null;
        }

        /// <summary>
        /// Only for users that are not yet activated and not deleted. Name and email come from the
        /// registration, and the result of EmailActivationLink is returned; null when no guid is
        /// given or nothing matches.
        /// </summary>
        public string SendActivationLink(User model)
        {
            try
            {
                if (model.UserGuid.HasValue)
                {
                    var existingRegistration = AuthContext.Users.Include(r => r.Registration)
                        .Where(f => f.UserGuid == model.UserGuid && !f.ActivatedOn.HasValue && !f.IsDeleted).FirstOrDefault();
                    if (existingRegistration != null)
                    {
                        var userModel = new User();
                        userModel.UserGuid = existingRegistration.UserGuid;
                        userModel.UserName = existingRegistration.UserName;
                        userModel.Contact = new Contact
                        {
                            FirstName = existingRegistration.Registration?.FirstName,
                            LastName = existingRegistration.Registration?.LastName,
                            EmailAddress = existingRegistration.Registration?.EmailAddress
                        };
                        return _commonBO.EmailActivationLink(userModel);
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public bool DeleteRegistration(Guid userGuid, Guid registrationGuid)
        {
            try
            {
                var registration = AuthContext.Users.Include(r => r.Registration)
                    .Where(f => f.UserGuid == userGuid && f.RegistrationGuid == registrationGuid && !f.IsDeleted).FirstOrDefault();
                if (registration != null)
                {
                    // Removes the auth user row itself rather than flagging it; the log entry is
                    // written only after the save succeeds.
                    AuthContext.Users.Remove(registration);

                    AuthContext.SaveChangesWithoutBase();
                    Logger.SaveLog(LogTypes.RegistrationDeleted, $"Registration deleted, User Name: {registration.UserName} Deleted By: {UserAuth.UserName}");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return false;
        }

        /// <summary>
        /// Lists activated, non-deleted users that belong to a master company, with that company's
        /// name.
        /// </summary>
        public async Task<List<User>> GetAuthUsers()
        {
            try
            {
                var list = new List<User>();
                // Including MasterCompany means the company name comes from the same query, and
                // the MasterCompanyGuid filter means each user has one.
                var users = await AuthContext.Users.Include(c => c.MasterCompany).Where(f => f.MasterCompanyGuid.HasValue && f.ActivatedOn.HasValue && !f.IsDeleted).ToListAsync();
                if (users != null && users.Count > 0)
                {
                    foreach (var item in users)
                    {
                        var model = new User();
                        model.MasterCompany = new Company();
                        model.UserGuid = item.UserGuid;
                        model.UserName = item.UserName;
                        model.Role = item.Role;
                        model.MasterCompany.CompanyGuid = item.MasterCompanyGuid;
                        model.MasterCompany.CompanyName = item.MasterCompany.CompanyName;
                        model.IsLocked = item.IsLocked;
                        list.Add(model);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Moves a user between master companies. It soft-deletes the user row in the old company's
        /// database and points the auth login at the new company. It then makes sure the new
        /// database holds an undeleted Admin row, copying contact and address from the old row when
        /// the user is missing there.
        /// </summary>
        public async Task UpdateAuthUser(Guid userGuid, Guid oldMasterCompanyGuid, Guid newMasterCompanyGuid)
        {
            var oldMasterCompany = await AuthContext.Companies.Include(ec => ec.EncryptionKey)
                .Where(f => f.MasterCompanyGuid == oldMasterCompanyGuid).FirstOrDefaultAsync();
            UserEntity oldUserEntity = null;

            if (oldMasterCompany != null)
            {
                var oldConnectionString = string.Empty;
                if (!string.IsNullOrEmpty(oldMasterCompany.ConnectionString))
                {
                    // Key and IV each fall back to the app-wide value separately. A company with
                    // no stored connection string uses the default database through the app
                    // template.
                    oldConnectionString = new Encryption(oldMasterCompany.EncryptionKey?.Key ?? AppSetting.EncryptionKey.Key, oldMasterCompany.EncryptionKey?.IV ?? AppSetting.EncryptionKey.IV)
                            .Decrypt(oldMasterCompany.ConnectionString);
                }
                else
                {
                    oldConnectionString = string.Format(AppSetting.DBConnectionString, "Database=" + AppSetting.DefaultDatabase + ";");
                }

                // Each database gets its own short-lived context, disposed in finally even when
                // the update throws.
                var dbContext = GetDBContext(oldConnectionString);
                try
                {
                    // Contact and address are loaded with the old row so the new database can
                    // receive copies of them.
                    oldUserEntity = await dbContext.Users.Include(c => c.Contact).Include(a => a.Address)
                            .Where(f => f.UserGuid == userGuid).FirstOrDefaultAsync();
                    oldUserEntity.IsDeleted = true;
                    oldUserEntity.UpdatedTimestamp = DateTime.UtcNow;
                    await dbContext.SaveChangesAsync();
                }
                finally
                {
                    dbContext?.Dispose();
                }
            }

            // The new company's connection string is resolved by the same rules as the old one.
            var newMasterCompany = await AuthContext.Companies.Include(ec => ec.EncryptionKey)
                .Where(f => f.MasterCompanyGuid == newMasterCompanyGuid).FirstOrDefaultAsync();

            if (newMasterCompany != null)
            {
                var connectionString = string.Empty;
                if (!string.IsNullOrEmpty(newMasterCompany.ConnectionString))
                {
                    var encryption = new Encryption(newMasterCompany.EncryptionKey?.Key ?? AppSetting.EncryptionKey.Key, newMasterCompany.EncryptionKey?.IV ?? AppSetting.EncryptionKey.IV);
                    connectionString = encryption.Decrypt(newMasterCompany.ConnectionString);
                }
                else
                {
                    connectionString = string.Format(AppSetting.DBConnectionString, "Database=" + AppSetting.DefaultDatabase + ";");
                }

                // The auth store is saved before the tenant row. If the tenant step fails, the
                // login already points at the new company.
                var authUser = await AuthContext.Users.Where(f => f.UserGuid == userGuid).FirstOrDefaultAsync();
                authUser.MasterCompanyGuid = newMasterCompanyGuid;
                await AuthContext.SaveChangesAsync();

                var dbContext = GetDBContext(connectionString);
                try
                {
                    var newUserEntity = await dbContext.Users.Where(f => f.UserGuid == userGuid).FirstOrDefaultAsync();
                    if (newUserEntity == null)
                    {
                        // The old contact and address entities are reused with a fresh guid and an
                        // id of 0. The new context therefore inserts them as new rows and
                        // generates their ids.
                        var addressEntity = oldUserEntity.Address;
                        addressEntity.AddressGuid = Guid.NewGuid();
                        addressEntity.AddressId = 0;
                        dbContext.Addresses.Add(addressEntity);

                        var contactEntity = oldUserEntity.Contact;
                        contactEntity.ContactGuid = Guid.NewGuid();
                        contactEntity.ContactId = 0;
                        dbContext.Contacts.Add(contactEntity);

                        await dbContext.SaveChangesAsync();

                        newUserEntity = new UserEntity();
                        newUserEntity.UserGuid = authUser.UserGuid;
                        newUserEntity.UserName = authUser.UserName;
                        newUserEntity.Role = authUser.Role;
                        newUserEntity.IsApproved = true;
                        newUserEntity.ContactId = contactEntity.ContactId;
                        newUserEntity.AddressId = addressEntity.AddressId;
                        newUserEntity.CreatedTimestamp = DateTime.UtcNow;
                        dbContext.Users.Add(newUserEntity);
                    }

                    newUserEntity.UpdatedTimestamp = DateTime.UtcNow;
                    // MasterCompanyId comes from the master company row with the same guid in the
                    // new database. If there is none, FirstOrDefault on the id gives 0.
                    newUserEntity.MasterCompanyId = dbContext.Companies.Where(f => f.CompanyGuid == newMasterCompanyGuid && f.IsMaster).Select(s => s.CompanyId).FirstOrDefault();
                    newUserEntity.Role = UserRole.Admin;
                    newUserEntity.IsApproved = true;
                    newUserEntity.IsDeleted = false;
                    await dbContext.SaveChangesAsync();
                }
                finally
                {
                    dbContext?.Dispose();
                }
            }
        }

        /// <summary>
        /// Builds a new Npgsql-backed tenant context for the given connection string. The caller
        /// owns it and must dispose it, as UpdateAuthUser does in its finally blocks.
        /// </summary>
        private MELTANIADatabaseContext GetDBContext(string connectionString)
        {
            DbContextOptionsBuilder<MELTANIADatabaseContext> optionsBuilder = new DbContextOptionsBuilder<MELTANIADatabaseContext>();
            optionsBuilder.UseNpgsql(connectionString);
            return new MELTANIADatabaseContext(optionsBuilder.Options);
        }

        #endregion
    }
}
