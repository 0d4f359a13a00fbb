/*
 * Drives the super admin business object through provisioning and managing master companies,
 * registrations and auth users. Operator wraps a Tenant: it signs in a root super admin and copies
 * master countries and currencies into the auth database. It also builds a new signed-in request
 * right before each business object, because the request context is per async flow. Create
 * provisions a company through CreateMasterAccount and reads its guid back from the auth database.
 * DatabaseOf gives the tenant database name that provisioning uses, so tests can open it directly.
 * Each test makes its own Operator and disposes it, which hands the created databases to Db before
 * the tenant is torn down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace LanneDor.MELTANIA.Tests
{
    /// <summary>
    /// A Tenant with a signed-in super admin (an auth user the operator gave the SuperAdmin role),
    /// the auth database's master countries and currencies copied from the tenant's (the CSV
    /// import maps columns by position, and the auth Country table orders them otherwise), and
    /// the tenant's database as the default one a super admin's requests reach. Tenant databases
    /// that CreateMasterAccount makes are dropped at the end. HttpContextAccessor keeps one
    /// current context per async flow, so a request is made (from its token) right before its BO.
    /// </summary>
    public sealed class Operator : IDisposable
    {
        public Tenant T { get; } = new Tenant();
        private readonly string root;

        public Operator()
        {
            T.AppSetting.DefaultDatabase = T.MainName;
            using (var main = T.Db.Main(T.MainName))
            using (var auth = T.Auth())
            {
                // AsNoTracking loads the rows without the main context tracking them, so the auth
                // context can add them as its own.
                auth.Countries.AddRange(main.Countries.AsNoTracking().ToList());
                auth.Currencies.AddRange(main.Currencies.AsNoTracking().ToList());
                auth.SaveChanges();
            }

            // A super admin gets no master company, so root's requests fall back to
            // DefaultDatabase.
            T.AddUser("root@meltania.test", UserRole.SuperAdmin);
            // Only the token is kept; each business object gets a request rebuilt from it.
            root = Token("root@meltania.test");
        }

        /// <summary>
        /// Authenticates with the shared test password, then signs in through a second AccountBO
        /// and gives the JWT.
        /// </summary>
        public string Token(string email) => T.Account().SignIn(T.Account().AuthenticateUser(new AuthCreds { UserName = email, Password = Tenant.Password })).Token;

        public SuperAdminBO SuperAdmin()
        {
            var request = T.SignedIn(root);
            return new SuperAdminBO(T.Auth(), T.Main(request), T.AppSetting, request, T.Db.Tools);
        }

        public AdminCommonBO Common(string token)
        {
            var request = T.SignedIn(token);
            return new AdminCommonBO(T.Auth(), T.Main(request), T.AppSetting, request);
        }

        public GenericBO Generic(string token)
        {
            var request = T.SignedIn(token);
            return new GenericBO(T.Auth(), T.Main(request), T.AppSetting, request);
        }

        /// <summary>
        /// The billing currencies 1 and 2 and the hedge currencies 2 and 3 overlap on 2, and
        /// provisioning is expected to store 1, 2 and 3 once each.
        /// </summary>
        public static Company NewCompany(string tenant) => new Company
        {
            CompanyName = "Globex Trading", Tenant = tenant, ExpiresOn = DateTime.UtcNow.AddYears(1), Remarks = "Key account",
            Contact = new Contact { EmailAddress = "owner@globex.test", FirstName = "Mira", LastName = "Shah" },
            Modules = new List<Module> { Module.Orders, Module.Forwards },
            Currency = new Currency { CurrencyId = 1 }, BillingCurrencies = new List<int> { 1, 2 }, HedgeCurrencies = new List<int> { 2, 3 },
        };

        /// <summary>Creates a master company and gives its guid.</summary>
        public Guid Create(Company company, User user = null)
        {
            SuperAdmin().CreateMasterAccount(company, user);
            // The guid is read back by tenant name, which creation keeps unique.
            return T.Auth().Companies.Single(c => c.Tenant == company.Tenant).MasterCompanyGuid;
        }

        /// <summary>
        /// A guid such as 0f8fad5b-d9cb-469f-a165-70867728950e becomes
        /// meltania_0f8fad5b_d9cb_469f_a165_70867728950e.
        /// </summary>
        public static string DatabaseOf(Guid masterCompanyGuid) => "meltania_" + masterCompanyGuid.ToString().Replace("-", "_");

        public void Dispose()
        {
            // ToList finishes the auth query before Db is called in the loop, and every name is
            // handed over before T.Dispose disposes Db.
            foreach (Guid guid in T.Auth().Companies.Select(c => c.MasterCompanyGuid).ToList())
            {
                T.Db.NewName(DatabaseOf(guid));
            }

            T.Dispose();
        }
    }

    public class SuperAdminTests
    {
        [Fact]
        public void CreateMasterAccount_WithoutUser_ProvisionsTenantAndItsAdminSignsIn()
        {
            using var o = new Operator();
            Guid guid = o.Create(Operator.NewCompany("Globex"));

            using var auth = o.T.Auth();
            var master = auth.Companies.Include(c => c.EncryptionKey).Include(c => c.MasterModules).Single(c => c.MasterCompanyGuid == guid);
            // The connection string is encrypted with the new company's own key, which differs
            // from the application key.
            string connection = new Encryption(master.EncryptionKey.Key, master.EncryptionKey.IV).Decrypt(master.ConnectionString);
            Assert.Equal(TestDatabase.ServerConnection + "Database=" + Operator.DatabaseOf(guid) + ";", connection);
            Assert.NotEqual(o.T.AppSetting.EncryptionKey.Key, master.EncryptionKey.Key);
            Assert.Equal(new[] { Module.Orders, Module.Forwards }, master.MasterModules.Select(m => m.ModuleId).OrderBy(m => m));

            var admin = auth.Users.Single(u => u.MasterCompanyGuid == guid);
            Assert.Equal(UserRole.Admin, admin.Role);
            // The admin is created without a password; the mailed reset link carries the code used
            // below to set one.
            Assert.Contains("resetpassword?resetcode=" + admin.PasswordResetCode, o.T.Mails().Single());

            var account = o.T.Account();
            Assert.Equal(admin.UserGuid, account.ValidatePasswordReset(admin.PasswordResetCode.Value).UserGuid);
            account.UpdateUserPassword(admin.UserGuid, Tenant.Password, Tenant.Password);
            // Signing in only works after the password reset, and the token's connection claim
            // routes Main to the new database.
            string token = o.Token("owner@globex.test");

            using var main = o.T.Main(o.T.SignedIn(token));
            Assert.Equal(Operator.DatabaseOf(guid), main.Database.GetDbConnection().Database);
            // The new database received the master currency data during provisioning.
            Assert.Equal(4, main.Currencies.Count());
            var company = main.Companies.Include(c => c.Contact).Single();
            Assert.True(company.IsMaster);
            Assert.Equal("owner@globex.test", company.Contact.EmailAddress);
            // The company currencies are the union of billing and hedge lists, with the shared 2
            // stored once.
            Assert.Equal(new[] { 1, 2, 3 }, main.CompanyCurrencies.Select(c => c.CurrencyId).OrderBy(c => c));
            Assert.Equal(company.CompanyId, main.Users.Single().MasterCompanyId);

            var read = o.Common(token).GetCompanyById(guid);
            Assert.Equal("Globex Trading", read.CompanyName);
            Assert.Equal("Key account", read.Remarks);
        }

        [Fact]
        public void CreateMasterAccount_RefusesMissingNameTakenTenantAndPastExpiry()
        {
            using var o = new Operator();
            var nameless = Operator.NewCompany("nameless");
            nameless.CompanyName = " ";
            Assert.Contains("Company Name", Assert.ThrowsAny<Exception>(() => o.SuperAdmin().CreateMasterAccount(nameless)).Message);
            // An upper-cased copy of an existing tenant still clashes, so the tenant check ignores
            // case.
            Assert.Contains("Tenant already exists", Assert.ThrowsAny<Exception>(() => o.SuperAdmin().CreateMasterAccount(Operator.NewCompany(o.T.Master.Tenant.ToUpper()))).Message);

            var expired = Operator.NewCompany("expired");
            expired.ExpiresOn = DateTime.UtcNow.AddDays(-1);
            Assert.Contains("Expires On", Assert.ThrowsAny<Exception>(() => o.SuperAdmin().CreateMasterAccount(expired)).Message);
            // After the three refusals nothing is left behind: no company row, no extra admin and
            // no mail.
            Assert.False(o.T.Auth().Companies.Any(c => c.Tenant == "expired"));
            Assert.Empty(o.T.Auth().Users.Where(u => u.Role == UserRole.Admin && u.MasterCompanyGuid != o.T.Master.MasterCompanyGuid));
            Assert.Empty(o.T.Mails());
        }

        [Fact]
        public void CreateMasterAccount_FromRegistration_MarksItProcessedAndMakesTheUserAdmin()
        {
            using var o = new Operator();
            o.T.Account().RegisterUser(AccountTests.NewUser("ravi@example.com"));
            User pending = o.SuperAdmin().GetRegistrations().Single();
            // The registration must be set as an approved Admin before it is passed to
            // provisioning.
            pending.Role = UserRole.Admin;
            pending.IsApproved = true;

            Guid guid = o.Create(Operator.NewCompany("menon"), pending);

            Assert.Empty(o.SuperAdmin().GetRegistrations());
            var authUser = o.T.Auth().Users.Include(u => u.Registration).Single(u => u.UserName == "ravi@example.com");
            // Provisioning from a registration marks it processed, so it leaves the pending list.
            Assert.True(authUser.Registration.IsProcessed);
            Assert.Equal(guid, authUser.MasterCompanyGuid);
            Assert.Equal(UserRole.Admin, authUser.Role);
            Assert.Contains("Ravi Menon", o.T.Mails().Last());
            // The registration's address becomes the master company's first address.
            Assert.Equal("Kochi", o.SuperAdmin().GetMasterCompanyById(guid).Addresses[0].City);

            using var main = o.T.Db.Main(Operator.DatabaseOf(guid));
            var user = main.Users.Include(u => u.Address).Single();
            Assert.Equal(authUser.UserGuid, user.UserGuid);
            Assert.Equal(83, user.Address.CountryId);
            Assert.Equal("Menon Traders", main.Contacts.Single(c => c.ContactId == main.Companies.Single().ContactId).CompanyName);
        }

        [Fact]
        public async System.Threading.Tasks.Task MasterCompanies_ListedReadUpdatedSetUpAndDeleted()
        {
            using var o = new Operator();
            Guid guid = o.Create(Operator.NewCompany("globex"));
            var boss = o.SuperAdmin();

            Assert.Equal("Key account", boss.GetMasterCompanies().Single().Remarks);
            Assert.Equal(new[] { "Globex Trading" }, (await boss.GetAuthMasterCompanies()).Select(c => c.CompanyName));
            Company company = boss.GetMasterCompanyById(guid);
            Assert.Equal("Key account", company.Remarks);
            Assert.Equal("Mira", company.Contact.FirstName);
            Assert.Equal(new[] { Module.Orders, Module.Forwards }, boss.GetCompanyModules(guid).OrderBy(m => m));
            // The module list is indexed by the enum's numeric value.
            Assert.Equal("DataImport", boss.GetModules()[(int)Module.DataImport]);

            company.CompanyName = "Globex Group";
            // Re-casing the company's own tenant is accepted, so the clash check leaves out the
            // company being updated.
            company.Tenant = "GLOBEX";
            company.Modules = new List<Module> { Module.Forwards, Module.Reports };
            company.Addresses[0].Country = new Country { CountryId = 80 };
            o.SuperAdmin().UpdateMasterCompany(company);
            company.Tenant = o.T.Master.Tenant;
            // Taking another company's tenant is refused, and the earlier update stays.
            Assert.Contains("Tenant already exists", Assert.ThrowsAny<Exception>(() => o.SuperAdmin().UpdateMasterCompany(company)).Message);
            var master = o.T.Auth().Companies.Single(c => c.MasterCompanyGuid == guid);
            // The master company's country comes from its first address.
            Assert.Equal(("Globex Group", "GLOBEX", 80), (master.CompanyName, master.Tenant, master.CountryId.Value));
            Assert.Equal(new[] { Module.Forwards, Module.Reports }, o.SuperAdmin().GetCompanyModules(guid).OrderBy(m => m));

            await o.SuperAdmin().SaveMasterCompanySetting(new CompanySetting { MasterCompanyGuid = guid, Heading1 = "Globex", LongTextHtml = "<p>Terms</p>", Logo = "data:image/png;base64,AA==" });
            await o.SuperAdmin().SaveMasterCompanySetting(new CompanySetting { MasterCompanyGuid = guid, Heading1 = "Globex Group" });
            var stored = o.T.Auth().CompanySettings.Single();
            // The auth row does not hold the plain heading, yet the read below gives it back.
            Assert.NotEqual("Globex Group", stored.Heading1);
            CompanySetting setting = await o.SuperAdmin().GetMasterCompanySetting(guid);
            Assert.Equal("Globex Group", setting.Heading1);
            // The second save, without LongTextHtml, cleared it, while the logo from the first
            // save stayed.
            Assert.Null(setting.LongTextHtml);
            Assert.Equal("data:image/png;base64,AA==", setting.Logo);

            Assert.True(o.SuperAdmin().DeleteMasterCompany(guid));
            Assert.Empty(o.SuperAdmin().GetMasterCompanies());
            // DeleteMasterCompany gives false for an unknown guid.
            Assert.False(o.SuperAdmin().DeleteMasterCompany(Guid.NewGuid()));
        }

        [Fact]
        public void Registrations_ListedReadRelinkedAndDeleted()
        {
            using var o = new Operator();
            o.T.Account().RegisterUser(AccountTests.NewUser("ravi@example.com"));
            var boss = o.SuperAdmin();
            User listed = boss.GetRegistrations().Single();
            Assert.Equal("Menon Traders", listed.Contact.CompanyName);

            User registration = boss.GetRegistrationById(listed.UserGuid.Value, listed.RegistrationGuid.Value);
            Assert.Equal("Kochi", registration.Address.City);
            // Lookup needs both guids; a wrong registration guid gives null.
            Assert.Null(boss.GetRegistrationById(listed.UserGuid.Value, Guid.NewGuid()));

            // Sending a link sets a new activation code on the auth user and mails a link that
            // ends with it.
            string link = boss.SendActivationLink(new User { UserGuid = listed.UserGuid });
            Guid code = o.T.Auth().Users.Single(u => u.UserGuid == listed.UserGuid).ActivationCode.Value;
            Assert.EndsWith("activationcode=" + code, link);
            Assert.Contains(link, o.T.Mails().Last());

            o.T.AddUser("admin@acme.test");
            o.T.Account(o.T.SignIn("admin@acme.test")).CreateUser(AccountTests.NewUser("clerk@acme.test"));
            Guid clerk = o.T.Auth().Users.Single(u => u.UserName == "clerk@acme.test").UserGuid;
            User user = o.SuperAdmin().GetUserById(clerk);
            Assert.Equal(("India", "clerk@acme.test"), (user.Address.Country.CountryName, user.Contact.EmailAddress));
            // An admin added through AddUser is already approved and activated, and gets null.
            Assert.Null(o.SuperAdmin().SendActivationLink(new User { UserGuid = o.T.Auth().Users.Single(u => u.UserName == "admin@acme.test").UserGuid }));

            o.SuperAdmin().DeleteRegistration(listed.UserGuid.Value, listed.RegistrationGuid.Value);
            // Deleting a registration also removes its auth user.
            Assert.False(o.T.Auth().Users.Any(u => u.UserGuid == listed.UserGuid));
            Assert.Empty(o.SuperAdmin().GetRegistrations());
        }

        [Fact]
        public async System.Threading.Tasks.Task AuthUsers_ListedAndMovedToAnotherMasterCompany()
        {
            using var o = new Operator();
            o.T.AddUser("admin@acme.test");
            User clerk = o.Common(o.Token("admin@acme.test")).SaveUser(AccountTests.NewUser("clerk@acme.test"));
            Guid globex = o.Create(Operator.NewCompany("globex"));

            var users = await o.SuperAdmin().GetAuthUsers();
            Assert.Equal("Acme Exports", users.Single(u => u.UserName == "clerk@acme.test").MasterCompany.CompanyName);
            // Super admins are left out of the auth user list.
            Assert.DoesNotContain(users, u => u.Role == UserRole.SuperAdmin);

            // Moves the user from the tenant's master company to Globex.
            await o.SuperAdmin().UpdateAuthUser(clerk.UserGuid.Value, o.T.Master.MasterCompanyGuid, globex);

            Assert.Equal(globex, o.T.Auth().Users.Single(u => u.UserGuid == clerk.UserGuid).MasterCompanyGuid);
            using (var old = o.T.Db.Main(o.T.MainName))
            {
                // The old tenant keeps the user row, flagged as deleted.
                Assert.True(old.Users.Single(u => u.UserGuid == clerk.UserGuid).IsDeleted);
            }

            using var moved = o.T.Db.Main(Operator.DatabaseOf(globex));
            var user = moved.Users.Include(u => u.Address).Include(u => u.Contact).Single(u => u.UserGuid == clerk.UserGuid);
            // The copy in the new database is an Admin of Globex's master company, with its
            // address and contact carried over.
            Assert.Equal((UserRole.Admin, moved.Companies.Single().CompanyId), (user.Role, user.MasterCompanyId.Value));
            Assert.Equal(83, user.Address.CountryId);
            Assert.Equal("clerk@acme.test", user.Contact.EmailAddress);
        }
    }
}
