/*
 * Integration tests for the transaction business object, each run against databases of its own.
 * Desk prepares a migrated forex database, a signed-in admin and two companies, each with a
 * client, brand, product, bank and vessel. It then builds a TransactionBO on every call, with a
 * fresh in-memory distributed cache. Tests seed rows directly through Main or through Desk's
 * helpers, which call the business object. They insert forex rates and compare lists, validation
 * messages and computed values. Async methods are blocked on with .Result or .Wait(), so their
 * validation errors arrive wrapped in AggregateException; the synchronous ones throw directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// A tenant with a forex database, a signed-in admin and two companies (INR) with a client,
    /// brand, product, bank and vessel each, inserted as the admin screens would store them.
    /// </summary>
    public sealed class Desk : IDisposable
    {
        /// <summary>
        /// The currency ids the tests use. The order list test expects id 2 to read back as "USD",
        /// and USD values are marked against "USDINR" rates.
        /// </summary>
        public const int INR = 1, USD = 2;
        public Tenant T { get; } = new Tenant();
        public string ForexName { get; }
        public Encryption Enc { get; }
        public IHttpContextAccessor Admin { get; }
        public CompanyEntity A { get; }
        public CompanyEntity B { get; }
        /// <summary>
        /// Uses the UTC date, so Rate's day counts and the forward delivery dates do not depend on
        /// the machine's time zone.
        /// </summary>
        public static DateTime Today => DateTime.UtcNow.Date;

        public Desk()
        {
            // The forex database is created and migrated before any Bo call, because every
            // TransactionBO gets a forex context on it.
            ForexName = T.Db.CreateDatabase();
            using (var fx = T.Db.Forex(ForexName)) fx.Database.Migrate();
            // Names are encrypted with the key and IV taken from the tenant's master settings. The
            // lookup test expects the business object to read them back in plain text.
            Enc = new Encryption(T.Master.EncryptionKey.Key, T.Master.EncryptionKey.IV);
            T.AddUser("admin@acme.test");
            Admin = T.SignIn("admin@acme.test");
            // The two companies are added in this order, so the company list test sees them as the
            // second and third names.
            A = Company("Alpha Exports");
            B = Company("Beta Trading");
        }

        public MELTANIADatabaseContext Main() => T.Db.Main(T.MainName);

        /// <summary>
        /// Each call gets new contexts and an empty cache, so nothing cached in one Bo call is
        /// visible in the next. When no accessor is given, the admin is used.
        /// </summary>
        public ITransaction Bo(IHttpContextAccessor accessor = null)
        {
            accessor ??= Admin;
            return new TransactionBO(T.Auth(), T.Main(accessor), T.Db.Forex(ForexName), T.AppSetting, accessor,
                new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())));
        }

        public E Add<E>(E entity) where E : class
        {
            // Each entity is saved through its own short-lived context. After SaveChanges, EF
            // fills in the generated key, which callers then read (for example company.CompanyId).
            using var db = Main();
            db.Add(entity);
            db.SaveChanges();
            return entity;
        }

        public CompanyEntity Company(string name, bool deleted = false)
        {
            var company = Add(new CompanyEntity { CompanyGuid = Guid.NewGuid(), CompanyName = Enc.Encrypt(name), CurrencyId = INR, MasterCompanyId = T.CompanyId });
            using var db = Main();
            // The deleted flag is applied in a second save after the insert, so the company and
            // all its child rows are created either way.
            db.Companies.Single(c => c.CompanyId == company.CompanyId).IsDeleted = deleted;
            db.SaveChanges();
            // The bank gets an empty address row; its account number is what the lookup test later
            // sees masked.
            Add(new BankEntity { BankGuid = Guid.NewGuid(), BankName = Enc.Encrypt(name + " Bank"), BranchCode = Enc.Encrypt("BR1"), AccountNo = Enc.Encrypt("1234567890"), CompanyId = company.CompanyId, MasterCompanyId = T.CompanyId, Address = new AddressEntity() });
            var brand = Add(new BrandEntity { BrandGuid = Guid.NewGuid(), BrandName = Enc.Encrypt(name + " Brand"), BrandCode = Enc.Encrypt("BD"), CompanyId = company.CompanyId, MasterCompanyId = T.CompanyId });
            Add(new ProductEntity { ProductGuid = Guid.NewGuid(), ProductName = Enc.Encrypt(name + " Rice"), ProductCode = Enc.Encrypt("RC"), BrandId = brand.BrandId, CompanyId = company.CompanyId, MasterCompanyId = T.CompanyId });
            Add(new VesselEntity { VesselGuid = Guid.NewGuid(), VesselName = Enc.Encrypt(name + " Star"), VesselCode = Enc.Encrypt("VS"), CompanyId = company.CompanyId, MasterCompanyId = T.CompanyId });
            Add(new ClientEntity { ClientGuid = Guid.NewGuid(), ClientName = Enc.Encrypt(name + " Client"), ClientCode = Enc.Encrypt("CL"), ClientType = ClientType.Retail, CompanyId = company.CompanyId, MasterCompanyId = T.CompanyId });
            return company;
        }

        public E Of<E>(CompanyEntity company) where E : class
        {
            using var db = Main();
            // Loads every row of the set and filters in memory by reflecting on a CompanyId
            // property. If E has no such property, GetProperty returns null and the call throws.
            // If no row matches, First throws. When a company has several rows of E, the first one
            // enumerated is returned.
            return db.Set<E>().AsEnumerable().First(e => (long?)typeof(E).GetProperty("CompanyId").GetValue(e) == company.CompanyId);
        }

        /// <summary>A signed-in user of the given role who may use only the given companies.</summary>
        public IHttpContextAccessor User(string email, UserRole role, params CompanyEntity[] companies)
        {
            T.AddUser(email, role);
            using (var db = Main())
            {
                // The user's id is found by matching UserName to the email, so AddUser must have
                // stored the email as the user name.
                long userId = db.Users.Single(u => u.UserName == email).UserId;
                // Grants access only to the listed companies. With none listed, no link rows are
                // added.
                db.UserCompanies.AddRange(companies.Select(c => new UserCompanyEntity { CompanyId = c.CompanyId, MasterCompanyId = T.CompanyId, UserId = userId }));
                db.SaveChanges();
            }

            return T.SignIn(email);
        }

        /// <summary>A spot rate (no forward date) or a forward rate of the pair, as the feed stores it.</summary>
        public void Rate(string symbol, decimal price, DateTime? rateDate = null, DateTime? forwardDate = null)
        {
            using var fx = T.Db.Forex(ForexName);
            // Sets ClosePrice 0.5 below the traded price, and outright buy and sell prices 0.01
            // either side of it only for forward rows; spot rows keep 0 and a null Days. For a
            // forward date of Today plus 30 days, Days is 30. The cast truncates, which is exact
            // here because both values are dates at midnight.
            fx.ForexRates.Add(new ForexRateEntity
            {
                RateGuid = Guid.NewGuid(), Symbol = symbol, CurrencyName = symbol, LastTradedPrice = price, ClosePrice = price - 0.5M,
                OutrightBuyPrice = forwardDate == null ? 0 : price - 0.01M, OutrightSellPrice = forwardDate == null ? 0 : price + 0.01M,
                RateDate = rateDate ?? DateTime.UtcNow, CreatedOn = DateTime.UtcNow, ForwardDate = forwardDate,
                Days = forwardDate == null ? null : (int)(forwardDate.Value - Today).TotalDays,
            });
            fx.SaveChanges();
        }

        /// <summary>
        /// By default this is an export order for company A in USD, with a benchmark of 82 and a
        /// single shipment worth the whole sale. Because .Result wraps errors, the tests unwrap
        /// InnerException to read the message.
        /// </summary>
        public Order Order(string reference, decimal salesFC = 10000, CompanyEntity company = null, ContractType type = ContractType.Export)
        {
            company ??= A;
            return Bo().SaveOrder(new Order
            {
                OrderReference = reference, OrderType = type, OrderDate = Today, Company = new Company { CompanyGuid = company.CompanyGuid },
                Currency = new Currency { CurrencyId = USD }, SalesFC = salesFC, BenchmarkCost = 82, Remarks = "Rice for " + reference,
                Client = new Client { ClientGuid = Of<ClientEntity>(company).ClientGuid }, Brand = new Brand { BrandGuid = Of<BrandEntity>(company).BrandGuid },
                Product = new Product { ProductGuid = Of<ProductEntity>(company).ProductGuid },
                Shipments = new List<Shipment> { new Shipment { ShipmentNo = 1, ReferenceId = reference + "/S1", SalesValue = salesFC } },
            }).Result;
        }

        /// <summary>
        /// An option gets a Call term, a premium of 0.8 and a strike of 84; a forward gets an
        /// undefined term, a premium of 0.5 and no strike. Delivery runs from startDays after today
        /// to 90 days after, so a negative startDays gives a delivery period that has already
        /// begun.
        /// </summary>
        public Forward Forward(string contractNo, ForwardType type = ForwardType.Forward, TradeType trade = TradeType.Normal, decimal hedge = 100000, int startDays = 60, List<ForwardItem> items = null)
            => Bo().SaveForward(new Forward
            {
                ContractNo = contractNo, ContractType = ContractType.SellFx, ForwardType = type, TradeType = trade, Term = type == ForwardType.Option ? ContractTerm.Call : ContractTerm.Undefined,
                Company = new Company { CompanyGuid = A.CompanyGuid }, Bank = new Bank { BankGuid = Of<BankEntity>(A).BankGuid },
                HedgeCurrency = new HedgeCurrency { FromCurrency = new Currency { CurrencyId = INR }, ToCurrency = new Currency { CurrencyId = USD } },
                DateofBooking = Today, DeliveryStartDate = Today.AddDays(startDays), DeliveryEndDate = Today.AddDays(90), HedgeValue = hedge,
                SpotRate = 83, PremiumValue = type == ForwardType.Option ? 0.8M : 0.5M, BankMargin = 0.1M, Strike = type == ForwardType.Option ? 84 : null,
                Remarks = "Booked by phone", Items = items,
            }).Result;

        /// <summary>
        /// Synchronous, unlike the order and forward helpers. ReferenceNo and Remarks are built
        /// from the value, so 10000 gives "RP-10000" and "Wire 10000", which the remittance test
        /// checks.
        /// </summary>
        public RemittancePayment Pay(decimal value, RemittancePaymentType type, Order order = null, Invoice invoice = null, Forward forward = null, RemittancePayment link = null, decimal rate = 82, DateTime? date = null, TransactionType reference = TransactionType.Order, ContractType contract = ContractType.Buy, decimal? margin = null)
            => Bo().SaveRemittancePayment(new RemittancePayment
            {
                ContractType = contract, ReferenceType = reference, RemittancePaymentType = type, RemittancePaymentDate = date ?? Today, RemittancePaymentValue = value,
                ExchangeRate = rate, Order = order, Invoice = invoice, Forward = forward, LinkRemittancePayment = link, ReferenceNo = "RP-" + value, Remarks = "Wire " + value, OrderMarginRate = margin,
            });

        /// <summary>
        /// Disposing the Desk only disposes the tenant.
        /// </summary>
        public void Dispose() => T.Dispose();
    }

    public class TransactionTests
    {
        [Fact]
        public void FreshDatabase_MigratesThroughTableUpdate11AndEveryDbSetCanBeQueried()
        {
            using var db = new TestDatabase();
            using var main = db.Main(db.CreateDatabase());
            // Migrate applies every pending migration, and the next line checks the name of the
            // last one applied.
            main.Database.Migrate();
            Assert.Equal("20261213000000_TableUpdate-11", main.Database.GetAppliedMigrations().Last());
            // Reflection picks every public DbSet<> property of the context, so a new set is
            // covered without editing the test.
            foreach (var set in typeof(MELTANIADatabaseContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
            {
                // The cast relies on IQueryable<T> being covariant; it works because entity types
                // are classes. Each query runs against the new schema, so a mapping that does not
                // match a column fails here.
                Assert.Empty(((IQueryable<object>)set.GetValue(main)).ToList());
            }
        }

        [Fact]
        public void Lookups_ListTheCompanysLiveRowsAndNonAdminsOnlyTheirCompanies()
        {
            using var d = new Desk();
            // A deleted company, along with its children, which must not show up in any list.
            d.Company("Gone Ltd", deleted: true);
            // A client of type None, used to show that the None filter lists every type while
            // Retail lists only Retail.
            d.Add(new ClientEntity { ClientGuid = Guid.NewGuid(), ClientName = d.Enc.Encrypt("Aardvark Foods"), ClientType = ClientType.None, CompanyId = d.A.CompanyId, MasterCompanyId = d.T.CompanyId });
            using (var db = d.Main())
            {
                db.Add(new ClientEntity { ClientGuid = Guid.NewGuid(), ClientName = d.Enc.Encrypt("Deleted Foods"), ClientType = ClientType.Retail, CompanyId = d.A.CompanyId, MasterCompanyId = d.T.CompanyId });
                db.SaveChanges();
                // The lookup matches on ciphertext, so it relies on Encrypt giving the same output
                // for the same input under a fixed key and IV.
                db.Clients.Single(c => c.ClientName == d.Enc.Encrypt("Deleted Foods")).IsDeleted = true;
                db.SaveChanges();
            }

            var bo = d.Bo();
            // The master company's name comes first, then A and B; the deleted company is left
            // out.
            Assert.Equal(new[] { "Acme Exports", "Alpha Exports", "Beta Trading" }, bo.GetCompanyList().Select(c => c.CompanyName));
            // The clerk is linked only to company B, so only B is listed.
            Assert.Equal(new[] { "Beta Trading" }, d.Bo(d.User("clerk@acme.test", UserRole.User, d.B)).GetCompanyList().Select(c => c.CompanyName));
            Assert.Equal(new[] { "admin@acme.test", "clerk@acme.test" }, bo.GetUsers().Select(u => u.UserName).OrderBy(n => n));
            Assert.Equal(new[] { "Aardvark Foods", "Alpha Exports Client" }, bo.GetClients(d.A.CompanyGuid, ClientType.None).Select(c => c.ClientName));
            Assert.Equal(new[] { "Alpha Exports Client" }, bo.GetClients(d.A.CompanyGuid, ClientType.Retail).Select(c => c.ClientName));
            Assert.Equal("Alpha Exports Brand", bo.GetBrands(d.A.CompanyGuid).Single().BrandName);
            Assert.Equal("Alpha Exports Rice", bo.GetProductsByCompanyId(d.A.CompanyGuid).Single().ProductName);
            Assert.Equal("Alpha Exports Rice", bo.GetProductsByBrandId(d.Of<BrandEntity>(d.A).BrandGuid).Single().ProductName);
            var bank = bo.GetBanks(d.A.CompanyGuid).Single();
            // Only the last four digits of "1234567890" stay visible; the rest are replaced with
            // asterisks.
            Assert.Equal(("Alpha Exports Bank", "******7890"), (bank.BankName, bank.AccountNo));
            Assert.Equal("Alpha Exports Star", bo.GetVessels(d.A.CompanyGuid).Single().VesselName);
        }

        [Fact]
        public void Orders_SaveNumbersFromSequenceListValueAtLiveRateAndDelete()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var first = d.Order("PO-1");
            var second = d.Order("PO-2", 5000, d.B, ContractType.Import);
            // Order numbers come from a sequence and the test expects it to start at 101, so the
            // second order, made for company B, gets 102.
            Assert.Equal((101L, 102L), (first.OrderNo.Value, second.OrderNo.Value));
            Assert.Contains("Order Reference", Assert.Throws<AggregateException>(() => d.Order("")).InnerException.Message);
            // The duplicate check ignores case: "po-1" clashes with "PO-1".
            Assert.Equal("Order Reference already exists!", Assert.Throws<AggregateException>(() => d.Order("po-1")).InnerException.Message);
            // Another master company's order in the same database, and one without brand or product.
            var other = d.Add(new CompanyEntity { CompanyGuid = Guid.NewGuid(), CompanyName = d.Enc.Encrypt("Other"), IsMaster = true, CurrencyId = Desk.INR });
            d.Add(new OrderEntity { OrderGuid = Guid.NewGuid(), OrderReference = "PO-X", OrderType = ContractType.Export, CompanyId = other.CompanyId, MasterCompanyId = other.CompanyId, CurrencyId = Desk.USD });
            // An order with no client, brand, product or shipments still saves.
            bo.SaveOrder(new Order { OrderReference = "PO-3", OrderType = ContractType.Import, Company = new Company { CompanyGuid = d.A.CompanyGuid }, Currency = new Currency { CurrencyId = Desk.USD } }).Wait();
            // Only PO-1 is an export of this tenant: PO-2 and PO-3 are imports, and PO-X belongs
            // to the other master company.
            Assert.Equal(new[] { "PO-1" }, bo.GetOrders(new TableRequest { ContractType = ContractType.Export }).Select(o => o.OrderReference));
            Assert.Equal(new[] { "PO-1", "PO-2", "PO-3" }, bo.GetOrderList().Result.Select(o => o.TheirRef).OrderBy(r => r));
            Assert.Equal(new[] { "PO-2" }, bo.GetOrderList(d.B.CompanyGuid).Result.Select(o => o.TheirRef));
            // The clerk's order grid shows only company B's order.
            Assert.Equal(new[] { "PO-2" }, d.Bo(d.User("clerk@acme.test", UserRole.User, d.B)).GetOrders(new TableRequest()).Select(o => o.OrderReference));
            var listed = bo.GetOrderList(type: ContractType.Import).Result.Single(o => o.TheirRef == "PO-2");
            Assert.Equal(("102", "Beta Trading Client", "USD", ContractType.Import), (listed.OrderNumber, listed.Client.ClientName, listed.Currency.CurrencyName, listed.OrderType));

            var order = bo.GetOrderById(first.OrderGuid.Value);
            Assert.Equal(("Rice for PO-1", "Alpha Exports Rice", "PO-1/S1"), (order.Remarks, order.Product.ProductName, order.Shipments.Single().ReferenceId));
            var shipment = order.Shipments.Single();
            shipment.SalesValue = 6000;
            // One call both updates the existing shipment, from 10,000 to 6,000, and adds a second
            // one for the same order.
            bo.SaveShipments(new List<Shipment> { shipment, new Shipment { ShipmentNo = 2, ReferenceId = "PO-1/S2", SalesValue = 4000, Order = new Order { OrderGuid = first.OrderGuid } } }).Wait();
            Assert.Equal(new[] { 6000M, 4000M }, bo.GetShipmentList(first.OrderGuid.Value).Result.OrderBy(s => s.ShipmentNo).Select(s => s.SalesValue));
            Assert.True(bo.DeleteShipment(shipment.ShipmentGuid.Value).Result);
            Assert.Equal("PO-1/S2", bo.GetShipmentList(first.OrderGuid.Value).Result.Single().ReferenceId);
            // Saving the deleted shipment again is rejected, so a deleted shipment cannot be
            // revived through SaveShipments.
            Assert.Equal("Shipment does not exist!", Assert.Throws<AggregateException>(() => bo.SaveShipments(new List<Shipment> { shipment }).Wait()).InnerException.Message);

            // 2,500 of the 10,000 is settled; the rest is valued at 83.25 against the benchmark 82.
            d.Pay(2500, RemittancePaymentType.DebitNote, order: first);
            // The older rate, from yesterday, is ignored in favour of the newer 83.25. The MTM is
            // (83.25 - 82) x 7,500 = 9,375.
            d.Rate("USDINR", 83.40M, DateTime.UtcNow.AddDays(-1));
            d.Rate("USDINR", 83.25M);
            var calc = bo.GetOrderCalc(first.OrderGuid.Value, TransactionType.None).Result;
            Assert.Equal((83.25M, 7500M, 9375M), (calc.SpotRate.LastTradedPrice.Value, calc.OutstandingValue.Value, calc.MTMValue.Value));

            // A second delete returns false, so deleting an order that is already deleted is
            // reported rather than repeated.
            Assert.True(bo.DeleteOrder(first.OrderGuid.Value));
            Assert.Null(bo.GetOrderById(first.OrderGuid.Value));
            Assert.Empty(bo.GetShipmentList(first.OrderGuid.Value).Result);
            Assert.False(bo.DeleteOrder(first.OrderGuid.Value));
        }

        [Fact]
        public void Invoices_SaveCheckListOutstandingValueAndDelete()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var order = d.Order("PO-1");
            var invoice = new Invoice
            {
                InvoiceNumber = "INV-1", Order = order, Shipment = order.Shipments[0], ContractType = ContractType.Export, ShipmentStatus = ShipmentStatus.Executed,
                SalesFC = 4000, BenchmarkCost = 82, InvoiceDate = Desk.Today, Remarks = "First lot",
            };
            // An executed shipment needs a vessel, so the first save fails until one is supplied.
            Assert.Equal("Please supply Vessel", Assert.Throws<AggregateException>(() => bo.SaveInvoice(invoice).Wait()).InnerException.Message);
            invoice.Vessel = new Vessel { VesselGuid = d.Of<VesselEntity>(d.A).VesselGuid };
            invoice.VesselNo = "V-77";
            bo.SaveInvoice(invoice).Wait();
            // The invoice number check ignores case, like the order reference check.
            Assert.Equal("Commercial Invoice No already exists!", Assert.Throws<AggregateException>(() => bo.SaveInvoice(new Invoice { InvoiceNumber = "inv-1", Order = order, Shipment = order.Shipments[0], ContractType = ContractType.Export }).Wait()).InnerException.Message);

            var read = bo.GetInvoiceById(invoice.InvoiceGuid.Value).Result;
            // Before any payment, the whole SalesFC of 4,000 is outstanding.
            Assert.Equal(("First lot", "Alpha Exports Star", 4000M), (read.Remarks, read.Vessel.VesselName, read.OutstandingValue.Value));
            Assert.Single(bo.GetInvoices(new TableRequest()).Result);
            Assert.Empty(bo.GetInvoices(new TableRequest { ContractType = ContractType.Import }).Result);
            // The clerk sees none of company A's invoices.
            Assert.Empty(d.Bo(d.User("clerk@acme.test", UserRole.User, d.B)).GetInvoices(new TableRequest()).Result);
            Assert.Single(bo.GetInvoiceList(d.A.CompanyGuid, ContractType.Export).Result);
            Assert.Empty(bo.GetInvoiceList(d.A.CompanyGuid, ContractType.Import).Result);

            d.Rate("USDINR", 83.5M);
            d.Pay(1000, RemittancePaymentType.DebitNote, order: order, invoice: invoice);
            var calc = bo.GetInvoiceCalc(invoice.InvoiceGuid.Value).Result;
            // Paying 1,000 leaves 3,000 outstanding, and (83.5 - 82) x 3,000 = 4,500.
            Assert.Equal((3000M, 4500M), (calc.OutstandingValue.Value, calc.MTMValue.Value));
            var orderCalc = bo.GetOrderCalc(order.OrderGuid.Value, TransactionType.None).Result;
            // The payment is also tied to the order, so the order's MTM is (83.5 - 82) x 9,000 =
            // 13,500.
            Assert.Equal((13500M, 4500M), (orderCalc.MTMValue.Value, orderCalc.InvoiceMTMValue.Value));

            // Settled in full, the invoice leaves the list unless it is the one being edited.
            d.Pay(3000, RemittancePaymentType.DebitNote, order: order, invoice: invoice);
            Assert.Empty(bo.GetInvoiceList(d.A.CompanyGuid, ContractType.Export).Result);
            Assert.Single(bo.GetInvoiceList(d.A.CompanyGuid, ContractType.Export, invoice.InvoiceGuid).Result);

            Assert.True(bo.DeleteInvoice(invoice.InvoiceGuid.Value).Result);
            Assert.Null(bo.GetInvoiceById(invoice.InvoiceGuid.Value).Result);
            // Deleting the invoice marks its payments deleted as well.
            Assert.All(d.Main().RemittancePayments, r => Assert.True(r.IsDeleted));

            // Every invoice is listed, not the first ten.
            long orderId = d.Main().Orders.Single().OrderId;
            // Adds INV-2 to INV-12 directly. With INV-1 deleted, the grid must return all 11.
            for (int i = 2; i <= 12; i++)
            {
                d.Add(new InvoiceEntity { InvoiceGuid = Guid.NewGuid(), InvoiceNumber = "INV-" + i, OrderId = orderId, MasterCompanyId = d.T.CompanyId, ContractType = ContractType.Export });
            }
            Assert.Equal(11, bo.GetInvoices(new TableRequest()).Result.Count);
        }

        [Fact]
        public void ForwardsAndOptions_SaveItemsOutstandingAndMarkToMarket()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var order = d.Order("PO-1");
            // Item 1 hedges the order for 40,000; item 2 carries only a free-text reference.
            var forward = d.Forward("FW-1", items: new List<ForwardItem>
            {
                new ForwardItem { ForwardItemNo = 1, ContractCategory = ContractCategory.Payment, Order = order, HedgeValue = 40000 },
                new ForwardItem { ForwardItemNo = 2, OrderReference = "LOT-9", HedgeValue = 1000 },
            });
            Assert.Equal("Contract No already exists!", Assert.Throws<AggregateException>(() => d.Forward("fw-1")).InnerException.Message);
            // The clerk cannot see company A's forward, so saving it fails as if the forward did
            // not exist.
            Assert.Equal("Forward does not exist!", Assert.Throws<AggregateException>(() => d.Bo(d.User("clerk@acme.test", UserRole.User, d.B)).SaveForward(forward).Wait()).InnerException.Message);
            // Item reference ids are built as contract no / order reference / category / two-digit
            // item number.
            Assert.Contains("FW-1/PO-1/Payment/01", d.Main().ForwardItems.Select(i => i.ReferenceId));
            // Spot 83, plus the premium 0.5, plus the margin 0.1, gives 83.6.
            Assert.Equal(83.6M, d.Main().Forwards.Single().NetRate);

            var byId = bo.GetForwardById(forward.ForwardGuid.Value);
            Assert.Equal(("Booked by phone", "USDINR", 2), (byId.Remarks, byId.HedgeCurrency.HedgeName, byId.Items.Count));
            Assert.Single(bo.GetForwards(ForwardType.Forward, new TableRequest { CompanyGuid = d.A.CompanyGuid }));
            Assert.Single(bo.GetForwardList(d.A.CompanyGuid).Result);
            // Only item 1 is tied to the order, so only its 40,000 is listed.
            Assert.Equal(40000M, bo.GetForwardItemList(d.A.CompanyGuid, order.OrderGuid).Result.Single().HedgeValue);
            var items = bo.GetForwardItems(forward.ForwardGuid.Value).Result;
            Assert.True(bo.DeleteForwardItem(items.Single(i => i.ForwardItemNo == 2).ForwardItemGuid.Value).Result);
            bo.SaveForwardItems(new List<ForwardItem> { new ForwardItem { Forward = forward, ForwardItemNo = 3, ContractCategory = ContractCategory.CommercialExchange, OrderReference = "LOT-3", HedgeValue = 500 } }).Wait();
            // Deleting item 2 leaves a gap; the new item keeps its own number 3 and is not
            // renumbered.
            Assert.Equal(new[] { 1L, 3L }, bo.GetForwardItems(forward.ForwardGuid.Value).Result.Select(i => i.ForwardItemNo).OrderBy(n => n));
            Assert.Contains("FW-1/LOT-3/CommercialExchange/03", d.Main().ForwardItems.Select(i => i.ReferenceId));

            // 100,000 less a remittance of 10,000, a borrowing of 5,000 and a cancellation of 5,000.
            d.Pay(10000, RemittancePaymentType.Payment, forward: forward);
            bo.SaveBorrowing(new Borrowing { ContractType = ContractType.Export, Category = TransactionType.Payment, ReferenceNo = "B1", ContractNo = "PCFC-1", Company = forward.Company, Forward = forward, BorrowingDate = Desk.Today, DueEndDate = Desk.Today.AddDays(30), FCYCurrency = new Currency { CurrencyId = Desk.USD }, FCYValue = 5000 });
            bo.SaveCancellation(new Cancellation { Forward = forward, CancellationDate = Desk.Today, FCCancelledAmount = 5000, CancellationPL = 20 });
            Assert.Equal(80000M, bo.GetForwardOutstandingList(d.A.CompanyGuid).Result.Single().OutstandingValue);
            // Filtered by the INR id, the outstanding list is empty.
            Assert.Empty(bo.GetForwardOutstandingList(d.A.CompanyGuid, null, Desk.INR).Result);

            // Delivery in 60 days lies halfway between 84.30 (30 days) and 84.90 (90 days): 84.60
            // against the booked 83.60 on what is outstanding.
            d.Rate("USDINR", 84M);
            d.Rate("USDINR", 84.30M, forwardDate: Desk.Today.AddDays(30));
            d.Rate("USDINR", 84.90M, forwardDate: Desk.Today.AddDays(90));
            var calc = bo.GetForwardCalc(forward.ForwardGuid.Value).Result;
            // Interpolating: 84.30 + (84.90 - 84.30) x (60 - 30) / (90 - 30) = 84.60. Then (84.60
            // - 83.60) x 80,000 = 80,000, and the cancelled total is 5,000.
            Assert.Equal((84.60M, 80000M, 5000M, 80000M), (calc.ForwardRate.LastTradedPrice.Value, calc.OutstandingValue.Value, calc.Cancelled.Value, calc.MTMValue.Value));

            // A matured forward is valued at spot; a translation trade's MTM is then taken into the
            // company currency at the USDINR rate: (84 - 83.6) x 1,000 x 84.
            var matured = d.Forward("FW-2", startDays: -1, hedge: 1000, trade: TradeType.Translation);
            Assert.Equal(33600M, bo.GetForwardCalc(matured.ForwardGuid.Value).Result.MTMValue);

            // An at-the-money call for 90 days at 6% volatility and 3% interest is worth 1.3347.
            var option = d.Forward("OP-1", ForwardType.Option, hedge: 1000, startDays: 90);
            calc = bo.GetForwardCalc(option.ForwardGuid.Value).Result;
            // The MTM value is the premium change times the hedge: (1.3347 - 0.8) x 1,000 = 534.7.
            Assert.Equal((1.3347M, 534.7M), (calc.MTMPremium.Value, calc.MTMValue.Value));

            Assert.True(bo.DeleteForward(forward.ForwardGuid.Value));
            Assert.Null(bo.GetForwardById(forward.ForwardGuid.Value));
            // Cancellations of a deleted forward are no longer listed.
            Assert.Empty(bo.GetCancellations(forward.ForwardGuid.Value).Result);
            Assert.Equal(new[] { "FW-2", "OP-1" }, bo.GetForwardList().Result.Select(f => f.ContractNo).OrderBy(c => c));
        }

        [Fact]
        public void Borrowings_SaveListOutstandingValueAndDelete()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var company = new Company { CompanyGuid = d.A.CompanyGuid };
            // A local factory; every borrowing is for 50,000 USD at a conversion rate of 82, with
            // spot 83, premium 0.4 and margin 0.1.
            Borrowing New(string contractNo, TransactionType category, BorrowingType type) => new Borrowing
            {
                ContractType = ContractType.Export, BorrowingType = type, Category = category, Company = company, Bank = new Bank { BankGuid = d.Of<BankEntity>(d.A).BankGuid },
                ReferenceNo = "REF-" + contractNo, ContractNo = contractNo, BorrowingDate = Desk.Today, DueEndDate = Desk.Today.AddDays(60),
                FCYCurrency = new Currency { CurrencyId = Desk.USD }, FCYValue = 50000, ConversionRate = 82, Spot = 83, Premium = 0.4M, BankMargin = 0.1M, Remarks = "Packing credit",
            };
            // SaveBorrowing is synchronous and returns the saved borrowing with its GUID filled
            // in.
            var pcfc = bo.SaveBorrowing(New("PCFC-1", TransactionType.OrderPayment, BorrowingType.PreDelivery));
            // An invoice-payment borrowing after delivery keeps the rate computed from spot, premium and margin.
            var loan = New("PSFC-1", TransactionType.InvoicePayment, BorrowingType.Postfinance);
            loan.ConversionRate = null;
            bo.SaveBorrowing(loan);
            // Assert.Throws needs the exact type, so an empty contract number must raise a plain
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => bo.SaveBorrowing(New("", TransactionType.Payment, BorrowingType.Prefinance)));
            // The duplicate check ignores case and throws ExceptionEx directly, unwrapped, because
            // the call is synchronous.
            Assert.Equal("Contract No already exists!", Assert.Throws<ExceptionEx>(() => bo.SaveBorrowing(New("pcfc-1", TransactionType.Payment, BorrowingType.Prefinance))).Message);
            // With the rate left null, it is computed as 83 + 0.4 - 0.1 = 83.3.
            Assert.Equal(83.3M, d.Main().Borrowings.Single(b => b.ContractNo == "PSFC-1").ConversionRate);

            Assert.Equal(2, bo.GetBorrowings(new TableRequest { ContractType = ContractType.Export }).Count);
            Assert.Empty(bo.GetBorrowingList(d.B.CompanyGuid).Result);
            Assert.Equal(("Packing credit", "Alpha Exports Bank"), (bo.GetBorrowingById(pcfc.BorrowingGuid.Value).Remarks, bo.GetBorrowingById(pcfc.BorrowingGuid.Value).Bank.BankName));

            // A pre-delivery order borrowing is transferable: transfers linked to it draw it down.
            bo.SaveRemittancePayment(new RemittancePayment { ContractType = ContractType.Export, RemittancePaymentType = RemittancePaymentType.Transfer, LinkBorrowing = pcfc, RemittancePaymentValue = 20000, ExchangeRate = 1, RemittancePaymentDate = Desk.Today });
            // 50,000 less the 20,000 transferred leaves 30,000.
            Assert.Equal(30000M, bo.GetBorrowingTransferOutstanding(pcfc.BorrowingGuid.Value).Result.OutstandingValue);
            d.Rate("USDINR", 83M);
            // A forward rate for the loan's due date, 60 days out, which the invoice-payment
            // borrowing is marked against.
            d.Rate("USDINR", 83.6M, forwardDate: Desk.Today.AddDays(60));
            // Spot for an order borrowing: (83 - 82) x 30,000; forward for an invoice one: (83.6 - 83.3) x 50,000.
            Assert.Equal(30000M, bo.GetBorrowingCalc(pcfc.BorrowingGuid.Value).Result.MTMValue);
            Assert.Equal(15000M, bo.GetBorrowingCalc(loan.BorrowingGuid.Value).Result.MTMValue);

            var payment = New("PAY-1", TransactionType.Payment, BorrowingType.Prefinance);
            payment.Order = d.Order("PO-1");
            bo.SaveBorrowing(payment);
            // The order-linked payment borrowing is listed for payment transfers but not for
            // receipt transfers.
            Assert.Equal(new[] { "PAY-1" }, bo.GetBorrowingListForOutstanding(d.A.CompanyGuid, TransactionType.PaymentTransfer).Select(b => b.ContractNo));
            Assert.Empty(bo.GetBorrowingListForOutstanding(d.A.CompanyGuid, TransactionType.ReceiptTransfer));

            Assert.True(bo.DeleteBorrowing(pcfc.BorrowingGuid.Value));
            Assert.Null(bo.GetBorrowingById(pcfc.BorrowingGuid.Value));
            // Deleting the borrowing marks its linked transfer deleted.
            Assert.True(d.Main().RemittancePayments.Single().IsDeleted);
            // Each filter below narrows the same list: by company and contract type, by order, by
            // category and by borrowing.
            Assert.Equal(new[] { "PAY-1", "PSFC-1" }, bo.GetBorrowingList(d.A.CompanyGuid, ContractType.Export).Result.Select(b => b.ContractNo).OrderBy(c => c));
            Assert.Equal(new[] { "PAY-1" }, bo.GetBorrowingList(orderGuid: payment.Order.OrderGuid).Result.Select(b => b.ContractNo));
            Assert.Equal(new[] { "PSFC-1" }, bo.GetBorrowingList(category: TransactionType.InvoicePayment).Result.Select(b => b.ContractNo));
            Assert.Equal(new[] { "PAY-1" }, bo.GetBorrowingList(borrowingGuid: payment.BorrowingGuid).Result.Select(b => b.ContractNo));
        }

        [Fact]
        public void RemittancePayments_SaveLinkListBalancesAndDelete()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var order = d.Order("PO-1");
            var invoice = new Invoice { InvoiceNumber = "INV-1", Order = order, Shipment = order.Shipments[0], ContractType = ContractType.Export, SalesFC = 4000 };
            bo.SaveInvoice(invoice).Wait();
            // An opening balance of 5,000 dated three days back; it becomes the first row of the
            // EEFC ledger.
            var receipt = d.Pay(5000, RemittancePaymentType.OpeningBalance, order: order, date: Desk.Today.AddDays(-3), contract: ContractType.Order);
            var advance = d.Pay(10000, RemittancePaymentType.CreditNote, order: order, date: Desk.Today.AddDays(-2));
            // Applies 4,000 of the advance to the invoice. The link is what reduces the advance's
            // balance.
            var applied = d.Pay(4000, RemittancePaymentType.DebitNote, order: order, invoice: invoice, link: advance, rate: 83, reference: TransactionType.CommercialInvoice);
            var auto = bo.SaveRemittancePayment(new RemittancePayment { ContractType = ContractType.Buy, ReferenceType = TransactionType.Auto, RemittancePaymentType = RemittancePaymentType.Payment, Order = order, Spot = 83.5M, CashSpot = 0.2M, BankMargin = 0.05M, RemittancePaymentValue = 1, RemittancePaymentDate = Desk.Today });
            // For an Auto reference, the rate is derived instead of taken as given: 83.5 - 0.2 -
            // 0.05 = 83.25.
            Assert.Equal(83.25M, bo.GetRemittancePaymentById(auto.RemittancePaymentGuid.Value).ExchangeRate);
            // Markup in the reference number is rejected with a plain Exception.
            Assert.Throws<Exception>(() => bo.SaveRemittancePayment(new RemittancePayment { ReferenceNo = "<b>", Order = order }));

            Assert.Equal("Wire 10000", bo.GetRemittancePaymentById(advance.RemittancePaymentGuid.Value).Remarks);
            Assert.Equal(new[] { 10000M }, bo.GetRemittancePayments(order.OrderGuid.Value, DTable.CreditNote, TransactionType.None).Select(r => r.RemittancePaymentValue));
            Assert.Equal(new[] { 4000M }, bo.GetRemittancePayments(invoice.InvoiceGuid.Value, DTable.DebitNote, TransactionType.CommercialInvoice).Select(r => r.RemittancePaymentValue));
            Assert.Empty(bo.GetRemittancePayments(order.OrderGuid.Value, DTable.CreditNote, TransactionType.Cash));
            // The advance's 10,000 less the 4,000 applied leaves 6,000.
            Assert.Equal(6000M, bo.GetAdvanceRemittancePayments(order.OrderGuid.Value, Guid.Empty).Result.Single().OutstandingBalance);
            // The opening balance and what remains of the advance, in that order.
            Assert.Equal(new[] { 5000M, 6000M }, bo.GetEEFCList(d.A.CompanyGuid, Guid.Empty).Select(r => r.OutstandingBalance.Value));

            // The EEFC ledger: 5,000 in at 82, marked at 83.5 live; the advance then draws on it.
            d.Rate("USDINR", 83.5M);
            var ledger = bo.GetEEFCRemittancePayments(new TableRequest { CompanyGuid = d.A.CompanyGuid, CurrencyId = Desk.USD }).Result;
            // The 5,000 held at an average of 82 and marked at 83.5 gives (83.5 - 82) x 5,000 =
            // 7,500.
            Assert.Equal((5000M, 82M, 7500M), (ledger[0].ClosingBalance.Value, ledger[0].AverageRate.Value, ledger[0].MTMValue.Value));
            Assert.Equal(-5000M, ledger[1].ClosingBalance);

            // A term-loan borrowing books its own payment, linked to it, and keeps one on resave.
            var borrowing = new Borrowing { ContractType = ContractType.Import, Category = TransactionType.TermLoanPayment, BorrowingType = BorrowingType.Prefinance, Company = new Company { CompanyGuid = d.A.CompanyGuid }, ReferenceNo = "TL-1", ContractNo = "TL-1", BorrowingDate = Desk.Today, DueEndDate = Desk.Today, FCYCurrency = new Currency { CurrencyId = Desk.USD }, FCYValue = 7000, ConversionRate = 83 };
            bo.SaveBorrowing(borrowing);
            // Saving twice must leave a single booked payment, which the next line checks with
            // Single.
            bo.SaveBorrowing(borrowing);
            var booked = bo.GetRemittancePaymentsByBorrowingId(borrowing.BorrowingGuid.Value).Single();
            // The booked payment copies the borrowing's 7,000 value and its 83 conversion rate.
            Assert.Equal((7000M, 83M, RemittancePaymentType.FCYProceedConversion), (booked.RemittancePaymentValue, booked.ExchangeRate, booked.RemittancePaymentType));

            Assert.True(bo.DeleteRemittancePayment(advance.RemittancePaymentGuid.Value));
            // Deleting the advance also removes the payment linked to it.
            Assert.Null(bo.GetRemittancePaymentById(applied.RemittancePaymentGuid.Value));
            // Deleting an already deleted payment returns false.
            Assert.False(bo.DeleteRemittancePayment(advance.RemittancePaymentGuid.Value));
        }

        [Fact]
        public void UtilisationsAndCancellations_SaveListDeleteAndSpeculativePLAtStoredSpot()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var forward = d.Forward("SP-1", trade: TradeType.Speculative);
            var utilisation = bo.SaveUtilisation(new Utilisation { Forward = forward, UtilisationDate = Desk.Today, FCUtilisedAmount = 2500, Remarks = "Lot 1" });
            utilisation.FCUtilisedAmount = 3000;
            // Resaving the returned utilisation updates the same row: 3,000 replaces 2,500, and no
            // second row is added.
            bo.SaveUtilisation(utilisation);
            Assert.Equal(3000M, bo.GetUtilisations(forward.ForwardGuid.Value).Single().FCUtilisedAmount);
            Assert.Equal("Lot 1", bo.GetUtilisationById(utilisation.UtilisationGuid.Value).Remarks);
            Assert.True(bo.DeleteUtilisation(utilisation.UtilisationGuid.Value));
            Assert.Empty(bo.GetUtilisations(forward.ForwardGuid.Value));

            // A Saturday cancellation takes Monday's spot, the next stored; Tuesday's its own.
            DateTime saturday = new DateTime(2024, 3, 9);
            // Friday's rate comes before the cancellation date and is not used.
            d.Rate("USDINR", 82.9M, saturday.AddDays(-1));
            d.Rate("USDINR", 83.25M, saturday.AddDays(2));
            d.Rate("USDINR", 83.4M, saturday.AddDays(3));
            var first = bo.SaveCancellation(new Cancellation { Forward = forward, CancellationDate = saturday, FCCancelledAmount = 1000, CancellationPL = 100, Remarks = "Early" });
            bo.SaveCancellation(new Cancellation { Forward = forward, CancellationDate = saturday.AddDays(3), FCCancelledAmount = 500, CancellationPL = -10 });
            // For a speculative trade, the listed P/L is the stored P/L times the spot: 100 x
            // 83.25 = 8,325 and -10 x 83.4 = -834.
            Assert.Equal(new[] { 8325M, -834M }, bo.GetCancellations(forward.ForwardGuid.Value).Result.Select(c => c.CancellationPL.Value));
            // Read back by id, the P/L is the stored 100, not the converted value.
            Assert.Equal((100M, "Early"), (bo.GetCancellationById(first.CancellationGuid.Value).CancellationPL.Value, bo.GetCancellationById(first.CancellationGuid.Value).Remarks));

            Assert.True(bo.DeleteCancellation(first.CancellationGuid.Value));
            Assert.Single(bo.GetCancellations(forward.ForwardGuid.Value).Result);
            Assert.Null(bo.GetCancellationById(first.CancellationGuid.Value));
        }

        [Fact]
        public void EEFCOutstandings_ListOutwardRemittancesOfTheSegmentAndKeepTheirPL()
        {
            using var d = new Desk();
            var bo = d.Bo();
            var order = d.Order("PO-1");
            d.Rate("USDINR", 83.5M, Desk.Today.AddDays(-1));
            // Local helper: books an outward payment at rate 1 with margin 1.001, then sets its
            // segment with a direct bulk update, since Pay takes no segment.
            RemittancePayment Outward(decimal value, RemittancePayment link = null, string segment = "S1")
            {
                var payment = d.Pay(value, RemittancePaymentType.Outward, order: order, link: link, rate: 1, margin: 1.001M);
                // ExecuteUpdate writes straight to the database without tracking; the context it
                // uses is never disposed.
                d.Main().RemittancePayments.Where(r => r.RemittancePaymentGuid == payment.RemittancePaymentGuid).ExecuteUpdate(s => s.SetProperty(r => r.UserSegment, segment));
                return payment;
            }
            var debit = Outward(1000);
            Outward(400, debit);
            // A payment in another segment, which the S1 request must leave out.
            Outward(99, segment: "S2");

            var request = new TableRequest { CurrencyId = Desk.USD, UserSegment = "S1", LiveRatesList = new List<Currency> { new Currency { CurrencyCode = "USD", LiveRate = 84, SpotRate = 84 } } };
            var rows = bo.GetEEFCOutstandings(request).Result;
            // The 1,000 debit has the 400 credit linked to it, so the debit row shows both; the
            // credit row has no credit of its own.
            Assert.Equal(new[] { (1000M, 400M), (400M, 0M) }, rows.Select(r => (r.Debit.Value, r.Credit.Value)));
            Assert.Equal(1000M, rows[0].Balance);
            // Rates carry the stored margin: 83.5 live x 1.001 x 1 = 83.5835, so the realised P/L of
            // 400 credited against 1,000 debited is 600 x 83.5835, the unrealised one against the
            // close 83 x 1.001, and the differential at the request's 84 x 1.001, divided by 84.
            Assert.Equal(new[] { (50150.1M, -49649.6M, -600.6M), (-33433.4M, -33233.2M, -400.4M) }, rows.Select(r => (r.RealisedPL.Value, r.UnrealisedPlPerDay.Value, r.UnrealisedDifferentialPL.Value)));
            bo.GetEEFCOutstandings(request).Wait();
            // The second call must not add differential rows: the count is still 2, so stored P/L
            // is kept, not duplicated.
            Assert.Equal(2, d.Main().RemittancePaymentsPLDifferentials.Count(p => p.CurrencyId == Desk.USD));
            // Without a currency the order's company currency (here USD) values the order's rows;
            // live rates without it leave the differential at zero.
            d.Main().Companies.Where(c => c.CompanyId == d.A.CompanyId).ExecuteUpdate(s => s.SetProperty(c => c.CurrencyId, Desk.USD));
            rows = bo.GetEEFCOutstandings(new TableRequest { OrderGuid = order.OrderGuid, UserSegment = "S1", LiveRatesList = new List<Currency>() }).Result;
            // An empty live rate list leaves every differential at zero.
            Assert.Equal(new[] { (1000M, 0M), (400M, 0M) }, rows.Select(r => (r.Debit.Value, r.UnrealisedDifferentialPL.Value)));
            // With neither a currency nor an order, the request is refused with this message.
            Assert.Equal("Please supply Currency or Order", Assert.Throws<AggregateException>(() => bo.GetEEFCOutstandings(new TableRequest()).Wait()).InnerException.Message);
        }
    }
}
