/*
 * Handles account work against two stores: the auth context (login records, registrations,
 * companies, keys) and the main context (users, contacts, addresses, modules, per-user data).
 * Sign-up runs through CreateUser or RegisterUser, which create an inactive auth user and mail an
 * activation code that ValidateActivation and ActivateUserAccount later consume. Login runs
 * AuthenticateUser, which returns a User built by EntityToModel with the company connection string
 * decrypted; SignIn then turns that User into a signed JWT. Password recovery is ResetPassword,
 * then ValidatePasswordReset, then the caller's own password update. Failed logins, locks and
 * reset codes live on the auth user row and are shared by these methods.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace LanneDor.MELTANIA.BusinessObjects
{
    public class AccountBO : Base, IAccount
    {
        /// <summary>
        /// Holds the e-mail body format strings and signature loaded from the storage path, so
        /// every mail in this class is produced with String.Format.
        /// </summary>
        private readonly Template template;

        public AccountBO(MELTANIAAuthDatabaseContext authContext, MELTANIADatabaseContext dbContext, AppSetting appSetting, IHttpContextAccessor httpContextAccessor) : base(authContext, dbContext, appSetting, httpContextAccessor)
        {
            template = new Template(appSetting.StoragePath);
        }

        public async Task<Guid?> GetMasterCompanyGuid(string tenant)
        {
            // Tenant matching ignores case, so "Acme" and "ACME" find the same company; with no
            // match FirstOrDefaultAsync gives null.
            return await AuthContext.Companies.Where(f => f.Tenant.ToLower() == tenant.ToLower()).Select(s => s.MasterCompanyGuid).FirstOrDefaultAsync();
        }

        /// <summary>
        /// Creates the full user at once in both stores, unlike RegisterUser, which only records a
        /// registration. It returns true whether the address was new or already taken; in the
        /// second case only a notice mail is sent, so the caller cannot tell the two apart from the
        /// result.
        /// </summary>
        public bool CreateUser(User model)
        {
            try
            {
                // Only the contact is validated before the existence check, because the email
                // address is what that check needs; the address is validated only on the new-user
                // path.
                ValidateModel(model.Contact);

                string emailSubject = String.Format("{0} - Sign up", AppSetting.AppName);

                if (!IsUserExists(model.Contact.EmailAddress))
                {
                    ValidateModel(model.Address);

                    var address = model.Address.CopyToEntity<AddressEntity>();
                    // Reads CountryId.Value directly, so a new user must come with a country whose
                    // id is set.
                    address.CountryId = model.Address.Country.CountryId.Value;
                    DbContext.Addresses.Add(address);

                    var contact = model.Contact.CopyToEntity<ContactEntity>();
                    DbContext.Contacts.Add(contact);

                    // Saved first so the database-generated ContactId and AddressId exist before
                    // the user row points at them.
                    DbContext.SaveChanges();

                    var user = model.CopyToEntity<UserEntity>();
                    user.UserName = model.Contact.EmailAddress.ToLower();
                    user.Role = UserRole.User;
                    user.ContactId = contact.ContactId;
                    user.AddressId = address.AddressId;

                    DbContext.Users.Add(user);
                    // Address, contact, user and auth user go through three SaveChanges calls on
                    // two contexts; if a later save or the mail fails, the rows already saved
                    // remain.
                    DbContext.SaveChanges();

                    // The auth user gets the same UserGuid as the main-store user, which is how
                    // the two records are tied together.
                    AuthUserEntity authUser = new AuthUserEntity();
                    authUser.UserGuid = user.UserGuid;
                    authUser.UserName = model.Contact.EmailAddress.ToLower();
                    authUser.FirstName = model.Contact.FirstName;
                    authUser.LastName = model.Contact.LastName;
                    authUser.ActivationCode = Guid.NewGuid();
                    authUser.Role = UserRole.User;
                    // The account starts needing a password set, and its activation window is
                    // three days; ValidateActivation compares this same PasswordResetExpiresOn by
                    // date.
                    authUser.IsPasswordResetRequired = true;
                    authUser.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(3);
                    AuthContext.Users.Add(authUser);

                    AuthContext.SaveChanges();

                    Logger.SaveLog(LogTypes.SignUp, "User registration, Email Id: " + user.UserName, model, user.UserGuid, DTable.Users, null, user.UserName);


                    string activationLink = String.Format("{0}/account/registrationactivation?activationcode={1}", AppSetting.WebUrl, authUser.ActivationCode);

                    // Registration placeholders are filled in order: {0} full name, {1} user name,
                    // {2} activation link, {3} signature.
                    string emailBody = String.Format(template.Registration, model.Contact.FirstName + " " + model.Contact.LastName, user.UserName, activationLink, template.Signature);

                    Mailer.SendEmail(model.Contact.EmailAddress, emailBody, emailSubject);

                    Logger.SaveLog(LogTypes.EmailSentRegistrationActivation, "Activation link sent, Email Id: " + user.UserName, (string)null, user.UserGuid, DTable.Users, user.UserName);
                }
                else
                {

                    string emailBody = String.Format(template.RegistrationExists, model.Contact.FirstName, model.Contact.EmailAddress, template.Signature);

                    Mailer.SendEmail(model.Contact.EmailAddress, emailBody, emailSubject);

                    Logger.SaveLog(LogTypes.SignUp, "User already exists,  Email Id: " + model.Contact.EmailAddress, model, null, null, null, model.Contact.EmailAddress);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Records a pending registration only in the auth store; no main-store user, contact or
        /// address is written here. Same existence handling and return value as CreateUser.
        /// </summary>
        public bool RegisterUser(User model)
        {
            try
            {
                ValidateModel(model.Contact);

                string emailSubject = String.Format("{0} - Sign up", AppSetting.AppName);

                if (!IsUserExists(model.Contact.EmailAddress))
                {
                    ValidateModel(model.Address);

                    RegistrationEntity userRegistration = new RegistrationEntity();
                    userRegistration.RegistrationGuid = Guid.NewGuid();
                    userRegistration.EmailAddress = model.Contact.EmailAddress.ToLower();
                    userRegistration.Title = model.Contact.Title;
                    userRegistration.FirstName = model.Contact.FirstName;
                    userRegistration.LastName = model.Contact.LastName;
                    userRegistration.JobTitle = model.Contact.JobTitle;
                    userRegistration.CompanyName = model.Contact.CompanyName;
                    userRegistration.ContactNumber = model.Contact.ContactNumber;
                    userRegistration.FaxNumber = model.Contact.FaxNumber;
                    userRegistration.MobileNumber = model.Contact.MobileNumber;
                    userRegistration.AddressLine1 = model.Address.AddressLine1;
                    userRegistration.AddressLine2 = model.Address.AddressLine2;
                    userRegistration.AddressLine3 = model.Address.AddressLine3;
                    userRegistration.City = model.Address.City;
                    userRegistration.Region = model.Address.Region;
                    userRegistration.PostCode = model.Address.PostCode;
                    // Unlike CreateUser, a missing country is allowed and leaves both country
                    // fields null.
                    userRegistration.CountryId = model.Address.Country?.CountryId;
                    userRegistration.CountryName = model.Address.Country?.CountryName;
                    userRegistration.CreatedTimestamp = DateTime.UtcNow;
                    AuthContext.Registrations.Add(userRegistration);

                    
                    // This auth user gets a fresh UserGuid and is linked to the registration
                    // through RegistrationGuid instead of to a main-store user.
                    AuthUserEntity authUser = new AuthUserEntity();
                    authUser.UserGuid = Guid.NewGuid();
                    authUser.RegistrationGuid = userRegistration.RegistrationGuid;
                    authUser.UserName = model.Contact.EmailAddress.ToLower();
                    authUser.FirstName = model.Contact.FirstName;
                    authUser.LastName = model.Contact.LastName;
                    authUser.ActivationCode = Guid.NewGuid();
                    authUser.Role = UserRole.User;
                    authUser.IsPasswordResetRequired = true;
                    authUser.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(3);
                    authUser.CreatedTimestamp = DateTime.UtcNow;
                    AuthContext.Users.Add(authUser);

                    // A single SaveChanges writes both the registration and the auth user.
                    AuthContext.SaveChanges();

                    Logger.SaveLog(LogTypes.SignUp, "User registration, Email Id: " + authUser.UserName, model, authUser.UserGuid, DTable.Users, null, authUser.UserName);


                    string activationLink = String.Format("{0}/account/registrationactivation?activationcode={1}", AppSetting.WebUrl, authUser.ActivationCode);

                    string emailBody = String.Format(template.Registration, model.Contact.FirstName + " " + model.Contact.LastName, authUser.UserName, activationLink, template.Signature);

                    Mailer.SendEmail(model.Contact.EmailAddress, emailBody, emailSubject);

                    Logger.SaveLog(LogTypes.EmailSentRegistrationActivation, "Activation link sent, Email Id: " + authUser.UserName, (string)null, authUser.UserGuid, DTable.Users, authUser.UserName);
                }
                else
                {

                    string emailBody = String.Format(template.RegistrationExists, model.Contact.FirstName, model.Contact.EmailAddress, template.Signature);

                    Mailer.SendEmail(model.Contact.EmailAddress, emailBody, emailSubject);

                    Logger.SaveLog(LogTypes.SignUp, "User already exists,  Email Id: " + model.Contact.EmailAddress, model, null, null, null, model.Contact.EmailAddress);
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns a User only for a correct password on an approved, activated, undeleted account
        /// whose company is live. Every other outcome throws, and the wrong-password, unknown-user
        /// and still-locked cases use the same Forbidden message, so the caller cannot tell them
        /// apart.
        /// </summary>
        public User AuthenticateUser(AuthCreds model)
        {
            try
            {
                if (string.IsNullOrEmpty(model.UserName))
                {
                    throw new Exception(MissingValue("Email Address"));
                }
                if (string.IsNullOrEmpty(model.Password))
                {
                    throw new Exception(MissingValue("Password"));
                }

                // The company filter is skipped for SuperAdmin. For others the company must be
                // undeleted and its ExpiresOn empty or not before today by date, so a company
                // expiring on a given day still allows login for all of that day.
                var authEntity = AuthContext.Users.Include(c => c.MasterCompany).ThenInclude(c => c.MasterModules).Include(c => c.MasterCompany).ThenInclude(ek => ek.EncryptionKey).Where(f => f.UserName.ToLower() == model.UserName.ToLower() && f.IsApproved.HasValue && f.IsApproved.Value && f.ActivatedOn.HasValue && !f.IsDeleted && (f.Role == UserRole.SuperAdmin || ((!f.MasterCompany.ExpiresOn.HasValue || f.MasterCompany.ExpiresOn.Value.Date >= DateTime.UtcNow.Date) && !f.MasterCompany.IsDeleted))).FirstOrDefault();
              
                if (authEntity != null)
                {
                    User user = null;

                    // The stored salt re-derives the hash from the typed password; equality with
                    // the stored hash is the whole password check.
                    PasswordCrypt hashedPassword = new Encryption().RfcEncrypt(model.Password, authEntity.PasswordSalt);

                    if (authEntity.PasswordHash == hashedPassword.PasswordHash)
                    {
                        // A lock is only checked once the password is right; the wrong-password
                        // branch below runs whether or not the account is locked.
                        if (authEntity.IsLocked.HasValue && authEntity.IsLocked.Value)
                        {
                            // Locks lift after 20 minutes. Example: locked at 10:00, a correct
                            // password at 10:15 is refused, one at 10:20 unlocks and logs in. This
                            // relies on LockedOn being set whenever IsLocked is true, as the
                            // failure branch does.
                            if (DateTime.UtcNow >= authEntity.LockedOn.Value.AddMinutes(20))
                            {
                                authEntity.FailedLoginCount = 0;
                                authEntity.IsLocked = false;
                                authEntity.UnlockedOn = DateTime.UtcNow;
                                authEntity.LastLoginOn = DateTime.UtcNow;

                                AuthContext.SaveChanges();

                                Logger.SaveLog(LogTypes.Login, string.Format("Login success, Email Id: {0}, account auto unlocked on {1:dd/MM/yyyy HH:mm:ss}", authEntity.UserName, authEntity.UnlockedOn.Value), authEntity.UserGuid, DTable.Users, authEntity.UserName);


                                user = EntityToModel(authEntity);
                            }
                            else
                            {
                                Logger.SaveLog(LogTypes.LoginFailed, string.Format("User account locked on {0:dd/MM/yyyy HH:mm:ss}, Email Id: {1}", authEntity.LockedOn.Value, model.UserName), model.UserName);

                                throw new ExceptionEx(HttpStatusCode.Forbidden, "Invalid Email Address/Password", "");
                            }
                        }
                        else
                        {
                            // A successful login resets the failure count, so only consecutive
                            // failures lead to a lock.
                            authEntity.FailedLoginCount = 0;
                            authEntity.LastLoginOn = DateTime.UtcNow;
                            AuthContext.SaveChanges();

                            Logger.SaveLog(LogTypes.Login, "Login success, Email Id: " + authEntity.UserName, authEntity.MasterCompanyGuid, authEntity.UserGuid, DTable.Users, authEntity.UserName);

                            user = EntityToModel(authEntity);
                        }
                    }
                    else
                    {
                        authEntity.FailedLoginCount++;

                        // The test is equality, so only the fifth consecutive failure locks and
                        // sends the lockout mail. Example: count 4 plus a wrong password gives 5,
                        // locked; a sixth wrong password gives 6, only logged, and LockedOn keeps
                        // the earlier time.
                        if (authEntity.FailedLoginCount == 5) //lock account after 5 attempts
                        {
                            authEntity.IsLocked = true;
                            authEntity.LockedOn = DateTime.UtcNow;
                            // Mail or log errors here are caught and logged so the lock is still
                            // saved by the SaveChanges below.
                            try
                            {
                                string emailSubject = String.Format("{0} - Account Lockout", AppSetting.AppName);
                                String emailBody = string.Format(template.AccountLockout, model.UserName, template.Signature);
                                Mailer.SendEmail(model.UserName, emailBody, emailSubject);
                                Logger.SaveLog(LogTypes.LoginFailed, "Account locked, Email Id: " + model.UserName, emailBody, authEntity.UserGuid, DTable.Users, model.UserName);
                            }
                            catch (Exception ex)
                            {
                                Logger.SaveLog(LogTypes.Exception, ex.Message, authEntity.UserGuid, DTable.Users);
                            }
                        }
                        else
                        {
                            Logger.SaveLog(LogTypes.LoginFailed, "Invalid Email Address/Password, Email Id: " + model.UserName, model.UserName);
                        }
                        // The incremented count, and any lock, is saved before the exception, so
                        // it persists even though the call fails.
                        AuthContext.SaveChanges();
                        throw new ExceptionEx(HttpStatusCode.Forbidden, "Invalid Email Address/Password", "");
                    }
                    return user;
                }
                else
                {
                    throw new ExceptionEx(HttpStatusCode.Forbidden, "Invalid Email Address/Password", "");
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Copies the fields SignIn needs and, for a user with a company, decrypts the stored
        /// connection string and collects the company's module ids. A SuperAdmin with no company
        /// comes back with MasterCompany null.
        /// </summary>
        private User EntityToModel(AuthUserEntity authEntity)
        {
            User user = new User
            {
                UserGuid = authEntity.UserGuid,
                UserName = authEntity.UserName,
                Role = authEntity.Role,
                IsPasswordResetRequired = authEntity.IsPasswordResetRequired
            };

            if (authEntity.MasterCompany != null)
            {
                user.MasterCompany = new Company
                {
                    MasterCompanyGuid = authEntity.MasterCompanyGuid,
                    CompanyName = authEntity.MasterCompany.CompanyName,
                    ConnectionString = authEntity.MasterCompany.ConnectionString
                };

                // A company without its own key record falls back to the application-wide key; the
                // same key is then used to decrypt the connection string, so both must match the
                // key it was encrypted with.
                if (authEntity.MasterCompany.EncryptionKeyGuid != null && authEntity.MasterCompany.EncryptionKey != null)
                {
                    user.MasterCompany.EncryptionKey = new EncryptionKey
                    {
                        Key = authEntity.MasterCompany.EncryptionKey.Key,
                        IV = authEntity.MasterCompany.EncryptionKey.IV
                    };
                }
                else
                {
                    user.MasterCompany.EncryptionKey = AppSetting.EncryptionKey;
                }
            }

            if (user != null && user.MasterCompany != null)
            {
                Encryption encryptDecrypt = new Encryption(user.MasterCompany.EncryptionKey);
                user.MasterCompany.ConnectionString = encryptDecrypt.Decrypt(user.MasterCompany.ConnectionString);

                if (authEntity.MasterCompany.MasterModules != null)
                {
                    // Module list exists only when the module rows were loaded; AuthenticateUser
                    // includes them through ThenInclude.
                    user.MasterCompany.Modules = authEntity.MasterCompany.MasterModules.ToList().Select(s => s.ModuleId).ToList();
                }
            }

            return user;

        }

        /// <summary>
        /// Builds the claims and the signed token for a user already authenticated by
        /// AuthenticateUser. SuperAdmin gets only the role, guid, any company name and connection
        /// string, and the userauth claim; every other role also gets the encryption key, ids,
        /// companies and modules.
        /// </summary>
        public UserAuth SignIn(User model)
        {
            UserAuth userAuth = new UserAuth();
            userAuth.UserName = model.UserName;
            userAuth.EmailId = model.UserName;
            // EmailId starts as the user name and is replaced below by the contact's address when
            // a main-store user is found, which may leave it null if that contact has none.
            userAuth.Role = model.Role;

            List<Claim> claimList = new List<Claim>()
            {
                new Claim("userrole", model.Role.ToString()),
                new Claim("userguid", model.UserGuid.ToString())
            };

            if (model.MasterCompany != null)
            {
                if (model.MasterCompany.MasterCompanyGuid != null)
                {
                    claimList.Add(new Claim("mastercompanyguid", model.MasterCompany.MasterCompanyGuid.ToString()));
                    claimList.Add(new Claim("mastercompanyname", model.MasterCompany.CompanyName));
                    // The connection string and the key below go into the token encrypted with
                    // the application's key, so the client holding the token can read neither.
                    if (!String.IsNullOrEmpty(model.MasterCompany.ConnectionString))
                    {
                        claimList.Add(new Claim("connectionstring", new Encryption(AppSetting.EncryptionKey).Encrypt(model.MasterCompany.ConnectionString)));
                    }
                }
            }

            if (model.Role != UserRole.SuperAdmin)
            {
                // The company key is serialised to JSON and encrypted with the application key
                // before going into the token, the same way as the connection string above.
                claimList.Add(new Claim("encryptionkey", new Encryption(AppSetting.EncryptionKey).Encrypt(JsonConvert.SerializeObject(model.MasterCompany.EncryptionKey))));

                // ClaimsIdentity takes the claims present at this point, so userid,
                // mastercompanyid, usercompanies and usermodules added later go only into the
                // token, not into the current request's identity.
                HttpContext?.User?.AddIdentity(new ClaimsIdentity(claimList));

                // Ids of companies linked to this user in the main store, later joined into one
                // comma-separated claim; an empty list gives an empty string.
                var userCompanies = DbContext.UserCompanies.Include(u => u.User).Where(f => f.User.UserGuid == model.UserGuid).Select(s => s.CompanyId).ToList();

                var user = DbContext.Users.Include(c => c.MasterCompany).Include(c => c.Contact).Where(f => f.UserGuid == model.UserGuid).FirstOrDefault();

                if (model.MasterCompany.Modules != null)
                {
                    model.Modules = new List<Module>();

                    // A User gets only modules granted to them that their company also has, the
                    // intersection of the two lists. Example: company {A, B}, user granted {B, C}
                    // gives {B}.
                    if (model.Role == UserRole.User)
                    {
                        var userModules = DbContext.UserModules.Include(u => u.User).Where(f => f.User.UserGuid == model.UserGuid).Select(s => s.ModuleId).ToList();
                        if (userModules != null)
                        {
                            foreach (Module module in userModules)
                            {
                                if (model.MasterCompany.Modules.ToList().Exists(f => f == module))
                                {
                                    model.Modules.Add(module);
                                }
                            }
                        }
                    }
                    else if (model.Role == UserRole.Admin)
                    {
                        foreach (Module module in model.MasterCompany.Modules)
                        {
                            model.Modules.Add(module);
                        }
                    }
                }

                if (user != null)
                {
                    userAuth.EmailId = user.Contact?.EmailAddress;
                    userAuth.FirstName = user.Contact?.FirstName;
                    userAuth.LastName = user.Contact?.LastName;

                    claimList.Add(new Claim("userid", user.UserId.ToString()));
                    if (user.MasterCompanyId != null)
                    {
                        claimList.Add(new Claim("mastercompanyid", user.MasterCompanyId.ToString()));
                    }
                }

                // Both lists travel as comma-separated text, so readers of the token must split
                // them back.
                claimList.Add(new Claim("usercompanies", string.Join<long>(",", userCompanies)));
                claimList.Add(new Claim("usermodules", string.Join<Module>(",", model.Modules)));
            }
            // Added for every role and last, so it carries userAuth as filled so far; Token and
            // Timestamp are set afterwards and are not in it.
            claimList.Add(new Claim("userauth", JsonConvert.SerializeObject(userAuth)));

            // HS256 over the UTF-8 bytes of the configured key; whoever validates the token must
            // use the same key.
            var creds = new SigningCredentials(new SymmetricSecurityKey(Encoding.UTF8.GetBytes(AppSetting.JWTSetting.Key)), "HS256");

            // The issuer is passed as both issuer and audience, and the token is valid from now
            // for one day.
            var token = new JwtSecurityToken(AppSetting.JWTSetting.Issuer, AppSetting.JWTSetting.Issuer, claimList, DateTime.UtcNow, DateTime.UtcNow.AddDays(1), creds);

            userAuth.Token = new JwtSecurityTokenHandler().WriteToken(token);
            userAuth.Timestamp = DateTime.UtcNow;
            userAuth.Modules = model.Modules;

            return userAuth;
        }

        /// <summary>
        /// Accepts an activation code only for a not-yet-activated, undeleted user whose window has
        /// not passed by date. Example: signed up Monday 23:00 UTC, expiry Thursday 23:00, still
        /// accepted Thursday 23:59. Returns null on failure, after logging it.
        /// </summary>
        public User ValidateActivation(Guid activationCode)
        {
            try
            {
                var authUser = (from f in AuthContext.Users
                                where f.ActivationCode == activationCode && f.PasswordResetExpiresOn.HasValue && f.PasswordResetExpiresOn.Value.Date >= DateTime.UtcNow.Date && !f.ActivatedOn.HasValue && !f.IsDeleted
                                select f).FirstOrDefault();

                if (authUser != null)
                {
                    Logger.SaveLog(LogTypes.ActivationValidationSuccess, "Activation validation success, Email Id: " + authUser.UserName, authUser.UserGuid, DTable.Users, authUser.UserName);

                    // Returns a copy, so changes to the result are not tracked by the auth
                    // context.
                    return authUser.Copy<User>();
                }

                Logger.SaveLog(LogTypes.ActivationValidationFailed, string.Format("Activation validation failed, Activation Code: {0}", activationCode));

                return null;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sets activation only once: an already-activated, deleted or unknown guid does nothing
        /// and raises nothing. Passing isApproved false activates the account but AuthenticateUser
        /// will still refuse it, since login needs IsApproved true.
        /// </summary>
        public void ActivateUserAccount(Guid userGuid, bool isApproved)
        {
            try
            {
                var authUser = (from f in AuthContext.Users
                                where f.UserGuid == userGuid && !f.ActivatedOn.HasValue && !f.IsDeleted
                                select f).FirstOrDefault();

                if (authUser != null)
                {
                    authUser.ActivatedOn = DateTime.UtcNow;
                    authUser.IsApproved = isApproved;

                    AuthContext.SaveChanges();

                    Logger.SaveLog(LogTypes.ActivateAccount, "Account activated, Email Id: " + authUser.UserName + ", Approved: " + Helper.BoolToText(isApproved), authUser.UserGuid, DTable.Users, authUser.UserName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true after a valid address whether or not a matching, activated user exists, so
        /// the result does not reveal the account; a mail is sent only when one does.
        /// </summary>
        public bool ResetPassword(string emailId)
        {
            try
            {
                if (!Validations.IsValidString(emailId))
                {
                    throw new Exception(MissingValue("Email Address"));
                }
                else if (!Validations.IsValidEmailAddress(emailId))
                {
                    throw new Exception(InvalidValue("Email Address"));
                }

                // This lookup applies the company expiry filter, so users of an expired or deleted
                // company get no reset mail.
                var user = GetUserByEmailId(emailId);

                if (user != null)
                {
                    if (user.ActivatedOn != null)
                    {
                        Guid resetCode = Guid.NewGuid();

                        // Storing a new code replaces any earlier one, so only the latest link can
                        // validate.
                        UpdatePasswordResetCode(emailId, resetCode);

                        string emailBody;

                        string url = string.Format("{0}/account/resetpassword?resetcode={1}", AppSetting.WebUrl, resetCode);

                        string emailSubject = "Your password reset link for " + AppSetting.AppName;

                        emailBody = String.Format(template.PasswordReset, url, template.Signature);

                        Mailer.SendEmail(emailId, emailBody, emailSubject);

                        Logger.SaveLog(LogTypes.EmailSentPasswordReset, "Password reset link sent, Email Id: " + emailId, null, null, user.UserGuid, DTable.Users, null, emailId, null, user.MasterCompany?.MasterCompanyGuid);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Matches the name ignoring case and applies the same company filter as login, but not the
        /// approval or activation checks; the caller checks ActivatedOn itself.
        /// </summary>
        public User GetUserByEmailId(string emailId)
        {
            try
            {
                var authUser = (from f in AuthContext.Users.Include(m => m.MasterCompany)
                                where f.UserName.ToLower() == emailId.ToLower() && !f.IsDeleted && (f.Role == UserRole.SuperAdmin || ((!f.MasterCompany.ExpiresOn.HasValue || f.MasterCompany.ExpiresOn.Value.Date >= DateTime.UtcNow.Date) && !f.MasterCompany.IsDeleted))
                                select f).FirstOrDefault();

                if (authUser != null)
                {
                    return authUser.Copy<User>();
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
        /// Finds the user ignoring case without a company filter, so it may also update a user that
        /// GetUserByEmailId would not return. Unknown addresses are ignored. Each call gives a
        /// fresh three-day window and marks the code unused.
        /// </summary>
        public void UpdatePasswordResetCode(string emailId, Guid resetCode)
        {
            try
            {
                var authEntity = (from f in AuthContext.Users
                                  where f.UserName.ToLower() == emailId.ToLower() && !f.IsDeleted
                                  select f).FirstOrDefault();

                if (authEntity != null)
                {
                    authEntity.PasswordResetCode = resetCode;
                    authEntity.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(3);
                    authEntity.IsPasswordResetCodeUsed = false;
                    AuthContext.SaveChanges();
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The code must be unused and not past its date; a null expiry also passes. Valid use
        /// clears the failure count and any lock at once, before a new password is set. The code is
        /// not marked used here, so that step is left to the caller.
        /// </summary>
        public User ValidatePasswordReset(Guid resetCode)
        {
            try
            {
                var authEntity = (from f in AuthContext.Users
                                  where f.PasswordResetCode == resetCode && !f.IsDeleted && !f.IsPasswordResetCodeUsed && (!f.PasswordResetExpiresOn.HasValue || f.PasswordResetExpiresOn.Value.Date >= DateTime.UtcNow.Date)
                                  select f).FirstOrDefault();
                                  
                if (authEntity != null)
                {
                    authEntity.FailedLoginCount = 0;

                    if (authEntity.IsLocked.HasValue && authEntity.IsLocked.Value)
                    {
                        authEntity.IsLocked = false;
                        authEntity.UnlockedOn = DateTime.UtcNow;
                    }

                    AuthContext.SaveChanges();

                    Logger.SaveLog(LogTypes.PasswordResetValidationSuccess, "Password reset validation success, Email Id: " + authEntity.UserName, authEntity.UserGuid, DTable.Users, authEntity.UserName);

                    return authEntity.Copy<User>();
                }

                Logger.SaveLog(LogTypes.PasswordResetValidationFailed, string.Format("Password reset validation failed, Reset Code: {0}", resetCode));

                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Acts on the signed-in user's UserGuid from the base class, not on model.UserGuid; the
        /// model supplies only the old, new and confirm passwords.
        /// </summary>
        public bool ChangePassword(User model)
        {
            try
            {
                var authEntity = (from f in AuthContext.Users
                                  where f.UserGuid == UserGuid && !f.IsDeleted
                                  select f).FirstOrDefault();

                if (authEntity != null)
                {
                    PasswordCrypt hashedPassword = new Encryption().RfcEncrypt(model.OldPassword, authEntity.PasswordSalt);

                    // The old password is checked the same way as at login; only on a match is the
                    // new one stored.
                    if (authEntity.PasswordHash == hashedPassword.PasswordHash)
                    {
                        UpdateUserPassword(UserGuid, model.Password, model.ConfirmPassword, false, false);

                        Logger.SaveLog(LogTypes.ChangePassword, "Password changed, Email Id: " + authEntity.UserName, authEntity.UserGuid, DTable.Users, authEntity.UserName);
                        return true;
                    }
                    Logger.SaveLog(LogTypes.InvalidOldPassword, "Invalid Old Password, Email Id: " + authEntity.UserName, authEntity.UserGuid, DTable.Users, authEntity.UserName);

                    // A wrong old password is logged before the exception, while an unknown or
                    // deleted current user falls through to the generic error below.
                    throw new ExceptionEx("Invalid Old Password");

                }

                throw new Exception("Bad Request");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Holds at most one row per user and type as far as these methods go; returns null when
        /// that type has never been saved.
        /// </summary>
        public UserData GetUserData(UserDataType userDataType)
        {
            var userData = DbContext.UserData.Where(f => f.UserId == UserId && f.UserDataType == userDataType).FirstOrDefault();
            if (userData != null)
            {
                return new UserData
                {
                    UserDataType = userData.UserDataType,
                    Data = userData.Data,
                    JSONData = userData.JSONData
                };
            }
            return null;
        }

        public void SaveUserData(UserData userData)
        {
            // Each text field is only validated when non-empty, so empty or null values are stored
            // as they are.
            if (!string.IsNullOrEmpty(userData.Data) && (!Validations.IsValidString(userData.Data)))
            {
                throw new Exception(InvalidValue("User Data"));
            }

            if (!string.IsNullOrEmpty(userData.JSONData) && (!Validations.IsValidString(userData.JSONData)))
            {
                throw new Exception(InvalidValue("User Data"));
            }

            // Upsert keyed by the current user and type: an existing row is overwritten in place,
            // otherwise a new row with a fresh guid is added.
            var userDataEntity = DbContext.UserData.Where(f => f.UserId == UserId && f.UserDataType == userData.UserDataType).FirstOrDefault();
            if (userDataEntity == null)
            {
                userDataEntity = new UserDataEntity();
                userDataEntity.UserDataGuid = Guid.NewGuid();
                DbContext.UserData.Add(userDataEntity);
            }
            userDataEntity.UserId = UserId;
            userDataEntity.UserDataType = userData.UserDataType;
            userDataEntity.Data = userData.Data;
            userDataEntity.JSONData = userData.JSONData;
            userDataEntity.LastUpdatedOn = DateTime.UtcNow;
            DbContext.SaveChangesWithoutBase();
        }

        /// <summary>
        /// Removing a type that was never saved does nothing and saves nothing.
        /// </summary>
        public void DeleteUserData(UserDataType userDataType)
        {
            var userDataEntity = DbContext.UserData.Where(f => f.UserId == UserId && f.UserDataType == userDataType).FirstOrDefault();
            if (userDataEntity != null)
            {
                DbContext.UserData.Remove(userDataEntity);
                DbContext.SaveChangesWithoutBase();
            }
        }
    }
}
