/*
 * Exercises the company and user admin operations reached through `o.Common(token)`, and the
 * master-data lookups reached through `o.Generic(token)`, against a tenant database and an auth
 * database. Each test builds its own `Operator` and disposes it at the end, so no state carries
 * over between tests. A token is taken for a user added to the tenant before any call is made, and
 * the tests check results through the business objects and by opening the databases directly.
 * Company and user names are read back as plain text, while the stored company name differs from
 * that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;

namespace LanneDor.MELTANIA.Tests
{
    public class AdminCommonTests
    {
        /// <summary>A company of the signed-in admin's tenant: INR its own, INR billing, USD and EUR hedge.</summary>
        private static Company NewCompany() => new Company
        {
            CompanyName = "Acme Textiles", CINNumber = "U17110KL2020PTC000001", Remarks = "Mill",
            Contact = new Contact { EmailAddress = "mill@acme.test", FirstName = "Anil", LastName = "Nair" },
            Currency = new Currency { CurrencyId = 1 }, BillingCurrencies = new List<int> { 1 }, HedgeCurrencies = new List<int> { 2, 3 },
        };

        /// <summary>
        /// Saves a company, reads it back, then updates it. Its id and guid come from the first
        /// save and are reused for every later lookup and for the update.
        /// </summary>
        [Fact]
        public void Companies_SavedNewAndUpdatedAndReadBackDecrypted()
        {
            using var o = new Operator();
            o.T.AddUser("admin@acme.test");
            string admin = o.Token("admin@acme.test");

            Company saved = o.Common(admin).SaveCompany(NewCompany(), out long companyId);
            using (var main = o.T.Db.Main(o.T.MainName))
            {
                var entity = main.Companies.Single(c => c.CompanyId == companyId);
                // The stored row carries the guid that SaveCompany returned and is linked to the
                // admin's own master company as its parent.
                Assert.Equal((saved.CompanyGuid.Value, o.T.CompanyId), (entity.CompanyGuid, entity.MasterCompanyId.Value));
                // The stored name is not the plain text that was given, so any check on stored
                // text must compare against what was read back.
                Assert.NotEqual("Acme Textiles", entity.CompanyName);
            }

            // Modules are read back in any order, so they are sorted by enum value before
            // comparing.
            Assert.True(o.Common(admin).SaveCompanyModules(saved.CompanyGuid.Value, new List<Module> { Module.Orders, Module.Invoices }));
            Assert.Equal(new[] { Module.Orders, Module.Invoices }, o.Common(admin).GetCompanyModules(saved.CompanyGuid.Value).OrderBy(m => m));
            // The one-argument lookup finds nothing for this company. The overload that is given
            // the master company id finds it.
            Assert.Null(o.Common(admin).GetCompanyById(saved.CompanyGuid.Value));
            Company read = o.Common(admin).GetCompanyById(saved.CompanyGuid.Value, false, o.T.CompanyId);
            // The currency code is filled in on read even though the save sent only CurrencyId 1.
            Assert.Equal(("Acme Textiles", "U17110KL2020PTC000001", "Mill", "INR"), (read.CompanyName, read.CINNumber, read.Remarks, read.Currency.CurrencyCode));
            Assert.Equal(new[] { 1 }, read.BillingCurrencies);
            Assert.Equal(new[] { 2, 3 }, read.HedgeCurrencies.OrderBy(c => c));
            Assert.Equal(2, read.Modules.Count);

            read.CompanyName = "Acme Textiles Ltd";
            read.Contact.LastName = "Pillai";
            read.HedgeCurrencies = new List<int> { 4 };
            // Saving the read-back model again updates the same row: the out id equals the first
            // one rather than a new id.
            o.Common(admin).SaveCompany(read, out long sameId);
            Assert.Equal(companyId, sameId);
            Company updated = o.Common(admin).GetCompanyById(saved.CompanyGuid.Value, false, o.T.CompanyId);
            Assert.Equal(("Acme Textiles Ltd", "Pillai"), (updated.CompanyName, updated.Contact.LastName));
            // The hedge currency was replaced by id 4, so the listed codes are GBP and INR and the
            // earlier hedge pair no longer appears.
            Assert.Equal(new[] { "GBP", "INR" }, o.Common(admin).GetCompanyCurrencies(saved.CompanyGuid.Value).Select(c => c.CurrencyCode));
            // A name holding markup is refused with an error whose message names the Company Name
            // field.
            Assert.Contains("Company Name", Assert.ThrowsAny<Exception>(() => o.Common(admin).SaveCompany(new Company { CompanyName = "<b>" }, out _)).Message);
        }

        /// <summary>
        /// Covers creating, updating and moving users, the conflict on duplicate user names, and
        /// replacing module lists, first by the tenant admin and then by the super admin.
        /// </summary>
        [Fact]
        public void Users_SavedUpdatedAndGivenModules_DuplicateNamesRefused()
        {
            using var o = new Operator();
            o.T.AddUser("admin@acme.test");
            string admin = o.Token("admin@acme.test");
            Company company = o.Common(admin).SaveCompany(NewCompany(), out long companyId);

            User model = AccountTests.NewUser("Clerk@Acme.test");
            model.Modules = new List<Module> { Module.Orders };
            model.CompanyList = new List<Guid> { company.CompanyGuid.Value };
            User clerk = o.Common(admin).SaveUser(model);

            var authClerk = o.T.Auth().Users.Single(u => u.UserGuid == clerk.UserGuid);
            Assert.Equal(("clerk@acme.test", o.T.Master.MasterCompanyGuid), (authClerk.UserName, authClerk.MasterCompanyGuid.Value));
            // Saving a new user sends exactly one mail, and that mail carries a reset link built
            // from the code stored on the auth record.
            Assert.Contains("resetpassword?resetcode=" + authClerk.PasswordResetCode, o.T.Mails().Single());
            using (var main = o.T.Db.Main(o.T.MainName))
            {
                var user = main.Users.Single(u => u.UserGuid == clerk.UserGuid);
                Assert.Equal((UserRole.User, o.T.CompanyId), (user.Role, user.MasterCompanyId.Value));
                Assert.Equal(Module.Orders, main.UserModules.Single(m => m.UserId == user.UserId).ModuleId);
                Assert.Equal(companyId, main.UserCompanies.Single(c => c.UserId == user.UserId).CompanyId);
            }

            // The name differs from the stored one only in case ("CLERK" against "clerk"), and it
            // is still refused with 409 Conflict.
            var duplicate = Assert.Throws<ExceptionEx>(() => o.Common(admin).SaveUser(AccountTests.NewUser("CLERK@acme.test")));
            Assert.Equal(HttpStatusCode.Conflict, duplicate.StatusCode);

            // The update is given the master company guid on the model and no module list.
            clerk.MasterCompany = new Company { CompanyGuid = o.T.Master.MasterCompanyGuid };
            clerk.Contact.LastName = "Varma";
            clerk.Modules = null;
            o.Common(admin).UpdateUser(clerk);
            Assert.Equal("Varma", o.T.Auth().Users.Single(u => u.UserGuid == clerk.UserGuid).LastName);
            clerk.Contact.EmailAddress = "admin@acme.test";
            // Changing the clerk's email to the admin's existing user name is refused with 409
            // Conflict.
            Assert.Equal(HttpStatusCode.Conflict, Assert.Throws<ExceptionEx>(() => o.Common(admin).UpdateUser(clerk)).StatusCode);

            Assert.True(o.Common(admin).SaveUserModules(clerk.UserGuid.Value, o.T.CompanyId, new List<Module> { Module.Forwards, Module.Reports }));
            // An unknown user guid yields false rather than an exception.
            Assert.False(o.Common(admin).SaveUserModules(Guid.NewGuid(), o.T.CompanyId, new List<Module> { Module.Forwards }));
            using (var main = o.T.Db.Main(o.T.MainName))
            {
                long userId = main.Users.Single(u => u.UserGuid == clerk.UserGuid).UserId;
                Assert.Equal(new[] { Module.Forwards, Module.Reports }, main.UserModules.Where(m => m.UserId == userId).Select(m => m.ModuleId).OrderBy(m => m));
            }

            // The super admin, whose requests reach this database, replaces the clerk's modules and
            // adds a user to this master company by its id.
            string root = o.Token("root@meltania.test");
            Assert.True(o.Common(root).SaveUserModules(clerk.UserGuid.Value, o.T.CompanyId, new List<Module> { Module.Reports, Module.Invoices }));
            User teller = o.Common(root).SaveUser(AccountTests.NewUser("teller@acme.test"), o.T.CompanyId);
            Assert.Equal(o.T.Master.MasterCompanyGuid, o.T.Auth().Users.Single(u => u.UserGuid == teller.UserGuid).MasterCompanyGuid);
            using (var main = o.T.Db.Main(o.T.MainName))
            {
                long userId = main.Users.Single(u => u.UserGuid == clerk.UserGuid).UserId;
                // The earlier Forwards module is gone, which shows that the super admin's call
                // replaces the whole list rather than adding to it.
                Assert.Equal(new[] { Module.Invoices, Module.Reports }, main.UserModules.Where(m => m.UserId == userId).Select(m => m.ModuleId).OrderBy(m => m));
                Assert.Equal(o.T.CompanyId, main.Users.Single(u => u.UserGuid == teller.UserGuid).MasterCompanyId);
            }
        }
    }

    /// <summary>
    /// Reads currencies, countries and enum-based lookups through the generic business object.
    /// </summary>
    public class GenericTests
    {
        [Fact]
        public void MasterData_ReadFromTheTenantDatabaseOrTheAuthDatabase()
        {
            using var o = new Operator();
            using (var auth = o.T.Auth())
            {
                // AED is added only to the auth database, so only the auth-side list below should
                // include it.
                auth.Currencies.Add(new CurrencyEntity { CurrencyId = 99, CurrencyCode = "AED", CurrencyType = CurrencyType.Hedge, IsActive = true });
                auth.SaveChanges();
            }

            var generic = o.Generic(o.Token("root@meltania.test"));
            // The tenant list lacks AED, while the auth list that follows has it. Both come back
            // ordered by code.
            Assert.Equal(new[] { "EUR", "GBP", "INR", "USD" }, generic.GetCurrencies().Select(c => c.CurrencyCode));
            Assert.Equal(new[] { "AED", "EUR", "GBP", "INR", "USD" }, generic.GetAuthCurrencies().Select(c => c.CurrencyCode));
            Assert.Equal(generic.GetCountries().Select(c => c.CountryName), generic.GetAuthCountries().Select(c => c.CountryName));
            Assert.Contains("India", generic.GetCountries().Select(c => c.CountryName));
            Assert.Equal("India", generic.GetCountryById(83).CountryName);
            // A negative id finds no country and gives null rather than throwing.
            Assert.Null(generic.GetCountryById(-1));
        }

        /// <summary>
        /// Saves a company with own currency 1, billing currencies 1 and 3 and hedge currency 2,
        /// then changes EUR in the tenant database to CurrencyType.Both before reading the pairs.
        /// </summary>
        [Fact]
        public void CompanyCurrencies_PairedWithTheCompanysOwnAsHedgeNames()
        {
            using var o = new Operator();
            o.T.AddUser("admin@acme.test");
            string admin = o.Token("admin@acme.test");
            Company company = o.Common(admin).SaveCompany(new Company
            {
                CompanyName = "Acme Textiles", Contact = new Contact { EmailAddress = "mill@acme.test", FirstName = "Anil", LastName = "Nair" },
                Currency = new Currency { CurrencyId = 1 }, BillingCurrencies = new List<int> { 1, 3 }, HedgeCurrencies = new List<int> { 2 },
            }, out _);
            using (var main = o.T.Db.Main(o.T.MainName))
            {
                main.Currencies.Single(c => c.CurrencyCode == "EUR").CurrencyType = CurrencyType.Both;
                main.SaveChanges();
            }

            Guid guid = company.CompanyGuid.Value;
            var generic = o.Generic(admin);
            // The company's currencies are the union of its own, billing and hedge ids, and they
            // come back ordered by code.
            Assert.Equal(new[] { "EUR", "INR", "USD" }, generic.GetCompanyCurrencies(guid).Select(c => c.CurrencyCode));
            // EUR, marked Both, joins USD in the full pair list. Each pair name is a foreign code
            // followed by the company's own code INR.
            Assert.Equal(new[] { "EURINR", "USDINR" }, generic.GetAllHedgeCurrencies(guid).Select(h => h.HedgeName).OrderBy(n => n));
            // For Normal trades only one pair is returned, running from INR to USD.
            HedgeCurrency hedge = generic.GetHedgeCurrencies(guid, TradeType.Normal).Single();
            Assert.Equal(("USDINR", "INR", "USD"), (hedge.HedgeName, hedge.FromCurrency.CurrencyCode, hedge.ToCurrency.CurrencyCode));
            Assert.Equal("USDINR", generic.GetHedgeCurrency(guid, 2));
            // Asking for the company's own currency id gives no pair name.
            Assert.Null(generic.GetHedgeCurrency(guid, 1));
            Assert.Empty(generic.GetCompanyCurrencies(Guid.NewGuid()));
            // An unknown company guid yields empty lists rather than null.
            Assert.Empty(generic.GetAllHedgeCurrencies(Guid.NewGuid()));
        }

        [Fact]
        public void TypesAndYears_FromTheEnums()
        {
            // Enum-based lookups are built with no database contexts and an anonymous tenant.
            var generic = new GenericBO(null, null, new AppSetting(), Tenant.Anonymous());
            Assert.Equal(new Dictionary<int, string> { [0] = "None", [1] = "Billing", [2] = "Shipping" }, generic.GetAddressTypes());
            Assert.Equal(new Dictionary<int, string> { [1] = "FinancialYear", [2] = "Previous1Year" }, generic.GetYearTypes());

            DateTime today = DateTime.UtcNow;
            // Financial years start in April: in months 1 to 3 of year Y the current year is Y-1
            // to Y, and from month 4 it is Y to Y+1.
            int start = today.Month < 4 ? today.Year - 1 : today.Year;
            Assert.Equal(new[] { $"{start}-{start + 1}", $"{start - 1}-{start}" }, generic.GetYearsByType(YearType.FinancialYear).Select(y => y.Value));
            // Previous1Year is keyed by calendar year: the current year, then the one before it.
            Assert.Equal(new[] { today.Year, today.Year - 1 }, generic.GetYearsByType(YearType.Previous1Year).Select(y => y.Key));
        }
    }
}
