/*
 * Tests that run AccountBO against real auth and tenant databases through a Tenant fixture. Each
 * test builds its own fixture, calls account methods through fresh AccountBO instances, then reads
 * the auth and main contexts and the mailed messages to check what was stored and sent. The tests
 * cover registration and activation, user creation by a signed-in admin, authentication with
 * lockout and master-company checks, JWT sign-in read back through Base, password reset and
 * change, and per-user data.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Text;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.IdentityModel.Tokens;

namespace LanneDor.MELTANIA.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Builds a registration payload in which only the email varies;
        /// CreateUser_StoresTenantUserAndAuthUser checks the stored city against the Kochi set
        /// here.
        /// </summary>
        public static User NewUser(string email) => new User
        {
            Contact = new Contact { EmailAddress = email, FirstName = "Ravi", LastName = "Menon", CompanyName = "Menon Traders" },
            Address = new Address { AddressLine1 = "1 Harbour Road", City = "Kochi", Country = new Country { CountryId = 83, CountryName = "India" } },
        };

        [Fact]
        public void RegisterUser_StoresRegistrationAndMailsActivationLinkOnce()
        {
            using var t = new Tenant();
            // The email is registered in mixed case. The lowercase lookup below shows the user
            // name is stored lowercased, and the uppercase IsUserExists call shows the existence
            // check ignores case.
            Assert.True(t.Account().RegisterUser(NewUser("Ravi.Menon@example.com")));

            using var auth = t.Auth();
            var authUser = auth.Users.Single(u => u.UserName == "ravi.menon@example.com");
            var registration = auth.Registrations.Single(r => r.RegistrationGuid == authUser.RegistrationGuid);
            Assert.Equal("Menon Traders", registration.CompanyName);
            Assert.NotNull(authUser.ActivationCode);
            // Single() also asserts that the first registration sends exactly one mail.
            Assert.Contains("registrationactivation?activationcode=" + authUser.ActivationCode, t.Mails().Single());
            Assert.True(t.Account().IsUserExists("RAVI.MENON@EXAMPLE.COM"));

            // A second registration with the same address still returns true. It mails an "already
            // exists" notice and adds no second registration row.
            Assert.True(t.Account().RegisterUser(NewUser("ravi.menon@example.com")));
            Assert.Contains("already exists", t.Mails().Last());
            Assert.Single(t.Auth().Registrations);
        }

        [Fact]
        public void CreateUser_StoresTenantUserAndAuthUser()
        {
            using var t = new Tenant();
            t.AddUser("admin@acme.test");
            // The account object carries the signed-in admin's request, so CreateUser stores users
            // in that admin's tenant database.
            var account = t.Account(t.SignIn("admin@acme.test"));

            Assert.True(account.CreateUser(NewUser("clerk@acme.test")));
            Assert.True(account.CreateUser(NewUser("second.clerk@acme.test")));

            // The tenant database is read directly. The clerk must have role User there and the
            // same UserGuid as its auth-side user.
            using var main = t.Db.Main(t.MainName);
            var clerk = main.Users.Single(u => u.UserName == "clerk@acme.test");
            Assert.Equal(UserRole.User, clerk.Role);
            Assert.Equal("Kochi", main.Addresses.Single(a => a.AddressId == clerk.AddressId).City);
            Assert.Equal(clerk.UserGuid, t.Auth().Users.Single(u => u.UserName == "clerk@acme.test").UserGuid);
            // Each created user gets its own activation mail, so two creations give a count of 2.
            Assert.Equal(2, t.Mails().Count(m => m.Contains("registrationactivation")));
        }

        [Fact]
        public void Activation_ValidatesCodeSetsPasswordAndActivates()
        {
            using var t = new Tenant();
            var account = t.Account();
            account.RegisterUser(NewUser("ravi@example.com"));
            var authUser = t.Auth().Users.Single();
            Guid code = authUser.ActivationCode.Value;

            // An unknown code gives null rather than an exception.
            Assert.Null(account.ValidateActivation(Guid.NewGuid()));
            Assert.Equal(authUser.UserGuid, account.ValidateActivation(code).UserGuid);

            // Validation runs in order: an empty password and a mismatched confirmation throw
            // plain Exception with these messages, and a weak password throws ExceptionEx. None of
            // them stores a hash.
            Assert.Equal("Please supply Password", Assert.Throws<Exception>(() => account.UpdateUserPassword(authUser.UserGuid, "", "")).Message);
            Assert.Equal("Confirm password did not match.", Assert.Throws<Exception>(() => account.UpdateUserPassword(authUser.UserGuid, Tenant.Password, Tenant.Password + "x")).Message);
            Assert.Throws<ExceptionEx>(() => account.UpdateUserPassword(authUser.UserGuid, "weakpass", "weakpass"));
            Assert.Null(t.Auth().Users.Single().PasswordHash);

            Assert.NotNull(account.UpdateUserPassword(authUser.UserGuid, Tenant.Password, Tenant.Password));
            account.ActivateUserAccount(authUser.UserGuid, true);
            var activated = t.Auth().Users.Single();
            Assert.NotNull(activated.PasswordHash);
            Assert.True(activated.IsApproved);
            Assert.NotNull(activated.ActivatedOn);
            // Once the account is active, the same activation code no longer validates.
            Assert.Null(t.Account().ValidateActivation(code));

            // An expired code gives nothing either.
            t.Account().RegisterUser(NewUser("late@example.com"));
            using (var auth = t.Auth())
            {
                var late = auth.Users.Single(u => u.UserName == "late@example.com");
                // Activation codes expire through PasswordResetExpiresOn, so moving it to
                // yesterday makes the code worthless.
                late.PasswordResetExpiresOn = DateTime.UtcNow.AddDays(-1);
                auth.SaveChanges();
                Assert.Null(t.Account().ValidateActivation(late.ActivationCode.Value));
            }
        }

        [Fact]
        public void AuthenticateUser_LocksAfterFiveFailuresAndUnlocksAfterTwentyMinutes()
        {
            using var t = new Tenant();
            var admin = t.AddUser("admin@acme.test");
            // The user name differs in case from the stored one and still authenticates.
            var creds = new AuthCreds { UserName = "ADMIN@acme.test", Password = Tenant.Password };

            User user = t.Account().AuthenticateUser(creds);
            // The returned master company carries the tenant database's connection string and
            // every Module value.
            Assert.Equal(TestDatabase.Connection(t.MainName), user.MasterCompany.ConnectionString);
            Assert.Equal(Enum.GetValues<Module>().Length, user.MasterCompany.Modules.Count);

            // Each of five wrong passwords throws Forbidden. After the fifth, the user is locked
            // and exactly one lock notice is mailed.
            for (int i = 0; i < 5; i++)
            {
                var failed = Assert.Throws<ExceptionEx>(() => t.Account().AuthenticateUser(new AuthCreds { UserName = creds.UserName, Password = "Wrong#123" }));
                Assert.Equal(HttpStatusCode.Forbidden, failed.StatusCode);
            }

            Assert.True(t.Auth().Users.Single().IsLocked);
            Assert.Contains("locked", t.Mails().Single());
            // While the account is locked, even the correct password is refused.
            Assert.Throws<ExceptionEx>(() => t.Account().AuthenticateUser(creds));

            using (var auth = t.Auth())
            {
                // Setting LockedOn 21 minutes back puts it past the twenty-minute window. The next
                // correct login succeeds and clears the lock.
                auth.Users.Single().LockedOn = DateTime.UtcNow.AddMinutes(-21);
                auth.SaveChanges();
            }

            Assert.NotNull(t.Account().AuthenticateUser(creds));
            Assert.False(t.Auth().Users.Single().IsLocked);

            // The logins at the start and after the unlock give 2 Login entries. The five wrong
            // passwords plus the refused login while locked give 6 LoginFailed entries.
            var logs = t.Auth().Logs.Select(l => l.LogType).ToList();
            Assert.Equal(2, logs.Count(l => l == LogTypes.Login));
            Assert.Equal(6, logs.Count(l => l == LogTypes.LoginFailed));
            Assert.Contains(t.Auth().Logs.Where(l => l.LogType == LogTypes.Login).ToList(), l => l.MasterCompanyGuid == t.Master.MasterCompanyGuid);
        }

        [Fact]
        public void AuthenticateUser_RefusesExpiredOrDeletedMasterCompanyExceptForSuperAdmin()
        {
            // The master company expired yesterday.
            using var t = new Tenant(expiresOn: DateTime.UtcNow.AddDays(-1));
            t.AddUser("admin@acme.test");
            t.AddUser("root@meltania.test", UserRole.SuperAdmin);

            // An ordinary admin of an expired master company can't authenticate, and
            // GetUserByEmailId returns null for them. A super admin still gets in.
            Assert.Throws<ExceptionEx>(() => t.Account().AuthenticateUser(new AuthCreds { UserName = "admin@acme.test", Password = Tenant.Password }));
            Assert.Null(t.Account().GetUserByEmailId("admin@acme.test"));
            Assert.Equal(UserRole.SuperAdmin, t.Account().AuthenticateUser(new AuthCreds { UserName = "root@meltania.test", Password = Tenant.Password }).Role);

            using (var auth = t.Auth())
            {
                // Clearing the expiry while marking the master company deleted still blocks its
                // admin.
                var master = auth.Companies.Single();
                master.ExpiresOn = null;
                master.IsDeleted = true;
                auth.SaveChangesWithoutBase();
            }

            Assert.Throws<ExceptionEx>(() => t.Account().AuthenticateUser(new AuthCreds { UserName = "admin@acme.test", Password = Tenant.Password }));
        }

        [Fact]
        public void SignIn_IssuesSignedTokenWhoseClaimsBaseReadsBack()
        {
            using var t = new Tenant();
            var admin = t.AddUser("admin@acme.test");
            User user = t.Account().AuthenticateUser(new AuthCreds { UserName = "admin@acme.test", Password = Tenant.Password });
            UserAuth userAuth = t.Account().SignIn(user);

            // ValidateToken throws unless the signature matches the configured key and both issuer
            // and audience are "meltania-tests".
            new JwtSecurityTokenHandler().ValidateToken(userAuth.Token, new TokenValidationParameters
            {
                ValidIssuer = "meltania-tests",
                ValidAudience = "meltania-tests",
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(t.AppSetting.JWTSetting.Key)),
            }, out _);
            // Neither the tenant connection string nor the encryption key appears verbatim among
            // the token's claim values. Base below still yields that key and reaches the tenant's
            // users.
            string claims = string.Join(" ", new JwtSecurityTokenHandler().ReadJwtToken(userAuth.Token).Claims.Select(c => c.Value));
            Assert.DoesNotContain(TestDatabase.Connection(t.MainName), claims);
            Assert.DoesNotContain(t.Master.EncryptionKey.Key, claims);
            Assert.Equal("Asha", userAuth.FirstName);
            Assert.Equal(Enum.GetValues<Module>().Length, userAuth.Modules.Count);

            // Base is built from a request whose user comes from the token, and it must recover
            // the user, master company, role, key and modules.
            var signedIn = new Base(t.Auth(), t.Main(t.SignedIn(userAuth.Token)), t.AppSetting, t.SignedIn(userAuth.Token));
            Assert.True(signedIn.IsAuthenticated);
            Assert.Equal(admin.UserGuid, signedIn.UserGuid);
            Assert.Equal(t.Master.MasterCompanyGuid, signedIn.MasterCompanyGuid);
            Assert.Equal(t.CompanyId, signedIn.MasterCompanyId);
            Assert.Equal(UserRole.Admin, signedIn.Role);
            Assert.True(signedIn.HasAdminRole);
            Assert.Equal(t.Master.EncryptionKey.Key, signedIn.EncryptionKey.Key);
            Assert.Equal(Enum.GetValues<Module>(), signedIn.UserModules.OrderBy(m => m).ToArray());
            Assert.Equal("admin@acme.test", signedIn.UserAuth.UserName);
            Assert.Equal(signedIn.UserId, signedIn.DbContext.Users.Single().UserId);
            // An unknown company Guid gives no default currency.
            Assert.Null(signedIn.GetDefaultCurrency(Guid.NewGuid()));

            // Without a signed-in user, reading UserGuid throws ExceptionEx with Unauthorized.
            var anonymous = new Base(t.AppSetting, Tenant.Anonymous());
            Assert.Equal(HttpStatusCode.Unauthorized, Assert.Throws<ExceptionEx>(() => anonymous.UserGuid).StatusCode);
        }

        [Fact]
        public void PasswordResetAndChange()
        {
            using var t = new Tenant();
            var admin = t.AddUser("admin@acme.test");
            var account = t.Account();

            // The tenant name and the email address are both looked up without regard to case.
            Assert.Equal(t.Master.MasterCompanyGuid, account.GetMasterCompanyGuid(t.Master.Tenant.ToUpper()).Result);
            Assert.Equal(admin.UserGuid, account.GetUserByEmailId("Admin@Acme.test").UserGuid);
            // A malformed address throws plain Exception before any mail is sent.
            Assert.Equal("Please supply valid Email Address", Assert.Throws<Exception>(() => account.ResetPassword("not-an-address")).Message);

            Assert.True(account.ResetPassword("admin@acme.test"));
            Guid code = t.Auth().Users.Single().PasswordResetCode.Value;
            Assert.Contains("resetpassword?resetcode=" + code, t.Mails().Single());
            Assert.Equal(admin.UserGuid, t.Account().ValidatePasswordReset(code).UserGuid);
            Assert.Null(t.Account().ValidatePasswordReset(Guid.NewGuid()));

            // A user whose lock flag was never set, and a locked one, are mailed a link as well.
            foreach (bool? locked in new bool?[] { null, true })
            {
                // The loop runs with the lock flag as null and then true; a reset link is still
                // mailed each time. With the first reset this makes 3 mails.
                using (var auth = t.Auth())
                {
                    auth.Users.Single().IsLocked = locked;
                    auth.SaveChanges();
                }

                Assert.True(t.Account().ResetPassword("admin@acme.test"));
            }

            Assert.Equal(3, t.Mails().Count);
            code = t.Auth().Users.Single().PasswordResetCode.Value;
            Assert.Contains(t.Mails(), m => m.Contains("resetpassword?resetcode=" + code));
            Assert.Equal(admin.UserGuid, t.Account().ValidatePasswordReset(code).UserGuid);
            // Validating the reset code clears the lock.
            Assert.False(t.Auth().Users.Single().IsLocked);

            Guid expired = Guid.NewGuid();
            // UpdatePasswordResetCode stores the given code. Moving its expiry to yesterday then
            // makes ValidatePasswordReset return null.
            t.Account().UpdatePasswordResetCode("admin@acme.test", expired);
            using (var auth = t.Auth())
            {
                auth.Users.Single().PasswordResetExpiresOn = DateTime.UtcNow.AddDays(-1);
                auth.SaveChanges();
            }

            Assert.Null(t.Account().ValidatePasswordReset(expired));

            var signedIn = t.Account(t.SignIn("admin@acme.test"));
            // A wrong old password throws ExceptionEx. The correct one changes the password, and
            // the new one then authenticates.
            Assert.Throws<ExceptionEx>(() => signedIn.ChangePassword(new User { OldPassword = "Wrong#123", Password = "Newer#456", ConfirmPassword = "Newer#456" }));
            Assert.True(signedIn.ChangePassword(new User { OldPassword = Tenant.Password, Password = "Newer#456", ConfirmPassword = "Newer#456" }));
            Assert.NotNull(t.Account().AuthenticateUser(new AuthCreds { UserName = "admin@acme.test", Password = "Newer#456" }));
        }

        [Fact]
        public void UserData_SavedReadAndDeletedForTheSignedInUser()
        {
            using var t = new Tenant();
            t.AddUser("admin@acme.test");
            var request = t.SignIn("admin@acme.test");

            // Data containing markup is rejected with this message before anything is stored.
            Assert.Equal("Please supply valid User Data", Assert.Throws<Exception>(() => t.Account(request).SaveUserData(new UserData { Data = "<script>" })).Message);
            t.Account(request).SaveUserData(new UserData { UserDataType = UserDataType.None, Data = "layout", JSONData = "{\"columns\": 3}" });
            t.Account(request).SaveUserData(new UserData { UserDataType = UserDataType.None, Data = "layout2", JSONData = "{\"columns\": 4}" });

            // After two saves of the same type, GetUserData returns the later one.
            UserData data = t.Account(request).GetUserData(UserDataType.None);
            Assert.Equal("layout2", data.Data);
            Assert.Contains("4", data.JSONData);

            t.Account(request).DeleteUserData(UserDataType.None);
            // After the delete, GetUserData for that type gives null.
            Assert.Null(t.Account(request).GetUserData(UserDataType.None));
        }
    }
}
