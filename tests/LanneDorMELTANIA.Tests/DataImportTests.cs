/*
 * Drives spreadsheet imports through DataImportBO against a tenant's databases and checks what was
 * stored through AdminBO, TransactionBO or a freshly opened main context. Sheets are DataTables
 * built from '|'-separated strings, and Refused asserts that an import throws ExceptionEx with
 * BadRequest and a message naming the column and the row. Row numbers in messages count the header
 * as row 1, so the first data row is row 2. Each test builds its own Site and imports in
 * dependency order: masters first, then orders, then shipments and invoices, and finally the
 * contracts and payments that refer to them. Most refusals are checked to leave every row of the
 * sheet unstored, but a row that fails while saving leaves the rows after it stored.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using LanneDor.MELTANIA.BusinessObjects;
using LanneDor.MELTANIA.BusinessObjects.Interfaces;
using LanneDor.MELTANIA.Common;
using LanneDor.MELTANIA.DataAccessObjects;
using LanneDor.MELTANIA.EntityModels;
using LanneDor.MELTANIA.ViewModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;

namespace LanneDor.MELTANIA.Tests
{
    /// <summary>
    /// No state is shared between tests; everything lives in the Site each test creates and
    /// disposes.
    /// </summary>
    public class DataImportTests
    {
        /// <summary>
        /// A tenant (with a forex database) whose admin is signed in, with INR (the master
        /// company's own) and USD as its currencies. Import, Admin and Transaction give a fresh
        /// business object per call, as the host builds one per request; Stored is the tenant
        /// database as stored.
        /// </summary>
        private sealed class Site : IDisposable
        {
            public Tenant T { get; } = new Tenant();
            public IHttpContextAccessor Request { get; }
            public string ForexName { get; }

            public Site()
            {
                // The forex database is created and migrated first, because the Transaction
                // property hands a forex context to TransactionBO.
                ForexName = T.Db.CreateDatabase();
                using (var forex = T.Db.Forex(ForexName))
                {
                    forex.Database.Migrate();
                }

                T.AddUser("admin@acme.test");
                // Every business object built later uses this Request, so each one acts as the
                // signed-in admin.
                Request = new TestDatabase.Request { HttpContext = T.SignIn("admin@acme.test").HttpContext };
                using (var auth = T.Auth())
                {
                    // Single throws unless the tenant holds exactly one company at this point;
                    // that company becomes the master.
                    auth.Companies.Single().IsMaster = true;
                    auth.SaveChanges();
                }

                // The currencies are saved through a fresh AdminBO, built after the master flag
                // was stored.
                Admin.SaveCompanyCurrency(new System.Collections.Generic.List<Currency> { new Currency { CurrencyId = 1 }, new Currency { CurrencyId = 2 } });
            }

            /// <summary>
            /// Each read of Import or Bo builds a new DataImportBO on new contexts, so one import
            /// sees another's rows only through the database.
            /// </summary>
            public IDataImport Import => Bo;
            /// <summary>The class itself, for the forms beside the interface.</summary>
            public DataImportBO Bo => new DataImportBO(T.Auth(), T.Main(Request), T.AppSetting, Request);
            public AdminBO Admin => new AdminBO(T.Auth(), T.Main(Request), T.AppSetting, Request);
            public ITransaction Transaction => new TransactionBO(T.Auth(), T.Main(Request), T.Db.Forex(ForexName), T.AppSetting, Request, new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())));
            /// <summary>
            /// Each read opens a new context on the tenant database, so queries see what was
            /// committed rather than tracked entities.
            /// </summary>
            public MELTANIADatabaseContext Stored => T.Db.Main(T.MainName);
            public Guid Master => T.Master.MasterCompanyGuid;

            /// <summary>The masters the transaction imports look up, imported as a user would.</summary>
            public async Task Masters()
            {
                // The division must come before the marketing user, which names it, and the brand
                // before the product.
                await Import.ProcessCompanyDivisionExcelData(Table("CompanyName|DivisionName|Remarks", "Acme Exports|Knits|"));
                await Import.ProcessMarketingUserExcelData(Table(MarketingColumns, "Acme Exports|Knits|Ms|Sales|Meera|Iyer|meera@acme.test|0484 2200|98470 11111||"));
                await Import.ProcessClientExcelData(Table(ClientColumns, "Acme Exports|Retail|Globex|GLX|USD|50000|USD|1 Dock Road||Kochi|Kerala|682001|India|"));
                await Import.ProcessBrandExcelData(Table("CompanyName|BrandName|Remarks", "Acme Exports|Zenith|"));
                await Import.ProcessProductExcelData(Table(ProductColumns, "Acme Exports|Zenith|P1|Tee|Crew|S-1|TM-1|ITH-1|6109|"));
                // Later sheets refer to this bank by name, by account number 12345 or by branch
                // code SB01, and each of these resolves to "State Bank".
                await Import.ProcessBankExcelData(Table(BankColumns, "Acme Exports|State Bank|12345|SB01|Current|Ravi|Desk 1|1 Bank Street||Kochi|Kerala|682001|India|Anil|HS-1|2025-01-01|2025-12-31|100000|200000|300000|400000|500000|600000|"));
                await Import.ProcessVesselExcelData(Table("CompanyName|VesselName|Remarks", "Acme Exports|Sea Star|"));
            }

            /// <summary>Two orders of 1000 (PO-1, Export) and 500 (PO-2, Import) in USD.</summary>
            public Task Orders() => Import.ProcessOrderExcelData(Table(OrderColumns,
                "Export|Acme Exports|2025-01-15|PO-1|PI-1|LC-1|Knits|meera@acme.test|Globex|Zenith|Tee|US Dollar|10|100||50|first",
                "Import|Acme Exports|2025-01-16|PO-2|||Knits|Meera Iyer|Globex|Zenith|Tee|US Dollar|0|0|500|0|"));

            /// <summary>A shipment SH-1 of PO-1 and its invoice INV-1 of 500.</summary>
            public async Task Invoiced()
            {
                // SH-1 is 600 of PO-1's 1000.
                await Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-1|SH-1|600|30|2025-02-01|2025-03-01"));
                // SalesValue is 0 here, and price 10 times quantity 50 gives the 500 that INV-1 is
                // stored with.
                await Import.ProcessInvoiceExcelData(Table(InvoiceColumns, "Acme Exports|2025-02-10|PO-1|INV-1|10|50|0|5|2025-02-05|2025-04-01|SH-1|Shipped|Sea Star|V-01|"));
            }

            public void Dispose() => T.Dispose();
        }

        /// <summary>
        /// BillingCurrency holds a comma-separated list of currency codes, such as "USD, INR".
        /// </summary>
        private const string CompanyColumns = "CompanyName|DefaultCurrency|ContactFirstName|ContactLastName|ContactEmailAddress|ContactNo|CINNumber|DGFTRegistrationNo|ExportLicensee|ImportLicensee|BillingCurrency|Remarks";
        /// <summary>
        /// A row names its order by OrderNo or by OrderReference; OrderReferenceNew renames the
        /// order, and blank cells leave the stored fields as they are.
        /// </summary>
        private const string OrderUpdateColumns = "OrderNo|OrderReference|Type|CompanyName|OrderDate|OrderReferenceNew|PI InvoiceNo|LCNumber|Division|Marketing|BuyerSeller|Brand|Product|Currency|ProductPrice|Quantity|SalesValue|BenchmarkCost|Remarks";
        private const string MarketingColumns = "CompanyName|DivisionName|Title|JobTitle|FirstName|LastName|EmailAddress|ContactNo|MobileNo|FaxNo|Remarks";
        private const string ClientColumns = "CompanyName|ClientType|ClientName|ClientCode|LimitCurrency|LimitAssigned|BillingCurrency|AddressLine1|AddressLine2|City/Town|Region/County|PostCode|Country|Remarks";
        private const string ProductColumns = "CompanyName|Brand|ProductCode|ProductName|SubProductName|ProductSerialNo|TradeMarkRegistration|ITHCode|HSCode|Remarks";
        private const string BankColumns = "CompanyName|BankName|AccountNo|BranchCode|AccountType|BranchManager|TreasuryDesk|AddressLine1|AddressLine2|City/Town|Region/County|PostCode|Country|RM|HSCode|LimitSanctionedFrom|LimitSanctionedTo|DomesticWorkingCapitalLimit|ExportsPreshipmentLimit|ExportsPostshipmentLimit|ForwardLimit|LERLimit|ImportBorrowingLimit|Remarks";
        private const string OrderColumns = "Type|CompanyName|OrderDate|OrderReference|PI InvoiceNo|LCNumber|Division|Marketing|BuyerSeller|Brand|Product|Currency|ProductPrice|Quantity|SalesValue|BenchmarkCost|Remarks";
        private const string ShipmentColumns = "CompanyName|OrderReference|ReferenceId|SalesValue|CreditPeriod|ExpectedShipmentDate|ExpectedRemittanceDate";
        private const string InvoiceColumns = "CompanyName|InvoiceDate|OrderReference|InvoiceNo|ProductPrice|Quantity|SalesValue|BenchmarkCost|BLDate|ExpectedRemittanceDate|ShipmentReference|ShipmentStatus|Vessel|VesselId|Remarks";

        /// <summary>A sheet as the host reads it: the header's columns, one '|'-separated line per row.</summary>
        private static DataTable Table(string header, params string[] rows)
        {
            var table = new DataTable();
            foreach (string column in header.Split('|'))
            {
                // The columns are typed object, so every cell reaches the import as the string it
                // was split from.
                table.Columns.Add(column, typeof(object));
            }

            foreach (string row in rows)
            {
                // A row with fewer fields than the header, such as "x", leaves its remaining cells
                // DBNull; those shortened rows are used to reach a missing-column check or an
                // update that changes only a few fields.
                table.Rows.Add(row.Split('|'));
            }

            return table;
        }

        /// <summary>The whole table is refused as a bad request whose message names each part.</summary>
        private static async Task Refused(Func<Task> import, params string[] parts)
        {
            // ThrowsAsync matches the exact exception type, so a type derived from ExceptionEx
            // would fail the test.
            var error = await Assert.ThrowsAsync<ExceptionEx>(import);
            Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
            foreach (string part in parts)
            {
                // Contains is an ordinal, case-sensitive substring check, so the expected <strong>
                // markup must match the message exactly.
                Assert.Contains(part, error.Message);
            }
        }

        [Fact]
        public async Task Masters_EachImportStoresItsTableAndABadRowRefusesAll()
        {
            using var s = new Site();
            // The company's default currency is USD, and its billing list "USD, INR" becomes its
            // two company currencies, which is checked two lines down.
            await s.Import.ProcessCompanyExcelData(Table(CompanyColumns, "Acme Knits|USD|Meera|Iyer|meera@knits.test|0484|CIN1|DG1|EX1|IM1|USD, INR|branch"));
            Guid knits = s.Admin.GetCompanies().Single(c => c.CompanyName == "Acme Knits").CompanyGuid.Value;
            Assert.Equal(("USD", "meera@knits.test", "CIN1"), (s.Admin.GetCompanyById(knits).Currency.CurrencyCode, s.Admin.GetCompanyById(knits).Contact.EmailAddress, s.Admin.GetCompanyById(knits).CINNumber));
            Assert.Equal(new[] { "INR", "USD" }, s.Admin.GetCurrencies().Where(c => c.Company.CompanyGuid == knits).Select(c => c.Currency.CurrencyCode).OrderBy(c => c));

            await s.Import.ProcessCompanyAddressExcelData(Table("CompanyName|AddressType|AddressName|AddressLine1|AddressLine2|City/Town|Region/County|PostCode|Country|Remarks", "Acme Knits|Billing|Mill|2 Mill Road||Tiruppur|Tamil Nadu|641601|India|"));
            var address = Assert.Single(s.Admin.GetCompanyAddresses(knits));
            Assert.Equal(("Mill", "Tiruppur", AddressType.Billing, "India"), (address.AddressName, address.City, address.AddressType, address.Country.CountryName));

            await s.Masters();
            // The 40 is stored as ExposureValue and 83.1 as BaseRate for 2025.
            await s.Import.ProcessCompanyExposureExcelData(Table("CompanyName|Year|Currency|Exposure%|BaseRate", "Acme Exports|2025|USD|40|83.1"));
            await s.Import.ProcessCompanyTurnoverExcelData(Table("CompanyName|Year|Month|Turnover", "Acme Exports|2025|4|1500"));
            Assert.Equal((40m, 83.1m), (s.Admin.GetCompanyExposure(s.Master, 2025).Single().ExposureValue.Value, s.Admin.GetCompanyExposure(s.Master, 2025).Single().BaseRate.Value));
            Assert.Equal(1500m, s.Admin.GetCompanyTurnover(s.Master, 2025).Single(t => t.Month == 4).TurnoverAmount);
            Assert.Equal(new[] { "Knits" }, s.Admin.GetCompanyDivisions(s.Master).Select(d => d.DivisionName));
            Assert.Equal(new[] { "meera@acme.test" }, s.Admin.GetMarketingUsers().Select(m => m.Contact.EmailAddress));
            var client = Assert.Single(s.Admin.GetClients());
            Assert.Equal(("Globex", "GLX", 50000m, "USD", "Kochi"), (client.ClientName, client.ClientCode, client.LimitAssigned.Value, client.LimitCurrency.CurrencyCode, client.Address.City));
            Assert.Equal(("Zenith", "Tee", "State Bank", "Sea Star"), (s.Admin.GetBrands().Single().BrandName, s.Admin.GetProducts().Single().ProductName, s.Admin.GetBanks().Single().BankName, s.Admin.GetVessels().Single().VesselName));
            Assert.Equal((100000m, "Kochi"), (s.Admin.GetBanks().Single().DomesticWorkingCapitalLimit.Value, s.Admin.GetBanks().Single().Address.City));

            // One bad row (here the second data row, row 3 of the sheet) and nothing of the table is kept.
            int addresses = s.Stored.Addresses.Count();
            // Row 2 is valid and row 3 has a bad email, yet Acme Dyes is not stored either: only
            // Acme Exports and Acme Knits are listed at the end.
            await Refused(() => s.Import.ProcessCompanyExcelData(Table(CompanyColumns, "Acme Dyes|USD|Ravi|Nair|ravi@dyes.test||||||USD|", "Acme Prints|USD|Ravi|Nair|not-an-address||||||USD|")), "<strong>ContactEmailAddress</strong> at <strong>row number 3</strong>");
            // The valid Depot row is dropped with the bad one; the last term of the final tuple is
            // the count now minus the count before plus one, so 1 means no address was added.
            await Refused(() => s.Import.ProcessCompanyAddressExcelData(Table("CompanyName|AddressType|AddressName|AddressLine1|AddressLine2|City/Town|Region/County|PostCode|Country|Remarks",
                "Acme Knits|Billing|Depot|||Pune|||India|", "Nobody Ltd|Billing|Depot|||Pune|||India|")), "<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            await Refused(() => s.Import.ProcessCompanyDivisionExcelData(Table("CompanyName|DivisionName|Remarks", "Acme Exports|Dyeing|", "Nobody Ltd|Weaving|")), "row number 3");
            await Refused(() => s.Import.ProcessCompanyExposureExcelData(Table("CompanyName|Year|Currency|Exposure%|BaseRate", "Acme Exports|2024|XYZ|10|1")), "<strong>Currency</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            // "twenty" is no year, so the valid 2024 row is dropped too; the turnover list still
            // holds a month 5 entry, but its amount is null.
            await Refused(() => s.Import.ProcessCompanyTurnoverExcelData(Table("CompanyName|Year|Month|Turnover", "Acme Exports|2024|5|10", "Acme Exports|twenty|5|10")), "Error at <strong>row number 3</strong>");
            await Refused(() => s.Import.ProcessMarketingUserExcelData(Table(MarketingColumns, "Acme Exports|Weaving|Mr||Ravi|Nair|ravi@acme.test||||")), "<strong>DivisionName</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            // "Retail" is an accepted client type and "Wholesale" is not.
            await Refused(() => s.Import.ProcessClientExcelData(Table(ClientColumns, "Acme Exports|Retail|Initech|INI|USD|10|USD|1 Road||Pune||411001|India|", "Acme Exports|Wholesale|Umbrella|UMB|USD|10|USD|1 Road||Pune||411001|India|")), "<strong>ClientType</strong> at <strong>row number 3</strong>");
            await Refused(() => s.Import.ProcessBrandExcelData(Table("CompanyName|BrandName|Remarks", "Nobody Ltd|Apex|")), "row number 2");
            await Refused(() => s.Import.ProcessProductExcelData(Table(ProductColumns, "Acme Exports|Apex|P2|Polo||||||")), "<strong>Brand</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            // A missing column refuses the sheet without reading its single placeholder row.
            await Refused(() => s.Import.ProcessBankExcelData(Table(BankColumns.Replace("|RM|", "|"), "x")), "<strong>RM</strong> Column is missing from Excel file");
            // A remark holding the markup "<b>" is refused.
            await Refused(() => s.Import.ProcessVesselExcelData(Table("CompanyName|VesselName|Remarks", "Acme Exports|Blue Whale|", "Acme Exports|Red Whale|<b>")), "<strong>Remarks</strong> at <strong>row number 3</strong>");
            // Unknown currencies and address types, and a missing JobTitle column, are refused before any row is stored.
            await Refused(() => s.Import.ProcessCompanyExcelData(Table(CompanyColumns, "Acme Dyes|USD|Ravi|Nair|ravi@dyes.test||||||USD, XYZ|")), "<strong>BillingCurrency</strong> at <strong>row number 2</strong>");
            await Refused(() => s.Import.ProcessCompanyAddressExcelData(Table("CompanyName|AddressType|AddressName|AddressLine1|AddressLine2|City/Town|Region/County|PostCode|Country|Remarks", "Acme Knits|billing|Depot|||Pune|||India|", "Acme Knits|Office|Depot|||Pune|||India|")), "<strong>AddressType</strong> at <strong>row number 3</strong>");
            await Refused(() => s.Import.ProcessMarketingUserExcelData(Table(MarketingColumns.Replace("|JobTitle|", "|"), "x")), "<strong>JobTitle</strong> Column is missing from Excel file");
            await Refused(() => s.Import.ProcessClientExcelData(Table(ClientColumns, "Acme Exports|Retail|Initech|INI|USD|10|USD, XYZ|1 Road||Pune||411001|India|")), "<strong>BillingCurrency</strong> at <strong>row number 2</strong>");

            // A header with no rows is refused with its own message.
            await Refused(() => s.Import.ProcessVesselExcelData(Table("CompanyName|VesselName")), "Excel file has no data to import.");

            // A user who is not an admin imports only for the companies given to them.
            s.T.AddUser("clerk@acme.test", UserRole.User);
            using (var main = s.Stored)
            {
                // The clerk is given only the tenant's own company, not Acme Knits.
                main.UserCompanies.Add(new UserCompanyEntity { UserId = main.Users.Single(u => u.UserName == "clerk@acme.test").UserId, CompanyId = s.T.CompanyId, MasterCompanyId = s.T.CompanyId });
                main.SaveChanges();
            }

            var clerk = s.T.SignIn("clerk@acme.test");
            Func<IDataImport> clerkImport = () => new DataImportBO(s.T.Auth(), s.T.Main(clerk), s.T.AppSetting, clerk);
            // To a clerk, a company they were not given is reported like an unknown name, and the
            // Apex row for the company they were given is dropped with it.
            await Refused(() => clerkImport().ProcessBrandExcelData(Table("CompanyName|BrandName|Remarks", "Acme Exports|Apex|", "Acme Knits|Apex|")), "<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            await clerkImport().ProcessBrandExcelData(Table("CompanyName|BrandName|Remarks", "Acme Exports|Apex|"));
            Assert.Equal(new[] { "Apex", "Zenith" }, s.Admin.GetBrands().Select(b => b.BrandName).OrderBy(n => n));
            Assert.Equal(new[] { "Acme Exports", "Acme Knits" }, s.Admin.GetCompanies().Select(c => c.CompanyName).OrderBy(n => n));
            Assert.Single(s.Admin.GetCompanyAddresses(knits));
            Assert.Empty(s.Admin.GetCompanyExposure(s.Master, 2024));
            Assert.Null(s.Admin.GetCompanyTurnover(s.Master, 2024).Single(t => t.Month == 5).TurnoverAmount);
            // The counts are 1 division, 1 marketing user, 1 client, 2 brands (Zenith from the
            // masters and the clerk's Apex), and one each of product, bank and vessel.
            Assert.Equal((1, 1, 1, 2, 1, 1, 1, 1), (s.Admin.GetCompanyDivisions().Count, s.Admin.GetMarketingUsers().Count, s.Admin.GetClients().Count, s.Admin.GetBrands().Count,
                s.Admin.GetProducts().Count, s.Admin.GetBanks().Count, s.Admin.GetVessels().Count, s.Stored.Addresses.Count() - addresses + 1));
        }

        [Fact]
        public async Task Masters_ARowThatFailsToSaveLeavesTheRowsAfterItImported()
        {
            using var s = new Site();
            await s.Masters();
            // Longer than the company name (once encrypted) and the contact title take.
            string tooLong = new string('x', 150);
            // The first row is too long to save and is reported at row 2, yet the Acme Dyes row
            // after it is stored, unlike the validation refusals of the test above.
            await Refused(() => s.Import.ProcessCompanyExcelData(Table(CompanyColumns, $"{tooLong}|USD|Ravi|Nair|ravi@dyes.test||||||USD|", "Acme Dyes|USD|Ravi|Nair|ravi@dyes.test||||||USD|")), "Error at <strong>row number 2</strong>");
            // These rows have 7 of the 11 fields; the rest are DBNull.
            await Refused(() => s.Import.ProcessMarketingUserExcelData(Table(MarketingColumns, $"Acme Exports|Knits|{tooLong}||Ravi|Nair|ravi@acme.test", "Acme Exports|Knits|Ms||Asha|Rao|asha@acme.test")), "Error at <strong>row number 2</strong>");
            Assert.Equal(new[] { "Acme Dyes", "Acme Exports" }, s.Admin.GetCompanies().Select(c => c.CompanyName).OrderBy(n => n));
            Assert.Equal(new[] { "asha@acme.test", "meera@acme.test" }, s.Admin.GetMarketingUsers().Select(m => m.Contact.EmailAddress).OrderBy(e => e));

            // A client's billing currencies are matched in any case.
            await s.Import.ProcessClientExcelData(Table(ClientColumns, "Acme Exports|Retail|Umbrella|UMB|USD|10|usd, Inr|1 Road||Pune||411001|India|"));
            // Globex's USD from the masters plus Umbrella's usd and Inr make 3 client currencies,
            // so the codes matched regardless of case.
            Assert.Equal(3, s.Stored.ClientCurrencies.Count());
        }

        [Fact]
        public async Task OrdersAndShipments_ImportUpdateAndRefuseABadRow()
        {
            using var s = new Site();
            await s.Masters();
            await s.Orders();
            // Orders are sorted by TheirRef and each is reloaded by its guid for the full detail.
            var orders = s.Transaction.GetOrderList().Result.OrderBy(o => o.TheirRef).Select(o => s.Transaction.GetOrderById(o.OrderGuid.Value)).ToList();
            // PO-1 is price 10 times quantity 100, which is 1000; PO-2 gave only a sales value of
            // 500 and is stored as price 500 and quantity 1.
            Assert.Equal(new[] { ("PO-1", ContractType.Export, 1000m, 10m, 100m), ("PO-2", ContractType.Import, 500m, 500m, 1m) }, orders.Select(o => (o.OrderReference, o.OrderType, o.SalesFC, o.ProductPrice.Value, o.Quantity.Value)));
            // PO-1 names the marketing user by email and PO-2 by "Meera Iyer", and both resolve to
            // the same user; "US Dollar" resolves to USD.
            Assert.All(orders, o => Assert.Equal(("Knits", "meera@acme.test", "Globex", "Zenith", "Tee", "USD", Status.Enabled), (o.Division.DivisionName, o.MarketingUser.Contact.EmailAddress, o.Client.ClientName, o.Brand.BrandName, o.Product.ProductName, o.Currency.CurrencyCode, o.Status.Value)));
            // Order numbers are positive and increase in row order.
            Assert.True(orders[0].OrderNo > 0 && orders[1].OrderNo > orders[0].OrderNo);
            // A reference already in the system, or twice in the file, refuses the table.
            await Refused(() => s.Orders(), "<strong>OrderReference: PO-1</strong> at <strong>row number 2</strong> in Excel file already exists");
            await Refused(() => s.Import.ProcessOrderExcelData(Table(OrderColumns, "Export|Acme Exports|2025-01-15|PO-3||||||||US Dollar|1|1||0|", "Export|Acme Exports|2025-01-15|PO-4|||Weaving||Globex|Zenith|Tee|US Dollar|1|1||0|")),
                "<strong>Division</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");

            string update = OrderUpdateColumns;
            // The first row finds PO-2 by OrderNo and sets price 8 and quantity 500, giving 4000.
            // The second row finds PO-1 by reference and changes only the quantity to 200, so the
            // stored price 10 gives 2000, and the benchmark cost stays 50.
            await s.Import.ProcessOrderUpdateExcelData(Table(update, $"{orders[1].OrderNo}||||2025-01-20|PO-2A|PI-2||||||||8|500||60|", "|PO-1||||||||||||USD||200|||"));
            // Row 2 finds the order under its new name PO-2A, but its quantity is not applied
            // because PO-9 refuses the sheet, so PO-2A stays at 4000.
            await Refused(() => s.Import.ProcessOrderUpdateExcelData(Table(update, "|PO-2A||||||||||||||5|||", "|PO-9||||||||||||||5|||")), "<strong>OrderNo or OrderReference</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            orders = orders.Select(o => s.Transaction.GetOrderById(o.OrderGuid.Value)).ToList();
            Assert.Equal(new[] { ("PO-1", 2000m, 50m), ("PO-2A", 4000m, 60m) }, orders.Select(o => (o.OrderReference, o.SalesFC, o.BenchmarkCost)));
            Assert.Equal((new DateTime(2025, 1, 20), "PI-2"), (orders[1].OrderDate, orders[1].InvoiceNumber));

            // Shipments of an order may not add up to more than its value, counting those of the file.
            await s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-1|SH-1|1200|30|2025-02-01|2025-03-01", $"Acme Exports|{orders[0].OrderNo}|SH-2|500|45|2025-02-15|"));
            // SH-1 1200 plus SH-2 500 leaves 300 of PO-1's 2000, so SH-3 200 fits but SH-4 200
            // brings the total to 2100; the earlier sheet's second row names its order by OrderNo.
            await Refused(() => s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-1|SH-3|200|30||", "Acme Exports|PO-1|SH-4|200|30||")), "<strong>Sales Value</strong> can not be greater than order FC value", "<strong>row number 3</strong>");
            await Refused(() => s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Nobody Ltd|PO-1|SH-3|200|30||")), "<strong>CompanyName</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            await Refused(() => s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-9|SH-3|200|30||")), "<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            string shipmentUpdate = "OrderReference|ReferenceId|ReferenceIdNew|SalesValue|CreditPeriod|ExpectedShipmentDate|ExpectedRemittanceDate";
            // SH-2 is renamed SH-2B and raised to 800, so with SH-1 the shipments add up to
            // exactly 2000.
            await s.Import.ProcessShipmentUpdateExcelData(Table(shipmentUpdate, "PO-1|SH-2|SH-2B|800|60||2025-04-01"));
            // SH-1 at 1300 plus SH-2B at 800 is 2100, which is more than 2000.
            await Refused(() => s.Import.ProcessShipmentUpdateExcelData(Table(shipmentUpdate, "PO-1|SH-1||1300|||")), "<strong>Sales Value</strong> can not be greater than order FC value. <strong>Order Sales FC: 2000</strong>", "<strong>row number 2</strong>");
            // PO-2A has no shipment SH-1, so row 3 is refused.
            await Refused(() => s.Import.ProcessShipmentUpdateExcelData(Table(shipmentUpdate, "PO-1|SH-1||100|||", "PO-2A|SH-1||100|||")), "<strong>OrderReference or ReferenceId</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            var shipments = s.Transaction.GetShipmentList(orders[0].OrderGuid.Value).Result.OrderBy(o => o.ReferenceId).ToList();
            Assert.Equal(new[] { ("SH-1", 1200m, 30), ("SH-2B", 800m, 60) }, shipments.Select(o => (o.ReferenceId, o.SalesValue, o.CreditPeriod.Value)));
            Assert.Empty(s.Transaction.GetShipmentList(orders[1].OrderGuid.Value).Result);

            // An update's sales value is kept; each order numbers its shipments on from the last import.
            await s.Import.ProcessOrderUpdateExcelData(Table(update, "|PO-2A|||||||||||||||4500||"));
            // The shipments go in by separate imports; they are numbered 1 and 2 below.
            await s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-2A|SH-5|100|30||"));
            await s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-2A|SH-6|100|30||"));
            // PO-2A's price 8 times quantity 500 would give 4000, but the SalesValue of 4500 from
            // the update is what is stored.
            Assert.Equal(4500m, s.Transaction.GetOrderById(orders[1].OrderGuid.Value).SalesFC);
            Assert.Equal(new[] { 1L, 2L }, s.Transaction.GetShipmentList(orders[1].OrderGuid.Value).Result.OrderBy(o => o.ReferenceId).Select(o => o.ShipmentNo));

            // The other form of the order import writes a row onto the order of its company and reference, and needs a date.
            string other = "CompanyName|OrderReference|BuyerSeller|InvoiceNumber|OrderDate|Type|PriceTerms|OrderValue|Currency|AmountReceivingCurrency|ReceivingCurrency|OpeningLedgerBalance";
            await s.Bo.ProcessOrderExcelData(Table(other, "Acme Exports|PO-5|Globex|PI-5|2025-01-17|Export|None|700|USD|||0"));
            // This row has the same company and reference as the one before, so it overwrites that
            // order's value and invoice number instead of adding a second order.
            await s.Bo.ProcessOrderExcelData(Table(other, "Acme Exports|PO-5|Globex|PI-6|2025-01-18|Export|None|900|USD|||0"));
            await Refused(() => s.Bo.ProcessOrderExcelData(Table(other, "Acme Exports|PO-6|Globex|||Export|None|100|USD|||0")), "Invalid or missing <strong>OrderDate</strong> at <strong>row number 2</strong>");
            // Single over PO-5 or PO-6 proves that there is one order with either reference: PO-5
            // was written once, and the refused PO-6 was not stored.
            var po5 = s.Stored.Orders.Single(o => o.OrderReference == "PO-5" || o.OrderReference == "PO-6");
            Assert.Equal((900m, "PI-6", new DateTime(2025, 1, 18), s.T.CompanyId), (po5.SalesFC, po5.InvoiceNumber, po5.OrderDate, po5.MasterCompanyId));
        }

        [Fact]
        public async Task Invoices_ImportUpdateAndRefuseABadRow()
        {
            using var s = new Site();
            await s.Masters();
            await s.Orders();
            await s.Invoiced();
            // SH-9 gives PO-2's invoice INV-3 below a shipment to refer to.
            await s.Import.ProcessShipmentExcelData(Table(ShipmentColumns, "Acme Exports|PO-2|SH-9|100|30||"));
            // Invoices of an order may not add up to more than its value (PO-1: 1000, 500 invoiced).
            await s.Import.ProcessInvoiceExcelData(Table(InvoiceColumns, "Acme Exports|2025-02-11|PO-1|INV-2|0|0|300|0|||SH-1|Confirmed|||", "Acme Exports|2025-02-12|PO-2|INV-3|0|0|100|0|||SH-9|Confirmed|||"));
            // INV-1 500 plus INV-2 300 leaves 200 of PO-1's 1000; INV-4 150 leaves 50, so INV-5
            // 100 at row 3 is refused with Outstanding: 50.
            await Refused(() => s.Import.ProcessInvoiceExcelData(Table(InvoiceColumns, "Acme Exports|2025-02-11|PO-1|INV-4|0|0|150|0|||SH-1|Confirmed|||", "Acme Exports|2025-02-11|PO-1|INV-5|0|0|100|0|||SH-1|Confirmed|||")),
                "<strong>SalesFC</strong> can not be greater than order outstanding value. <strong>Outstanding: 50</strong>", "<strong>row number 3</strong>");
            // Titanic is not an imported vessel.
            await Refused(() => s.Import.ProcessInvoiceExcelData(Table(InvoiceColumns, "Acme Exports|2025-02-11|PO-2|INV-6|0|0|10|0|||SH-9|Shipped|Titanic||")), "<strong>Vessel</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            await Refused(() => s.Import.ProcessInvoiceExcelData(Table(InvoiceColumns.Replace("|Vessel|", "|"), "x")), "<strong>Vessel</strong> Column is missing from Excel file");
            // PO-77 does not exist, so the valid INV-7 row is dropped too.
            await Refused(() => s.Import.ProcessInvoiceExcelData(Table(InvoiceColumns, "Acme Exports|2025-02-11|PO-2|INV-7|0|0|10|0|||SH-9|Confirmed|||", "Acme Exports|2025-02-11|PO-77|INV-8|0|0|10|0|||SH-9|Confirmed|||")),
                "<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            // The invoice list is read per contract type, so the Export and Import lists are
            // joined.
            var invoices = s.Transaction.GetInvoiceList(s.Master, ContractType.Export).Result.Concat(s.Transaction.GetInvoiceList(s.Master, ContractType.Import).Result).OrderBy(i => i.InvoiceNumber).ToList();
            // INV-2 and INV-3 give their sales value directly, with price and quantity 0.
            Assert.Equal(new[] { ("INV-1", 500m, ShipmentStatus.Shipped, ContractType.Export), ("INV-2", 300m, ShipmentStatus.Confirmed, ContractType.Export), ("INV-3", 100m, ShipmentStatus.Confirmed, ContractType.Import) },
                invoices.Select(i => (i.InvoiceNumber, i.SalesFC, i.ShipmentStatus, i.ContractType)));
            // VesselNo holds the VesselId cell, V-01, while the vessel itself is looked up by
            // name.
            Assert.Equal(("V-01", "Sea Star"), (invoices[0].VesselNo, s.Transaction.GetInvoiceById(invoices[0].InvoiceGuid.Value).Result.Vessel?.VesselName));
            // Both document flags are set on every imported invoice.
            Assert.All(invoices, i => Assert.True(i.CommercialInvoiceDoc.Value && i.AnalysisCertificateDoc.Value));

            string update = "OrderReference|InvoiceNo|InvoiceDate|InvoiceNoNew|ProductPrice|Quantity|SalesValue|BenchmarkCost|BLDate|ExpectedRemittanceDate|ShipmentReference|ShipmentStatus|Vessel|VesselId|Remarks";
            // INV-2 becomes INV-2A with sales value 400, benchmark cost 7, a new date and a
            // remark.
            await s.Import.ProcessInvoiceUpdateExcelData(Table(update, "PO-1|INV-2|2025-02-13|INV-2A|||400|7|||||||checked"));
            // Row 3 gives the shipment status "Lost", and the sheet is refused at that row.
            await Refused(() => s.Import.ProcessInvoiceUpdateExcelData(Table(update, "PO-1|INV-1", "PO-1|INV-2A||||||||||Lost|||")), "Error at <strong>row number 3</strong>");
            // The order's 1000 less INV-2A's 400 leaves 600 for INV-1, so 700 is refused.
            await Refused(() => s.Import.ProcessInvoiceUpdateExcelData(Table(update, "PO-1|INV-1|||||700")), "<strong>Outstanding: 600</strong> <strong>OrderNo:", "<strong>row number 2</strong>");
            // INV-1 belongs to PO-1, so the pair PO-2 and INV-1 matches no invoice.
            await Refused(() => s.Import.ProcessInvoiceUpdateExcelData(Table(update, "PO-2|INV-1")), "<strong>OrderReference/InvoiceNo</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            invoices = s.Transaction.GetInvoiceList(s.Master, ContractType.Export).Result.OrderBy(i => i.InvoiceNumber).ToList();
            // INV-1 keeps its 500 after the refused updates.
            Assert.Equal(new[] { ("INV-1", 500m), ("INV-2A", 400m) }, invoices.Select(i => (i.InvoiceNumber, i.SalesFC)));
            Assert.Equal((7m, new DateTime(2025, 2, 13), "checked"), (invoices[1].BenchmarkCost, invoices[1].InvoiceDate.Value, s.Transaction.GetInvoiceById(invoices[1].InvoiceGuid.Value).Result.Remarks));
        }

        [Theory]
        [InlineData(ForwardType.Forward)]
        [InlineData(ForwardType.Option)]
        public async Task ForwardsAndOptionsWithTheirItems_ImportUpdateAndRefuseABadRow(ForwardType type)
        {
            using var s = new Site();
            await s.Masters();
            await s.Orders();
            string columns = "Type|CompanyName|DateOfBooking|Term|Bank|ContractNo|HedgeCurrency|HedgeValue|Spot|Strike|Premium|BankMargin|DeliveryStartDate|DeliveryEndDate|Remarks";
            // Row 2 names its bank by account number 12345 and its currency pair in lower case,
            // and both are accepted.
            await s.Import.ProcessForwardOptionExcelData(Table(columns, "Sell|Acme Exports|2025-01-20|Call|State Bank|C-1|USDINR|10000|83.5|84|0.5|0.2|2025-06-01|2025-06-30|first",
                "Buy|Acme Exports|2025-01-21|DnOB|12345|C-2|usdinr|5000|83|82|0.4|0.1|2025-07-01|2025-07-31|"), type);
            // EURINR is refused and USDINR is not; the company's currencies are USD and INR.
            await Refused(() => s.Import.ProcessForwardOptionExcelData(Table(columns, "Sell|Acme Exports|2025-01-20|Call|State Bank|C-3|USDINR|1|1|1|0|0|2025-06-01|2025-06-30|",
                "Sell|Acme Exports|2025-01-20|Call|State Bank|C-4|EURINR|1|1|1|0|0|2025-06-01|2025-06-30|"), type), "<strong>HedgeCurrency</strong> at <strong>row number 3</strong> in Excel file does not exist");
            await Refused(() => s.Import.ProcessForwardOptionExcelData(Table(columns, "Sell|Acme Exports|2025-01-20|Call|State Bank|C-1|USDINR|1|1|1|0|0|2025-06-01|2025-06-30|"), type), "<strong>ContractNo: C-1</strong> at <strong>row number 2</strong> in Excel file already exists");
            var forwards = s.Transaction.GetForwardList().Result.OrderBy(f => f.ContractNo).ToList();
            // The net rates fit spot plus premium, less the margin on a sell and plus it on a buy:
            // 83.5 + 0.5 − 0.2 = 83.8 and 83 + 0.4 + 0.1 = 83.5.
            Assert.Equal(new[] { ("C-1", ContractType.Sell, 83.8m, ContractTerm.Call), ("C-2", ContractType.Buy, 83.5m, ContractTerm.DnOB) }, forwards.Select(f => (f.ContractNo, f.ContractType, f.NetRate.Value, f.Term)));
            Assert.All(forwards, f => Assert.Equal((type, TradeType.Normal, Status.Active, "State Bank"), (f.ForwardType, f.TradeType, f.Status.Value, f.Bank.BankName)));
            // The strike is stored only for an option.
            Assert.Equal(type == ForwardType.Option ? 84m : null, forwards[0].Strike);
            var c1 = s.Stored.Forwards.Single(f => f.ContractNo == "C-1");
            // For the option, 83.3 and 84.7 are the strike 84 minus and plus 0.7, which equals the
            // premium 0.5 plus the margin 0.2; a forward stores neither.
            Assert.Equal(type == ForwardType.Option ? (83.3m, 84.7m) : (null, null), (c1.RateDownside, c1.RateUpside));

            string update = "CompanyName|ContractNo|DateOfBooking|Term|Bank|ContractNoNew|HedgeCurrency|HedgeValue|Spot|Strike|Premium|BankMargin|DeliveryStartDate|DeliveryEndDate|Remarks";
            // Rows find their contract by ContractNo, with or without a company: C-1 gets a hedge
            // value of 12000, and C-2 is renamed C-2A.
            await s.Import.ProcessForwardOptionUpdateExcelData(Table(update, "|C-1||||||12000", "Acme Exports|C-2||||C-2A"), type);
            await Refused(() => s.Import.ProcessForwardOptionUpdateExcelData(Table(update, "|C-1||||||1", "|C-9||||||1"), type), "<strong>ContractNo</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            // "Undefined" is not accepted as a term.
            await Refused(() => s.Import.ProcessForwardOptionUpdateExcelData(Table(update, "|C-1||Undefined"), type), "<strong>Term</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            forwards = s.Transaction.GetForwardList().Result.OrderBy(f => f.ContractNo).ToList();
            Assert.Equal(new[] { ("C-1", 12000m), ("C-2A", 5000m) }, forwards.Select(f => (f.ContractNo, f.HedgeValue)));
            // After the update, the trade type reads ForeignExchange instead of Normal.
            Assert.All(forwards, f => Assert.Equal(TradeType.ForeignExchange, f.TradeType));
            var updated = s.Stored.Forwards.Single(f => f.ContractNo == "C-1");
            // The update keeps the creation time and sets the update time.
            Assert.Equal((c1.CreatedTimestamp, true), (updated.CreatedTimestamp, updated.UpdatedTimestamp.HasValue));

            // The items of a contract may not add up to more than its hedge value.
            string items = "CompanyName|ContractNo|Category|OrderReference|HedgeValue";
            // 4000 plus 3000 is 7000 of C-1's 12000.
            await s.Import.ProcessForwardItemExcelData(Table(items, "Acme Exports|C-1|CashSettlementSales|PO-1|4000", "Acme Exports|C-1|Payment||3000"), type);
            // 7000 plus 6000 is 13000, which is more than 12000.
            await Refused(() => s.Import.ProcessForwardItemExcelData(Table(items, "Acme Exports|C-1|Payment||6000"), type), "<strong>Hedge Value</strong> can not be greater than forward hedge value. <strong>Hedge Value: 12000", "<strong>row number 2</strong>");
            // PO-7 does not exist, so a cash-settlement item that names it is refused at row 3.
            await Refused(() => s.Import.ProcessForwardItemExcelData(Table(items, "Acme Exports|C-2A|Payment||1", "Acme Exports|C-2A|CashSettlementSales|PO-7|1"), type), "<strong>OrderReference</strong> for Category 'CE' at <strong>row number 3</strong>");
            string itemUpdate = "ItemReference|Category|OrderReference|HedgeValue";
            // Item references have the form contract/order or -/category/number. The Payment item
            // 02 gets REF-9 and 2500, and the first item gets 4500, so the total is 7000.
            await s.Import.ProcessForwardItemUpdateExcelData(Table(itemUpdate, "C-1/-/Payment/02|Payment|REF-9|2500", "C-1/PO-1/CashSettlementSales/01|||4500"), type);
            // 10000 plus the Payment item's 2500 is 12500, which is more than 12000.
            await Refused(() => s.Import.ProcessForwardItemUpdateExcelData(Table(itemUpdate, "C-1/PO-1/CashSettlementSales/01|||10000"), type), "<strong>Hedge Value</strong> can not be greater than forward hedge value", "<strong>row number 2</strong>");
            await Refused(() => s.Import.ProcessForwardItemUpdateExcelData(Table(itemUpdate, "C-1/-/Payment/09|||1"), type), "<strong>CompanyName/ItemReference</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            var listed = s.Transaction.GetForwardItems(forwards[0].ForwardGuid.Value).Result.OrderBy(i => i.ForwardItemNo).ToList();
            // After its update, the Payment item is listed as number 3 instead of 2.
            Assert.Equal(new[] { (1L, 4500m, ContractCategory.CashSettlementSales), (3L, 2500m, ContractCategory.Payment) }, listed.Select(i => (i.ForwardItemNo, i.HedgeValue, i.ContractCategory)));
            var stored = s.Stored.ForwardItems.Include(i => i.Order).OrderBy(i => i.ForwardItemNo).ToList();
            // An item that names an order is linked to it and keeps no text reference, while REF-9
            // matches no order and is kept only as text, also inside the rebuilt ReferenceId.
            Assert.Equal(new (string, string, string)[] { ("C-1/PO-1/CashSettlementSales/01", "PO-1", null), ("C-1/REF-9/Payment/03", null, "REF-9") }, stored.Select(i => (i.ReferenceId, i.Order?.OrderReference, i.OrderReference)));
        }

        [Fact]
        public async Task Borrowings_ImportUpdateAndRefuseABadRow()
        {
            using var s = new Site();
            await s.Masters();
            await s.Orders();
            // A post-finance borrowing draws on an order of its own type (Sales) with value left.
            await s.Import.ProcessOrderUpdateExcelData(Table(OrderUpdateColumns, "|PO-2|Sales"));
            string columns = "Type|CompanyName|Category|BorrowingType|DateofBorrowing|OrderReference|Bank|ContractNo|ReferenceNo|FCYCurrency|FCYValue|PaymentDueDate|ConversionRate|InterestRate|Remarks";
            // PO-X matches no order and is kept as text; the second row writes "Post finance" with
            // a space, names its bank by branch code SB01 and its currency in lower case.
            await s.Import.ProcessBorrowingExcelData(Table(columns, "Sales|Acme Exports|ProformaInvoice|Prefinance|2025-01-10|PO-X|State Bank|PCFC-1|R-1|USD|5000|2025-07-10|82.5|7.5|",
                "Sales|Acme Exports|CommercialInvoice|Post finance|2025-01-12|PO-2|SB01|PSFC-1|R-2|usd|400|2025-08-01|83|8|"));
            // 600 is more than PO-2's value of 500.
            await Refused(() => s.Import.ProcessBorrowingExcelData(Table(columns, "Sales|Acme Exports|CommercialInvoice|Postfinance|2025-01-12|PO-2|SB01|PSFC-2||USD|600|2025-08-01|83|8|")),
                "<strong>FCYValue</strong> at <strong>row number 2</strong> can not be greater than Order outstanding value <strong>500");
            // The same contract number twice in one sheet is refused at its second row.
            await Refused(() => s.Import.ProcessBorrowingExcelData(Table(columns, "Sales|Acme Exports|ProformaInvoice|Prefinance|2025-01-10||State Bank|PCFC-2||USD|10|2025-07-10|1|1|",
                "Sales|Acme Exports|ProformaInvoice|Prefinance|2025-01-10||State Bank|PCFC-2||USD|10|2025-07-10|1|1|")), "<strong>ContractNo: PCFC-2</strong> at <strong>row number 3</strong> in Excel file already exists");
            var borrowings = s.Transaction.GetBorrowingList(s.Master).Result.OrderBy(b => b.ContractNo).ToList();
            Assert.Equal(new[] { ("PCFC-1", BorrowingType.Prefinance, TransactionType.ProformaInvoice, 5000m, "PO-X"), ("PSFC-1", BorrowingType.Postfinance, TransactionType.CommercialInvoice, 400m, null) },
                borrowings.Select(b => (b.ContractNo, b.BorrowingType, b.Category, b.FCYValue, b.OrderReference)));
            // The prefinance borrowing has no linked order, while the postfinance one is linked to
            // PO-2 and keeps no text reference.
            Assert.Equal((null, "PO-2"), (borrowings[0].Order, s.Transaction.GetBorrowingById(borrowings[1].BorrowingGuid.Value).Order.OrderReference));
            // The bank is State Bank whether the row gave its name or its branch code.
            Assert.All(borrowings, b => Assert.Equal((ContractType.Sales, "USD", TransactionType.Borrowing, Status.Active, "State Bank"), (b.ContractType, b.FCYCurrency.CurrencyCode, b.TransferType.Value, b.Status.Value, b.Bank.BankName)));

            // Moving a borrowing to another company takes that company's currencies; the companies stay as they were.
            await s.Import.ProcessCompanyExcelData(Table(CompanyColumns, "Acme Knits|INR|Meera|Iyer|meera@knits.test||||||USD|"));
            string update = "ContractNo|CompanyName|Category|BorrowingType|DateofBorrowing|OrderReference|Bank|ReferenceNo|FCYCurrency|FCYValue|PaymentDueDate|ConversionRate|InterestRate|Remarks|ContractNoNew";
            // The update moves PCFC-1 to Acme Knits, renames it PCFC-1A, and changes its
            // reference, value and interest rate.
            await s.Import.ProcessBorrowingUpdateExcelData(Table(update, "PCFC-1|Acme Knits||||||R-1A|USD|4500|||7.25||PCFC-1A"));
            // NotApplicable is refused as a borrowing category.
            await Refused(() => s.Import.ProcessBorrowingUpdateExcelData(Table(update, "PSFC-1||NotApplicable")), "<strong>Category: NotApplicable</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            await Refused(() => s.Import.ProcessBorrowingUpdateExcelData(Table(update, "PSFC-1|||||||||450", "PCFC-9|||||||||1")), "<strong>ContractNo: PCFC-9</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            // ContractNoNew is a required column even when it is left blank.
            await Refused(() => s.Import.ProcessBorrowingUpdateExcelData(Table(update.Replace("|ContractNoNew", ""), "PSFC-1")), "<strong>ContractNoNew</strong> Column is missing from Excel file");
            Guid knits = s.Admin.GetCompanies().Single(c => c.CompanyName == "Acme Knits").CompanyGuid.Value;
            var moved = Assert.Single(s.Transaction.GetBorrowingList(knits).Result);
            Assert.Equal(("PCFC-1A", "R-1A", 4500m, 7.25m), (moved.ContractNo, moved.ReferenceNo, moved.FCYValue, moved.InterestRate.Value));
            // The refused rows left PSFC-1 at 400.
            Assert.Equal(400m, s.Transaction.GetBorrowingList(s.Master).Result.Single().FCYValue);
            Assert.Equal(new[] { s.Master, knits }.OrderBy(g => g), s.Stored.Companies.Select(c => c.CompanyGuid).OrderBy(g => g));
        }

        [Fact]
        public async Task RemittancePayments_EachTypeThePublicUpdateFormAndTheEefcForm()
        {
            using var s = new Site();
            await s.Masters();
            await s.Orders();
            await s.Invoiced();
            string columns = "Type|ReferenceType|ReferenceContract|OrderReference|InvoiceNo|RemittancePaymentDate|TransferTo|PCINRReferenceContract|RemittancePaymentAmount|Bank|BankMargin|SpotRate|CashSpot|EDC|Remarks";
            // An advance is booked against an outstanding invoice of the order; a later row may draw on it.
            await s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Export|Cash|ADV-1|PO-1|INV-1|2025-03-01|||200|State Bank|0.05|83.5|0.1||advance"), RemittancePaymentType.Advance);
            // Drawing 250 on ADV-1's 200 is refused.
            await Refused(() => s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Export|AgainstAdvance|ADV-1|PO-1|INV-1|2025-03-05|||250"), RemittancePaymentType.Advance),
                "<strong>RemittancePaymentAmount</strong> can not be greater than advance outstanding value. <strong>Outstanding: 200", "<strong>row number 2</strong>");
            // This draw is stored with no reference and rate 0, and it is linked to ADV-1.
            await s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Export|AgainstAdvance|ADV-1|PO-1|INV-1|2025-03-05|||150"), RemittancePaymentType.Advance);
            await Refused(() => s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Export|Cash|ADV-2|PO-1|INV-9|2025-03-01|||10|State Bank|0|1|0"), RemittancePaymentType.Advance), "<strong>InvoiceNo</strong> is invalid or does not exist in the system at <strong>row number 2</strong>");
            // Payments lower what is left of their order (PO-2: 500).
            await s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Import|Cash|PAY-1|PO-2||2025-03-02|||100|State Bank|0.05|83.5|0.1"), RemittancePaymentType.Payment);
            // 400 − 50 leaves 350, so 450 at row 3 is refused with Outstanding: 350.
            await Refused(() => s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Import|Cash|PAY-2|PO-2||2025-03-02|||50|State Bank|0|1|0", "Import|Cash|PAY-3|PO-2||2025-03-02|||450|State Bank|0|1|0"), RemittancePaymentType.Payment),
                "<strong>Outstanding: 350</strong>", "<strong>row number 3</strong>");
            // A blank ReferenceType is refused.
            await Refused(() => s.Import.ProcessRemittancePaymentExcelData(Table(columns, "Import||PAY-2|PO-2||2025-03-02|||50"), RemittancePaymentType.Payment), "<strong>ReferenceType</strong> is invalid or missing at <strong>row number 2</strong>");

            // The public update form and the EEFC form add payments of buy/sell contracts and of purchase/sales orders.
            await s.Import.ProcessOrderUpdateExcelData(Table(OrderUpdateColumns, "|PO-2|SellContract", "|PO-1|Sales"));
            string update = "OrderNo|OrderReference|Type|ReferenceType|ReferenceContract|InvoiceNoNew|RemittancePaymentAmount|RemittancePaymentDate|TransferTo|PCINRReferenceContract|Bank|BankMargin|SpotRate|CashSpot|EDC|Remarks";
            // BT-1 names its bank by account number 12345.
            await s.Bo.ProcessRemittancePaymentUpdateExcelData(Table(update, "|PO-2|SellContract|BankTransfer|BT-1||50|2025-03-03|||12345|0.05|83.5|0.1"), RemittancePaymentType.Remittance);
            await Refused(() => s.Bo.ProcessRemittancePaymentUpdateExcelData(Table(update, "|PO-2|SellContract|BankTransfer|BT-2||50|2025-03-03|||Other Bank|0|1|0"), RemittancePaymentType.Remittance), "<strong>Bank</strong> at <strong>row number 2</strong> in Excel file does not exist");
            // The second 300 is more than is left of PO-2, so row 3 is refused.
            await Refused(() => s.Bo.ProcessRemittancePaymentUpdateExcelData(Table(update, "|PO-2|SellContract|BankTransfer|BT-2||300|2025-03-03|||12345|0|1|0", "|PO-2|SellContract|BankTransfer|BT-3||300|2025-03-03|||12345|0|1|0"), RemittancePaymentType.Remittance),
                "<strong>Outstanding: 100</strong>", "<strong>row number 3</strong>");
            // The update form needs the OrderNo column even when the rows find their order by
            // reference.
            await Refused(() => s.Bo.ProcessRemittancePaymentUpdateExcelData(Table(update.Replace("OrderNo|", ""), "x"), RemittancePaymentType.Remittance), "<strong>OrderNo</strong> Column is missing from Excel file");
            // FX-1 takes 300 of PO-1's 1000, leaving the 700 that the comment below refers to.
            await s.Bo.ProcessEEFCRemittancePaymentExcelData(Table(columns, "Sales|Forex|FX-1|PO-1||2025-03-04|||300|SB01|0.05|83.5|0.1"), RemittancePaymentType.Payment);
            await Refused(() => s.Bo.ProcessEEFCRemittancePaymentExcelData(Table(columns, "Sales|Forex|FX-2|PO-1||2025-03-04|||1|SB01|0|1|0", "Sales|Forex|FX-3|PO-9||2025-03-04|||1|SB01|0|1|0"), RemittancePaymentType.Payment),
                "<strong>OrderReference</strong> is invalid or does not exist in the system at <strong>row number 3</strong>");
            // Rows of one sheet on the same order may not add up to more than is left of it (PO-1: 700).
            await Refused(() => s.Bo.ProcessEEFCRemittancePaymentExcelData(Table(columns, "Sales|Forex|FX-2|PO-1||2025-03-04|||400|SB01|0|1|0", "Sales|Forex|FX-3|PO-1||2025-03-04|||400|SB01|0|1|0"), RemittancePaymentType.Payment),
                "<strong>Outstanding: 300</strong>", "<strong>row number 3</strong>");
            // Nor on the same borrowing (PCFC-5: 200).
            await s.Import.ProcessBorrowingExcelData(Table("Type|CompanyName|Category|BorrowingType|DateofBorrowing|OrderReference|Bank|ContractNo|ReferenceNo|FCYCurrency|FCYValue|PaymentDueDate|ConversionRate|InterestRate|Remarks",
                "Sales|Acme Exports|ProformaInvoice|Prefinance|2025-01-10||State Bank|PCFC-5||USD|200|2025-07-10|82.5|7.5|"));
            // PCFC-5 is 200; the first 150 leaves 50, so the second 150 is refused.
            await Refused(() => s.Bo.ProcessEEFCRemittancePaymentExcelData(Table(columns, "Sales|PCFC|PCFC-5|PO-1||2025-03-04|||150|SB01|0|1|0", "Sales|PCFC|PCFC-5|PO-1||2025-03-04|||150|SB01|0|1|0"), RemittancePaymentType.Payment),
                "PCFC outstanding value. <strong>Outstanding: 50</strong>", "<strong>row number 3</strong>");

            // Sorting by id lists the payments in the order they were stored; the refused sheets
            // added none, so there are five.
            var payments = s.Stored.RemittancePayments.OrderBy(p => p.RemittancePaymentId).ToList();
            long advance = payments[0].RemittancePaymentId, invoice = s.Stored.Invoices.Single().InvoiceId;
            // With spot 83.5, margin 0.05 and cash spot 0.1, ADV-1 is stored at 83.35 and the
            // other booked payments at 83.45; the draw on the advance has rate 0 and links to
            // ADV-1.
            Assert.Equal(new (string, RemittancePaymentType, decimal, decimal, long?, long?)[]
            {
                ("ADV-1", RemittancePaymentType.Advance, 200m, 83.35m, invoice, null), (null, RemittancePaymentType.Advance, 150m, 0m, invoice, advance),
                ("PAY-1", RemittancePaymentType.Payment, 100m, 83.45m, null, null), ("BT-1", RemittancePaymentType.Remittance, 50m, 83.45m, null, null),
                ("FX-1", RemittancePaymentType.Payment, 300m, 83.45m, null, null),
            }, payments.Select(p => (p.ReferenceNo, p.RemittancePaymentType, p.RemittancePaymentValue, p.ExchangeRate, p.InvoiceId, p.LinkRemittancePaymentId)));
            Assert.All(payments, p => Assert.True(p.MasterCompanyId == s.T.CompanyId && p.Status == Status.Active && p.NetRate == p.ExchangeRate && p.OrderId != null));
            var orders = s.Transaction.GetOrderList().Result.ToDictionary(o => o.TheirRef, o => o.OrderGuid.Value);
            // FX-1 is also on PO-1 but is not in this list; only the advance and the draw on it
            // are.
            Assert.Equal(new[] { ("ADV-1", 200m, "INV-1"), (null, 150m, "INV-1") }, s.Transaction.GetRemittancePayments(orders["PO-1"], DTable.CreditNote, TransactionType.None).Select(r => (r.ReferenceNo, r.RemittancePaymentValue, r.Invoice.InvoiceNumber)));
            // PAY-1 is on PO-2 as well but is not listed; BT-1's account number resolved to State
            // Bank.
            Assert.Equal(new[] { ("BT-1", TransactionType.BankTransfer, "State Bank") }, s.Transaction.GetRemittancePayments(orders["PO-2"], DTable.CreditNote, TransactionType.None).Select(r => (r.ReferenceNo, r.ReferenceType, r.Bank.BankName)));
        }
    }
}
