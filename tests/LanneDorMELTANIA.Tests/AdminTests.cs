/*
 * Tests every AdminBO save, get, list and delete path for companies, addresses, turnover,
 * exposure, divisions, marketing users, users, clients, contacts, brands, products, banks, vessels
 * and logs. The nested `Site` holds one tenant with two master companies, "Acme Exports" and
 * "Other Ltd". `Admin` and `Other` each build a new AdminBO on every access, using requests that
 * differ only in their master company claims. Most tests write through `Admin`, then show that
 * `Other` sees or deletes nothing of it and that `Stored` rows do not hold the plain text. Because
 * of this, each assertion works on fresh database contexts rather than on cached state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;

namespace LanneDor.MELTANIA.Tests
{
    public class AdminTests
    {
        /// <summary>
        /// A tenant whose admin is signed in. Admin gives a fresh AdminBO per call, as the host
        /// builds one per request; Other is the admin of a second master company in the same
        /// tenant database.
        /// </summary>
        private sealed class Site : IDisposable
        {
            /// <summary>
            /// The tenant that owns both databases. Disposing the Site disposes it.
            /// </summary>
            public Tenant T { get; } = new Tenant();
            public IHttpContextAccessor Request { get; }
            public IHttpContextAccessor OtherRequest { get; }
            public Guid Master => T.Master.MasterCompanyGuid;

            public Site()
            {
                T.AddUser("admin@acme.test");
                // The admin's signed-in HttpContext is copied into a request accessor, so every
                // AdminBO built from it acts as that admin.
                Request = new TestDatabase.Request { HttpContext = T.SignIn("admin@acme.test").HttpContext };
                // Uses the master's key and IV, so the second company's name is stored the same
                // way the business objects store names.
                var encryption = new Encryption(T.Master.EncryptionKey.Key, T.Master.EncryptionKey.IV);
                using var main = T.Db.Main(T.MainName);
                // A second master company in the same tenant database, which gets its own
                // generated CompanyId on save.
                var other = new CompanyEntity { CompanyGuid = Guid.NewGuid(), CompanyName = encryption.Encrypt("Other Ltd"), IsMaster = true, CurrencyId = 1 };
                main.Companies.Add(other);
                main.SaveChanges();
                using var auth = T.Auth();
                // The existing auth company is marked as master so that it matches the new one.
                auth.Companies.Single().IsMaster = true;
                // The auth record for the second company points at a tenant name built from its id
                // and stays unexpired for a year.
                auth.Companies.Add(new MasterCompanyEntity { MasterCompanyGuid = other.CompanyGuid, CompanyName = "Other Ltd", IsMaster = true, Tenant = "other-" + other.CompanyId, ExpiresOn = DateTime.UtcNow.AddYears(1) });
                auth.SaveChanges();
                // Copies every claim of the admin but swaps the two master company claims, so it
                // is the same user acting for "Other Ltd".
                OtherRequest = new TestDatabase.Request { HttpContext = TestDatabase.Accessor(Request.HttpContext.User.Claims.Select(c =>
                    c.Type == "mastercompanyid" ? new Claim(c.Type, other.CompanyId.ToString())
                    : c.Type == "mastercompanyguid" ? new Claim(c.Type, other.CompanyGuid.ToString()) : c)).HttpContext };
            }

            /// <summary>
            /// Each access opens new auth and main contexts, matching a host that builds one
            /// AdminBO per request.
            /// </summary>
            public AdminBO Admin => new AdminBO(T.Auth(), T.Main(Request), T.AppSetting, Request);
            public AdminBO Other => new AdminBO(T.Auth(), T.Main(OtherRequest), T.AppSetting, OtherRequest);
            /// <summary>The tenant database as stored, to check text is kept encrypted.</summary>
            public MELTANIADatabaseContext Stored => T.Db.Main(T.MainName);

            public Guid NewCompany(string name) => Admin.SaveCompany(new Company { CompanyName = name, Currency = new Currency { CurrencyId = 1 }, Contact = Person("ops@" + name.Replace(" ", "") + ".test") }).CompanyGuid.Value;

            public void Dispose() => T.Dispose();
        }

        private static Contact Person(string email, string first = "Meera") => new Contact { EmailAddress = email, FirstName = first, LastName = "Iyer" };

        /// <summary>
        /// Covers the whole company life cycle, including logo removal, master currency changes,
        /// isolation from the other master, and the rule that a master cannot delete itself.
        /// </summary>
        [Fact]
        public void Companies_SaveGetListDeleteLogoCurrenciesAndModules()
        {
            using var s = new Site();
            var model = new Company { CompanyName = "Acme Textiles", Currency = new Currency { CurrencyId = 1 }, HedgeCurrencies = new List<int> { 2, 3 }, Contact = Person("ops@textiles.test"), Logo = "data:image/png;base64,AAAA" };
            Guid guid = s.Admin.SaveCompany(model).CompanyGuid.Value;
            model.CompanyName = "Acme Textiles Ltd";
            model.HedgeCurrencies = new List<int> { 2 };
            // The same model object is saved a second time. The two-name list below shows that
            // this updates the first company rather than adding a second one.
            s.Admin.SaveCompany(model);

            var saved = s.Admin.GetCompanyById(guid);
            Assert.Equal("Acme Textiles Ltd", saved.CompanyName);
            Assert.Equal(new[] { 2 }, saved.HedgeCurrencies);
            Assert.Equal("data:image/png;base64,AAAA", saved.Logo);
            // The list holds the master "Acme Exports" plus the one saved company, sorted here
            // because the order is not asserted.
            Assert.Equal(new[] { "Acme Exports", "Acme Textiles Ltd" }, s.Admin.GetCompanies().Select(c => c.CompanyName).OrderBy(n => n));
            // No stored name contains the plain word, so names are not kept as given.
            Assert.DoesNotContain(s.Stored.Companies.ToList(), c => c.CompanyName.Contains("Textiles"));

            Assert.True(s.Admin.DeleteCompanyLogo(guid));
            Assert.Null(s.Admin.GetCompanyById(guid).Logo);

            // Replaces the master's own currency set with ids 1 and 4, which read back as INR and
            // GBP.
            Assert.True(s.Admin.SaveCompanyCurrency(new List<Currency> { new Currency { CurrencyId = 1 }, new Currency { CurrencyId = 4 } }));
            var currencies = s.Admin.GetCurrencies();
            Assert.Equal(new[] { "INR", "GBP" }.OrderBy(c => c), currencies.Where(c => c.Company.CompanyGuid == s.Master).Select(c => c.Currency.CurrencyCode).OrderBy(c => c));
            // The branch company appears once in the currency list, with US Dollar.
            Assert.Equal("US Dollar", currencies.Single(c => c.Company.CompanyGuid == guid).Currency.CurrencyName);
            Assert.Equal(new[] { "GBPINR", "USDINR" }, s.Admin.GetHedgeCurrencies().Select(h => h.HedgeName).OrderBy(n => n));
            // A company's module list holds every value of the Module enum.
            Assert.Equal(Enum.GetValues<Module>().Length, s.Admin.GetCompanyModules().Count);

            Assert.Null(s.Other.GetCompanyById(guid));
            Assert.False(s.Other.DeleteCompany(guid));
            Assert.Empty(s.Other.GetCurrencies());
            // Deleting the admin's own master company is refused, while the branch delete on the
            // next line succeeds.
            Assert.False(s.Admin.DeleteCompany(s.Master));
            Assert.True(s.Admin.DeleteCompany(guid));
            Assert.Equal(new[] { s.Master }, s.Admin.GetCompanies().Select(c => c.CompanyGuid.Value));
            Assert.Null(s.Admin.GetCompanyById(guid));
            // Deleting a company also removes its rows from the currency list.
            Assert.DoesNotContain(s.Admin.GetCurrencies(), c => c.Company.CompanyGuid == guid);
        }

        /// <summary>
        /// Covers addresses, monthly turnover and yearly exposure for the master and a branch, and
        /// that the other master sees none of them.
        /// </summary>
        [Fact]
        public void CompanyAddressesTurnoverAndExposure_SaveGetListDelete()
        {
            using var s = new Site();
            Guid branch = s.NewCompany("Acme Knits");
            var address = s.Admin.SaveCompanyAddress(s.Master, new Address { AddressType = AddressType.Billing, AddressName = "Head Office", AddressLine1 = "1 Harbour Road", City = "Kochi", Country = new Country { CountryId = 83 } });
            address.City = "Chennai";
            s.Admin.SaveCompanyAddress(s.Master, address);
            // An address with no type is accepted.
            var depot = s.Admin.SaveCompanyAddress(s.Master, new Address { AddressName = "Depot", City = "Pune" });
            // The branch's address must not appear in the master's list below.
            s.Admin.SaveCompanyAddress(branch, new Address { AddressName = "Mill", City = "Tiruppur" });

            var saved = s.Admin.GetAddressById(address.AddressGuid.Value);
            Assert.Equal(("Chennai", AddressType.Billing, "India"), (saved.City, saved.AddressType, saved.Country.CountryName));
            Assert.Equal(new[] { "Depot", "Head Office" }, s.Admin.GetCompanyAddresses(s.Master).Select(a => a.AddressName).OrderBy(n => n));
            Assert.True(s.Admin.DeleteAddress(depot.AddressGuid.Value));
            // A second delete of the same address returns false instead of throwing.
            Assert.False(s.Admin.DeleteAddress(depot.AddressGuid.Value));
            Assert.Equal(new[] { "Head Office" }, s.Admin.GetCompanyAddresses(s.Master).Select(a => a.AddressName));
            Assert.Null(s.Admin.GetAddressById(depot.AddressGuid.Value));
            // The stored city is not the plain text, so address fields are kept encoded as well.
            Assert.DoesNotContain(s.Stored.Addresses.ToList(), a => a.City == "Chennai");
            Assert.Null(s.Other.GetAddressById(address.AddressGuid.Value));
            Assert.Empty(s.Other.GetCompanyAddresses(s.Master));

            // With nothing saved, turnover is still returned for all twelve months.
            Assert.Equal(Enumerable.Range(1, 12), s.Admin.GetCompanyTurnover(s.Master, 2025).Select(t => t.Month));
            s.Admin.SaveCompanyTurnover(s.Master, 2025, new List<CompanyTurnover> { new CompanyTurnover { Month = 4, TurnoverAmount = 100 } });
            s.Admin.SaveCompanyTurnover(s.Master, 2025, new List<CompanyTurnover> { new CompanyTurnover { Month = 4, TurnoverAmount = 150 }, new CompanyTurnover { Month = 5, TurnoverAmount = 80 } });
            // Saving month 4 again overwrote 100 with 150 instead of adding to it. Once months are
            // saved, only those months come back, so the result is 150 and 80.
            Assert.Equal(new decimal?[] { 150, 80 }, s.Admin.GetCompanyTurnover(s.Master, 2025).OrderBy(t => t.Month).Select(t => t.TurnoverAmount));
            // The other master gets the twelve empty months rather than this master's figures.
            Assert.Equal(12, s.Other.GetCompanyTurnover(s.Master, 2025).Count(t => t.TurnoverAmount == null));

            s.Admin.SaveCompanyCurrency(new List<Currency> { new Currency { CurrencyId = 1 }, new Currency { CurrencyId = 2 }, new Currency { CurrencyId = 3 } });
            // With false, no pair is returned until exposure has been saved.
            Assert.Empty(s.Admin.GetHedgeCurrencies(false));
            s.Admin.SaveCompanyExposure(s.Master, 2025, new List<CompanyExposure>
            {
                new CompanyExposure { Currency = new Currency { CurrencyId = 2 }, ExposureValue = 40, BaseRate = 83.1m },
                new CompanyExposure { Currency = new Currency { CurrencyId = 3 }, ExposureValue = 20, BaseRate = 90m },
            });
            // The second save lists only USD, so the EUR row from the first save is removed and
            // USD becomes 60 at rate 84.
            s.Admin.SaveCompanyExposure(s.Master, 2025, new List<CompanyExposure> { new CompanyExposure { Currency = new Currency { CurrencyId = 2 }, ExposureValue = 60, BaseRate = 84m } });
            var exposure = Assert.Single(s.Admin.GetCompanyExposure(s.Master, 2025));
            Assert.Equal(("USD", 60m, 84m), (exposure.Currency.CurrencyCode, exposure.ExposureValue.Value, exposure.BaseRate.Value));
            // Exposure is kept per year, so 2024 is empty.
            Assert.Empty(s.Admin.GetCompanyExposure(s.Master, 2024));
            Assert.Empty(s.Other.GetCompanyExposure(s.Master, 2025));
            // Only USDINR now has exposure. With true, both pairs of the three currencies come
            // back regardless of exposure.
            Assert.Equal(new[] { "USDINR" }, s.Admin.GetHedgeCurrencies(false).Select(h => h.HedgeName));
            Assert.Equal(2, s.Admin.GetHedgeCurrencies(true).Count);
        }

        /// <summary>
        /// Covers divisions under the master and a branch, marketing users under those divisions,
        /// and the cascade from a deleted division to its users.
        /// </summary>
        [Fact]
        public void DivisionsAndMarketingUsers_SaveGetListDelete()
        {
            using var s = new Site();
            Guid branch = s.NewCompany("Acme Knits");
            var division = s.Admin.SaveCompanyDivision(s.Master, new CompanyDivision { DivisionName = "Knitwear", Remarks = "North" });
            division.DivisionName = "Knitwear Exports";
            s.Admin.SaveCompanyDivision(s.Master, division);
            var dyeing = s.Admin.SaveCompanyDivision(branch, new CompanyDivision { DivisionName = "Dyeing" });

            Assert.Equal(("Knitwear Exports", "North"), (s.Admin.GetCompanyDivisionById(division.DivisionGuid.Value).DivisionName, s.Admin.GetCompanyDivisionById(division.DivisionGuid.Value).Remarks));
            Assert.Equal(new[] { "Knitwear Exports" }, s.Admin.GetCompanyDivisions(s.Master).Select(d => d.DivisionName));
            // With no company argument, divisions are listed across all of this master's
            // companies: one for the master and one for the branch.
            Assert.Equal(2, s.Admin.GetCompanyDivisions().Count);

            var seller = s.Admin.SaveMarketingUser(division.DivisionGuid.Value, new MarketingUser { Contact = Person("sales@acme.test") });
            seller.Contact.FirstName = "Kiran";
            s.Admin.SaveMarketingUser(division.DivisionGuid.Value, seller);
            var dyer = s.Admin.SaveMarketingUser(dyeing.DivisionGuid.Value, new MarketingUser { Contact = Person("dye@acme.test") });
            Assert.Equal("Kiran", s.Admin.GetMarketingUserById(seller.MarketingUserGuid.Value).Contact.FirstName);
            // Passing a division guid limits the list to that division, while the call with no
            // argument below gives both users.
            Assert.Equal(new[] { "sales@acme.test" }, s.Admin.GetMarketingUsers(division.DivisionGuid).Select(m => m.Contact.EmailAddress));
            Assert.Equal(2, s.Admin.GetMarketingUsers().Count);
            Assert.True(s.Admin.DeleteMarketingUser(dyer.MarketingUserGuid.Value));
            Assert.Null(s.Admin.GetMarketingUserById(dyer.MarketingUserGuid.Value));
            Assert.Empty(s.Other.GetMarketingUsers());
            Assert.Empty(s.Other.GetCompanyDivisions());
            // The other master cannot delete this master's division, so it stays for the cascade
            // check that follows.
            Assert.False(s.Other.DeleteCompanyDivision(division.DivisionGuid.Value));

            // Deleting a division also deletes its marketing users.
            Assert.True(s.Admin.DeleteCompanyDivision(division.DivisionGuid.Value));
            Assert.Equal(new[] { "Dyeing" }, s.Admin.GetCompanyDivisions().Select(d => d.DivisionName));
            Assert.Empty(s.Admin.GetMarketingUsers());
            // No stored division name contains the plain text.
            Assert.DoesNotContain(s.Stored.CompanyDivisions.ToList(), d => d.DivisionName.Contains("Knitwear"));
        }

        /// <summary>
        /// Covers the admin's full handling of one user, from creation to a soft delete, plus the
        /// activation link for a second user who has not yet activated.
        /// </summary>
        [Fact]
        public void Users_SaveGetListModulesPasswordLockActivationDelete()
        {
            using var s = new Site();
            var clerk = AccountTests.NewUser("clerk@acme.test");
            clerk.IsApproved = true;
            clerk.Modules = new List<Module> { Module.Orders };
            clerk.CompanyList = new List<Guid> { s.Master };
            Guid guid = s.Admin.SaveUser(clerk).UserGuid.Value;
            // Saving a new user mails a password reset link.
            Assert.Contains("resetpassword?resetcode=", s.T.Mails().Last());
            clerk.Contact.FirstName = "Kavya";
            // Saving the same model again updates the user. The two-entry user list below shows no
            // second user was made.
            s.Admin.SaveUser(clerk);

            var saved = s.Admin.GetUserById(guid);
            // The address and country come from the model that AccountTests.NewUser builds.
            Assert.Equal(("Kavya", "Kochi", "India"), (saved.Contact.FirstName, saved.Address.City, saved.Address.Country.CountryName));
            Assert.Equal(new[] { Module.Orders }, saved.Modules);
            Assert.Equal(new[] { s.Master }, saved.CompanyList);
            Assert.Equal(new[] { "admin@acme.test", "clerk@acme.test" }, s.Admin.GetUsers().Select(u => u.Contact.EmailAddress).OrderBy(e => e));
            Assert.True(s.Admin.SaveUserModules(guid, new List<Module> { Module.Invoices, Module.Reports }));
            // The module list is replaced: Orders is gone.
            Assert.Equal(new[] { Module.Invoices, Module.Reports }, s.Admin.GetUserById(guid).Modules.OrderBy(m => m));

            string password = s.Admin.ResetPassword(new User { UserGuid = guid });
            // ResetPassword returns the new password in plain text, and it signs the clerk in
            // through the account service.
            Assert.NotNull(s.T.Account().AuthenticateUser(new AuthCreds { UserName = "clerk@acme.test", Password = password }));
            Assert.True(s.Admin.LockUnlockUser(new User { UserGuid = guid, IsLocked = true }));
            // The lock flag is checked directly in the auth database.
            Assert.True(s.T.Auth().Users.Single(u => u.UserGuid == guid).IsLocked);
            Assert.True(s.Admin.LockUnlockUser(new User { UserGuid = guid, IsLocked = false }));
            Assert.False(s.T.Auth().Users.Single(u => u.UserGuid == guid).IsLocked);

            // An activation link goes only to a user who has not activated yet.
            Assert.Null(s.Admin.SendActivationLink(new User { UserGuid = guid }));
            // Adds a user and then clears ActivatedOn, which makes them a user who has not
            // activated.
            Guid newGuid = s.T.AddUser("new.clerk@acme.test", UserRole.User).UserGuid;
            using (var auth = s.T.Auth())
            {
                auth.Users.Single(u => u.UserGuid == newGuid).ActivatedOn = null;
                auth.SaveChanges();
            }

            // The link is returned as well as mailed, so the mail check can match on the exact
            // URL.
            string url = s.Admin.SendActivationLink(new User { UserGuid = newGuid });
            Assert.Contains("registrationactivation?activationcode=", url);
            Assert.Contains(s.T.Mails(), m => m.Contains(url));

            Assert.Null(s.Other.GetUserById(guid));
            // The other master cannot reset this user's password and gets null.
            Assert.Null(s.Other.ResetPassword(new User { UserGuid = guid }));
            Assert.True(s.Admin.DeleteUser(guid));
            Assert.DoesNotContain(s.Admin.GetUsers(), u => u.UserGuid == guid);
            // Deleting drops the user from the admin's list but keeps the auth row, flagged
            // IsDeleted.
            Assert.True(s.T.Auth().Users.Single(u => u.UserGuid == guid).IsDeleted);
        }

        /// <summary>
        /// Covers clients with credit limits and billing currencies, their contacts, and that a
        /// deleted client's contacts can no longer be reached.
        /// </summary>
        [Fact]
        public void ClientsAndContacts_SaveGetListDelete()
        {
            using var s = new Site();
            var client = s.Admin.SaveClient(new Client
            {
                ClientType = ClientType.Retail, ClientName = "Nordic Knit", ClientCode = "NK01", LimitAssigned = 50000, LimitCurrency = new Currency { CurrencyId = 2 },
                BillingCurrencies = new List<int> { 2, 3 }, Company = new Company { CompanyGuid = s.Master }, Address = new Address { City = "Oslo" },
            });
            client.ClientName = "Nordic Knit AS";
            client.BillingCurrencies = new List<int> { 3 };
            s.Admin.SaveClient(client);
            // A client saved with no company.
            var gone = s.Admin.SaveClient(new Client { ClientName = "Old Buyer", ClientCode = "OB01", Address = new Address() });
            var old = s.Admin.SaveClientContact(gone.ClientGuid.Value, Person("old@buyer.test"));

            var saved = s.Admin.GetClientById(client.ClientGuid.Value);
            // The limit currency id 2 reads back as USD, and the company name is filled in from
            // the master guid.
            Assert.Equal(("Nordic Knit AS", 50000m, "USD", "Oslo", "Acme Exports"), (saved.ClientName, saved.LimitAssigned.Value, saved.LimitCurrency.CurrencyCode, saved.Address.City, saved.Company.CompanyName));
            // The billing currency list was replaced by the update rather than merged.
            Assert.Equal(new[] { 3 }, saved.BillingCurrencies);
            Assert.True(s.Admin.DeleteClient(gone.ClientGuid.Value));
            Assert.Equal(new[] { "Nordic Knit AS" }, s.Admin.GetClients().Select(c => c.ClientName));
            Assert.Null(s.Admin.GetClientById(gone.ClientGuid.Value));
            Assert.Empty(s.Other.GetClients());
            Assert.Null(s.Other.GetClientById(client.ClientGuid.Value));

            var buyer = s.Admin.SaveClientContact(client.ClientGuid.Value, Person("buyer@nordic.test"));
            buyer.JobTitle = "Head Buyer";
            s.Admin.SaveClientContact(client.ClientGuid.Value, buyer);
            var agent = s.Admin.SaveClientContact(client.ClientGuid.Value, Person("agent@nordic.test", "Lars"));
            Assert.Equal(("buyer@nordic.test", "Head Buyer"), (s.Admin.GetClientContactById(buyer.ContactGuid.Value).EmailAddress, s.Admin.GetClientContactById(buyer.ContactGuid.Value).JobTitle));
            Assert.Equal(2, s.Admin.GetClientContacts(client.ClientGuid.Value).Count);
            Assert.True(s.Admin.DeleteClientContact(agent.ContactGuid.Value));
            Assert.Equal(new[] { "buyer@nordic.test" }, s.Admin.GetClientContacts(client.ClientGuid.Value).Select(c => c.EmailAddress));
            Assert.Null(s.Admin.GetClientContactById(agent.ContactGuid.Value));
            // Contacts of the deleted client are no longer listed.
            Assert.Empty(s.Admin.GetClientContacts(gone.ClientGuid.Value));
            Assert.Null(s.Admin.GetClientContactById(old.ContactGuid.Value));
            // Stored contacts hold neither the plain email nor the plain job title.
            Assert.DoesNotContain(s.Stored.Contacts.ToList(), c => c.EmailAddress.Contains("nordic") || c.JobTitle == "Head Buyer");
            Assert.DoesNotContain(s.Stored.Clients.ToList(), c => c.ClientName.Contains("Nordic"));
            Assert.Empty(s.Other.GetClientContacts(client.ClientGuid.Value));
            Assert.Null(s.Other.GetClientContactById(buyer.ContactGuid.Value));
            // The other master's delete of this contact returns false.
            Assert.False(s.Other.DeleteClientContact(buyer.ContactGuid.Value));
        }

        /// <summary>
        /// Covers brands, products, banks and vessels, each saved and then updated once, and the
        /// cascade from a deleted brand to its products.
        /// </summary>
        [Fact]
        public void ProductsBanksVesselsAndBrands_SaveGetListDelete()
        {
            using var s = new Site();
            var company = new Company { CompanyGuid = s.Master };
            var brand = s.Admin.SaveBrand(new Brand { BrandName = "Fjord", BrandCode = "FJ", Company = company });
            brand.BrandName = "Fjord Wool";
            s.Admin.SaveBrand(brand);
            var product = s.Admin.SaveProduct(new Product { Brand = brand, ProductCode = "P1", ProductName = "Sweater", Company = company });
            product.ProductName = "Wool Sweater";
            s.Admin.SaveProduct(product);
            var bank = s.Admin.SaveBank(new Bank { BankName = "Harbour Bank", AccountNo = "001234567890", BranchCode = "HB01", AccountType = "Current", ForwardLimit = 250000, Address = new Address { City = "Kochi", Country = new Country { CountryId = 83 } } });
            bank.BranchCode = "HB02";
            s.Admin.SaveBank(bank);
            var vessel = s.Admin.SaveVessel(new Vessel { VesselName = "Sea Star", VesselCode = "SS1", Company = company });
            vessel.VesselName = "Sea Star II";
            s.Admin.SaveVessel(vessel);

            Assert.Equal(("Fjord Wool", "Acme Exports"), (s.Admin.GetBrandById(brand.BrandGuid.Value).BrandName, s.Admin.GetBrandById(brand.BrandGuid.Value).Company.CompanyName));
            var savedProduct = s.Admin.GetProductById(product.ProductGuid.Value);
            Assert.Equal(("Wool Sweater", "Fjord Wool"), (savedProduct.ProductName, savedProduct.Brand.BrandName));
            var savedBank = s.Admin.GetBankById(bank.BankGuid.Value);
            // The admin's own view shows the whole account number; only TransactionBO masks it.
            Assert.Equal(("001234567890", "HB02", 250000m, "India"), (savedBank.AccountNo, savedBank.BranchCode, savedBank.ForwardLimit.Value, savedBank.Address.Country.CountryName));
            Assert.Equal("Sea Star II", s.Admin.GetVesselById(vessel.VesselGuid.Value).VesselName);
            // Each type has one entry, so every second save updated the first record.
            Assert.Equal((1, 1, 1, 1), (s.Admin.GetBrands().Count, s.Admin.GetProducts().Count, s.Admin.GetBanks().Count, s.Admin.GetVessels().Count));
            // The stored account number does not contain the plain digits.
            Assert.DoesNotContain(s.Stored.Banks.ToList(), b => b.AccountNo.Contains("1234"));
            // The other master lists none of these four types.
            Assert.Equal((0, 0, 0, 0), (s.Other.GetBrands().Count, s.Other.GetProducts().Count, s.Other.GetBanks().Count, s.Other.GetVessels().Count));
            Assert.Null(s.Other.GetBankById(bank.BankGuid.Value));

            Assert.True(s.Admin.DeleteBank(bank.BankGuid.Value));
            Assert.True(s.Admin.DeleteVessel(vessel.VesselGuid.Value));
            // Deleting a brand also deletes its products.
            Assert.True(s.Admin.DeleteBrand(brand.BrandGuid.Value));
            // Deleting the brand removed its product too, so all four lists are empty.
            Assert.Equal((0, 0, 0, 0), (s.Admin.GetBrands().Count, s.Admin.GetProducts().Count, s.Admin.GetBanks().Count, s.Admin.GetVessels().Count));
            Assert.Null(s.Admin.GetProductById(product.ProductGuid.Value));
            // A second delete of the vessel returns false.
            Assert.False(s.Admin.DeleteVessel(vessel.VesselGuid.Value));
        }

        /// <summary>
        /// Checks that logs are filtered by type, date and text, paged newest first, and kept apart
        /// per master company.
        /// </summary>
        [Fact]
        public async Task GetLogs_FiltersByTypeDateAndTextAndPagesNewestFirst()
        {
            using var s = new Site();
            foreach (string name in new[] { "Alpha", "Beta", "Gamma" })
            {
                s.Admin.SaveVessel(new Vessel { VesselName = name });
            }
            var client = s.Admin.SaveClient(new Client { ClientName = "Nordic Knit", ClientCode = "NK01", Address = new Address() });
            // A vessel for the other master, which must not appear in this admin's log results.
            s.Other.SaveVessel(new Vessel { VesselName = "Elsewhere" });

            // Log types are passed as comma-separated integer values. Draw is echoed back, and
            // start with Length asks for the first two entries.
            var request = new LogRequest { LogTypes = $"{(int)LogTypes.VesselCreated}", start = 0, Length = 2, Draw = 7 };
            var page = await s.Admin.GetLogs(request);
            // Three vessel logs match: the client log fails the type filter and the other master's
            // vessel log is excluded.
            Assert.Equal((7, 3, 3), (page.Draw, page.RecordsTotal, page.RecordsFiltered));
            // The newest entry comes first, so Gamma comes before Beta.
            Assert.Equal(new[] { "Vessel created, Vessel Name: Gamma", "Vessel created, Vessel Name: Beta" }, page.Data.Select(l => l.LogMessage));
            Assert.Equal(("Vessel Created", "admin@acme.test"), (page.Data[0].LogTypeTitle, page.Data[0].User.UserName));
            // LogData is not filled in for a page row.
            Assert.Null(page.Data[0].LogData);
            request.start = 2;
            // Moving start to 2 leaves only the oldest entry, Alpha.
            Assert.Equal("Vessel created, Vessel Name: Alpha", Assert.Single((await s.Admin.GetLogs(request)).Data).LogMessage);

            request = new LogRequest { LogTypes = $"{(int)LogTypes.VesselCreated},{(int)LogTypes.ClientCreated}", SearchText = "nordic", Length = 10 };
            // The search text "nordic" matches "Nordic Knit" despite the case difference, leaving
            // only the client log.
            Assert.Equal(LogTypes.ClientCreated, Assert.Single((await s.Admin.GetLogs(request)).Data).LogType);
            // A FromDate one minute in the future excludes every log.
            request = new LogRequest { LogTypes = $"{(int)LogTypes.VesselCreated}", FromDate = DateTime.UtcNow.AddMinutes(1), Length = 10 };
            Assert.Empty((await s.Admin.GetLogs(request)).Data);
            // With no log types given, nothing is returned.
            Assert.Empty((await s.Admin.GetLogs(new LogRequest { Length = 10 })).Data);
            Assert.Equal("Vessel created, Vessel Name: Elsewhere", Assert.Single((await s.Other.GetLogs(new LogRequest { LogTypes = $"{(int)LogTypes.VesselCreated}", Length = 10 })).Data).LogMessage);
        }

        /// <summary>
        /// Names holding markup are refused with a message naming the field, and nothing is saved.
        /// </summary>
        [Fact]
        public void Saves_RefuseInvalidNamesAndStoreNothing()
        {
            using var s = new Site();
            // The message names the Division Name field.
            Assert.Equal("Please supply valid Division Name", Assert.ThrowsAny<Exception>(() => s.Admin.SaveCompanyDivision(s.Master, new CompanyDivision { DivisionName = "<b>Knit</b>" })).Message);
            // The message names the City field.
            Assert.Equal("Please supply valid City", Assert.ThrowsAny<Exception>(() => s.Admin.SaveCompanyAddress(s.Master, new Address { City = "<script>" })).Message);
            Assert.Empty(s.Admin.GetCompanyDivisions());
            Assert.Empty(s.Admin.GetCompanyAddresses(s.Master));
        }

        /// <summary>
        /// A product with no brand and a contact with no email are refused, and neither is stored.
        /// </summary>
        [Fact]
        public void Saves_RefuseMissingRequiredFieldsAndStoreNothing()
        {
            using var s = new Site();
            var client = s.Admin.SaveClient(new Client { ClientName = "Nordic Knit", ClientCode = "NK01", Address = new Address() });
            Assert.Equal("Please supply Brand", Assert.ThrowsAny<Exception>(() => s.Admin.SaveProduct(new Product { ProductCode = "P1" })).Message);
            Assert.Equal("Please supply Email Address", Assert.ThrowsAny<Exception>(() => s.Admin.SaveClientContact(client.ClientGuid.Value, new Contact { FirstName = "Lars", LastName = "Berg" })).Message);
            Assert.Empty(s.Admin.GetProducts());
            Assert.Empty(s.Admin.GetClientContacts(client.ClientGuid.Value));
        }
    }
}
